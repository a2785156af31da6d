// Stand-in for what the Unity engine's GUI does between frames: the host side of IMGUI (clicks and typing
// handed to the next OnGUI pass, and the list of what the last pass drew).
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine {
	public class GuiDraw {
		public string Kind;
		public string Text;
		public Rect Rect;
		public Texture Texture;
		public Rect TexCoords;	// the part of the texture drawn (DrawTextureWithTexCoords)
		public Color Color;
		public bool Enabled;
		public override string ToString() {
			CultureInfo ic = CultureInfo.InvariantCulture;
			return Kind + "|" + (Text ?? "").Replace("\n", "\\n") + "|" + string.Format(ic, "{0:0.#},{1:0.#},{2:0.#},{3:0.#}", Rect.x, Rect.y, Rect.width, Rect.height);
		}
	}

	public static partial class Host {
		static GUISkin defaultSkin, currentSkin;
		static readonly List<string> queuedClicks = new List<string>();
		static readonly List<string> frameClicks = new List<string>();
		static readonly List<string> typed = new List<string>();
		static List<GuiDraw> drawing = new List<GuiDraw>();
		static List<GuiDraw> drawn = new List<GuiDraw>();
		static readonly Stack<Vector2> scrollOffsets = new Stack<Vector2>();
		internal static string NextControlName, FocusedControl;

		// During the next frame's OnGUI pass the first enabled button (or selection grid cell) with exactly this text is pressed.
		public static void Click(string text) { queuedClicks.Add(text ?? ""); }
		// The next GUI.TextField returns this text.
		public static void Type(string text) { typed.Add(text ?? ""); }
		public static IReadOnlyList<GuiDraw> Drawn => drawn;
		public static bool Drew(string text) {
			foreach (GuiDraw d in drawn) if (d.Text != null && d.Text.Contains(text)) return true;
			return false;
		}
		public static string DrawnText() {
			StringBuilder sb = new StringBuilder();
			foreach (GuiDraw d in drawn) sb.Append(d).Append('\n');
			return sb.ToString();
		}

		internal static GUISkin CurrentSkin {
			get { return currentSkin ?? (currentSkin = DefaultSkin); }
			set { currentSkin = value ?? DefaultSkin; }
		}
		static GUISkin DefaultSkin => defaultSkin ?? (defaultSkin = new GUISkin { name = "GameSkin" });

		internal static void BeginGuiFrame() {
			frameClicks.Clear();
			frameClicks.AddRange(queuedClicks);
			queuedClicks.Clear();
			drawing = new List<GuiDraw>();
			scrollOffsets.Clear();
			currentSkin = null;
			GUI.color = Color.white;
			GUI.enabled = true;
			GUI.depth = 0;
			GUI.matrix = Matrix4x4.identity;
		}

		internal static void EndGuiFrame() {
			frameClicks.Clear();
			scrollOffsets.Clear();
			drawn = drawing;
		}

		internal static void ResetGui() {
			queuedClicks.Clear();
			frameClicks.Clear();
			typed.Clear();
			drawing = new List<GuiDraw>();
			drawn = new List<GuiDraw>();
			scrollOffsets.Clear();
			defaultSkin = null;
			currentSkin = null;
			NextControlName = FocusedControl = null;
			GUI.color = Color.white;
			GUI.enabled = true;
			GUI.depth = 0;
			GUI.matrix = Matrix4x4.identity;
		}

		// Screen rect of a control: inside scroll views, then through GUI.matrix (scale and translation).
		static Rect ScreenRect(Rect r) {
			if (scrollOffsets.Count > 0) { Vector2 o = scrollOffsets.Peek(); r.x += o.x; r.y += o.y; }
			Matrix4x4 m = GUI.matrix;
			return new Rect(r.x * m.m00 + m.m03, r.y * m.m11 + m.m13, r.width * m.m00, r.height * m.m11);
		}

		internal static GuiDraw GuiDrawn(string kind, Rect r, string text, Texture image) {
			GuiDraw d = new GuiDraw { Kind = kind, Text = text ?? "", Rect = ScreenRect(r), Texture = image, Color = GUI.color, Enabled = GUI.enabled };
			drawing.Add(d);
			return d;
		}

		internal static bool GuiButton(Rect r, string text, Texture image) {
			GuiDraw d = GuiDrawn("Button", r, text, image);
			if (!d.Enabled) return false;
			int i = frameClicks.IndexOf(d.Text);
			// A button that has an image and empty text is never pressed here, since clicks are
			// matched only by text; in Unity, GUI.Button reacts to the mouse over its rect,
			// whatever it shows.
			if (i < 0 || (image != null && d.Text == "")) return false;
			frameClicks.RemoveAt(i);
			return true;
		}

		internal static int GuiSelectionGrid(Rect r, int selected, string[] texts) {
			texts = texts ?? new string[0];
			if (GUI.enabled) {
				for (int i = 0; i < texts.Length; i++) {
					int c = frameClicks.IndexOf(texts[i] ?? "");
					if (c >= 0) { frameClicks.RemoveAt(c); selected = i; break; }
				}
			}
			string[] shown = new string[texts.Length];
			for (int i = 0; i < texts.Length; i++) shown[i] = i == selected ? "[" + texts[i] + "]" : texts[i];
			GuiDrawn("SelectionGrid", r, string.Join(", ", shown), null);
			return selected;
		}

		internal static string GuiTextField(Rect r, string text) {
			if (typed.Count > 0 && GUI.enabled) { text = typed[0]; typed.RemoveAt(0); }
			GuiDrawn("TextField", r, text, null);
			NextControlName = null;
			return text;
		}

		/// <summary>
		/// This returns the scroll position it was given, unchanged; Unity's GUI.BeginScrollView
		/// returns the position as moved by any drag or wheel input in the current event.
		/// </summary>
		internal static Vector2 GuiBeginScroll(Rect position, Vector2 scroll, Rect viewRect) {
			Vector2 outer = scrollOffsets.Count > 0 ? scrollOffsets.Peek() : Vector2.zero;
			scrollOffsets.Push(outer + new Vector2(position.x - viewRect.x - scroll.x, position.y - viewRect.y - scroll.y));
			return scroll;
		}

		internal static void GuiEndScroll() {
			if (scrollOffsets.Count > 0) scrollOffsets.Pop();
		}
	}
}
