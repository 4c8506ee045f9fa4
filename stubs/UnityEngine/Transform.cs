// Stand-in for Unity's engine: Transform (hierarchy, local and world pose, path lookup, Unity 3's RotateAround).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		Vector3 m_lp = Vector3.zero, m_ls = Vector3.one;
		Quaternion m_lr = Quaternion.identity;
		Transform m_Parent;
		// The world matrix and its inverse are kept until this transform or a parent changes.
		Matrix4x4 l2w, w2l;
		bool dirty = true, invDirty = true;
		void Dirty() {
			if (dirty) return;
			dirty = invDirty = true;
			foreach (Transform c in children) c.Dirty();
		}
		internal Vector3 lp { get { return m_lp; } set { m_lp = value; Dirty(); } }
		internal Vector3 ls { get { return m_ls; } set { m_ls = value; Dirty(); } }
		internal Quaternion lr { get { return m_lr; } set { m_lr = value; Dirty(); } }
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }
		public Vector3 position {
			get { return m_Parent ? m_Parent.localToWorldMatrix.MultiplyPoint3x4(lp) : lp; }
			set { lp = m_Parent ? m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value) : value; }
		}
		public Quaternion rotation {
			get { return m_Parent ? m_Parent.rotation * lr : lr; }
			set { lr = m_Parent ? Quaternion.Inverse(m_Parent.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// This multiplies the scales axis by axis and ignores every rotation in the chain; Unity
		/// derives lossyScale from the world matrix, so the results differ under a rotated parent
		/// with non-uniform scale.
		/// </summary>
		public Vector3 lossyScale { get { return m_Parent ? Vector3.Scale(m_Parent.lossyScale, ls) : ls; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Matrix4x4 localToWorldMatrix {
			get {
				if (dirty) {
					Matrix4x4 m = Matrix4x4.TRS(m_lp, m_lr, m_ls);
					l2w = m_Parent ? m_Parent.localToWorldMatrix * m : m;
					dirty = false;
				}
				return l2w;
			}
		}
		public Matrix4x4 worldToLocalMatrix {
			get {
				if (invDirty || dirty) { w2l = localToWorldMatrix.inverse; invDirty = false; }
				return w2l;
			}
		}

		// Setting the parent keeps the world pose, as in Unity.
		public Transform parent {
			get { return m_Parent; }
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				Host.Changed();
				if (m_Parent) m_Parent.children.Remove(this);
				m_Parent = value;
				if (value) value.children.Add(this);
				Dirty();
				position = p;
				rotation = r;
				Vector3 ps = value ? value.lossyScale : Vector3.one;
				ls = new Vector3(ps.x != 0 ? s.x / ps.x : s.x, ps.y != 0 ? s.y / ps.y : s.y, ps.z != 0 ? s.z / ps.z : s.z);
			}
		}
		public Transform root { get { return m_Parent ? m_Parent.root : this; } }
		public int childCount { get { return children.Count; } }
		public void DetachChildren() { foreach (Transform c in children.ToList()) c.parent = null; }

		public Transform Find(string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				t = t.children.FirstOrDefault(c => c && c.name == part);
				if (!t) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		// Enumerates a snapshot, so children may be reparented or destroyed meanwhile.
		public IEnumerator GetEnumerator() { return children.Where(c => c).ToList().GetEnumerator(); }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void Rotate(Vector3 eulerAngles) { lr = lr * Quaternion.Euler(eulerAngles); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		// Unity 3's older form: about an axis through the own position, the angle in radians.
		public void RotateAround(Vector3 axis, float angle) { rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation; }
	}
}
