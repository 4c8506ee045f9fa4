// Stand-in for Unity's engine: Time, Application, PlayerPrefs (kept in a file), Debug, Gizmos, Screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Time {
		internal const float frameTime = 0.02f;
		internal static float deltaTimeFrame;
		internal static bool inFixedStep;
		public static float time { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : deltaTimeFrame; } }
		public static float timeScale = 1;
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		internal static void Reset() { time = 0; deltaTimeFrame = 0; realtimeSinceStartup = 0; frameCount = 0; timeScale = 1; inFixedStep = false; }
	}

	public static class Application {
		public static int loadedLevel { get { return Host.loadedLevel; } }
		public static string loadedLevelName { get { return Host.LoadedLevelName; } }
		// The level loads at the end of the frame.
		public static void LoadLevel(int index) { Host.pendingLevel = index; }
		public static void LoadLevel(string name) { Host.pendingLevel = Host.Scenes.FindIndex(s => s.Key == name); }
		public static void Quit() { Host.RequestQuit(); }
	}

	public static class PlayerPrefs {
		/// <summary>The file that keeps the preferences from one run to the next.</summary>
		public static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin", "PlayerPrefs.txt");
		static Dictionary<string, string> Read() {
			return File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
		}
		public static float GetFloat(string key, float defaultValue) {
			return Read().TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		}
		public static void SetFloat(string key, float value) {
			var d = Read();
			d[key] = value.ToString("R", CultureInfo.InvariantCulture);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, d.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message is float f ? f.ToString(CultureInfo.InvariantCulture) : message); }
		public static void LogError(object message) { Console.WriteLine(message); }
	}

	// Nothing is drawn outside the editor.
	public static class Gizmos {
		public static Color color;
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public static class Screen {
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool showCursor = true, lockCursor;
	}
}
