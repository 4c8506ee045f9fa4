// Placeholder art for the host's scenes: blank textures, plain materials, cubes and silent clips,
// each named after what it stands for.
using UnityEngine;

public static class Art {
	public static Texture2D Texture(string name) { return Texture(name, Color.white); }
	public static Texture2D Texture(string name, Color fill) {
		Texture2D t = new Texture2D(64, 64) { name = name };
		Color[] pixels = t.GetPixels();
		for (int i = 0; i < pixels.Length; i++) pixels[i] = fill;
		t.SetPixels(pixels);
		return t;
	}
	public static Material Material(string name) { return Material(name, null); }
	public static Material Material(string name, Texture texture) {
		return new Material(Shader.Find("Diffuse")) { name = name, mainTexture = texture };
	}
	public static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, true, false); }

	// An empty object under parent (or at the root) at a local position.
	public static GameObject Empty(string name, Transform parent, Vector3 localPosition) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = localPosition;
		return g;
	}
	// A cube with its renderer and mesh, and its box collider when collider is set.
	public static GameObject Cube(string name, Transform parent, Vector3 localPosition, Vector3 scale, bool collider) {
		GameObject g = GameObject.CreatePrimitive(PrimitiveType.Cube);
		g.name = name;
		g.transform.parent = parent;
		g.transform.localPosition = localPosition;
		g.transform.localRotation = Quaternion.identity; // turned with its parent, as in a prefab
		g.transform.localScale = scale;
		g.renderer.sharedMaterial = Material(name);
		if (!collider) Object.DestroyImmediate(g.collider);
		return g;
	}
	public static T Add<T>(GameObject g) where T : Component { return (T)g.AddComponent(typeof(T)); }
	// A sound source with a silent clip that does not play on its own.
	public static AudioSource Sound(GameObject g, string clip, float seconds) {
		AudioSource a = Add<AudioSource>(g);
		a.clip = Clip(clip, seconds);
		a.playOnAwake = false;
		return a;
	}
	// A legacy particle emitter that emits only when told.
	public static ParticleEmitter Particles(GameObject g) {
		ParticleEmitter p = Add<ParticleEmitter>(g);
		p.emit = false;
		return p;
	}
	// Kept out of the scene until instantiated.
	public static GameObject Prefab(GameObject g) {
		Host.MakePrefab(g);
		return g;
	}
	public static GameObject EffectPrefab(string name, float lifeTime) {
		GameObject g = Empty(name, null, Vector3.zero);
		Particles(g).emit = true;
		Add<DestroyInSeconds>(g).lifeTime = lifeTime;
		return Prefab(g);
	}
}
