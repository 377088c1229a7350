using UnityEngine;

/// <summary>
/// Scenes load additively in a chain: GUI (optional), audio, awards, then tracers. Each OnXLoaded
/// call starts the next load, so the chain stops wherever a callback is never made.
/// </summary>
public class SceneLoadingManager : MonoBehaviour
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(SceneLoadingManager));
	
	// Static singleton property
	private static SceneLoadingManager instance = null;
	public static SceneLoadingManager Instance { get { return instance; } }
	
	// We will launch one additional scene for each complete gui scene
	public bool loadOptimizedGUI;
	
	public string guiLow = "MainMenu_MediumLow";
	public string guiMedium = "MainMenu_MediumDensity";
	public string guiHigh = "MainMenu_HighDensity";
	public string guiLargeScreen = "MainMenu_LargeScreen";
	private string guiScene = string.Empty;
	
	public string audioScene = "MainMenu_SoundManager";
	public string awardsScene = "MainMenu_Awards";
	public string tracersScene = "MainMenu_Tracers";
	
	private float timeLoadingGUIStarted;
	private float timeLoadingSoundStarted;
	private float timeLoadingAwardsStarted;
	private float timeLoadingTracersStarted;
	
	void Awake()
	{
		log.TraceFormat("{0}.Awake()", gameObject.name);
		
       	// First we check if there are any other instances conflicting
        if (instance != null && instance != this)
        {
            // If that is the case, we destroy this instance
            Destroy(gameObject);
            return;
        }
 
       	// Here we save our singleton instance
        instance = this;
       	
       	// Furthermore we make sure that we don't destroy between scenes (this is optional)
        DontDestroyOnLoad(gameObject);
	}
	
	public void Start()
	{
		if (loadOptimizedGUI)
		{
			// Find out the correct scene to load from our generic names
			switch (QualityManager.Instance.CurrentScreenDensity)
			{
				case QualityManager.ScreenDensity.Low:
				guiScene = guiLow;
				break;
				
				case QualityManager.ScreenDensity.Normal:
				case QualityManager.ScreenDensity.Medium:
				guiScene = guiMedium;
				break;
				
				case QualityManager.ScreenDensity.High:
				guiScene = guiHigh;
				break;
				
				case QualityManager.ScreenDensity.Large:
				guiScene = guiLargeScreen;
				break;
			}
			
			// Time.time is scaled game time, so with timeScale 0 every measured loading time is 0.
			timeLoadingGUIStarted = Time.time;
			
			// and only now start the loading process
			Application.LoadLevelAdditiveAsync(guiScene);
		}
		else
		{
			// Without the optimized GUI the chain starts at audio, and timeLoadingGUIStarted stays
			// 0.
			timeLoadingSoundStarted = Time.time;
			
			// and only now start the loading process
			Application.LoadLevelAdditiveAsync(audioScene);
		}
	}

	public void OnGuiLoaded(Transform caller)
	{
		// Parenting under this DontDestroyOnLoad object keeps the loaded scene's root alive across
		// later level loads.
		caller.parent = transform;
		
		float loadingTime = Time.time - timeLoadingGUIStarted;
		log.DebugFormat("Loading time of {0} was {1}", guiScene, loadingTime);
		if (GamePreferences.Instance != null)
		{
			// For example, a start at 1.5 and a callback at 3.75 stores 2.25 under
			// "LoadingTime.Level.MainMenu_HighDensity", replacing the previous run's value.
			GamePreferences.Instance.SetFloat(string.Format("LoadingTime.Level.{0}", guiScene), loadingTime);
		}
		
		timeLoadingSoundStarted = Time.time;
		
		// We have loaded the gui - load the sound now
		Application.LoadLevelAdditiveAsync(audioScene);
	}
	
	public void OnAudioLoaded(Transform caller)
	{
		caller.parent = transform;
		
		float loadingTime = Time.time - timeLoadingSoundStarted;
		log.DebugFormat("Loading time of {0} was {1}", audioScene, loadingTime);
		if (GamePreferences.Instance != null)
		{
			GamePreferences.Instance.SetFloat(string.Format("LoadingTime.Level.{0}", audioScene), loadingTime);
		}
		
		timeLoadingAwardsStarted = Time.time;
		
		// We have loaded the sound - now lets add the award GUI
		Application.LoadLevelAdditiveAsync(awardsScene);
	}
	 
	public void OnAwardsLoaded(Transform caller)
	{
		caller.parent = transform;
		
		float loadingTime = Time.time - timeLoadingAwardsStarted;
		log.DebugFormat("Loading time of {0} was {1}", awardsScene, loadingTime);
		if (GamePreferences.Instance != null)
		{
			GamePreferences.Instance.SetFloat(string.Format("LoadingTime.Level.{0}", awardsScene), loadingTime);
		}
		
		timeLoadingTracersStarted = Time.time;
		
		// We have loaded the awards - now add the static BG effect shader facilities
		Application.LoadLevelAdditiveAsync(tracersScene);
	}
	 
	public void OnTracersLoaded(Transform caller)
	{
		caller.parent = transform;
		
		float loadingTime = Time.time - timeLoadingTracersStarted;
		log.DebugFormat("Loading time of {0} was {1}", tracersScene, loadingTime);
		if (GamePreferences.Instance != null)
		{
			GamePreferences.Instance.SetFloat(string.Format("LoadingTime.Level.{0}", tracersScene), loadingTime);
		}

		// All scenes are now loaded
	}
}
