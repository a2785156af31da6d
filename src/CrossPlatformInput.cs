 /*
  * Answers touch queries about whether a touch in a given phase lies over a game object's Renderer
  * or Collider2D bounds. The four public wrappers each pick an InputEvent and pass it to
  * IsClickEventTriggeredOnObject. That method scans Input.touches for the first touch in a
  * matching phase and hands its screen position to IsInputOnObject, which projects it through the
  * GUI camera. The GUI camera is looked up lazily and cached in a static field, so later queries
  * reuse it until SetGUICamera replaces it. Only touches are read: with zero touches every query
  * returns false, and mouse input is ignored.
  */
 using System;
using UnityEngine;

public class CrossPlatformInput
{
	private static Vector3 inputPosition;
	private static bool isEventOn;
	private static bool isInputOnObject;
	//Dont not set this manually. Auto set runtime
	private static Camera guiCam;

	//If multiple cameras draws GUI, use this method to set which camera to use
	//Dont use this method in most case
	public static void SetGUICamera( Camera c ) {
		guiCam = c;
	}


	public static bool IsObjectClickedCanceled( GameObject gameObject, bool isRenderer = true )
	{
		return IsClickEventTriggeredOnObject( gameObject, InputEvent.Canceled, isRenderer );
	}

	public static bool IsObjectClickedDown( GameObject gameObject, bool isRenderer = true )
	{
		return IsClickEventTriggeredOnObject( gameObject, InputEvent.Down, isRenderer );
	}

	public static bool IsObjectClickedUp( GameObject gameObject, bool isRenderer = true )
	{
		return IsClickEventTriggeredOnObject( gameObject, InputEvent.Up, isRenderer );
	}

	public static bool IsObjectClicked( GameObject gameObject, bool isRenderer = true )
	{
		return IsClickEventTriggeredOnObject( gameObject, InputEvent.On, isRenderer );
	}

	private static bool IsClickEventTriggeredOnObject( GameObject gameObject, InputEvent inputEvent, bool isRenderer )
	{
		if ( Input.touchCount > 0 )
		{
			bool isInput = false;
			for ( int i = 0; i < Input.touchCount; i++ )
			{
				// isEventOn is a shared static, so it is reset for each touch before the phase
				// test.
				isEventOn = false;

				switch ( inputEvent )
				{
				case InputEvent.Down:
					isEventOn = Input.touches[ i ].phase == TouchPhase.Began;
					break;
				case InputEvent.Up:
					isEventOn = Input.touches[ i ].phase == TouchPhase.Ended || Input.touches[ i ].phase == TouchPhase.Canceled;
					break;
				case InputEvent.On:
					isEventOn = Input.touches[ i ].phase == TouchPhase.Moved || Input.touches[ i ].phase == TouchPhase.Stationary;
					break;
				// Canceled accepts the same phases as On; the difference is the inverted hit test
				// below, so it means a held or moving touch that lies outside the object.
				case InputEvent.Canceled:
					isEventOn = Input.touches[ i ].phase == TouchPhase.Moved || Input.touches[ i ].phase == TouchPhase.Stationary;
					break;
				}

				if ( inputEvent == InputEvent.Canceled ) {
					if ( isEventOn && !IsInputOnObject( gameObject, Input.touches[ i ].position, isRenderer ) )
					{
						isInput = true;
						break;
					}
				} else {
					if ( isEventOn && IsInputOnObject( gameObject, Input.touches[ i ].position, isRenderer ) )
					{
						isInput = true;
						break;
					}
				}
			}

			return isInput;
		} else {
			return false;
		}
	}



	private static bool IsInputOnObject( GameObject gameObject, Vector3 inputPosition, bool isRenderer )
	{
		// First use picks the first camera tagged "GUICamera" from Camera.allCameras, or
		// Camera.main if none has that tag, and the result stays cached.
		if ( guiCam == null ) {
			Camera[] cs = Camera.allCameras;
			foreach ( Camera c in cs ) {
				if ( c.CompareTag ( "GUICamera" ) ) {
					guiCam = c;
					break;
				}
			}
			if ( guiCam == null ) {
				guiCam = Camera.main;
			}
		}

		CrossPlatformInput.inputPosition = guiCam.ScreenToWorldPoint ( inputPosition );
		// Replacing z with the object's own z puts the point in the object's depth plane, so
		// Bounds.Contains tests only x and y against the bounds.
		CrossPlatformInput.inputPosition.z = gameObject.transform.position.z;

		if ( isRenderer ) {
			// The object must also be activeSelf; a bounds hit on a deactivated object still
			// returns false.
			return gameObject.GetComponent<Renderer>().bounds.Contains ( CrossPlatformInput.inputPosition ) && gameObject.activeSelf;
		} else {
			return gameObject.GetComponent<Collider2D>().bounds.Contains ( CrossPlatformInput.inputPosition ) && gameObject.activeSelf;
		}
	}
}
