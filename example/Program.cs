// The start: the host's part that Unity's player plays. It builds the game's scenes from the
// project's classes, runs the engine stand-in's frame loop on commands read from standard input,
// and prints what the game shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program {
	/// <summary>
	/// Invariant culture keeps parsed and printed numbers using a dot, whatever the machine's
	/// locale.
	/// </summary>
	static CultureInfo inv = CultureInfo.InvariantCulture;

	/// <summary>
	/// Registers the scenes, hooks the host's events, resets and loads the level named by the first
	/// argument (or "Menu"). It then reads commands until "quit", end of input or a quit from the
	/// game. A failing command prints its message and the loop goes on; the result is always 0.
	/// </summary>
	public static int Main(string[] args) {
		Scenes.Register();
		Host.LevelLoaded += name => Console.WriteLine("loaded " + name);
		Host.Quit += () => Console.WriteLine("quit");
		Host.Reset();
		Host.LoadLevel(args.Length > 0 ? args[0] : "Menu");
		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null) {
			if (line.Trim() == "quit") break;
			try { Run(line.Trim()); } catch (Exception e) { Console.WriteLine("error: " + e.Message); }
		}
		return 0;
	}

	/// <summary>
	/// Any text after the first word goes through whole, so key names, button names and object
	/// paths may hold spaces. Presses and clicks run one frame so the game sees them. hold,
	/// release, axis and mouse only set input state and run no frame.
	/// </summary>
	public static void Run(string line) {
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		string rest = line.Substring(w[0].Length).Trim();
		switch (w[0]) {
			// "frames 10" runs up to ten frames and stops early once the game asks to quit.
			case "frames": for (int i = int.Parse(w[1]); i > 0 && !Host.QuitRequested; i--) Host.Frame(); break;
			case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); Host.Frame(); break;
			case "button": Input.PressButton(rest); Host.Frame(); break;
			case "hold": Input.HoldButton(rest, true); break;
			case "release": Input.HoldButton(rest, false); break;
			// The axis name is everything before the last space: "axis Mouse X 0.5" sets "Mouse X"
			// to 0.5.
			case "axis": Input.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')), float.Parse(w[w.Length - 1], inv)); break;
			// The command gives y from the top edge, and Unity's mouse position counts from the
			// bottom: with height 600, "mouse 10 100" sets y to 500.
			case "mouse": Input.mousePosition = new Vector3(float.Parse(w[1], inv), Screen.height - float.Parse(w[2], inv), 0); break;
			case "click": GUI.Click(float.Parse(w[1], inv), float.Parse(w[2], inv)); Host.Frame(); break;
			case "screen": foreach (DrawCall d in Host.Draws) Console.WriteLine(Draw(d)); break;
			case "list": foreach (GameObject g in Host.RootObjects()) Console.WriteLine(g.name + " " + g.transform.position); break;
			case "show": Show(rest); break;
			case "load": Host.LoadLevel(rest); break;
			default: Console.WriteLine("unknown command: " + w[0]); break;
		}
	}

	public static string Draw(DrawCall d) {
		// The rect prints to one decimal and alpha to two; the style is appended, after a space,
		// only when set.
		return string.Format(inv, "{0} {1:0.#} {2:0.#} {3:0.#} {4:0.#} \"{5}\"{6} {7:0.##}", d.kind, d.rect.x, d.rect.y, d.rect.width, d.rect.height, d.content, d.style != null ? " " + d.style : "", d.alpha);
	}

	// A name (of an active or inactive object), or a path from a root object.
	public static GameObject Find(string name) {
		GameObject g = GameObject.Find(name);
		// GameObject.Find sees only active objects, so a plain name it misses is searched through
		// every root's tree (inactive ones included) for the first exact match. A path it misses,
		// such as "Player M1/CannonHouse/Cannon", resolves its first part as a root name and the
		// rest with Transform.Find.
		if (g || !name.Contains("/")) return g ?? Host.RootObjects().SelectMany(Tree).FirstOrDefault(x => x.name == name);
		string[] parts = name.Split(new[] { '/' }, 2);
		GameObject root = Host.RootObjects().FirstOrDefault(r => r.name == parts[0]);
		Transform t = root ? root.transform.Find(parts[1]) : null;
		return t ? t.gameObject : null;
	}

	/// <summary>
	/// Pre-order: each object comes before its children.
	/// </summary>
	static IEnumerable<GameObject> Tree(GameObject g) { return new[] { g }.Concat(g.transform.Cast<Transform>().SelectMany(t => Tree(t.gameObject))); }

	static void Show(string name) {
		GameObject g = Find(name);
		if (!g) { Console.WriteLine("no object " + name); return; }
		Transform p = g.transform.parent;
		Console.WriteLine(g.name + " position " + g.transform.position + " rotation " + g.transform.eulerAngles + " parent " + (p ? p.name : "none") + " active " + g.active);
		foreach (Component c in g.GetComponents(typeof(Component))) {
			Console.WriteLine("  " + c.GetType().Name);
			// Engine components keep their state in properties, so only they list properties;
			// project scripts show their public fields.
			bool engine = c.GetType().Assembly == typeof(Component).Assembly;
			// Each level from the concrete type up to Component lists only its own members, so
			// none is printed twice.
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					Console.WriteLine("    " + f.Name + " = " + Value(f.GetValue(c), 0));
				if (!engine) continue;
				foreach (PropertyInfo pr in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					if (pr.GetIndexParameters().Length == 0 && (pr.PropertyType.IsPrimitive || pr.PropertyType.IsEnum || pr.PropertyType == typeof(string) || pr.PropertyType.IsValueType && pr.PropertyType.Assembly == typeof(Component).Assembly && pr.PropertyType != typeof(Matrix4x4)) && pr.Name != "material")
						Console.WriteLine("    " + pr.Name + " = " + Value(pr.GetValue(c), 0));
			}
			// Read through the shared members, so that showing copies nothing.
			Material m = c is Renderer r ? r.sharedMaterial : null;
			if (m) Console.WriteLine("    material = " + m.name + ", mainTexture = " + Value(m.mainTexture, 0) + ", color = " + m.color + ", mainTextureOffset = " + m.mainTextureOffset + ", mainTextureScale = " + m.mainTextureScale);
			if (c is MeshFilter mf && mf.sharedMesh) Console.WriteLine("    vertexCount = " + mf.sharedMesh.vertexCount);
		}
	}

	/// <summary>
	/// Unity objects print by name, and destroyed ones as "null". Strings are tested before
	/// IEnumerable so they are not split into characters. Depth stops lists after two levels and
	/// serializable classes after three; anything deeper falls back to ToString.
	/// </summary>
	static string Value(object v, int depth) {
		if (v is UnityEngine.Object o) return o ? o.name : "null";
		if (v == null) return "null";
		if (v is string s) return "\"" + s + "\"";
		if (v is IFormattable f && v.GetType().IsPrimitive) return f.ToString(null, inv);
		if (v is IEnumerable e && depth < 2) return "[" + string.Join(", ", e.Cast<object>().Select(x => Value(x, depth + 1))) + "]";
		Type t = v.GetType();
		if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && depth < 3)
			return "{" + string.Join(", ", t.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(x => x.Name + "=" + Value(x.GetValue(v), depth + 1))) + "}";
		return v.ToString();
	}
}
