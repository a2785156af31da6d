/*
 * Converts colors to and from six-digit RGB hex strings without a '#' or alpha, and maps a Vector3
 * to an opaque color.
 */
using UnityEngine;
using System.Globalization;
 
public static class ExtensionMethods {

	public static string ToHex( this Color color ) {
		// Converting to Color32 rounds each 0–1 channel to a byte, and alpha is dropped from the
		// output.
		Color32 c = color;
		return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString ("X2");
	}

	public static Color ToColor ( this string hex ) {
		// Expects at least six hex digits with no leading '#'; the result always has alpha 255.
		byte r = byte.Parse ( hex.Substring ( 0, 2 ), NumberStyles.HexNumber );
		byte g = byte.Parse ( hex.Substring ( 2, 2 ), NumberStyles.HexNumber );
		byte b = byte.Parse ( hex.Substring ( 4, 2 ), NumberStyles.HexNumber );
		return new Color32 ( r, g, b, 255 );
	}

	public static Color ToColor( this Vector3 v ) {
		// Each component is reduced modulo 256 and truncated to a byte, so 300 becomes 44 and 12.7
		// becomes 12.
		return new Color32((byte)(v.x % 256f), (byte)(v.y % 256f), (byte)(v.z % 256f), 255 );
	}
}
