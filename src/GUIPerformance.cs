/*
 * Keeps one persistent performance component that draws a one-line status HUD and a draggable
 * stats window, collects server FPS, transit time and ping from server RPCs, and periodically
 * posts local FPS figures to the backend together with context labels for level, spawn sequence,
 * smoke and explosions. Posting and resetting are coordinated through sendLocalStatsImmediately:
 * ResetMinMax raises it, the posting loop ends its wait early, posts what it has gathered and
 * clears the flag in its next round, and every context setter and delayed reset waits for that
 * clearing before touching state. That way each posted interval carries the labels it was measured
 * under.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(NetworkView))]
public class GUIPerformance : ResizableWindow
{
	static readonly LoggingFacade log = new LoggingFacade(typeof(GUIPerformance));
	public bool showPerformance = true;
	public bool showHUDStats = true;
	
	public float updateClientsInterval = 1;
	/// <summary>
	/// Seconds between routine posts in SendServerLocalStats; a raised request flag cuts the
	/// interval short.
	/// </summary>
	public float updateServerInterval = 30;
	public float logInterval = 300;
	public GUISkin skin;
	
	float currentServerFPS;
	float maxServerFPS;
	/// <summary>
	/// 999 and 0 are starting values that the first RPC replaces through Min and Max;
	/// ResetMinMaxDelayed restores them.
	/// </summary>
	float minServerFPS = 999;
	double serverTransitTime;
	float maxServerTransitTime = 0;
	float minServerTransitTime = 999;
	int maxPing;
	int minPing = 999;

    GUILayoutOption nameWidth;
    GUILayoutOption dataWidth;
	GUIStyle right;
	
	/// <summary>
	/// True means a post of the current interval is wanted now. ResetMinMax sets it on clients, the
	/// posting loop clears it at the top of each round, and the coroutines below spin on it.
	/// </summary>
	private bool sendLocalStatsImmediately;
	
	private string levelName = null;
	/// <summary>
	/// Context labels sent with each post; they are written only after any pending post has gone
	/// out.
	/// </summary>
	private bool  isSpawnSequence = false;
	private bool  hasSmokeActivated = false;
	private bool  isSelfExplosion = false;
	/// <summary>
	/// Peak number of explosions running at once during the interval, next to the running count.
	/// </summary>
	private int   maxExplosionCount = 0;
	private int   explosionCount = 0;
	
	private static GUIPerformance instance = null;
	public float ServerFPS {
		get {
			return currentServerFPS;
		}
	}
	public static GUIPerformance Instance {
		get {
			return instance;
		}
	}
	
	private void Awake () {
		// In case we already have an instance, discard this one completely and do not process further.
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		
		// At this point we have an instance



		DontDestroyOnLoad(gameObject);

		Initialize();
	}
	
	private void Start () {
		base.Start();
		InitLastScreenSize();
		doResizeOnScreenResize = false;
		// A standalone server never posts local stats, and ResetMinMax never raises the flag
		// there, so every wait on the flag passes at once.
		if (!NetworkManager.Instance.IsStandaloneServer)
		{
			StartCoroutine(SendServerLocalStats());
		}
	}
	
	private void Update () {
 	}
	
	
	void OnGUI() {
		
		GUI.skin = skin;
		
		if (showHUDStats)
		{
			if (NetworkManager.Instance.IsNetworkActive)
			{
				// Placeholders follow argument order, not reading order: {6} is the security
				// level, {2} local FPS, {4} ping and {5} server FPS.
				GUI.Label(new Rect(5, Screen.height - 20, 600, 30),
					string.Format("[ONLINE ({6})]   {0}x{1} | Quality: {3} | {2:00} FPS   [Ping: {4:0}ms, ServerFPS: {5:000}]",
							Screen.width, 
							Screen.height,
							QualityManager.Instance.CurrentFPS,
							QualitySettings.currentLevel.ToString(),
							Network.GetLastPing(networkView.owner),
							GUIPerformance.Instance.ServerFPS,
							GameManager.Instance.PlayerSelfData.SecurityLevel));			
			}
			else
			{
				string sNetworkInfo = string.Empty;
				
				sNetworkInfo = string.Format("[OFFLINE ({0})]   ", (GameManager.Instance.PlayerSelfData.SecurityLevel) );

				GUI.Label(new Rect(5, Screen.height - 20, 600, 30),
					string.Format("{4}{0}x{1} | Quality: {3} | {2} FPS", 
							Screen.width, 
							Screen.height,
							QualityManager.Instance.CurrentFPS.ToString("000"),
							QualitySettings.currentLevel.ToString(),
							sNetworkInfo));
			}
		}
		if (showPerformance)
		{
			if (!NetworkManager.Instance.IsStandaloneServer || NetworkManager.Instance.isServerWithCamera)
			{
				// Built once, on the first pass: the name column is as wide as the longest label
				// text, and the data column as wide as a sample time string.
				if (nameWidth == null) {
					Vector2 sz =  GUI.skin.label.CalcSize(new GUIContent("Server transit time:"));
					nameWidth = GUILayout.Width(sz.x);
					
					sz =  GUI.skin.label.CalcSize(new GUIContent("8:88:88"));
					dataWidth = GUILayout.Width(sz.x);
					right = new GUIStyle(GUI.skin.label);
					right.alignment = TextAnchor.MiddleRight;
				}
				
				// A zero width means the rect was never set; GUILayout.Window then grows it from
				// this small start to fit the content.
				if (window.width == 0) // Initial window size
				{	
					window = new Rect(10, 10, 50, 30);
				}
				
				// When minimized the fixed rect is drawn without layout and left unchanged; when
				// expanded the rect returned by the layout window is stored so the size follows
				// the content.
				if (Minimized)
				{
					GUI.Window(myHint, window, PerformanceWindow, "Performance", Minimized ? GUI.skin.button : GUI.skin.window);
				}
				else
				{
					window = GUILayout.Window (myHint, window, PerformanceWindow, "Performance", Minimized ? GUI.skin.button : GUI.skin.window);
				}
			}
		}
	}
	
	public void PerformanceWindow(int id)
	{
		GUI.depth = myDepth;
		
		if (!Minimized)
		{					
			GUILayout.BeginVertical();

			GUILayout.Label("Use 'ctrl+0' (zero) key to toggle this!");
			GUILayout.Space(6);

			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Format("Game time:"), nameWidth);
			
			GUILayout.Label(string.Format("{0}", RenraVelUnityUtils.FormatFloatTime(Time.realtimeSinceStartup)), right, dataWidth);
			GUILayout.EndHorizontal();			
			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Format("Level time:"), nameWidth);
			GUILayout.Label(string.Format("{0}", RenraVelUnityUtils.FormatFloatTime(Time.timeSinceLevelLoad)), right, dataWidth);
			GUILayout.EndHorizontal();					
				
			GUILayout.Space(4);
			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Format("Local FPS:"), nameWidth);
			GUILayout.Label(string.Format("{0}", QualityManager.Instance.CurrentFPS.ToString("000")), right, dataWidth);
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Format("Local Avg FPS:"), nameWidth);
			GUILayout.Label(string.Format("{0}", QualityManager.Instance.AvgFPS.ToString("000")), right, dataWidth);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Format("Local Min-FPS:"), nameWidth);		
			GUILayout.Label(string.Format("{0}", QualityManager.Instance.MinFPS.ToString("000")), right, dataWidth);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Format("Local Max-FPS:"), nameWidth);		
			GUILayout.Label(string.Format("{0}", QualityManager.Instance.MaxFPS.ToString("000")), right, dataWidth);
			GUILayout.EndHorizontal();
						
			// Server and ping rows are shown only for a networked client; their values come from
			// RPCUpdateServerFPS.
			if (NetworkManager.Instance.IsNetworkActive && !NetworkManager.Instance.IsStandaloneServer)
			{
				GUILayout.Space(4);
				GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("Server FPS:"), nameWidth);
				GUILayout.Label(string.Format("{0}", currentServerFPS.ToString("000")), right, dataWidth);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("Server Min-FPS:"), nameWidth);
				GUILayout.Label(string.Format("{0}", minServerFPS.ToString("000")), right, dataWidth);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("Server Max-FPS:"), nameWidth);		
				GUILayout.Label(string.Format("{0}", maxServerFPS.ToString("000")), right, dataWidth);
				GUILayout.EndHorizontal();		
				GUILayout.Space(4);
				GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("Server transit time:"), nameWidth);
				GUILayout.Label(string.Format("{0}ms", serverTransitTime.ToString("0")), right, dataWidth);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("Server transit min:"), nameWidth);
				GUILayout.Label(string.Format("{0}ms", minServerTransitTime.ToString("0")), right, dataWidth);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("Server transit max:"), nameWidth);
				GUILayout.Label(string.Format("{0}ms", maxServerTransitTime.ToString("0")), right, dataWidth);
				GUILayout.EndHorizontal();
				GUILayout.Space(4);
				GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("Last ping time:"), nameWidth);
				GUILayout.Label(string.Format("{0}ms", Network.GetLastPing(networkView.owner).ToString("0")), right, dataWidth);
				GUILayout.EndHorizontal();				
				GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("Min ping time:"), nameWidth);
				GUILayout.Label(string.Format("{0}ms", minPing.ToString("0")), right, dataWidth);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("Avg. ping time:"), nameWidth);
				GUILayout.Label(string.Format("{0}ms", Network.GetAveragePing(networkView.owner).ToString("0")), right, dataWidth);
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				GUILayout.Label(string.Format("Max ping time:"), nameWidth);
				GUILayout.Label(string.Format("{0}ms", maxPing.ToString("0")), right, dataWidth);
				GUILayout.EndHorizontal();
			}
			GUILayout.EndVertical();

			GUILayout.Space(6);
			// On a client a manual reset also forces an early post of the figures gathered so far.
			if (GUILayout.Button("Reset max/min"))
			{
				ResetMinMax();
			}
		}

		// Called whether minimized or not, so the window can still be dragged.
		HandleDragOrResize(id);
	}
	
	/// <summary>
	/// Builds a new dictionary on every read; each value is a string, with booleans as "1" or "0"
	/// and the platform as its enum's int value.
	/// </summary>
	public Dictionary<string,string> ClientData {
		get {
			Dictionary<string,string> stats = new Dictionary<string,string>();
	        stats["operatingSystem"]       = SystemInfo.operatingSystem;
	        stats["processorType"]         = SystemInfo.processorType;
	        stats["processorCount"]        = SystemInfo.processorCount.ToString();
	        stats["systemMemorySize"]      = SystemInfo.systemMemorySize.ToString();
	        stats["graphicsDeviceVendor"]  = SystemInfo.graphicsDeviceVendor;
	        stats["graphicsDeviceName"]    = SystemInfo.graphicsDeviceName;
	        stats["graphicsDeviceVersion"] = SystemInfo.graphicsDeviceVersion;
	        stats["graphicsMemorySize"]    = SystemInfo.graphicsMemorySize.ToString();
	        stats["supportsImageEffects"]  = SystemInfo.supportsImageEffects ? "1" : "0";
	        stats["supportsRenderTextures"] = SystemInfo.supportsRenderTextures ? "1" : "0";
	        stats["supportsShadows"]        = SystemInfo.supportsShadows ? "1" : "0";
	        stats["supportsVertexPrograms"] = SystemInfo.supportsVertexPrograms ? "1" : "0";
	        stats["unityVersion"]           = Application.unityVersion;
	        stats["runtimePlatform_id"]     = ((int) Application.platform).ToString();
	        
	        // Some game-related additions
	        stats["gameName"]               = NetworkManager.Instance.mpGameTypeName;
	        stats["gameVersion"]            = NetworkManager.Instance.mpGameComment;
	        stats["clientVersion"]          = NetworkManager.Instance.ClientVersion;
	        
	        return stats;
		}
	}
	
	/// <summary>
	/// Write-only: each set first requests a post of the current interval, then applies the value
	/// only after that post has gone out.
	/// </summary>
	public bool IsSpawnSequence {
		set {
			ResetMinMax();
			StartCoroutine(SetSpawnSequence(value));
		}
	}
	private IEnumerator SetSpawnSequence(bool val) {
		while (sendLocalStatsImmediately) {
			yield return new WaitForEndOfFrame();
		}
		isSpawnSequence = val;
	}
	
	public bool HasSmokeActivated {
		set {
			ResetMinMax();
			StartCoroutine(SetSmokeActivated(value));
		}
	}
	private IEnumerator SetSmokeActivated(bool val) {
		while (sendLocalStatsImmediately) {
			yield return new WaitForEndOfFrame();
		}
		hasSmokeActivated = val;
	}
	
	public bool IsSelfExplosion {
		set {
			ResetMinMax();
			StartCoroutine(SetSelfExplosion(value));
		}
	}
	private IEnumerator SetSelfExplosion(bool val) {
		while (sendLocalStatsImmediately) {
			yield return new WaitForEndOfFrame();
		}
		isSelfExplosion = val;
	}
	
	/// <summary>
	/// Pass true when an explosion starts and false when one ends.
	/// </summary>
	public void ChangeExplosionCount(bool increment) {
		StartCoroutine(ChangeExplosionCountCo(increment));
	}
	/// <summary>
	/// Example: up, up, down gives explosionCount 1 and maxExplosionCount 2; one more down brings
	/// the count to 0 and clears the peak.
	/// </summary>
	private IEnumerator ChangeExplosionCountCo(bool increment) {
		yield return new WaitForSeconds(0.3f);
		while (sendLocalStatsImmediately) {
			yield return new WaitForEndOfFrame();
		}
		
		if (increment) {
			explosionCount++;
		}
		else {
			explosionCount--;
		}
		
		if (explosionCount == 0) {
			maxExplosionCount = 0;
		}
		else {
			maxExplosionCount = Mathf.Max(explosionCount, maxExplosionCount);
		}
	}
	
	public IEnumerator SendServerLocalStats() {
		while (true) {
			// Start of the measured interval; its length, including every wait below, is posted as
			// the first argument.
			float timeStamp = Time.realtimeSinceStartup;
			
			// Set new time and wait for repetition
			this.sendLocalStatsImmediately = false;
			while (!sendLocalStatsImmediately && (Time.realtimeSinceStartup - timeStamp < this.updateServerInterval)) {
				yield return new WaitForEndOfFrame();
			}
			
			// Filled only while still null; after each reset ResetMinMaxDelayed sets it to the
			// loaded level again.
			if (this.levelName == null) {
				this.levelName = Application.loadedLevelName;
			}

			// Check if we have useful data. If not, wait, therefore the "continue".
			log.TraceFormat("Now logging, after {0}", Time.realtimeSinceStartup - timeStamp);
			int counter = 0;
			// The figures count as usable only when each is between 0.1 and 3000 and not NaN.
			// There are at most four half-second waits: on the fourth, counter reaches 4, the
			// stats are reset and the loop breaks.
			while ((QualityManager.Instance.AvgFPS < 0.1f) || 
					(QualityManager.Instance.AvgFPS > 3000) ||
					(QualityManager.Instance.MinFPS < 0.1f) || 
					(QualityManager.Instance.MinFPS > 3000) ||
					(QualityManager.Instance.MaxFPS < 0.1f) || 
					(QualityManager.Instance.MaxFPS > 3000) ||
					(float.IsNaN(QualityManager.Instance.AvgFPS) ||
					float.IsNaN(QualityManager.Instance.MinFPS) ||
					float.IsNaN(QualityManager.Instance.MaxFPS))
					) 
			{
				log.WarnFormat("Nothing proper to post - waiting ... AvgFPS={0}, MinFPS={1}, MaxFPS={2}", QualityManager.Instance.AvgFPS, QualityManager.Instance.MinFPS, QualityManager.Instance.MaxFPS);
				yield return new WaitForSeconds(0.5f);
				if (++counter > 3) {
					ResetMinMax();
					break;
				}
			}
			
			// A counter of 1 to 3 means the data became usable in time and is still posted; only 4
			// skips the post and starts a new interval.
			if (counter > 3) {
				continue;
			}
			
			// Post the data to the backend
			WebAccess.Instance.RegisterPlaySessionPerformance(
					Time.realtimeSinceStartup - timeStamp,
					this.levelName,
					this.isSpawnSequence,
					this.hasSmokeActivated,
					this.maxExplosionCount,
					this.isSelfExplosion,
					QualitySettings.currentLevel,
					QualityManager.Instance.AvgFPS,
					QualityManager.Instance.MinFPS,
					QualityManager.Instance.MaxFPS,
					this.serverTransitTime,
					this.minServerTransitTime,
					this.maxServerTransitTime
			);
			
			// Reset
			ResetMinMax();
		}
	}
	
	public void ResetMinMax() {
		log.TraceFormat("Starting ResetMinMax() {0}", Time.realtimeSinceStartup);
		// On a standalone server no posting loop runs, so the flag stays false and the delayed
		// reset proceeds without waiting.
		if (!NetworkManager.Instance.IsStandaloneServer)
		{
			this.sendLocalStatsImmediately = true;
		}

		// The reset itself waits for the pending post, so the figures gathered so far are sent
		// before they are wiped.
		StartCoroutine(ResetMinMaxDelayed());
	}
	
	private IEnumerator ResetMinMaxDelayed() {
		while (sendLocalStatsImmediately) {
			yield return new WaitForEndOfFrame();
		}

		// Reset explosion count to the ongoing ones
		if (maxExplosionCount > 0) {
			maxExplosionCount = explosionCount;
		}
		levelName = Application.loadedLevelName;

		// Reset quality manager
		if (QualityManager.Instance != null) {
			QualityManager.Instance.ResetMinMax();
		}
		maxServerFPS = 0;
		minServerFPS = 999;
		maxServerTransitTime = 0;
		minServerTransitTime = 999;
		maxPing = 0;
		minPing = 999;
	}
	
	public void OnLevelWasLoaded (int level) {
		// The object survives scene loads through DontDestroyOnLoad, so stats are re-initialised
		// here for each new level.
		StartCoroutine(InitializeStats());
		log.DebugFormat("Resetting stats on level load: {0}", level);
	}
	
	private IEnumerator InitializeStats() {
		// Must delay the whole thing a little as this stuff is called within the coroutine of SendServerLocalStats
		// so we do a little "side-shift" here.
		yield return new WaitForSeconds(0.2f);
		
		// We do reset this in any case
		ResetMinMax();
		
		while (sendLocalStatsImmediately) {
			yield return new WaitForEndOfFrame();
		}
		// Explosion and smoke labels are cleared only after the post for the previous level;
		// isSpawnSequence is left as it is.
		explosionCount = 0;
		maxExplosionCount = 0;
		isSelfExplosion = false;
		hasSmokeActivated = false;
	}
	
	[RPC]
	public void RPCUpdateServerFPS(float currentServerFPS, float minFPS, float maxFPS, NetworkMessageInfo info) {
		this.currentServerFPS = currentServerFPS;
		this.maxServerFPS = Mathf.Max(this.maxServerFPS, maxFPS);
		this.minServerFPS = Mathf.Min(this.minServerFPS, minFPS);
		// The TimeDiff result is multiplied by 1000 to match the "ms" labels in the window.
		this.serverTransitTime = NetworkManager.TimeDiff(info, "RPCUpdateServerFPS") * 1000;
		this.maxServerTransitTime = Mathf.Max(this.maxServerTransitTime, (float)this.serverTransitTime);
		this.minServerTransitTime = Mathf.Min(this.minServerTransitTime, (float)this.serverTransitTime);
		
		// Ping extremes are sampled only when a server update arrives, not every frame.
		this.maxPing = Mathf.Max(this.maxPing, Network.GetLastPing(networkView.owner));
		this.minPing = Mathf.Min(this.minPing, Network.GetLastPing(networkView.owner));
	}
}
