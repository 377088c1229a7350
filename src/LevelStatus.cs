/*
 * Per-scene level descriptor. On Awake it registers itself in static lookups keyed by LevelData
 * and by file name. It also exposes the scene's references and hands out wall colors and team
 * names round-robin. Unless isInstantPlay is set, Start sends the game to the startup scene when
 * no NetworkManager exists, reports to GUIMainConfig that play has started, and plays the spawn
 * background sound.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(NetworkView))]
public class LevelStatus : MonoBehaviour {

	private static readonly LoggingFacade log = new LoggingFacade(typeof(LevelStatus));
	
	/// <summary>
	/// Static maps outlive scene loads; a later registration with the same key replaces the earlier
	/// one.
	/// </summary>
	static private Dictionary<string,LevelStatus> levelByName = new Dictionary<string,LevelStatus>();
	static private Dictionary<LevelData, LevelStatus> levelByData = new Dictionary<LevelData, LevelStatus>();
	
	public LevelData levelData;
	public LevelAIOpponents aiOpponents;
	public CameraManager cameraManager;	
	public CameraManager CameraManager { get { return cameraManager; }}
	
	/// <summary>
	/// Returns null rather than throwing when the name is unknown.
	/// </summary>
	public static LevelStatus GetLevelByName(string levelName) {
		if (! levelByName.ContainsKey(levelName)) {
			return null;
		}
		return levelByName[levelName];
	}
	
	public static List<string> GetLevelNames() {
		// Returns a copy, so the caller can change it without affecting the registry.
		return new List<string>(levelByName.Keys);
	}

	public static LevelStatus GetLevelByData(LevelData levelData) {
		if (! levelByData.ContainsKey(levelData)) {
			return null;
		}
		return levelByData[levelData];
	}
	
	public bool isInstantPlay;
	public GUIMainConfig GUIMainConfiguration;
	public AudioSource soundTrack;
	
	public AudioSource spawnBackgroundSound;
	
	public Transform [] teamSpawnPoints;
	public Transform teamRoot;
	public Transform wallRoot;
	public PowerUp [] powerUps;
	public NetworkView [] genericNetworkViews;
	
	public Transform [] teamPrefabs;
	
	public int colorPointer;
	public int teamNamePointer;
	
	public TimeTriggeredAnimationController[] timedAnimations;
	
	public bool isTestLevel;
	public float maxTimePerSession = 180;
	public float spawnTimeCycle = 0.6f;
	public float pauseAfterTeamSpawn = 0.8f;
	public float waitSecondsAfterGameOver = 2;
	
	public Color[] wallColors = new Color[] { 
		new Color(1.0f, 0.0f, 0.0f, 1.0f),
		new Color(0.0f, 1.0f, 0.0f, 1.0f),
		new Color(0.3f, 0.3f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 0.0f, 1.0f),
		new Color(0.0f, 1.0f, 1.0f, 1.0f),
		new Color(1.0f, 0.0f, 1.0f, 1.0f),
		new Color(0.7f, 0.3f, 0.3f, 1.0f),
		new Color(0.3f, 0.7f, 0.3f, 1.0f),
		new Color(0.6f, 0.6f, 1.0f, 1.0f),
		new Color(0.7f, 0.7f, 0.3f, 1.0f),
		new Color(0.3f, 0.7f, 0.7f, 1.0f),
		new Color(0.7f, 0.3f, 0.7f, 1.0f)
	};
				
	public AudioSource SoundTrack { get { return soundTrack; } }
	public AudioSource SpawnBackgroundSound { get { return spawnBackgroundSound; } }
	
	public string [] teamNames = new string [] {"Good guys","Bad Guys","Others","Homes"};
	
	/// <summary>
	/// Returns the color at the pointer, then advances it and wraps to 0; with 12 colors, pointer
	/// 11 returns the last color and resets. A pointer already out of range would throw.
	/// </summary>
	public Color PullWallColor() {
		Color useColor = wallColors[colorPointer++];
		
		if (colorPointer >= wallColors.Length) {
			colorPointer = 0;
		}
		
		return useColor;
	}
	
	public string PullTeamName() {
		// Same round-robin scheme as PullWallColor, over teamNames.
		string teamName = teamNames[teamNamePointer++];

		if (teamNamePointer >= teamNames.Length) {
			teamNamePointer = 0;
		}
		
		return teamName;
	}

	private void Awake() {
		// Initial scene load -> register.
		log.DebugFormat("Registering level {0}", levelData);
		// Indexer assignment overwrites any earlier entry under the same key.
		levelByData[levelData] = this;
		levelByName[levelData.fileName] = this;
	}
	
	List<GameGroupData> gameGroups = new List<GameGroupData>();
	
	public void AddGameGroup(GameGroupData gameGroup) {
		gameGroups.Add(gameGroup);
	}
	public void RemoveGameGroup(GameGroupData gameGroup) {
		// List.Remove drops only the first matching entry, while Add accepts duplicates.
		gameGroups.Remove(gameGroup);
	}
	
	private  void Start() {
		if (isInstantPlay) {
			return;
		}
		if (NetworkManager.Instance == null) {
			// The scene switch happens after this frame, so the lines below still run.
			Application.LoadLevel("AStartup");
		}
		
		GUIMainConfig.Instance.StartPlayDone();
		// Play background sound:
		SoundManager.Instance.PlayEffect( SpawnBackgroundSound );	
		
		// Falls back to the singleton when no configuration was assigned in the inspector.
		if (GUIMainConfiguration == null) {
			GUIMainConfiguration = GUIMainConfig.Instance;
		}
	}
}
