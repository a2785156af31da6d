// Stand-in for the Unity engine's Color, Color32 and ColorUtility.
using System;
using System.Globalization;

namespace UnityEngine {
	/// <summary>
	/// Plain Color and Color32 value types converted channel by channel; only the HTML color
	/// parsing is narrower than Unity's.
	/// </summary>
	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) {}
		public static Color white => new Color(1, 1, 1, 1);
		public static Color black => new Color(0, 0, 0, 1);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
		public static Color red => new Color(1, 0, 0, 1);
		public static Color green => new Color(0, 1, 0, 1);
		public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		public override bool Equals(object o) => o is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
		public override int GetHashCode() => HashCode.Combine(r, g, b, a);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
	}

	public static class ColorUtility {
		// "#RRGGBB" or "#RRGGBBAA"; on failure color is (0,0,0,0) and false comes back.
		public static bool TryParseHtmlString(string html, out Color color) {
			// Only #RRGGBB and #RRGGBBAA parse here, whereas Unity also accepts #RGB, #RGBA and
			// color names such as red.
			color = new Color(0, 0, 0, 0);
			if (string.IsNullOrEmpty(html)) return false;
			if (html[0] != '#') return false;
			string hex = html.Substring(1);
			foreach (char ch in hex) if (!Uri.IsHexDigit(ch)) return false;
			if (hex.Length != 6 && hex.Length != 8) return false;
			byte P(int i) => byte.Parse(hex.Substring(i, 2), NumberStyles.HexNumber);
			color = new Color32(P(0), P(2), P(4), hex.Length == 8 ? P(6) : (byte)255);
			return true;
		}
	}
}
