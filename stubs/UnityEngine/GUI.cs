// Stand-in for Unity's engine: immediate-mode GUI and Graphics draws, recorded for the host to print;
// a host click inside a Button's or slider's rect is seen in the next frame's OnGUI.
using System.Linq;

namespace UnityEngine {
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8 }
	public class Event {
		public EventType type = EventType.Repaint;
		public static Event current = new Event();
	}

	public class GUIStyle {
		public string name = "";
		public GUIStyle() { }
		public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }
	}

	public class GUISkin : ScriptableObject {
		public GUIStyle label = new GUIStyle { name = "label" }, button = new GUIStyle { name = "button" }, textField = new GUIStyle { name = "textfield" }, box = new GUIStyle { name = "box" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle GetStyle(string styleName) {
			GUIStyle s = new[] { label, button, textField, box }.Concat(customStyles).FirstOrDefault(x => x != null && string.Equals(x.name, styleName, System.StringComparison.OrdinalIgnoreCase));
			if (s == null) Debug.LogError("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return s ?? GUIStyle.none;
		}
	}

	public static class GUI {
		public static Color color = Color.white;
		public static GUISkin skin;
		static Vector2? pendingClick, click;

		/// <summary>The host's click, in GUI pixels from the top left.</summary>
		public static void Click(float x, float y) { pendingClick = new Vector2(x, y); }
		internal static void BeginFrame() { click = pendingClick; pendingClick = null; Event.current.type = EventType.Repaint; }
		internal static void EndFrame() { click = null; }
		static bool Clicked(Rect r) {
			if (click == null || !r.Contains(click.Value)) return false;
			return true;
		}

		internal static void Record(string kind, Rect rect, string content, GUIStyle style) {
			Host.Draws.Add(new DrawCall { kind = kind, rect = rect, content = content, style = style != null ? style.name : null, alpha = color.a });
		}

		public static void Label(Rect position, string text) { Label(position, text, null); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text, style); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Record("Label", position, image ? image.name : "", style); }
		public static void DrawTexture(Rect position, Texture image) { Record("DrawTexture", position, image ? image.name : "", null); }
		public static string TextField(Rect position, string text, GUIStyle style) { Record("TextField", position, text, style); return text; }
		public static bool Button(Rect position, string text) { return Button(position, text, null); }
		// The click is used by the first button under it.
		public static bool Button(Rect position, string text, GUIStyle style) {
			Record("Button", position, text, style);
			if (!Clicked(position)) return false;
			click = null;
			return true;
		}
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
			if (Clicked(position)) {
				value = Mathf.Lerp(leftValue, rightValue, (click.Value.x - position.x) / position.width);
				click = null;
			}
			Record("HorizontalSlider", position, value.ToString(System.Globalization.CultureInfo.InvariantCulture), null);
			return value;
		}
	}

	public static class Graphics {
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) {
			GUI.Record("Graphics.DrawTexture", screenRect, (texture ? texture.name : "") + (mat ? " " + mat.name : ""), null);
		}
		public static void Blit(Texture source, RenderTexture dest, Material mat) {
			GUI.Record("Graphics.Blit", new Rect(0, 0, Screen.width, Screen.height), (source ? source.name : "") + " -> " + (dest ? dest.name : "screen") + (mat ? " " + mat.name : ""), null);
		}
	}
}
