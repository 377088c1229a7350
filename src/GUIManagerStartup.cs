/*
 * Drives the startup screen: it shows welcome text, records start statistics in GamePreferences,
 * and fills a loading bar by elapsed time over the previous level load time. Start stores the
 * start time and reads the saved load time before optionally wiping all preferences. Localize then
 * reads and updates the start keys, and Update refreshes the bar every frame.
 */
using System;

using UnityEngine;

public class GUIManagerStartup : MonoBehaviour
{
    private static readonly LoggingFacade log = new LoggingFacade(typeof(GUIManagerStartup));
    public const string PREF_IS_FIRST_START = "IsFirstStart";
    public const string PREF_FIRST_START_DATE = "FirstStartDate";
    public const string PREF_START_COUNT = "StartCount";
    public const string PREF_LAST_START_DATE = "LastStartDate";

    public bool initializeGamePrefs;

    public SpriteText welcomeTitle;
    public SpriteText welcomeText;
    public UIProgressBar progressLevelLoading;

    public LevelLoader levelLoader;

    private float startTime;
    private float lastLoadTime;

    public void Awake()
    {
        log.TraceFormat("{0}.Awake()", this.gameObject.name);
    }

    public void Start()
    {
        startTime = Time.time;
        // Read before DeleteAll below, so wiping preferences does not change this run's estimate;
        // 5 seconds is used when no time is stored.
        this.lastLoadTime = GamePreferences.Instance.GetFloat(this.levelLoader.LevelLoadTimeKey, 5f);

        if (this.initializeGamePrefs)
        {
            GUIManagerStartup.log.Warn("Initializing GamePrefs - hope that's really what you wanted!");
            // Runs before Localize, so a wiped store makes Localize take the first-start branch.
            GamePreferences.Instance.DeleteAll();
        }

        this.Localize();

        if(Screen.width > Screen.height)
        {
            this.welcomeTitle.maxWidth = 280;
            this.welcomeText.maxWidth = 250;
        }
        else
        {
            this.welcomeTitle.maxWidth = 160;
            this.welcomeText.maxWidth = 110;
        }
    }

    public void Update()
    {
        // Example: 2.5 s after Start with a saved load time of 5 s gives 0.5. The value is not
        // clamped here and keeps growing past 1 once the estimate is exceeded.
        float progress = (Time.time - startTime) / this.lastLoadTime;
        this.progressLevelLoading.Value = progress;
    }

    public void Localize()
    {
        
	    if(	GamePreferences.Instance.GetBool(PREF_IS_FIRST_START, true) ) 
	    {
            this.welcomeTitle.Text = this.GetText("Startup.WelcomeTitle.First");
            this.welcomeText.Text = this.GetText("Startup.WelcomeText.First") + string.Format(" {0:dd.MM.yyyy HH:mm}", DateTime.Now);

		    GamePreferences.Instance.SetDateTime(PREF_FIRST_START_DATE, DateTime.Now);
		    GamePreferences.Instance.SetBool(PREF_IS_FIRST_START, false);
	    } 
	    else 
	    {
		    DateTime firstStartDate = GamePreferences.Instance.GetDateTime(PREF_FIRST_START_DATE, DateTime.MinValue);
		    DateTime lastStartDate = GamePreferences.Instance.GetDateTime(PREF_LAST_START_DATE, DateTime.MinValue);
		    int startCount = GamePreferences.Instance.GetInt(PREF_START_COUNT, 0);

            this.welcomeTitle.Text = this.GetText("Startup.WelcomeTitle.First");
            this.welcomeText.Text = string.Format("First date: {0:dd.MM.yyyy HH:mm}, Last date: {1:dd.MM.yyyy HH:mm}, Start Count: {2}", firstStartDate, lastStartDate, startCount);
        }

		// Runs on every start, after the else branch has read the old values, so the third start
		// shows a count of 2 and then stores 3.
		GamePreferences.Instance.SetInt(PREF_START_COUNT, GamePreferences.Instance.GetInt(PREF_START_COUNT, 0)+1);
		GamePreferences.Instance.SetDateTime(PREF_LAST_START_DATE, DateTime.Now);
    }

    private string GetText(string key, params object[] args)
    {
        return Localizer.Instance.GetText(key, args);
    }
}
