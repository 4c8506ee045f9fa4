// Stand-in for Unity's engine: audio as plain state; a source plays until its clip's length has passed.
namespace UnityEngine {
	public class AudioClip : Object {
		public float length { get; private set; }
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		// A silent clip of the given length.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = lengthSamples / (float)frequency };
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1, rolloffFactor = 1;
		public bool loop, playOnAwake = true;
		bool playing;
		float startTime;
		public bool isPlaying { get { return playing && clip && (loop || (Time.time - startTime) * Mathf.Abs(pitch) < clip.length); } }
		public void Play() { playing = clip; startTime = Time.time; }
		public void Stop() { playing = false; }
		internal override void EngineEnable() { if (playOnAwake && clip && !playing) Play(); }
	}

	public class AudioListener : Behaviour {
		public static bool pause;
	}
}
