/*
 * Provides a resolution-independent layout for immediate-mode GUI by dividing the screen into a 40
 * by 20 grid. Callers give positions and sizes in grid cells, and the helpers scale them to
 * pixels. CalculateSizes must run before any Rect, Button, Box or Label call, because GridWidth
 * and GridHeight start at zero and every rect would otherwise collapse to zero size. It must run
 * again whenever the screen size changes. Font sizes are all derived from the grid height, so text
 * scales with the screen too.
 */
using UnityEngine;

public class DGUI {
	public enum HAlign {
		CENTER,
		LEFT,
		RIGHT
	}

	public static float GridWidth { get; private set; }
	public static float GridHeight { get; private set; }
	public static float SquareWidth { get; private set; }
	public static int FontSizeXSmall { get; private set; }
	public static int FontSizeSmall { get; private set; }
	public static int FontSizeMedium { get; private set; }
	public static int FontSizeLarge { get; private set; }
	public static int FontSizeXLarge { get; private set; }
	public static int FontSizeXXLarge { get; private set; }
	public static int FontSize3XLarge { get; private set; }
	public static int FontSize4XLarge { get; private set; }
	public static int FontSize5XLarge { get; private set; }

	public static int NumberOfGridsWidth {
		get {
			return 40;
		}
	}

	public static int NumberOfGridsHeight {
		get {
			return 20;
		}
	}

	public static Vector3 ScreenCenter { get; private set; }

	public static void CalculateSizes() {
		// At 1920x1080, GridWidth is 1920/40 = 48 px and GridHeight is 1080/20 = 54 px.
		GridWidth = Screen.width * ( 1 / (float)NumberOfGridsWidth );
		GridHeight = Screen.height * ( 1 / (float)NumberOfGridsHeight );
		// At 1080 px high, SquareWidth is 54 * 1.333 ≈ 72 px.
		SquareWidth = GridHeight * 1.333f;
		// Every other font size is a floor of a multiple of FontSizeMedium. At 1080 px, Medium is
		// floor(54 * 0.6) = 32, which gives XSmall 16, Small 24, Large 40, XLarge 48, XXLarge 64,
		// 3XLarge 80, 4XLarge 96 and 5XLarge 112.
		FontSizeMedium = Mathf.FloorToInt ( GridHeight * 0.6f );
		FontSizeXSmall = Mathf.FloorToInt ( FontSizeMedium * 0.5f );
		FontSizeSmall = Mathf.FloorToInt ( FontSizeMedium * 0.75f );
		FontSizeLarge = Mathf.FloorToInt ( FontSizeMedium * 1.25f );
		FontSizeXLarge = Mathf.FloorToInt ( FontSizeMedium * 1.5f );
		FontSizeXXLarge = Mathf.FloorToInt ( FontSizeMedium * 2f );
		FontSize3XLarge = Mathf.FloorToInt ( FontSizeMedium * 2.5f );
		FontSize4XLarge = Mathf.FloorToInt ( FontSizeMedium * 3f );
		FontSize5XLarge = Mathf.FloorToInt ( FontSizeMedium * 3.5f );

		// Screen.width / 2 is integer division, so an odd width such as 1921 centers at 960.
		ScreenCenter = new Vector3( Screen.width / 2, Screen.height / 2, 0 );
	}

	public static Rect Rect( float left, float top, float width, float height, HAlign hAlign = HAlign.LEFT ) {
		// The alignment shift is applied in grid units before scaling. For example, left 20, width
		// 10 with CENTER gives 15 grid units, which is 720 px at 1920 wide.
		return new Rect ( GridWidth * GetLeft(left, width, hAlign), GridHeight * top, GridWidth * width, GridHeight * height );
	}

	public static Rect Square( float left, float top, float size ) {
		// Width and height both use GridHeight so the result is square in pixels; only the left
		// edge is scaled by GridWidth.
		return new Rect ( GridWidth * left, GridHeight * top, GridHeight * size, GridHeight * size );
	}

	public static Rect AspectByHeight( float left, float top, float height, float aspect, HAlign align ) {
		// Width here is measured in grid-height units, so the offset and width are scaled by
		// GridHeight while left uses GridWidth. For example, height 2 and aspect 1.5 give width 3,
		// and CENTER shifts left by 1.5 * 54 = 81 px at 1080 high.
		float aspectWidth = height * aspect;
		float offset = 0;
		switch ( align ) {
		case HAlign.CENTER:
			offset = -aspectWidth / 2f;
			break;
		case HAlign.LEFT:
			offset = 0;
			break;
		case HAlign.RIGHT:
			offset = -aspectWidth;
			break;
		}
		return new Rect( GridWidth * left + offset * GridHeight, GridHeight * top, GridHeight * aspectWidth, GridHeight * height );
	}

	public static Rect CenteredRect( float width, float height ) {
		// Sizes are capped at the full grid, so the rect never exceeds the screen. For example,
		// width 10 starts at (40 - 10) * 0.5 = 15 cells from the left.
		width = Mathf.Min ( width, NumberOfGridsWidth );
		height = Mathf.Min ( height, NumberOfGridsHeight );
		return new Rect ( GridWidth * ( NumberOfGridsWidth - width ) * 0.5f, GridHeight * ( NumberOfGridsHeight - height ) * 0.5f, GridWidth * width, GridHeight * height );
	}

	public static bool Button( float left, float top, float width, float height, string content, HAlign hAlign = HAlign.LEFT ) {
		return GUI.Button ( Rect( left, top, width, height, hAlign ), content );
	}

	public static bool Button( float left, float top, float width, float height, GUIContent content, HAlign hAlign = HAlign.LEFT ) {
		return GUI.Button ( Rect( left, top, width, height, hAlign ), content );
	}

	public static void Box( float left, float top, float width, float height, string content, HAlign hAlign = HAlign.LEFT ) {
		GUI.Box ( Rect( left, top, width, height, hAlign ), content );
	}

	public static void Box( float left, float top, float width, float height, string content, GUIStyle customStyle, HAlign hAlign = HAlign.LEFT ) {
		GUI.Box ( Rect( left, top, width, height, hAlign ), content, customStyle );
	}

	public static void Label( float left, float top, float width, float height, string content, HAlign hAlign = HAlign.LEFT ) {
		GUI.Label ( Rect( left, top, width, height, hAlign ), content );
	}

	public static void Label( float left, float top, float width, float height, string content, GUIStyle customStyle, HAlign hAlign = HAlign.LEFT ) {
		GUI.Label ( Rect( left, top, width, height, hAlign ), content, customStyle );
	}

	public static Vector3 ScreenCenterToWorld( Camera cam ) {
		return cam.ScreenToWorldPoint ( ScreenCenter );
	}

	/// <summary>
	/// hAlign says which edge the given left coordinate marks: LEFT keeps it, CENTER moves it back
	/// by half the width, and RIGHT moves it back by the full width.
	/// </summary>
	private static float GetLeft( float left, float width, HAlign hAlign ) {
		float offset = 0;
		switch ( hAlign ) {
		case HAlign.CENTER:
			offset = -width / 2f;
			break;
		case HAlign.LEFT:
			offset = 0;
			break;
		case HAlign.RIGHT:
			offset = -width;
			break;
		}
		return left + offset;
	}
}
