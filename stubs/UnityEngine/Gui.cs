// Stand-in for the Unity engine's immediate-mode GUI: GUI, GUISkin, GUIStyle, GUIContent, Event, EventType,
// TextAnchor. Every control is recorded for the host (see HostGui.cs); buttons answer the host's clicks.
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>
	/// Records each immediate-mode control with Host rather than drawing it; GUIStyle arguments are
	/// never passed on.
	/// </summary>
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum EventType { KeyDown = 4, Repaint = 7 }

	public class GUIStyle {
		public int fontSize;
		public TextAnchor alignment;
		public string name = "";
		public GUIStyle() {}
		public static GUIStyle none => new GUIStyle();
	}

	public class GUISkin : ScriptableObject {
		public GUIStyle label = new GUIStyle { name = "label" };
		public GUIStyle button = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
		public GUIStyle box = new GUIStyle { name = "box", alignment = TextAnchor.UpperCenter };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
		public GUIStyle textArea = new GUIStyle { name = "textarea" };
		public GUIStyle[] customStyles = NewStyles(8);
		static GUIStyle[] NewStyles(int n) {
			GUIStyle[] s = new GUIStyle[n];
			for (int i = 0; i < n; i++) s[i] = new GUIStyle();
			return s;
		}
	}

	public class GUIContent {
		public string text = "";
		public Texture image;
	}

	public class Event {
		public EventType type = EventType.Repaint;
		public KeyCode keyCode = KeyCode.None;
		// A key that went down this frame turns the event into KeyDown for it; otherwise it is a Repaint.
		public static Event current {
			// A new Event is made on each read and reports only the first key pressed this frame;
			// Unity also sends Layout and other event types, which never arise here.
			get {
				Event e = new Event();
				if (Input.KeysDownThisFrame != null && Input.KeysDownThisFrame.Count > 0) {
					e.type = EventType.KeyDown;
					e.keyCode = Input.KeysDownThisFrame[0];
				}
				return e;
			}
		}
	}

	public static class GUI {
		public static GUISkin skin { get => Host.CurrentSkin; set => Host.CurrentSkin = value; }
		public static Color color = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		static string Name(Texture t) => t == null ? "" : t.name;
		static string Text(GUIContent c) => c == null ? "" : !string.IsNullOrEmpty(c.text) ? c.text : Name(c.image);

		public static bool Button(Rect r, string text) => Host.GuiButton(r, text ?? "", null);
		public static bool Button(Rect r, string text, GUIStyle style) => Host.GuiButton(r, text ?? "", null);
		public static bool Button(Rect r, Texture image) => Host.GuiButton(r, Name(image), image);
		public static bool Button(Rect r, Texture image, GUIStyle style) => Host.GuiButton(r, Name(image), image);
		public static bool Button(Rect r, GUIContent content) => Host.GuiButton(r, Text(content), content?.image);

		public static void Label(Rect r, string text) => Host.GuiDrawn("Label", r, text, null);
		public static void Label(Rect r, string text, GUIStyle style) => Host.GuiDrawn("Label", r, text, null);
		public static void Label(Rect r, Texture image) => Host.GuiDrawn("Label", r, Name(image), image);

		public static void Box(Rect r, string text) => Host.GuiDrawn("Box", r, text, null);
		public static void Box(Rect r, string text, GUIStyle style) => Host.GuiDrawn("Box", r, text, null);

		public static void DrawTexture(Rect r, Texture image) => Host.GuiDrawn("Texture", r, Name(image), image);
		public static void DrawTextureWithTexCoords(Rect r, Texture image, Rect texCoords) => Host.GuiDrawn("Texture", r, Name(image), image).TexCoords = texCoords;

		/// <summary>
		/// xCount is ignored.
		/// </summary>
		public static int SelectionGrid(Rect r, int selected, string[] texts, int xCount) => Host.GuiSelectionGrid(r, selected, texts);

		public static string TextField(Rect r, string text) => Host.GuiTextField(r, text);
		/// <summary>
		/// TextArea returns the text unchanged, so unlike Unity's it cannot be edited.
		/// </summary>
		public static string TextArea(Rect r, string text) { Host.GuiDrawn("TextArea", r, text, null); return text; }

		public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect viewRect, GUIStyle horizontal, GUIStyle vertical) => Host.GuiBeginScroll(position, scroll, viewRect);
		public static void EndScrollView() => Host.GuiEndScroll();

		public static void SetNextControlName(string name) { Host.NextControlName = name; }
		public static void FocusControl(string name) { Host.FocusedControl = name; }
	}
}
