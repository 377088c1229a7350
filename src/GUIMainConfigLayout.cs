using UnityEngine;
using System.Collections;

/// <summary>
/// GUI main configuration handles all GUI-layout related issues.
/// </summary>
/// Do not add new GUIMainConfig####.cs files unless they are very essential.
public class GUIMainConfigLayout : MonoBehaviour
{

    private static readonly LoggingFacade log = new LoggingFacade(typeof(GUIMainConfigLayout));

    /// <summary>
    /// The skin used to create the gui.
    /// </summary>
    public GUISkin mySkin;

    ///<value>Toggle HUD-display</value>
    public bool disableHUD;

    ///<value>If <code>true</code> the cameras are disabled.</value>
    public bool disableCameras;

    public int myDepth = 100;

    ///<value>When <code>false</code>, the debug label is suppressed.</value>
    public bool hasDebugMode = true;

    /// <summary>
    /// Indicates whether the configuration screen should be shown.
    /// </summary>
    public bool isConfigurationScreen;

    public bool DisableHUD {
        get {
            return disableHUD;
        }
        set {
            disableHUD = value;
        }
    }

    public bool DisableCameras {
        get {
            return disableCameras;
        }
        set {
            disableCameras = value;
        }
    }

    /// <summary>
    /// Shows the config screen
    /// </summary>
    public void EnterConfiguration() {
        isConfigurationScreen = true;
    }

    public bool IsConfigurationScreen {
        get {
            return isConfigurationScreen;
        }
    }

    /// <summary>
    /// Blinking element's interval in seconds.
    /// </summary>
    public float blinkIntervalUp = 1.5f;
    /// <summary>
    /// Seconds Blink stays false each cycle; with the defaults one cycle is 1.8 s, 1.5 s on and 0.3
    /// s off.
    /// </summary>
    public float blinkIntervalDown = 0.3f;

    public float sideMargin = 20;
    public float buttonWidth = 100;
    public float addTeamButtonWidth = 20;
    public float buttonHeight = 20;
    public float sidePadding = 20;
    public float maxTeamNameWidth = 150;
    /// <summary>
    /// Width of the configuration box.
    /// </summary>
    public float smallConfigBoxWidth = 480;
    public float smallToMediumThreshold = 799;
    public float mediumConfigBoxWidth = 630;
    public float leftToRightAlignThreshold = 1200;
    public float mediumToLargeThreshold = 1550;
    public float largeConfigBoxWidth = 800;

    /// <summary>
    /// Starts equal to the smallConfigBoxWidth default until a caller sets it.
    /// </summary>
    private float configurationBoxWidth = 480;
    /// <summary>
    /// The width of the configuration box.
    /// </summary>
    /// <see cref="ConfigurationBoxWidth"/>
    public float ConfigurationBoxWidth {
        get {
            return configurationBoxWidth;
        }
        set {
            configurationBoxWidth = value;
        }
    }

    private Vector2 scrollPositionStats = Vector2.zero;
    /// <summary>
    /// The scroll position of the vertical statistics column that is scrollable.
    /// </summary>
    public Vector2 ScrollPositionStats {
        get {
            return scrollPositionStats;
        }
        set {
            scrollPositionStats = value;
        }
    }

    private bool blink = false;
    public bool Blink {
        get {
            return blink;
        }
    }

    /// <summary>
    /// Loops forever, so it must run as a coroutine; Blink only toggles while it runs and stops
    /// when the coroutine or its object is stopped.
    /// </summary>
    public IEnumerator DoBlink() {
        while (true) {
            blink = true;
            yield return new WaitForSeconds(blinkIntervalUp);
            blink = false;
            yield return new WaitForSeconds(blinkIntervalDown);
        }
    }

    private GUIMainConfigPersistence persistence;
    /// <see cref="persistence"/>
    /// Persistence access singleton.
    public GUIMainConfigPersistence Persistence {
        get {
            // Resolved lazily on first access, so GUIMainConfig.Instance must exist by then; while
            // its Persistence is null, every access repeats the lookup.
            if (persistence == null) {
                persistence = GUIMainConfig.Instance.Persistence;
            }
            return persistence;
        }
    }

    /// <summary>
    /// The x-position to start painting the buttons from.
    /// </summary>
    private float xPosButtons = 0;

    /// <summary>
    /// x-value of the current horizontal buttons box's top corner.
    /// </summary>
    public float XPosButtons {
        get {
            return xPosButtons;
        }
        set {
            xPosButtons = value;
        }
    }

    /// <summary>
    /// y-value of the current horizontal buttons box's top corner.
    /// </summary>
    private float yPosButtons = 0;

    /// <summary>
    /// y-value of the current horizontal buttons box's top corner.
    /// </summary>
    public float YPosButtons {
        get {
            return yPosButtons;
        }
        set {
            yPosButtons = value;
        }
    }

    public void Awake() { }

    /// <summary>
    /// Toggle between fullscreen and windowed mode.
    /// </summary>
    public void PaintFullScreenToggleButton(float xPosButtons, float yPosButton, float buttonWidth, float buttonHeight) {
        string btnLabelText = Screen.fullScreen ? "[F]ullscreen off" : "[F]ullscreen";
        GUIContent fullScreenBtnLabel = new GUIContent(btnLabelText, "Use this button to toggle fullscreen on and off. You may get better framerates when using fullscreen ... besides:\n\nMan, it looks so much better!");
        // OnGUI runs once per event and Input.GetKeyDown stays true for the whole frame, so the
        // KeyDown check keeps Ctrl+F from toggling twice in one frame and cancelling itself.
        if ((GUI.Button(new Rect(xPosButtons, yPosButton, buttonWidth, buttonHeight), fullScreenBtnLabel))
            || RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("f") && Event.current.type == EventType.KeyDown) {
            if (Screen.fullScreen) {
                Screen.fullScreen = false;
            } else if (QualityManager.IsWebPlayerOrWidget) {
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            } else {
                Screen.fullScreen = true;
            }
        }
    }

    public void DrawErrorLabel(string msg) {
        GUILayout.Space(5);
        // A copy, so changing the text colour does not alter the skin's shared label style.
        GUIStyle debugLabelStyle = new GUIStyle(GUI.skin.label);
        debugLabelStyle.normal.textColor = GUI.skin.FindStyle("errormsg").normal.textColor;
        GUILayout.Label(msg, debugLabelStyle);
    }

    public void DrawColorButton(PlayerData playerData, Color color, float width, string btnText) {
        // The background colour is global GUI state; it is restored at the end so later controls
        // are not tinted.
        Color origBgColor = GUI.backgroundColor;
        GUI.backgroundColor = color;
        GUIStyle colorTextField = GUI.skin.FindStyle("bgtextfield");
        // Captured before the click so that storing and the animation happen only when the colour
        // actually changes; clicking the current colour does neither.
        var origWallColor = playerData.WallColor;
        if (GUILayout.Button(btnText, colorTextField, GUILayout.Width(width))) {
            playerData.WallColor = color;
            if (!origWallColor.Equals(playerData.WallColor)) {
                log.Debug("Storing trace-wall color");
                Persistence.StoreWallColor();
                AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
            }
        }
        GUI.backgroundColor = origBgColor;
    }
}
