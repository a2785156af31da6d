/*
 * Collects player input from a gamepad, on-screen touch joysticks and buttons, and screen swipes
 * into public flags and axis values that other components read. Touch input arrives through static
 * EasyJoystick, EasyButton and EasyTouch events subscribed in OnEnable, which write the private
 * moveInput and lookInput vectors or the button flags directly. Each Update reads the keyboard
 * direction buttons, polls the gamepad when it is enabled in PlayerPrefs, then copies the vectors
 * into moveX, moveY, lookX and lookY. Update finally zeroes movement near the end of warm-up, and
 * zeroes both movement and look while the level is paused.
 */
using UnityEngine;

public class InputControl : MonoBehaviour
{
	[HideInInspector]
	public bool fireHold;
	[HideInInspector]
	public bool reloadPress;
	[HideInInspector]
	public bool fireModePress;
	[HideInInspector]
	public bool jumpHold;
	[HideInInspector]
	public bool jumpPress;
	[HideInInspector]
	public bool crouchHold;
	[HideInInspector]
	public bool proneHold;
	[HideInInspector]
	public bool sprintHold;
	[HideInInspector]
	public bool zoomHold;
	[HideInInspector]
	public bool leanLeftHold;
	[HideInInspector]
	public bool leanRightHold;
	[HideInInspector]
	public bool useHold;
	[HideInInspector]
	public bool holsterPress;
	[HideInInspector]
	public bool dropPress;
	[HideInInspector]
	public bool bulletTimePress;
	[HideInInspector]
	public bool moveHold;
	[HideInInspector]
	public bool movePress;
	[HideInInspector]
	public bool throwHold;
	
	[HideInInspector]
	public bool helpPress;
	[HideInInspector]
	public bool pausePress;
	[HideInInspector]
	public bool restartHold;
	[HideInInspector]
	public bool exitHold;
	
	[HideInInspector]
	public bool selectNextPress;
	[HideInInspector]
	public bool selectPrevPress;
	
	[HideInInspector]
	public bool selectWeap1Press;
	[HideInInspector]
	public bool selectWeap2Press;
	[HideInInspector]
	public bool selectWeap3Press;
	[HideInInspector]
	public bool selectWeap4Press;
	[HideInInspector]
	public bool selectWeap5Press;
	[HideInInspector]
	public bool selectWeap6Press;
	[HideInInspector]
	public bool selectWeap7Press;
	[HideInInspector]
	public bool selectWeap8Press;
	[HideInInspector]
	public bool selectWeap9Press;
	[HideInInspector]
	public bool selectWeap0Press;
	
	[HideInInspector]
	public float mouseWheel;

	[HideInInspector]
	public bool leftHold;
	[HideInInspector]
	public bool rightHold;
	[HideInInspector]
	public bool forwardHold;
	[HideInInspector]
	public bool backHold;
	
    /// <summary>
    /// Minimum stick magnitude for the touch joysticks; smaller deflections are treated as zero in
    /// GetLookInput and GetMoveInput.
    /// </summary>
    [HideInInspector]
    public float deadzone = 0.1f;

    [HideInInspector]
    public float moveXButton;
    [HideInInspector]
    public float moveYButton;
    /// <summary>
    /// Written by both the gamepad path in Update and the touch joystick handlers, so whichever
    /// writes last in a frame wins.
    /// </summary>
    private Vector2 moveInput;
    /// <summary>
    /// Written by the gamepad, the "Look" touch joystick and screen drags; the last writer in a
    /// frame decides the value.
    /// </summary>
    private Vector2 lookInput;
    [HideInInspector]
    public float moveX;
    [HideInInspector]
    public float moveY;
    [HideInInspector]
    public float lookX;
    [HideInInspector]
    public float lookY;


    /// <summary>
    /// True while a touch that began on the right half of the screen is being tracked for looking.
    /// </summary>
    private bool canLook;


    /// <summary>
    /// Finger id of the tracked look touch, so other fingers neither steer nor end the look.
    /// </summary>
    private int fingerIndex;

    [HideInInspector]
    public bool xboxDpadLeftHold;
    [HideInInspector]
    public bool xboxDpadRightHold;
    [HideInInspector]
    public bool xboxDpadUpHold;
    [HideInInspector]
    public bool xboxDpadDownHold;

    [HideInInspector]
    public bool xboxDpadLeftPress;
    [HideInInspector]
    public bool xboxDpadRightPress;
    [HideInInspector]
    public bool xboxDpadUpPress;
    [HideInInspector]
    public bool xboxDpadDownPress;

    private bool joySupported;
    private float sensitivity;
    private int JoyFireButtonNo;
    private int JoySwitchButtonNo;
    private int JoyRepairButtonNo;
    private int JoyReloadButtonNo;
    private int JoyEscapeButtonNo;

    void Start()
    {
        // PlayerPrefs.GetFloat returns 0 for a missing key, which makes both gamepad and swipe
        // look input zero.
        sensitivity = PlayerPrefs.GetFloat("Sensitivity");
        // Gamepad polling in Update runs only when the stored value is exactly 1.
        joySupported = PlayerPrefs.GetInt("IsJoystickOn", 0) == 1 ? true : false;

        // Gamepad button numbers, counted from KeyCode.JoystickButton0; missing keys read as 0.
        JoyFireButtonNo = PlayerPrefs.GetInt("JKeyFire");
        JoySwitchButtonNo = PlayerPrefs.GetInt("JKeySwitch");
        JoyRepairButtonNo = PlayerPrefs.GetInt("JKeyRepair");
        JoyReloadButtonNo = PlayerPrefs.GetInt("JKeyReload");
        JoyEscapeButtonNo = PlayerPrefs.GetInt("JKeyEscape");
    }

    void Update()
    {
        leftHold = Input.GetButton("Left");
        rightHold = Input.GetButton("Right");
        forwardHold = Input.GetButton("Forward");
        backHold = Input.GetButton("Back");

        if(joySupported)
        {
            float moveAxisX = Input.GetAxis("Joystick Move X");
            float moveAxisY = Input.GetAxis("Joystick Move Y");
 
            // Cubing keeps the sign and softens small deflections: an axis of 0.5 gives 0.125 *
            // 1.75 = 0.219. Vector2.Lerp clamps its factor to 1, so at 60 fps the factor is about
            // 0.67 and the vector moves most of the way each frame, and below 40 fps it snaps
            // straight to the target.
            moveInput = Vector2.Lerp(moveInput, new Vector2(Mathf.Pow(moveAxisX, 3), Mathf.Pow(moveAxisY, 3)) * (1.75f), Time.deltaTime * 40);

            float lookAxisX = Input.GetAxis("Joystick Look X");
            float lookAxisY = Input.GetAxis("Joystick Look Y");

            // The Y term is halved twice, so with sensitivity 2 and both axes at 1 the target is
            // (1, 0.5).
            lookInput = Vector2.Lerp(lookInput, new Vector2(Mathf.Pow(lookAxisX, 3), Mathf.Pow(lookAxisY, 3) /2) * sensitivity /2, Time.deltaTime * 40);

            // Fire is reported only during a playing wave, whatever the button state.
            fireHold = LevelManager.instance.levelState == LevelState.PlayingWave ? Input.GetKey(KeyCode.JoystickButton0 + JoyFireButtonNo) : false;
            reloadPress = Input.GetKeyDown(KeyCode.JoystickButton0 + JoyReloadButtonNo);
            selectNextPress = Input.GetKeyDown(KeyCode.JoystickButton0 + JoySwitchButtonNo);


            if(Input.GetKeyDown(KeyCode.JoystickButton0 + JoyEscapeButtonNo))
            {
                LevelManager.instance.ToggleGame();
            }
        }


        // Adds the stick value to moveXButton, so both inputs can act at once.
        moveX = moveXButton + moveInput.x;
        moveY = moveYButton + moveInput.y;

        lookX = lookInput.x;
        lookY = lookInput.y;

        // Outside SimpleDeathmatch, movement is frozen for the last 6 seconds of warm-up.
        if (LevelManager.instance != null && LevelManager.instance.gameMode != GameMode.SimpleDeathmatch && LevelManager.instance.levelState == LevelState.WarmUp && LevelManager.instance.stateRemainingTime < 6)
        {
            moveX = 0;
            moveY = 0;
        }

        // Pausing clears look and move after all earlier steps, so nothing leaks through while
        // paused.
        if(LevelManager.instance.isPaused)
        {
            lookX = 0;
            lookY = 0;
            moveX = 0;
            moveY = 0;
        }
    }

	float AccelerateInput(float input)
	{
		return 0.25f * input * ( Mathf.Abs(input) * 4 ) * Time.smoothDeltaTime * 60;
	}

    /// <summary>
    /// Converts a rect measured from the top of the screen into Unity's bottom-origin screen space
    /// before testing. With a screen height of 1080, a rect at y 0 and height 100 becomes y 980,
    /// covering the top 100 pixels.
    /// </summary>
    public static bool IsInRect(Vector2 position, Rect rect)
    {
        rect = new Rect(rect.x, Screen.height - rect.y - rect.height, rect.width, rect.height);
        return rect.Contains(position);
    }



    /// <summary>
    /// The events are static, so a handler left subscribed after disabling would keep writing input
    /// into this component.
    /// </summary>
    void OnEnable()
    {
        // Subscription of the Events
        EasyJoystick.On_JoystickMoveStart += On_JoystickMoveStart;
        EasyJoystick.On_JoystickMove += On_JoystickMove;
        EasyJoystick.On_JoystickMoveEnd += On_JoystickMoveEnd;

        EasyButton.On_ButtonDown += On_ButtonDown;
        EasyButton.On_ButtonPress += On_ButtonPress;
        EasyButton.On_ButtonUp += On_ButtonUp;

        EasyTouch.On_TouchUp += On_TouchUp;
        EasyTouch.On_TouchStart += On_TouchStart;
        EasyTouch.On_TouchDown += On_TouchDown;
        EasyTouch.On_Cancel += On_Cancel;
    }

    void OnDisable()
    {
        // Unsubscribing
        EasyJoystick.On_JoystickMoveStart -= On_JoystickMoveStart;
        EasyJoystick.On_JoystickMove -= On_JoystickMove;
        EasyJoystick.On_JoystickMoveEnd -= On_JoystickMoveEnd;

        EasyButton.On_ButtonDown -= On_ButtonDown;
        EasyButton.On_ButtonPress -= On_ButtonPress;
        EasyButton.On_ButtonUp -= On_ButtonUp;

        EasyTouch.On_TouchUp -= On_TouchUp;
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_Cancel -= On_Cancel;
    }

    /// <summary>
    /// Repeats the removal done in OnDisable; removing a handler that is not subscribed has no
    /// effect on a delegate.
    /// </summary>
    void OnDestroy()
    {
        // Unsubscribing
        EasyJoystick.On_JoystickMoveStart -= On_JoystickMoveStart;
        EasyJoystick.On_JoystickMove -= On_JoystickMove;
        EasyJoystick.On_JoystickMoveEnd -= On_JoystickMoveEnd;

        EasyButton.On_ButtonDown -= On_ButtonDown;
        EasyButton.On_ButtonPress -= On_ButtonPress;
        EasyButton.On_ButtonUp -= On_ButtonUp;

        EasyTouch.On_TouchUp -= On_TouchUp;
        EasyTouch.On_TouchStart -= On_TouchStart;
        EasyTouch.On_TouchDown -= On_TouchDown;
        EasyTouch.On_Cancel -= On_Cancel;
    }

    /// <summary>
    /// All three joystick events send the same routing by name; any other joystick name is ignored.
    /// </summary>
    void On_JoystickMoveEnd(MovingJoystick move)
    {
        if (move.joystickName == "Look")
        {
            GetLookInput(move);
        }
        if (move.joystickName == "MoveJoystick")
        {
            GetMoveInput(move);
        }
    }

    void On_JoystickMove(MovingJoystick move)
    {
        if (move.joystickName == "Look")
        {
            GetLookInput(move);
        }
        if (move.joystickName == "MoveJoystick")
        {
            GetMoveInput(move);
        }
    }

    void On_JoystickMoveStart(MovingJoystick move)
    {
        if (move.joystickName == "Look")
        {
            GetLookInput(move);
        }
        if (move.joystickName == "MoveJoystick")
        {
            GetMoveInput(move);
        }
    }

    /// <summary>
    /// Fire is set only during a playing wave and is cleared again when the local Photon player is
    /// invulnerable.
    /// </summary>
    void On_ButtonDown(string buttonName)
    {

        if (buttonName == "PrimaryFireButton" || buttonName == "SecondaryFireButton")
        {
            fireHold = LevelManager.instance.levelState == LevelState.PlayingWave ? true : false;

            if (PlayerManager.GetInvulnerabality(PhotonNetwork.player.ID))
            {
                fireHold = false;
            }
        }

        if (buttonName == "ReloadButton")
        {
            reloadPress = true;
        }
        if (buttonName == "SwitchWeaponsButton")
        {
            selectNextPress = true;
        }
        if (buttonName == "ShopButton")
        {
            LevelManager.instance.shopManager.ToggleShop(!LevelManager.instance.shopManager.isShopOn);
        }
        
        if (buttonName == "PauseButton")
        {
            LevelManager.instance.ToggleGame();
        }
        if(buttonName == "HealthPackButton")
        {
            LevelManager.instance.UseHealthPack();
        }
        // Fast break stays on only while the button is held; On_ButtonUp turns it off.
        if(buttonName == "SkipButton")
        {
            SurvivalManager.me.ToggleFastBreak(true);
        }
    }
    /// <summary>
    /// Re-checks the wave state and invulnerability on each call, so fireHold can change while the
    /// button stays down.
    /// </summary>
    void On_ButtonPress(string buttonName)
    {
        if (buttonName == "PrimaryFireButton" || buttonName == "SecondaryFireButton")
        {
            fireHold = LevelManager.instance.levelState == LevelState.PlayingWave ? true : false;

            if (PlayerManager.GetInvulnerabality(PhotonNetwork.player.ID))
            {
                fireHold = false;
            }
        }
    }
    void On_ButtonUp(string buttonName)
    {
        if (buttonName == "PrimaryFireButton" || buttonName == "SecondaryFireButton")
        {
            fireHold = false;
        }
        if (buttonName == "ReloadButton")
        {
            reloadPress = false;
        }
        if (buttonName == "SwitchWeaponsButton")
        {
            selectNextPress = false;
        }

        if(buttonName == "SkipButton")
        {
            SurvivalManager.me.ToggleFastBreak(false);
        }
    }

    /// <summary>
    /// Lifting any finger clears the button flags, but look stops only when the tracked look finger
    /// lifts.
    /// </summary>
    void On_TouchUp(Gesture g)
    {
        fireHold = false;
        reloadPress = false;
        selectNextPress = false;
        if (canLook && g.fingerIndex == fingerIndex)
        {
            lookInput = Vector2.zero;
            canLook = false;
        }
    }

    void On_TouchStart(Gesture g)
    {
        // Integer division splits the screen, so a width of 1920 gives the right-hand rect x 960,
        // width 960.
        if (g.IsInRect(new Rect(Screen.width / 2, 0, Screen.width / 2, Screen.height), true))
        {
            canLook = true;
            fingerIndex = g.fingerIndex;
        }
    }

    void On_TouchDown(Gesture g)
    {
        if (canLook)
        {
            if (g.fingerIndex == fingerIndex)
            {
                // Scales the drag by screen width so swipes feel the same at any resolution. A
                // 19.2 pixel drag on a 1920-wide screen at 60 fps with sensitivity 1 gives 0.01 *
                // (1/60) * 12000 = 2.
                lookInput = g.deltaPosition / Screen.width * Time.deltaTime * 10 * 1200  * sensitivity;
            }
        }
        else
        {
            // Touches from other fingers while look is active fall past both branches and leave
            // lookInput unchanged.
            lookInput = Vector2.zero;
        }
    }

    /// <summary>
    /// A cancelled touch clears the same button flags as a lifted one, but it leaves look tracking
    /// as it is.
    /// </summary>
    void On_Cancel(Gesture g)
    {
        fireHold = false;
        reloadPress = false;
        selectNextPress = false;
    }

    void GetLookInput(MovingJoystick move)
    {
        lookInput = move.joystickAxis;
        if (lookInput.magnitude < deadzone)
        {
            lookInput = Vector2.zero;
        }
    }

    void GetMoveInput(MovingJoystick move)
    {
        // The 1.75 scale is applied before the deadzone test, so raw deflections below about 0.057
        // (0.1 / 1.75) are dropped.
        moveInput = move.joystickAxis * (1.75f);
        if (moveInput.magnitude < deadzone)
        {
            moveInput = Vector2.zero;
        }
    }
}
