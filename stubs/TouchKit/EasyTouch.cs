// Stand-in for the touch kit's EasyTouch and Gesture: touch events, raised by the host with EasyTouch.Touch.
using UnityEngine;

public class Gesture
{
	public int fingerIndex;
	public Vector2 position;		// screen coordinates, y up
	public Vector2 deltaPosition;

	// guiRect: rect is in GUI coordinates (y down from the top of the screen).
	public bool IsInRect(Rect rect, bool guiRect)
	{
		Vector2 point = guiRect ? new Vector2(position.x, Screen.height - position.y) : position;
		return rect.Contains(point);
	}
}

public class EasyTouch : MonoBehaviour
{
	public delegate void TouchStartHandler(Gesture gesture);
	public delegate void TouchDownHandler(Gesture gesture);
	public delegate void TouchUpHandler(Gesture gesture);
	public delegate void TouchCancelHandler(Gesture gesture);

	public static event TouchStartHandler On_TouchStart;
	public static event TouchDownHandler On_TouchDown;
	public static event TouchUpHandler On_TouchUp;
	public static event TouchCancelHandler On_Cancel;

	// Host side: Began → On_TouchStart, Moved/Stationary → On_TouchDown, Ended → On_TouchUp, Canceled → On_Cancel.
	public static void Touch(TouchPhase phase, int finger, Vector2 position, Vector2 delta)
	{
		Gesture g = new Gesture { fingerIndex = finger, position = position, deltaPosition = delta };
		switch (phase)
		{
			case TouchPhase.Began: if (On_TouchStart != null) On_TouchStart(g); break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary: if (On_TouchDown != null) On_TouchDown(g); break;
			case TouchPhase.Ended: if (On_TouchUp != null) On_TouchUp(g); break;
			case TouchPhase.Canceled: if (On_Cancel != null) On_Cancel(g); break;
		}
	}
}
