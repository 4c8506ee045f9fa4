// Stand-in for Unity's engine: renderers, meshes, materials, textures, cameras, lights, animation,
// legacy particle emitters and terrain, as plain state (nothing is drawn).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Shader : Object {
		/// <summary>
		/// Any name gives a new shader here, even one that exists nowhere; Unity returns null when
		/// no shader of that name is found.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object {
		public Shader shader;
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; name = shader ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
		internal override Object CloneAsset() { return new Material(this) { name = name + "(Clone)" }; }

		T Get<T>(string key, T fallback) { return props.TryGetValue(key, out object v) ? (T)v : fallback; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetColor(string n, Color v) { props[n] = v; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetTexture(string n, Texture v) { props[n] = v; }
		public Vector2 GetTextureOffset(string n) { return Get(n + "_Offset", Vector2.zero); }
		public void SetTextureOffset(string n, Vector2 v) { props[n + "_Offset"] = v; }
		public Vector2 GetTextureScale(string n) { return Get(n + "_Scale", Vector2.one); }
		public void SetTextureScale(string n, Vector2 v) { props[n + "_Scale"] = v; }
		public void SetFloat(string n, float v) { props[n] = v; }
		public void SetVector(string n, Vector4 v) { props[n] = v; }
		public void SetMatrix(string n, Matrix4x4 v) { props[n] = v; }
	}

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
			pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
		}
		// Coordinates outside the texture repeat it, as the default wrap mode does.
		public Color GetPixel(int x, int y) { return pixels[(((y % height) + height) % height) * width + ((x % width) + width) % width]; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { SetPixels(colors, 0); }
		/// <summary>
		/// The mip level is ignored and an array of any length replaces all the pixels; Unity
		/// writes only the given level and rejects an array of the wrong size.
		/// </summary>
		public void SetPixels(Color[] colors, int miplevel) { pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// This does nothing here, since nothing is drawn; in Unity it uploads the pixel changes to
		/// the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture {
		/// <summary>
		/// The depth argument is dropped; Unity keeps it as the bits of the texture's depth buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Mesh : Object {
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] }, strips = new List<int[]> { new int[0] };
		public Bounds bounds;

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { m_Tangents = (Vector4[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
		public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
		public int vertexCount { get { return m_Vertices.Length; } }
		/// <summary>
		/// This setter only adds empty submeshes and never removes any, while Unity also shrinks
		/// the mesh to a smaller count.
		/// </summary>
		public int subMeshCount { get { return subMeshes.Count; } set { while (subMeshes.Count < value) { subMeshes.Add(new int[0]); strips.Add(new int[0]); } } }
		public int[] triangles { get { return subMeshes.SelectMany(s => s).ToArray(); } set { subMeshes = new List<int[]> { (int[])value.Clone() }; strips = new List<int[]> { new int[0] }; } }
		public int[] GetTriangles(int submesh) { return (int[])subMeshes[submesh].Clone(); }
		// A strip is kept as given and also read back as its triangles; a list has no strip.
		public int[] GetTriangleStrip(int submesh) { return (int[])strips[submesh].Clone(); }
		public void SetTriangleStrip(int[] strip, int submesh) {
			subMeshCount = submesh + 1;
			strips[submesh] = (int[])strip.Clone();
			var tris = new List<int>();
			for (int i = 0; i + 2 < strip.Length; i++) {
				int a = strip[i], b = strip[i + 1], c = strip[i + 2];
				if (a == b || b == c || a == c) continue;
				if ((i & 1) == 0) tris.AddRange(new[] { a, b, c }); else tris.AddRange(new[] { b, a, c });
			}
			subMeshes[submesh] = tris.ToArray();
		}
		public void Clear() { m_Vertices = m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Uv = m_Uv2 = new Vector2[0]; m_Colors = new Color[0]; triangles = new int[0]; bounds = new Bounds(); }
		public void RecalculateBounds() {
			bounds = m_Vertices.Length == 0 ? new Bounds() : new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) bounds.Encapsulate(v);
		}
		internal override Object CloneAsset() {
			Mesh m = (Mesh)base.CloneAsset();
			m.subMeshes = subMeshes.ToList();
			m.strips = strips.ToList();
			return m;
		}

		// The unit cube of GameObject.CreatePrimitive: 24 vertices, 12 triangles.
		internal static Mesh Cube() {
			var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
			Vector3[] axes = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
			foreach (Vector3 a in axes) {
				Vector3 u = Mathf.Abs(a.y) > 0 ? Vector3.right : Vector3.up, w = Vector3.Cross(a, u);
				int b = v.Count;
				for (int i = 0; i < 4; i++) {
					float su = (i & 1) == 0 ? -0.5f : 0.5f, sw = (i & 2) == 0 ? -0.5f : 0.5f;
					v.Add(a * 0.5f + u * su + w * sw); n.Add(a); uv.Add(new Vector2(su + 0.5f, sw + 0.5f));
				}
				t.AddRange(new[] { b, b + 1, b + 2, b + 2, b + 1, b + 3 });
			}
			return new Mesh { name = "Cube", vertices = v.ToArray(), normals = n.ToArray(), uv = uv.ToArray(), triangles = t.ToArray() };
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
		bool instanced;
		// The first access gives the filter a copy of its shared mesh, as in Unity.
		public Mesh mesh {
			get { if (!instanced && sharedMesh) { sharedMesh = (Mesh)sharedMesh.CloneAsset(); sharedMesh.name = sharedMesh.name.Replace("(Clone)", " Instance"); instanced = true; } return sharedMesh; }
			set { sharedMesh = value; instanced = true; }
		}
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material[] m_Materials = new Material[0];
		bool instanced;
		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { m_Materials = new[] { value }; instanced = false; } }
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); instanced = false; } }
		// The first access after an assignment gives the renderer copies of its materials, as in Unity.
		public Material[] materials {
			get {
				if (!instanced) { m_Materials = m_Materials.Select(m => m ? new Material(m) { name = m.name + " (Instance)" } : m).ToArray(); instanced = true; }
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}
		public Material material { get { Material[] m = materials; return m.Length > 0 ? m[0] : null; } set { sharedMaterial = value; } }
		public Bounds bounds {
			get {
				MeshFilter mf = GetComponent<MeshFilter>();
				if (!mf || !mf.sharedMesh) return new Bounds(transform.position, Vector3.zero);
				Bounds lb = mf.sharedMesh.bounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Bounds b = new Bounds(m.MultiplyPoint3x4(lb.center), Vector3.zero);
				for (int i = 0; i < 8; i++) b.Encapsulate(m.MultiplyPoint3x4(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				return b;
			}
		}
	}
	public class MeshRenderer : Renderer { }

	public class Camera : Behaviour {
		public float fieldOfView = 60, nearClipPlane = 0.3f;
		// The first enabled camera tagged MainCamera.
		public static Camera main { get { return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); } }
	}

	public class Light : Behaviour {
		public float intensity = 1;
	}

	public class AnimationClip : Object {
		public float length;
	}
	[Serializable]
	public class AnimationState {
		public string name;
		public AnimationClip clip;
		public float speed = 1, time;
		public bool enabled;
		public float length { get { return clip ? clip.length : 0; } }
	}
	public class Animation : Behaviour, IEnumerable {
		public AnimationClip clip;
		List<AnimationState> states = new List<AnimationState>();
		public void AddClip(AnimationClip clip, string newName) { states.Add(new AnimationState { name = newName, clip = clip }); if (!this.clip) this.clip = clip; }
		// Plays the default clip from its start.
		public bool Play() {
			// Other states stay enabled here; Unity's Play stops the other animations in the same
			// layer.
			AnimationState s = states.FirstOrDefault(x => x.clip == clip);
			if (s == null) return false;
			s.enabled = true;
			s.time = 0;
			return true;
		}
		public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
	}

	// Unity 3's legacy particles: the emitter's settings, and a count of the particles it was told to emit.
	public class ParticleEmitter : Component {
		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEmission = 50, maxEmission = 50;
		public Vector3 worldVelocity;
		public int particleCount;
		public void Emit() { particleCount += Mathf.RoundToInt(Random.Range(minEmission, maxEmission)); }
	}

	public class Terrain : Behaviour {
		public float treeBillboardDistance = 50;
		public static Terrain activeTerrain { get { return (Terrain)Object.FindObjectOfType(typeof(Terrain)); } }
	}
}
