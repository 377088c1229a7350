using UnityEngine;

/// <summary>
/// Measures the frame rate and, unless auto adaption is disabled, steps the quality level down
/// when the frames of an adaption interval averaged below minAcceptableFPS and up when they
/// averaged above maxAcceptableFPS. It also tells the screen density and which material set to
/// use, and keeps the effect switches in the game preferences.
/// </summary>
[AddComponentMenu("ValnoLor/Quality Manager/Quality Manager")]
public class QualityManager : MonoBehaviour {

    private static readonly LoggingFacade log = new LoggingFacade(typeof(QualityManager));

    private static QualityManager instance = null;

    /// <summary>
    /// Normal means the density is unknown (the screen reports no dpi).
    /// </summary>
    public enum ScreenDensity {
        Normal,
        Low,
        Medium,
        High,
        Large
    }

    /// <summary>
    /// The material sets of power-ups and apples, best first.
    /// </summary>
    public enum MaterialType {
        HiResLit,
        HiResUnlit,
        LoResUnlit
    }

    /// <summary>
    /// Seconds between two frame rate samples (CurrentFPS, MinFPS, MaxFPS).
    /// </summary>
    public float updateInterval = 0.5f;
    /// <summary>
    /// Seconds of frames averaged before the quality level may change again.
    /// </summary>
    public float adaptionInterval = 5f;
    public float minAcceptableFPS = 20f;
    public float maxAcceptableFPS = 60f;
    public QualityLevel minAutoQuality = QualityLevel.Fastest;
    public QualityLevel maxAutoQuality = QualityLevel.Fantastic;

    public QualityLevel selfExplosionMinBlurQuality = QualityLevel.Good;
    public QualityLevel opponentExplosionMinQuality = QualityLevel.Good;
    public QualityLevel opponentExplosionMinBlurQuality = QualityLevel.Beautiful;

    /// <summary>
    /// Lowest quality levels for the lit and the unlit high resolution materials.
    /// </summary>
    public QualityLevel hiResLitMinQuality = QualityLevel.Good;
    public QualityLevel hiResUnlitMinQuality = QualityLevel.Simple;

    /// <summary>
    /// A screen whose short side is at least this many inches is a large screen; below that the
    /// pixels of the short side decide between low, medium and high density.
    /// </summary>
    public float largeScreenMinInches = 4.5f;
    public int mediumDensityMinPixels = 480;
    public int highDensityMinPixels = 640;

    private float currentFPS;
    private float minFPS;
    private float maxFPS;
    private float avgFPS;

    private int samples;
    private int framesSample;
    private float sampleStart;
    private int framesTotal;
    private float totalStart;
    private int framesAdaption;
    private float adaptionStart;

    public static QualityManager Instance {
        get { return instance; }
    }

    public static bool IsWebPlayer {
        get {
            return Application.platform == RuntimePlatform.WindowsWebPlayer
                || Application.platform == RuntimePlatform.OSXWebPlayer;
        }
    }

    /// <summary>
    /// True in the browser and in the Mac dashboard widget.
    /// </summary>
    public static bool IsWebPlayerOrWidget {
        get {
            return IsWebPlayer || Application.platform == RuntimePlatform.OSXDashboardPlayer;
        }
    }

    public ScreenDensity CurrentScreenDensity {
        get {
            if (Screen.dpi <= 0) {
                return ScreenDensity.Normal;
            }
            int shortSide = Mathf.Min(Screen.width, Screen.height);
            if (shortSide / Screen.dpi >= largeScreenMinInches) {
                return ScreenDensity.Large;
            }
            if (shortSide >= highDensityMinPixels) {
                return ScreenDensity.High;
            }
            if (shortSide >= mediumDensityMinPixels) {
                return ScreenDensity.Medium;
            }
            return ScreenDensity.Low;
        }
    }

    /// <summary>
    /// The material set for the current quality level.
    /// </summary>
    public MaterialType UseMaterialType {
        get {
            if (QualitySettings.currentLevel >= hiResLitMinQuality) {
                return MaterialType.HiResLit;
            }
            if (QualitySettings.currentLevel >= hiResUnlitMinQuality) {
                return MaterialType.HiResUnlit;
            }
            return MaterialType.LoResUnlit;
        }
    }

    /// <summary>
    /// Frames per second of the last sample.
    /// </summary>
    public float CurrentFPS {
        get { return currentFPS; }
    }

    /// <summary>
    /// Frames per second since the last ResetMinMax; 0 before the first sample.
    /// </summary>
    public float AvgFPS {
        get { return avgFPS; }
    }

    /// <summary>
    /// The lowest sample since the last ResetMinMax; 0 before the first one.
    /// </summary>
    public float MinFPS {
        get { return minFPS; }
    }

    /// <summary>
    /// The highest sample since the last ResetMinMax; 0 before the first one.
    /// </summary>
    public float MaxFPS {
        get { return maxFPS; }
    }

    public string PerformanceString {
        get {
            return string.Format("{0} FPS (avg {1}, min {2}, max {3}) | Quality: {4}",
                                 currentFPS.ToString("000"), avgFPS.ToString("000"),
                                 minFPS.ToString("000"), maxFPS.ToString("000"),
                                 QualitySettings.currentLevel);
        }
    }

    public bool DisableAutoAdaption {
        get { return GetSwitch("DisableAutoAdaption", false); }
        set { GamePreferences.Instance.SetBool("DisableAutoAdaption", value); }
    }

    public bool DisableAllImageEffects {
        get { return GetSwitch("DisableAllImageEffects", false); }
        set { GamePreferences.Instance.SetBool("DisableAllImageEffects", value); }
    }

    /// <summary>
    /// Effects of opponents' explosions; off by default.
    /// </summary>
    public bool DisableExplosionEffects {
        get { return GetSwitch("DisableExplosionEffects", true); }
        set { GamePreferences.Instance.SetBool("DisableExplosionEffects", value); }
    }

    /// <summary>
    /// Effects of the player's own explosion; off by default.
    /// </summary>
    public bool DisableSelfExplosionEffects {
        get { return GetSwitch("DisableSelfExplosionEffects", true); }
        set { GamePreferences.Instance.SetBool("DisableSelfExplosionEffects", value); }
    }

    public QualityLevel SelfExplosionMinBlurQuality {
        get { return selfExplosionMinBlurQuality; }
    }

    public QualityLevel OpponentExplosionMinQuality {
        get { return opponentExplosionMinQuality; }
    }

    public QualityLevel OpponentExplosionMinBlurQuality {
        get { return opponentExplosionMinBlurQuality; }
    }

    private void Awake() {
        log.TraceFormat("{0}.Awake()", gameObject.name);

        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        ResetMinMax();
        framesAdaption = 0;
        adaptionStart = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Starts new measurements of the minimum, maximum and average.
    /// </summary>
    public void ResetMinMax() {
        minFPS = 0;
        maxFPS = 0;
        samples = 0;
        avgFPS = 0;
        framesSample = 0;
        framesTotal = 0;
        sampleStart = Time.realtimeSinceStartup;
        totalStart = sampleStart;
    }

    /// <summary>
    /// Counts frames against real time, so time scaling does not change the rate.
    /// </summary>
    private void Update() {
        float now = Time.realtimeSinceStartup;
        framesSample++;
        framesTotal++;
        framesAdaption++;

        if (now - sampleStart >= updateInterval) {
            currentFPS = framesSample / (now - sampleStart);
            minFPS = samples == 0 ? currentFPS : Mathf.Min(minFPS, currentFPS);
            samples++;
            maxFPS = Mathf.Max(maxFPS, currentFPS);
            avgFPS = framesTotal / (now - totalStart);
            framesSample = 0;
            sampleStart = now;
        }

        if (now - adaptionStart >= adaptionInterval) {
            float adaptionFPS = framesAdaption / (now - adaptionStart);
            if (!DisableAutoAdaption) {
                AdaptQuality(adaptionFPS);
            }
            framesAdaption = 0;
            adaptionStart = now;
        }
    }

    private void AdaptQuality(float fps) {
        QualityLevel level = QualitySettings.currentLevel;
        if (fps < minAcceptableFPS && level > minAutoQuality) {
            QualitySettings.DecreaseLevel();
            log.InfoFormat("{0} FPS: quality lowered from {1} to {2}", fps, level, QualitySettings.currentLevel);
            ResetMinMax();
        } else if (fps > maxAcceptableFPS && level < maxAutoQuality) {
            QualitySettings.IncreaseLevel();
            log.InfoFormat("{0} FPS: quality raised from {1} to {2}", fps, level, QualitySettings.currentLevel);
            ResetMinMax();
        }
    }

    /// <summary>
    /// Without game preferences the default applies.
    /// </summary>
    private static bool GetSwitch(string key, bool defVal) {
        if (GamePreferences.Instance == null) {
            return defVal;
        }
        return GamePreferences.Instance.GetBool(key, defVal);
    }
}
