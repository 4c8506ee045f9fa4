// Stand-in for Unity's engine: Input, fed by the host (axes, buttons and keys by name, the mouse).
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2,
	}

	public static class Input {
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static bool reset;

		/// <summary>The pointer in screen pixels from the bottom left, as Unity gives it.</summary>
		public static Vector3 mousePosition = Vector3.zero;

		// The host's side: an axis keeps its value until changed; a press lasts one frame.
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void PressButton(string name) { down.Add(name); }
		public static void HoldButton(string name, bool hold) { if (hold) { held.Add(name); down.Add(name); } else held.Remove(name); }
		public static void PressKey(KeyCode key) { keysDown.Add(key); }
		internal static void EndFrame() { down.Clear(); keysDown.Clear(); reset = false; }
		internal static void Reset() { axes.Clear(); held.Clear(); EndFrame(); mousePosition = Vector3.zero; }

		public static float GetAxis(string axisName) { return !reset && axes.TryGetValue(axisName, out float v) ? v : 0; }
		public static bool GetButton(string buttonName) { return !reset && (held.Contains(buttonName) || down.Contains(buttonName)); }
		public static bool GetButtonDown(string buttonName) { return !reset && down.Contains(buttonName); }
		public static bool GetKeyDown(KeyCode key) { return !reset && keysDown.Contains(key); }
		public static bool anyKey { get { return !reset && (held.Count > 0 || down.Count > 0 || keysDown.Count > 0); } }
		// All axes and buttons read zero for the rest of the frame.
		public static void ResetInputAxes() { reset = true; }
	}
}
