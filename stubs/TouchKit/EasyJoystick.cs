// Stand-in for the touch kit's EasyJoystick and MovingJoystick: joystick events, raised by the host with
// EasyJoystick.Move / Release.
using UnityEngine;

public class MovingJoystick
{
	public string joystickName;
	public Vector2 joystickAxis;
}

public class EasyJoystick : MonoBehaviour
{
	public delegate void JoystickMoveStartHandler(MovingJoystick move);
	public delegate void JoystickMoveHandler(MovingJoystick move);
	public delegate void JoystickMoveEndHandler(MovingJoystick move);

	public static event JoystickMoveStartHandler On_JoystickMoveStart;
	public static event JoystickMoveHandler On_JoystickMove;
	public static event JoystickMoveEndHandler On_JoystickMoveEnd;

	// Host side: MoveStart, then Move, with that axis.
	public static void Move(string joystickName, Vector2 axis)
	{
		MovingJoystick move = new MovingJoystick { joystickName = joystickName, joystickAxis = axis };
		if (On_JoystickMoveStart != null) On_JoystickMoveStart(move);
		if (On_JoystickMove != null) On_JoystickMove(move);
	}

	// Host side: MoveEnd with a zero axis.
	public static void Release(string joystickName)
	{
		if (On_JoystickMoveEnd != null) On_JoystickMoveEnd(new MovingJoystick { joystickName = joystickName, joystickAxis = Vector2.zero });
	}
}
