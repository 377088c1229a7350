using UnityEngine;

/// <summary>
/// Keeps the mobile menu layout in step with the screen: whenever the device turns between
/// landscape and portrait, GUIManager gets the position state for the current orientation and
/// screen density. A Normal density uses the medium layouts.
/// </summary>
public class ScreenOrientationHandler : MonoBehaviour {

    private static readonly LoggingFacade log = new LoggingFacade(typeof(ScreenOrientationHandler));

    private static ScreenOrientationHandler instance = null;

    private bool wasPortrait;

    public static ScreenOrientationHandler Instance {
        get { return instance; }
    }

    private void Awake() {
        log.TraceFormat("{0}.Awake()", gameObject.name);

        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
        wasPortrait = IsPortrait;
    }

    /// <summary>
    /// Turning the device swaps the screen's sides, so a screen taller than wide is portrait.
    /// </summary>
    private static bool IsPortrait {
        get { return Screen.height > Screen.width; }
    }

    private void Update() {
        if (IsPortrait != wasPortrait) {
            UpdateRotation(false);
        }
    }

    /// <summary>
    /// Sets GUIManager.CurrentPositionState for the orientation and density; unless force is set,
    /// only when that state differs from the current one. Does nothing before the menu's
    /// GUIManager exists.
    /// </summary>
    public void UpdateRotation(bool force) {
        wasPortrait = IsPortrait;
        if (GUIManager.Instance == null) {
            return;
        }

        PositionManager.State newState;
        switch (QualityManager.Instance.CurrentScreenDensity) {
            case QualityManager.ScreenDensity.Low:
                newState = wasPortrait ? PositionManager.State.LowDensityPortrait : PositionManager.State.LowDensityLandscape;
                break;
            case QualityManager.ScreenDensity.High:
                newState = wasPortrait ? PositionManager.State.HighDensityPortrait : PositionManager.State.HighDensityLandscape;
                break;
            case QualityManager.ScreenDensity.Large:
                newState = wasPortrait ? PositionManager.State.LargeScreenPortrait : PositionManager.State.LargeScreenLandscape;
                break;
            default:
                newState = wasPortrait ? PositionManager.State.MediumDensityPortrait : PositionManager.State.MediumDensityLandscape;
                break;
        }

        if (force || newState != GUIManager.Instance.CurrentPositionState) {
            log.DebugFormat("{0}: switching to {1}", wasPortrait ? "Portrait" : "Landscape", newState);
            GUIManager.Instance.CurrentPositionState = newState;
        }
    }
}
