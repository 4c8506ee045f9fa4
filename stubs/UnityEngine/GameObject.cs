// Stand-in for Unity's engine: GameObject (Unity 3's own active flag, components, Find, primitives).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum PrimitiveType { Cube = 3 }

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool m_Active = true, prefab;
		Transform m_Transform;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name, params Type[] types) {
			this.name = name;
			m_Transform = new Transform();
			Attach(m_Transform);
			Host.Register(this);
			foreach (Type t in types) AddComponent(t);
		}

		internal void Attach(Component c) { c.m_GameObject = this; components.Add(c); }

		public Transform transform { get { return m_Transform; } }

		// Unity 3: each object has its own flag; a parent's flag does not switch its children.
		public bool active {
			get { return m_Active && !m_Destroyed; }
			set { if (m_Active == value) return; m_Active = value; Host.ActiveChanged(this); }
		}
		public void SetActiveRecursively(bool state) {
			foreach (Transform t in transform) t.gameObject.SetActiveRecursively(state);
			active = state;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public Component[] GetComponentsInChildren(Type type) {
			var list = new List<Component>();
			Collect(this, type, list);
			Array arr = Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return (Component[])arr;
		}
		static void Collect(GameObject g, Type type, List<Component> list) {
			if (!g.active) return;
			list.AddRange(g.GetComponents(type));
			foreach (Transform t in g.transform) Collect(t.gameObject, type, list);
		}

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Host.InitSerialized(c);
			c.OnAdded();
			Host.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject r in Host.SceneObjects().Where(g => g.active && g.transform.parent == null && g.name == parts[0])) {
					Transform t = r.transform.Find(parts[1]);
					if (t && t.gameObject.active) return t.gameObject;
				}
				return null;
			}
			return Host.SceneObjects().FirstOrDefault(g => g.active && g.name == name);
		}
		public static GameObject FindWithTag(string tag) { return Host.SceneObjects().FirstOrDefault(g => g.active && g.tag == tag); }

		public static GameObject CreatePrimitive(PrimitiveType type) {
			GameObject g = new GameObject("Cube");
			g.AddComponent<MeshFilter>().sharedMesh = Mesh.Cube();
			g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" };
			g.AddComponent<BoxCollider>();
			return g;
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
	}
}
