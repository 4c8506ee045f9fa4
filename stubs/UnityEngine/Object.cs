// Stand-in for Unity's engine: Object (Unity's null rules, Instantiate, Destroy, Find), ScriptableObject and the script attributes.
using System;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// A destroyed or null object tests false and equals null; cloning, destroying and searching
	/// pass to Host.
	/// </summary>
	public class Object {
		string m_Name = "";
		internal bool m_Destroyed;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }
		/// <summary>
		/// Runtime hash codes can repeat across objects, unlike Unity's instance IDs.
		/// </summary>
		public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.m_Destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b) {
			bool la = Alive(a), lb = Alive(b);
			return la && lb ? ReferenceEquals(a, b) : la == lb;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && !Alive(this)); }
		public override int GetHashCode() { return GetInstanceID(); }

		// Copies an asset (a texture, material, mesh); GameObjects and Components go through Host.Clone.
		internal virtual Object CloneAsset() {
			Object o = (Object)MemberwiseClone();
			foreach (var f in Host.Fields(GetType()))
				if (f.FieldType.IsArray && f.GetValue(this) is Array a) f.SetValue(o, a.Clone());
			o.m_Destroyed = false;
			o.name = name + "(Clone)";
			return o;
		}

		public static Object Instantiate(Object original) { return Host.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Clone(original, position, rotation); }
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (obj) Host.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (obj) Host.DestroyNow(obj); }
		public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static Object[] FindObjectsOfType(Type type) { return Host.Found(type, () => Find(type)); }
		internal static Object[] Find(Type type) {
			// Only components are searched, so GameObject finds nothing, unlike Unity.
			var found = Host.SceneObjects().SelectMany(g => g.active ? g.components : Enumerable.Empty<Component>()).Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToList();
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
	}

	public class ScriptableObject : Object {
		/// <summary>
		/// Runs only the type's constructor; Unity also calls Awake and OnEnable.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string name) { } }
}
