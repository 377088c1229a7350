/*
 * Loads a configured scene after a short delay and records how long the load took. Awake keeps the
 * object across loads and may swap levelToLoad for a variant matching the screen density. Start
 * launches LoadLevel, and OnLevelWasLoaded stores the elapsed time under a per-level preferences
 * key, then destroys the loader.
 */
using System;
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {
	
	private static readonly LoggingFacade log = new LoggingFacade(typeof(LevelLoader));
	
	[Serializable]
	public class OptimizedLevel {
		public QualityManager.ScreenDensity density = QualityManager.ScreenDensity.Normal;
		public string levelToLoad = string.Empty;
	}
	
	public bool loadAdditive;
	public string levelToLoad = "AMainMenu_Mobile";
	public OptimizedLevel[] optimizedLevelsToLoad = new OptimizedLevel[0];
	
	private float timeLoadingStarted;
	private bool isLoading;
	
	public void Awake() {
		
		DontDestroyOnLoad(gameObject);
		
		// SELECT OPTIMIZED LEVEL TO LOAD
		if (QualityManager.Instance != null && optimizedLevelsToLoad != null && optimizedLevelsToLoad.Length > 0) {
			
			QualityManager.ScreenDensity useDensity = QualityManager.Instance.CurrentScreenDensity;
			
			// The first entry with a matching density wins, and with no match the default
			// levelToLoad stays.
			foreach (OptimizedLevel l in optimizedLevelsToLoad) {
				
				if (l.density == useDensity) {
					levelToLoad = l.levelToLoad;
					break;					
					
				}
			}
		}
	}
	// Use this for initialization
	public void Start () {
		if (!loadAdditive) {
			DontDestroyOnLoad(gameObject);
		}
		
		StartCoroutine( LoadLevel() );
		
	}
	
	public IEnumerator LoadLevel() {
		// Waits two frame ends before the timer starts and the load begins.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		timeLoadingStarted = Time.time;
		isLoading = true;
		if (loadAdditive) {
			Application.LoadLevelAdditiveAsync(levelToLoad);
		} else {
			Application.LoadLevelAsync(levelToLoad);
		}
	}	
	
	public string LevelLoadTimeKey {
		// Produces, for example, "LoadingTime.Level.AMainMenu_Mobile".
		get { return string.Format("LoadingTime.Level.{0}", levelToLoad); }
	}
	
	public void OnLevelWasLoaded(int level) {
		// The flag limits the timing to loads this loader started itself.
		if (isLoading) {
			float timeNeeded = Time.time - timeLoadingStarted;
			
			log.DebugFormat("Loading time of {0}({1}) was {2}", levelToLoad, level, timeNeeded);
			
			if (GamePreferences.Instance != null) {
				GamePreferences.Instance.SetFloat( LevelLoadTimeKey, timeNeeded);	
			}
			Destroy(gameObject);
		}
	}
}
