// Stand-in for Unity's engine: plain physics. Rays, spheres and triggers against box, terrain and
// wheel colliders; rigidbodies that integrate forces, rest on the terrain and sleep when still.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// Gives simple physics for the game's scripts. Each fixed step moves every rigidbody that is
	/// neither kinematic nor asleep by its summed forces, lets its wheels push it up off the ground
	/// and rests it on the highest terrain collider. It then compares trigger bounds with the
	/// previous step's to send enter and exit messages. Rays and sphere overlaps test each enabled
	/// collider on active objects in turn.
	/// </summary>
	public enum ForceMode { Force, Acceleration, Impulse }

	public struct LayerMask {
		static List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", };
		// Any other name gets the next free layer the first time it is asked for.
		public static int NameToLayer(string layerName) {
			// Unity returns -1 for a name with no layer instead of adding one.
			int i = names.IndexOf(layerName);
			if (i < 0) { names.Add(layerName); i = names.Count - 1; }
			return i;
		}
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Vector2 textureCoord;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider ? collider.attachedRigidbody : null; } }
		public Transform transform { get { Rigidbody rb = rigidbody; return rb ? rb.transform : collider ? collider.transform : null; } }
	}

	public struct JointSpring { public float spring, damper, targetPosition; }
	/// <summary>
	/// Empty here; Unity's curve carries slip, value and stiffness settings.
	/// </summary>
	public struct WheelFrictionCurve { }
	public struct WheelHit { public Vector3 point, normal; public float force; public Collider collider; }

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody {
			get { for (Transform t = transform; t; t = t.parent) { Rigidbody rb = t.rigidbody; if (rb) return rb; } return null; }
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal virtual bool Ray(Vector3 origin, Vector3 dir, out RaycastHit hit) { hit = new RaycastHit(); return false; }
		internal virtual float Distance(Vector3 p) { return bounds.SqrDistance(p) > 0 ? Mathf.Sqrt(bounds.SqrDistance(p)) : 0; }
		internal virtual float Bottom { get { return bounds.min.y; } }
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero, size = Vector3.one;
		// Added to an object with a mesh, the box fits the mesh's bounds, as in Unity.
		internal override void OnAdded() {
			MeshFilter mf = GetComponent<MeshFilter>();
			if (mf && mf.sharedMesh) { center = mf.sharedMesh.bounds.center; size = mf.sharedMesh.bounds.size; }
		}
		Vector3[] Corners() {
			Matrix4x4 m = transform.localToWorldMatrix;
			var list = new Vector3[8];
			for (int i = 0; i < 8; i++) list[i] = m.MultiplyPoint3x4(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)));
			return list;
		}
		public override Bounds bounds {
			get { Vector3[] c = Corners(); Bounds b = new Bounds(c[0], Vector3.zero); foreach (Vector3 p in c) b.Encapsulate(p); return b; }
		}
		internal override float Distance(Vector3 p) {
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 l = transform.worldToLocalMatrix.MultiplyPoint3x4(p) - center, e = size * 0.5f;
			Vector3 q = new Vector3(Mathf.Clamp(l.x, -e.x, e.x), Mathf.Clamp(l.y, -e.y, e.y), Mathf.Clamp(l.z, -e.z, e.z));
			return Vector3.Distance(m.MultiplyPoint3x4(q + center), p);
		}
		// Slab test in the box's own space; a ray that starts inside does not hit it.
		internal override bool Ray(Vector3 origin, Vector3 dir, out RaycastHit hit) {
			hit = new RaycastHit();
			Matrix4x4 inv = transform.worldToLocalMatrix;
			Vector3 o = inv.MultiplyPoint3x4(origin) - center, d = inv.MultiplyVector(dir), e = size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++) {
				if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < -e[i] || o[i] > e[i]) return false; continue; }
				float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Mathf.Min(tmax, t2);
			}
			if (tmin > tmax || tmin < 0) return false;
			Vector3 lp = o + d * tmin, n = Vector3.zero;
			n[axis] = -Mathf.Sign(d[axis]);
			int u = axis == 0 ? 2 : 0, v = axis == 1 ? 2 : 1;
			hit.point = origin + dir * tmin;
			hit.normal = inv.transpose.MultiplyVector(n).normalized;
			hit.distance = tmin;
			// Unity gives Vector2.zero here for any collider but a mesh collider; this stub maps
			// the hit face to 0..1 instead.
			hit.textureCoord = new Vector2(e[u] > 0 ? (lp[u] + e[u]) / (2 * e[u]) : 0, e[v] > 0 ? (lp[v] + e[v]) / (2 * e[v]) : 0);
			hit.collider = this;
			return true;
		}
	}

	// Flat ground at the terrain's height.
	public class TerrainCollider : Collider {
		internal float Height { get { return transform.position.y; } }
		public override Bounds bounds { get { return new Bounds(new Vector3(0, Height - 5e5f, 0), new Vector3(1e6f, 1e6f, 1e6f)); } }
		internal override float Distance(Vector3 p) { return Mathf.Max(0, p.y - Height); }
		internal override float Bottom { get { return float.NegativeInfinity; } }
		internal override bool Ray(Vector3 origin, Vector3 dir, out RaycastHit hit) {
			hit = new RaycastHit();
			if (origin.y <= Height || dir.y >= 0) return false;
			hit.distance = (origin.y - Height) / -dir.y;
			hit.point = origin + dir * hit.distance;
			hit.normal = Vector3.up;
			hit.textureCoord = new Vector2(hit.point.x, hit.point.z);
			hit.collider = this;
			return true;
		}
	}

	// A ground ray below the wheel: the spring holds its body up, the wheel's rim stops it sinking.
	public class WheelCollider : Collider {
		public float radius = 0.5f, suspensionDistance = 0.1f, brakeTorque;
		public JointSpring suspensionSpring = new JointSpring { spring = 1, damper = 0 };
		public Vector3 center = Vector3.zero;
		bool grounded;
		WheelHit groundHit;
		public bool isGrounded { get { return grounded; } }
		public bool GetGroundHit(out WheelHit hit) { hit = groundHit; return grounded; }
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2); } }
		internal override float Bottom { get { return transform.TransformPoint(center).y - radius; } }
		/// <summary>
		/// Only the suspension pushes the body; Unity's wheel also applies tyre friction and motor
		/// and brake torque, while brakeTorque here only decides ground friction in Rigidbody.Step.
		/// </summary>
		internal void Simulate(Rigidbody rb, float dt) {
			Vector3 origin = transform.TransformPoint(center), down = -transform.up;
			grounded = Physics.Cast(origin, down, suspensionDistance + radius, Physics.DefaultRaycastLayers, rb, out RaycastHit hit);
			if (!grounded) return;
			// suspensionSpring.targetPosition is not used; Unity measures compression from that
			// rest point.
			float compression = suspensionDistance + radius - hit.distance;
			float force = suspensionSpring.spring * compression - suspensionSpring.damper * Vector3.Dot(rb.velocity, down);
			groundHit = new WheelHit { point = hit.point, normal = hit.normal, collider = hit.collider, force = force };
			if (force > 0) rb.AddForce(-down * force);
		}
	}

	public class Rigidbody : Component {
		public float mass = 1, drag = 0, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic, detectCollisions = true;
		public Vector3 centerOfMass = Vector3.zero;
		Vector3 m_Velocity, m_AngularVelocity, force, torque;
		bool sleeping;
		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; sleeping = false; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; sleeping = false; } }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode) {
			sleeping = false;
			if (mode == ForceMode.Force) force += f / mass;
			else if (mode == ForceMode.Acceleration) force += f;
			else m_Velocity += mode == ForceMode.Impulse ? f / mass : f;
		}
		// The plain stand-in turns no body by an off-centre force: both act on the linear motion only.
		public void AddForceAtPosition(Vector3 f, Vector3 position) { AddForce(f); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) {
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier, d = worldCenterOfMass - from;
			float dist = d.magnitude;
			if (explosionRadius > 0 && dist > explosionRadius) return;
			float scale = explosionRadius > 0 ? 1 - dist / explosionRadius : 1;
			AddForce((dist > 0 ? d / dist : Vector3.up) * explosionForce * scale);
		}
		/// <summary>
		/// Divided by mass; Unity divides torque by the inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 t) { sleeping = false; torque += t / mass; }
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass); }
		public bool IsSleeping() { return sleeping; }
		public void Sleep() { sleeping = true; m_Velocity = m_AngularVelocity = Vector3.zero; }

		internal void Step(float dt, List<Collider> own) {
			if (isKinematic || sleeping) { force = torque = Vector3.zero; return; }
			if (detectCollisions) foreach (Collider c in own) if (c is WheelCollider w) w.Simulate(this, dt);
			m_Velocity += (force + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
			m_AngularVelocity += torque * dt;
			force = torque = Vector3.zero;
			if (m_AngularVelocity.magnitude > 7) m_AngularVelocity = m_AngularVelocity.normalized * 7;
			m_Velocity *= Mathf.Clamp01(1 - drag * dt);
			m_AngularVelocity *= Mathf.Clamp01(1 - angularDrag * dt);
			transform.position += m_Velocity * dt;
			if (m_AngularVelocity != Vector3.zero) transform.rotation = Quaternion.AngleAxis(m_AngularVelocity.magnitude * dt * Mathf.Rad2Deg, m_AngularVelocity) * transform.rotation;
			// Bodies meet no collider but the terrain: boxes pass through one another and through
			// static boxes, unlike Unity.
			if (!detectCollisions || own.Count == 0) return;
			// Resting on the terrain: lifted out of it, its fall stopped, slowed by friction unless it
			// stands on wheels that roll; asleep when still.
			float ground = Physics.GroundHeight(transform.position), bottom = own.Min(c => c.Bottom);
			if (bottom > ground + 0.01f) return;
			transform.position += Vector3.up * Mathf.Max(0, ground - bottom);
			if (m_Velocity.y < 0) m_Velocity.y = 0;
			if (own.All(c => c.Bottom > ground + 0.01f || c is WheelCollider w && w.brakeTorque == 0)) return;
			m_Velocity = new Vector3(m_Velocity.x * 0.9f, m_Velocity.y, m_Velocity.z * 0.9f);
			m_AngularVelocity *= 0.9f;
			if (m_Velocity.sqrMagnitude < 0.0025f && m_AngularVelocity.sqrMagnitude < 0.0025f) Sleep();
		}
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset() { ignored.Clear(); touching.Clear(); }
		public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore) {
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}

		static IEnumerable<Collider> Colliders() {
			return ((Collider[])Host.FoundShared(typeof(Collider), () => Object.Find(typeof(Collider)))).Where(c => c.enabled);
		}
		internal static float GroundHeight(Vector3 p) {
			float h = float.NegativeInfinity;
			foreach (Collider c in Colliders()) if (c is TerrainCollider t) h = Mathf.Max(h, t.Height);
			return h;
		}

		// A wheel's ray (skip set) passes its own body and triggers.
		static List<RaycastHit> Hits(Vector3 origin, Vector3 direction, float distance, int layerMask, Rigidbody skip = null) {
			bool wheel = skip;
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return hits;
			foreach (Collider c in Colliders()) {
				if (((1 << c.gameObject.layer) & layerMask) == 0 || (wheel && (c.isTrigger || c.attachedRigidbody == skip))) continue;
				if (c.Ray(origin, dir, out RaycastHit hit) && hit.distance <= distance) hits.Add(hit);
			}
			return hits;
		}
		internal static bool Cast(Vector3 origin, Vector3 direction, float distance, int layerMask, Rigidbody skip, out RaycastHit hit) {
			List<RaycastHit> hits = Hits(origin, direction, distance, layerMask, skip);
			hit = hits.OrderBy(h => h.distance).FirstOrDefault();
			return hits.Count > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Hits(origin, direction, distance, layerMask).Count > 0; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(origin, direction, distance, layerMask, null, out hitInfo); }
		// Unsorted, as in Unity.
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Hits(origin, direction, distance, layerMask).ToArray(); }
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, -1); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			return Colliders().Where(c => ((1 << c.gameObject.layer) & layerMask) != 0 && c.Distance(position) <= radius).ToArray();
		}

		// The fixed step: bodies move, then trigger messages for pairs that start or stop overlapping.
		internal static void Step(float dt) {
			var own = Colliders().Where(c => !c.isTrigger).ToLookup(c => c.attachedRigidbody);
			foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>().ToList()) if (rb) rb.Step(dt, own[rb].ToList());
			// Triggers are tested by axis-aligned bounds and only enter and exit are sent, unlike
			// Unity, which tests exact shapes and also sends OnTriggerStay and collision messages.
			var all = Colliders().Where(c => !(c is WheelCollider)).Select(c => (c, rb: c.attachedRigidbody, b: c.bounds)).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					var a = all[i]; var b = all[j];
					if (!(a.c.isTrigger || b.c.isTrigger) || (!a.rb && !b.rb) || a.rb == b.rb || ignored.Contains((a.c, b.c))) continue;
					if (a.b.Intersects(b.b)) now.Add((a.c, b.c));
				}
			}
			foreach (var p in now.Where(p => !touching.Contains(p)).ToList()) Trigger("OnTriggerEnter", p.Item1, p.Item2);
			foreach (var p in touching.Where(p => !now.Contains(p)).ToList()) Trigger("OnTriggerExit", p.Item1, p.Item2);
			touching = now;
		}
		static void Trigger(string message, Collider a, Collider b) {
			Send(message, a, b);
			Send(message, b, a);
		}
		// To the scripts of the collider's object, and of its body's object when that is another.
		static void Send(string message, Collider self, Collider other) {
			if (!self || !other) return;
			var targets = new List<GameObject> { self.gameObject };
			Rigidbody rb = self.attachedRigidbody;
			if (rb && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
			foreach (GameObject g in targets)
				foreach (MonoBehaviour mb in g.GetComponents(typeof(MonoBehaviour)).Cast<MonoBehaviour>().ToList())
					if (g.active && mb.awoken) Host.Send(mb, message, other);
		}
	}
}
