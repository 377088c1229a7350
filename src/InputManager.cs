using UnityEngine;

/// <summary>
/// Turns the riding keys into one pending tap that MoveCycleDigitally reads and clears each frame.
/// Turns: left and right arrow (A and D as well when wasdMouse is set), keypad 4 and 6. Up and down
/// (while jumping): up and down arrow, keypad 8 and 2. Tilts (while jumping): keypad 7 and 9, or
/// Shift with the left and right arrow on a keyboard without keypad. Strafes: held comma and period,
/// or keypad 1 and 3; a strafe starts with the key going down and stops with it coming up.
/// </summary>
public class InputManager : MonoBehaviour {

    private static readonly LoggingFacade log = new LoggingFacade(typeof(InputManager));

    private static InputManager instance = null;

    /// <summary>
    /// With WASD and mouse, A and D turn and the mouse drives the camera.
    /// </summary>
    public bool wasdMouse = false;

    private MoveCycleDigitally.Direction lastTurnTap = MoveCycleDigitally.Direction.None;
    private bool keypadAvailable = false;

    public static InputManager Instance {
        get { return instance; }
    }

    /// <summary>
    /// The latest tap since the last ClearTurnTaps; None when there was none.
    /// </summary>
    public MoveCycleDigitally.Direction LastTurnTap {
        get { return lastTurnTap; }
    }

    /// <summary>
    /// True once a keypad key has been used, so the keyboard has a keypad for the tilts and Shift
    /// with an arrow stays a plain turn.
    /// </summary>
    public bool KeypadAvailable {
        get { return keypadAvailable; }
    }

    public bool WasdMouse {
        get { return wasdMouse; }
        set { wasdMouse = value; }
    }

    private void Awake() {
        log.TraceFormat("{0}.Awake()", gameObject.name);

        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ClearTurnTaps() {
        lastTurnTap = MoveCycleDigitally.Direction.None;
    }

    /// <summary>
    /// Only sets a tap when a key goes down or up, so a tap of a frame stays until it is read.
    /// </summary>
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Keypad1) || Input.GetKeyDown(KeyCode.Keypad2) || Input.GetKeyDown(KeyCode.Keypad3)
            || Input.GetKeyDown(KeyCode.Keypad4) || Input.GetKeyDown(KeyCode.Keypad6) || Input.GetKeyDown(KeyCode.Keypad7)
            || Input.GetKeyDown(KeyCode.Keypad8) || Input.GetKeyDown(KeyCode.Keypad9)) {
            keypadAvailable = true;
        }

        bool shiftTilt = RenraVelInputManager.InputShiftKey && !keypadAvailable;

        if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            lastTurnTap = shiftTilt ? MoveCycleDigitally.Direction.TiltLeft : MoveCycleDigitally.Direction.Left;
        }
        if (Input.GetKeyDown(KeyCode.RightArrow)) {
            lastTurnTap = shiftTilt ? MoveCycleDigitally.Direction.TiltRight : MoveCycleDigitally.Direction.Right;
        }
        if (Input.GetKeyDown(KeyCode.Keypad4) || (wasdMouse && Input.GetKeyDown(KeyCode.A))) {
            lastTurnTap = MoveCycleDigitally.Direction.Left;
        }
        if (Input.GetKeyDown(KeyCode.Keypad6) || (wasdMouse && Input.GetKeyDown(KeyCode.D))) {
            lastTurnTap = MoveCycleDigitally.Direction.Right;
        }
        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Keypad8)) {
            lastTurnTap = MoveCycleDigitally.Direction.Up;
        }
        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.Keypad2)) {
            lastTurnTap = MoveCycleDigitally.Direction.Down;
        }
        if (Input.GetKeyDown(KeyCode.Keypad7)) {
            lastTurnTap = MoveCycleDigitally.Direction.TiltLeft;
        }
        if (Input.GetKeyDown(KeyCode.Keypad9)) {
            lastTurnTap = MoveCycleDigitally.Direction.TiltRight;
        }
        if (Input.GetKeyDown(KeyCode.Comma) || Input.GetKeyDown(KeyCode.Keypad1)) {
            lastTurnTap = MoveCycleDigitally.Direction.StrafeLeftStart;
        }
        if (Input.GetKeyUp(KeyCode.Comma) || Input.GetKeyUp(KeyCode.Keypad1)) {
            lastTurnTap = MoveCycleDigitally.Direction.StrafeLeftStop;
        }
        if (Input.GetKeyDown(KeyCode.Period) || Input.GetKeyDown(KeyCode.Keypad3)) {
            lastTurnTap = MoveCycleDigitally.Direction.StrafeRightStart;
        }
        if (Input.GetKeyUp(KeyCode.Period) || Input.GetKeyUp(KeyCode.Keypad3)) {
            lastTurnTap = MoveCycleDigitally.Direction.StrafeRightStop;
        }
    }
}
