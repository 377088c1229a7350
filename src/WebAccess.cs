/*
 * A single persistent component that talks to a web portal through Unity's WWW class. It checks
 * the web session at login, pings the portal for awards, updates player data, saves high scores,
 * checks for a newer version and posts anonymous telemetry. The telemetry IDs form a chain.
 * registerClient yields the client ID, which is kept in GamePreferences, and LogGameSessionDelayed
 * waits for it before registering a game session. The game session ID gates play session and
 * performance reports, and the play session ID gates status reports; each waiting coroutine polls
 * once a second. PostAnonymousData is the shared sender that stores those IDs from the replies,
 * and every request is timed against warn and error thresholds by CheckExecutionTime.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class WebAccess : MonoBehaviour
{
    /// <summary>
    /// When false, no request is sent. UpdatePlayerData then applies the values locally, and
    /// CheckWebSession and SaveHiScore fill in offline defaults.
    /// </summary>
    public bool allowWebAccess     = true;
    /// <summary>
    /// Start resets this to false, so a value set in the inspector lasts only until Start runs.
    /// </summary>
    public bool hackAllowAllCycles = false;
    public bool forceAllowed       = false;
    public bool allowAsyncDBAccess = false;
    public bool isProduction       = false;

    /// <summary>
    /// Seconds that CheckCurrentVersion waits before it fetches the version file.
    /// </summary>
    public float updateCheckDelay       = 5;

    /// <summary>
    /// Web request durations in milliseconds. A duration above the warn value is logged as a
    /// warning, and one at or above the error value is logged as an error.
    /// </summary>
    public int maxTimeMSPerWebRequestWarn  = 150;
    public int maxTimeMSPerWebRequestError = 300;

    public bool allowDatabaseAccess        = true;
    public int maxTimeMSPerDBRequestWarn   = 150;
    public int maxTimeMSPerDBRequestError  = 300;

    public string linkBaseURL = "ui.game-portal.example";

    /// <summary>
    /// Prefix for every request URL, so it needs its trailing slash. In most requests it is
    /// concatenated before a command template and the result goes through string.Format, so it must
    /// not contain braces.
    /// </summary>
    public string serverBase = "http://192.168.0.101/DotNetNukeSrc/";
	/// <summary>
	/// Command templates whose placeholders are filled in order by the coroutines below.
	/// </summary>
	public string authenticateUserCommand   = "GameCmd.aspx?cmd=authenticate&usr={0}&pwd={1}&id={2}&lid={3}";
    public string checkNameCommand          = "GameCmd.aspx?cmd=checkname&pid={0}&name={1}";
    public string updatePlayerDataCommand   = "GameCmd.aspx?cmd=update&pid={0}&name={1}&r={2}&g={3}&b={4}&mode={5}";
    public string pingWebServerCommand      = "GameCmd.aspx?cmd=ping&id={0}&pid={1}";
    public string saveHiScoreCommand        = "GameCmd.aspx?cmd=hi&pid={0}&c={1}&v={2}&d={3}";
    /// <summary>
    /// This path is not formatted; CheckWebSession appends its query string to it.
    /// </summary>
    public string checkWebPlayerIDCommand   = "DotNetNukeSrc/WebPlayer.aspx";
    public string currentVersionBase        = "Portals/1/TOI/";
    public string currentVersionFile        = "current.txt";
    public BuildType currentBuildType       = BuildType.MasterClient;
    /// <summary>
    /// The {0} placeholder receives the command name, such as registerClient.
    /// </summary>
    public string postAnonymous             = "GameCmd.aspx?cmd={0}&anon=1";

    public string IsAuthenticatingPlayer;

    /// <summary>
    /// Stays -1 until PingWebServer stores the logging ID taken from CheckWebSession's reply.
    /// </summary>
    private int loggingID = -1;
    /// <summary>
    /// Cleared after the first failed registerGameSession, which limits the client re-registration
    /// retry to one.
    /// </summary>
    private bool firstAttempt = true;
    /// <summary>
    /// Stays -1 until a registerGameSession reply is parsed. The play session, status and
    /// performance coroutines poll until it is set.
    /// </summary>
    private int gameSessionID  = -1;
    /// <summary>
    /// Set from the registerPlaySession reply and reset to -1 by RegisterPlaySession.
    /// </summary>
    private int playSessionID;

    /// <summary>
    /// Server is 0, and the other values count up by one in declaration order.
    /// </summary>
    public enum BuildType {
        Server = 0,
        LoadTester,
        MasterClient,
        Beta,
        Regular,
        RegisteredEvaluation,
        Evaluation
    }

    private static readonly LoggingFacade log = new LoggingFacade(typeof(WebAccess));

    /// <summary>
    /// Set by the first Awake and null until then.
    /// </summary>
    private static WebAccess instance = null;

    public bool ForceAllowed {
        get {
            return forceAllowed;
        }
    }

    public int MaxTimeMSPerWebRequestWarn {
        get {
            return maxTimeMSPerWebRequestWarn;
        }
        set {
            maxTimeMSPerWebRequestWarn = value;
        }
    }

    public int MaxTimeMSPerWebRequestError {
        get {
            return maxTimeMSPerWebRequestError;
        }
        set {
            maxTimeMSPerWebRequestError = value;
        }
    }

    public bool AllowDatabaseAccess {
        get {
            return allowDatabaseAccess;
        }
    }

    public bool AllowAsyncDBAccess {
        get {
            return allowAsyncDBAccess;
        }
    }

    public int MaxTimeMSPerDBRequestWarn {
        get {
            return maxTimeMSPerDBRequestWarn;
        }
        set {
            maxTimeMSPerDBRequestWarn = value;
        }
    }
    
    public int MaxTimeMSPerDBRequestError {
        get {
            return maxTimeMSPerDBRequestError;
        }
        set {
            maxTimeMSPerDBRequestError = value;
        }
    }

    public string LinkBaseURL {
        get {
            return linkBaseURL;
        }
    }
    
    public BuildType CurrentBuildType {
        get {
            return currentBuildType;
        }
        set {
            currentBuildType = value;
        }
    }

    public bool IsProduction {
        get {
            return isProduction;
        }

        set {
            isProduction = value;
        }
    }

    public int LoggingID {
        get {
            return loggingID;
        }
    }

    /// <summary>
    /// Kept in GamePreferences, where -1 means no ID has been received yet. Setting it also stamps
    /// FirstPlayDate with the current local time in invariant format, so SecondsSinceFirstPlay
    /// counts from the latest assignment.
    /// </summary>
    public int ClientID {
        get {
            return GamePreferences.Instance.GetInt("ClientID", -1);
        }
        set {
            GamePreferences.Instance.SetString("FirstPlayDate", 
                DateTime.Now.ToString(CultureInfo.InvariantCulture));
            GamePreferences.Instance.SetInt("ClientID", value);
        }
    }

    public long SecondsSinceFirstPlay {
        get {
            // A missing key defaults to now, which gives about 0 seconds. The date is parsed with
            // the same invariant culture it was written in.
            string firstPlayDate = 
                GamePreferences.Instance.GetString("FirstPlayDate", 
                                                   DateTime.Now.ToString(CultureInfo.InvariantCulture));
            try {
                DateTime firstPlayDateTime = DateTime.Parse(firstPlayDate, CultureInfo.InvariantCulture);
                TimeSpan diffTime = DateTime.Now.Subtract(firstPlayDateTime);
                // The seconds are truncated to int before widening to long; for example, 90.7 s
                // gives 90.
                return (int) diffTime.TotalSeconds;
            }
            catch (FormatException exc) {
                log.ErrorFormat("Could not parse FirstPlayDate = {0}", firstPlayDate);
                log.Debug("Caught exception: ", exc);
                // An unparsable stored date is overwritten with now, and the fixed value 23 is
                // returned instead.
                GamePreferences.Instance.SetString("FirstPlayDate", 
                DateTime.Now.ToString(CultureInfo.InvariantCulture));
                return 23;
            }
        }
    }

    public static WebAccess Instance {
        get {
            return instance;
        }
    }

    private void Awake()
    {
        // Keeps one instance. A second WebAccess destroys its whole GameObject, and the survivor
        // is kept across scene loads. CheckExecutionTime reads its thresholds through Instance, so
        // they come from the survivor.
        log.TraceFormat("{0}.Awake()", gameObject.name);
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;

        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    public void Start()
    {
        // Client side only: with no stored client ID, a registration is posted first.
        // LogGameSessionDelayed is started either way and waits for the ID. The version check
        // below also runs on standalone servers.
        if (!NetworkManager.Instance.IsStandaloneServer) {
            if (ClientID < 0) {
                log.Debug("First start, determining client ID");
                StartCoroutine(PostAnonymousData("registerClient", GUIPerformance.Instance.ClientData));
            }
            StartCoroutine(LogGameSessionDelayed());
        }
            
        StartCoroutine(CheckCurrentVersion());
        hackAllowAllCycles = false;
    }

    public IEnumerator LogGameSessionDelayed()
    {
        // Polls until a client ID exists. On the retry started after a failed registration
        // (firstAttempt false), it also waits until the ID differs from the one seen here.
        // Example: stored ID 17 is rejected, so this waits until registerClient stores a new ID
        // such as 18, then registers the game session with that ID.
        int oldClientID = ClientID;
        while (ClientID < 0 || (!firstAttempt && oldClientID == ClientID)) {
       		yield return new WaitForSeconds(1);    
        }

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["clientID"] = ClientID.ToString();
        parameters["secondsSinceFirstPlay"] = SecondsSinceFirstPlay.ToString();
        // The reply to this post sets gameSessionID, which unblocks the play session coroutines.
        StartCoroutine(PostAnonymousData("registerGameSession", parameters));
    }

    public void RegisterPlaySession(GUIMainConfig.GameType gameType, int? tutorialStep) {
        if (!NetworkManager.Instance.IsStandaloneServer) {
            // Unknown until the portal answers; a status waits for it.
            playSessionID = -1;
            StartCoroutine(RegisterPlaySessionCo(gameType, tutorialStep));
        }
    }

    private IEnumerator RegisterPlaySessionCo(GUIMainConfig.GameType gameType, int? tutorialStep)
    {
        // Waits for the game session ID, then reports the play session's settings; the reply
        // becomes playSessionID.
        while (gameSessionID < 0) {
            yield return new WaitForSeconds(1);
        }
        
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["clientGameSession_id"] = gameSessionID.ToString();
        // player_id is sent only when the unique ID is not negative.
        if (GameManager.Instance.PlayerSelfData.UniqueID >= 0) {
            parameters["player_id"] = GameManager.Instance.PlayerSelfData.UniqueID.ToString();
        }
        parameters["secondsSinceFirstPlay"] = SecondsSinceFirstPlay.ToString();
        // Whole seconds since the app started, truncated.
        parameters["secondsInGameSession"] = ((int) Time.realtimeSinceStartup).ToString();
        parameters["isFullScreen"] = Screen.fullScreen ? "1" : "0";
        parameters["screenWidth"] = Screen.width.ToString();
        parameters["screenHeight"] = Screen.height.ToString();
        parameters["initialQualityLevel_id"] = ((int) QualitySettings.currentLevel).ToString();
        parameters["autoAdjustQuality"] = QualityManager.Instance.DisableAutoAdaption ? "0" : "1";
        parameters["showImageEffects"] = QualityManager.Instance.DisableAllImageEffects ? "0" : "1";
        parameters["showExplosionEffects"] = QualityManager.Instance.DisableExplosionEffects ? "0" : "1";
        parameters["showSelfExplosionEffects"] = QualityManager.Instance.DisableSelfExplosionEffects ? "0" : "1";
        parameters["gameType_id"] = ((int) gameType).ToString();
        parameters["levelName"] = GameManager.Instance.CurrentGameGroup.CurrentLevel.shortName;
        // A null tutorial step is sent as -1.
        parameters["tutorialStep"] = tutorialStep == null ? "-1" : tutorialStep.ToString();
        parameters["tracer_id"] = ((int) GameManager.Instance.PlayerSelfData.CurrentVehicleType).ToString();
        StartCoroutine(PostAnonymousData("registerPlaySession", parameters));
    }

    public void RegisterPlaySessionStatus(int status, int secondsInPlaySession) {
        if (!NetworkManager.Instance.IsStandaloneServer) {
            StartCoroutine(RegisterPlaySessionStatusCo(status, secondsInPlaySession));
        }
    }

    private IEnumerator RegisterPlaySessionStatusCo(int status, int secondsInPlaySession)
    {
        // Both IDs must be known. Because RegisterPlaySession resets playSessionID, a status
        // reported right after a new play session waits for that session's ID, not the previous
        // one.
        while (gameSessionID < 0 || playSessionID < 0) {
            yield return new WaitForSeconds(1);
        }
        
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["clientPlaySession_id"] = playSessionID.ToString();
        if (GameManager.Instance.PlayerSelfData.UniqueID >= 0) {
            parameters["player_id"] = GameManager.Instance.PlayerSelfData.UniqueID.ToString();
        }
        parameters["secondsSinceFirstPlay"] = SecondsSinceFirstPlay.ToString();
        parameters["secondsInGameSession"] = ((int) Time.realtimeSinceStartup).ToString();
        parameters["secondsInPlaySession"] = secondsInPlaySession.ToString();
        parameters["status"] = status.ToString();
        // The reply to this command is parsed and logged only; no field changes.
        StartCoroutine(PostAnonymousData("registerPlaySessionStatus", parameters));
    }

    public void RegisterPlaySessionPerformance(float sampleLength, string levelName,
        bool isSpawnSequence, bool hasSmokeActivated,
        int maxExplosionCount, bool isSelfExplosion, QualityLevel qualityLevel_id,
        float currentFPS, float minFPS, float maxFPS,
        double serverTransitTime, double minServerTransitTime, double maxServerTransitTime) {
        if (!NetworkManager.Instance.IsStandaloneServer) {
            StartCoroutine(RegisterPlaySessionPerformanceCo(sampleLength, levelName,
                isSpawnSequence, hasSmokeActivated, 
                maxExplosionCount, isSelfExplosion, qualityLevel_id, 
                currentFPS, minFPS, maxFPS, 
                serverTransitTime, minServerTransitTime, maxServerTransitTime));
        }
    }
    
    private IEnumerator RegisterPlaySessionPerformanceCo(float sampleLength, string levelName,
                                               bool isSpawnSequence, bool hasSmokeActivated,
                                               int maxExplosionCount, bool isSelfExplosion, QualityLevel qualityLevel_id,
                                               float currentFPS, float minFPS, float maxFPS,
                                               double serverTransitTime, double minServerTransitTime, double maxServerTransitTime)
    {
        // Waits only for the game session ID, not for a play session.
        while (gameSessionID < 0) {
            yield return new WaitForSeconds(1);
        }
        
        // The invariant culture keeps '.' as the decimal separator. "0.#" keeps at most one
        // decimal (12.345 gives 12.3, 4.0 gives 4), and "0" rounds FPS to whole numbers (59.6
        // gives 60).
        CultureInfo invariantCulture = CultureInfo.InvariantCulture;
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["clientGameSession_id"] = gameSessionID.ToString();
        parameters["secondsInGameSession"] = ((int) Time.realtimeSinceStartup).ToString();
        parameters["sampleLength"] = sampleLength.ToString("0.#", invariantCulture);
        parameters["levelName"] = levelName;
        parameters["isSpawnSequence"] = isSpawnSequence ? "1" : "0";
        parameters["hasSmokeActivated"] = hasSmokeActivated ? "1" : "0";
        parameters["maxExplosionCount"] = maxExplosionCount.ToString();
        parameters["isSelfExplosion"] = isSelfExplosion ? "1" : "0";
        parameters["isFullScreen"] = Screen.fullScreen ? "1" : "0";
        parameters["screenWidth"] = Screen.width.ToString();
        parameters["screenHeight"] = Screen.height.ToString();
        parameters["qualityLevel_id"] = ((int) qualityLevel_id).ToString();
        parameters["showImageEffects"] = QualityManager.Instance.DisableAllImageEffects ? "0" : "1";
        parameters["showExplosionEffects"] = QualityManager.Instance.DisableExplosionEffects ? "0" : "1";
        parameters["showSelfExplosionEffects"] = QualityManager.Instance.DisableSelfExplosionEffects ? "0" : "1";
        parameters["currentFPS"] = currentFPS.ToString("0", invariantCulture);
        parameters["minFPS"] = minFPS.ToString("0", invariantCulture);
        parameters["maxFPS"] = maxFPS.ToString("0", invariantCulture);
        parameters["network"] = NetworkManager.Instance.IsNetworkActive ? "1" : "0";
        // Transit times are sent only while networking is active; otherwise network=0 is the only
        // sign that they are absent.
        if (NetworkManager.Instance.IsNetworkActive) {
            parameters["serverTransitTime"] = serverTransitTime.ToString("0.#", invariantCulture);
            parameters["minServerTransitTime"] = minServerTransitTime.ToString("0.#", invariantCulture);
            parameters["maxServerTransitTime"] = maxServerTransitTime.ToString("0.#", invariantCulture);
        }
        StartCoroutine(PostAnonymousData("registerPlaySessionPerformance", parameters));
    }
 
    public IEnumerator PostAnonymousData(string cmd, Dictionary<string, string> parameters)
    {
        // Posting from a standalone server only logs a warning and sends nothing.
        if (NetworkManager.Instance.IsStandaloneServer) {
            log.WarnFormat("Trying to post anonymous data from server: {0}", cmd);
            yield break;
        }

        if (allowWebAccess) {
            string cmdPostAnonymous = serverBase + postAnonymous;
            // The command name fills the {0} of postAnonymous after it is concatenated with
            // serverBase.
            cmdPostAnonymous = string.Format(cmdPostAnonymous, cmd);

            StringBuilder postData = new StringBuilder();
            // The body is a notice line followed by one key=value line per parameter, each line
            // ended by \n.
            postData.AppendLine("This data is stored anonymously, please see http://www.studio.example/tabid/138/Default.aspx for further details!");
            foreach (string key in parameters.Keys) {
                postData.AppendFormat("{0}={1}\n", key, parameters[key]);
            }
            // ASCIIEncoding turns any non-ASCII character, for example in a level name, into '?'.
            var encoding = new System.Text.ASCIIEncoding();
            double currentTime = RenraVelUnityUtils.GetCurrentMS();
            // Passing body bytes makes WWW send a POST. The yield below suspends until the request
            // finishes, and the duration is checked after it.
            WWW www = new WWW(cmdPostAnonymous, encoding.GetBytes(postData.ToString()));
            log.DebugFormat("Retrieving {0}", www.url);
            yield return www;
            CheckExecutionTime(currentTime, www.url);

            // A reply counts as failed on a transport error, on a body starting with ERROR, or on
            // a body containing <html> in any letter case.
            if (www.error != null || www.text.StartsWith("ERROR") || www.text.ToLower().Contains("<html>")) {
                log.ErrorFormat("Posting anonymous data failed: {0}, data: {1} ({2})", 
                    www.error, www.text, www.url);
                // Only the first failed game session registration triggers recovery: a new client
                // is registered, and a fresh LogGameSessionDelayed waits for the changed ID. Later
                // failures are only logged.
                if (cmd.Equals("registerGameSession") && firstAttempt) {
                    log.Debug("Trying to create a new client ID");
                    firstAttempt = false;
                    StartCoroutine(PostAnonymousData("registerClient", GUIPerformance.Instance.ClientData));
                    StartCoroutine(LogGameSessionDelayed());
                }
            }
            else {
                try {
                    // Each registration command replies with a plain integer. Replies to other
                    // commands, such as registerPlaySessionPerformance, are ignored.
                    switch (cmd) {
                    case "registerClient":
                        // Assigning ClientID also restamps FirstPlayDate.
                        ClientID = Convert.ToInt32(www.text);
                        log.DebugFormat("Received client ID = {0}", ClientID);
                        break;
                    case "registerGameSession":
                        gameSessionID = Convert.ToInt32(www.text);
                        log.DebugFormat("Received game session ID = {0}", gameSessionID);
                        break;
                    case "registerPlaySession":
                        playSessionID = Convert.ToInt32(www.text);
                        log.DebugFormat("Received play session ID = {0}", playSessionID);
                        break;
                    case "registerPlaySessionStatus":
                        int playSessionStatus = Convert.ToInt32(www.text);
                        log.DebugFormat("Received play session ID = {0}", playSessionStatus);
                        break;
                    }
                }
                catch (FormatException exc) {
                    // A non-numeric body leaves the stored ID unchanged, because the conversion
                    // throws before the assignment.
                    log.ErrorFormat("Could not parse {0} when getting client ID {1} ({2})", 
                        www.text,
                        www.url,
                        exc.Message);
                }
            }
        }
    }

    public IEnumerator PingWebServer(int loggingID, int pingTimeSeconds) {
        log.InfoFormat("Starting PingWebServer, loggingID={0}, pingTimeSeconds={1}", 
            loggingID, pingTimeSeconds);
        // The parameter shadows the field, so it is copied into the field here. This happens even
        // when no pings are sent.
        this.loggingID = loggingID;
        if (allowWebAccess && !NetworkManager.Instance.IsStandaloneServer) {
            // Runs for as long as this component lives, sleeping pingTimeSeconds before each ping.
            while (true) {
                yield return new WaitForSeconds(pingTimeSeconds);
                double currentTime = RenraVelUnityUtils.GetCurrentMS();
                WWW www = new WWW(string.Format(
                    serverBase + pingWebServerCommand,
                    loggingID,
                    GameManager.Instance.PlayerSelfData.UniqueID));
                log.DebugFormat("Retrieving {0}", www.url);
                yield return www;
                CheckExecutionTime(currentTime, www.url);
                
                if (www.error != null || www.text.ToLower().Contains("<html>")) {
                    log.ErrorFormat("Server returned error: {0}, data: {1} ({2})", 
                        www.error, www.text, www.url);
                }
                else {                    
                    // The reply's first and last lines are skipped. Each line between them is one
                    // award with ';' separated fields: render type, name, description, title,
                    // points, progress points and required points. Example: "h\n2;N;D;T;50;3;10\n"
                    // splits into three lines and yields one award.
                    string[] lines = www.text.Split(new char[1] { '\n' });
                    if (lines.Length > 1) {
                        for (int i=1; i<lines.Length-1; i++) {
                            string[] awardData = lines[i].Split(new char[1] { ';' });
                            int progressPoints = 0;
                            int requiredPoints = 0;
                            // Unparsable progress values become 0 through TryParse, while the
                            // render type and points use Convert and throw on bad data.
                            int.TryParse(awardData[5], out progressPoints);
                            int.TryParse(awardData[6], out requiredPoints);

                            Award.RenderType renderType = (Award.RenderType) Convert.ToInt32(awardData[0]);
                            // Each award is shown by its own coroutine, so several awards can wait
                            // for the award GUI at once.
                            StartCoroutine(ShowAward(renderType, awardData[1], awardData[2], awardData[3], 
                                Convert.ToInt32(awardData[4]), progressPoints, requiredPoints));
                        }
                    }
                }
            }
        }
    }


    public IEnumerator ShowAward(Award.RenderType renderType, string name, string description, string title, int points, 
        int progressPoints, int requiredPoints) {
        int count = 0;
        // Polls every 0.2 s up to 100 times, about 20 seconds, for the award GUI. If the GUI never
        // appears, the award is dropped with a warning.
        while (GUIAwardEarned.Instance == null && count++ < 100) {
            yield return new WaitForSeconds(.2f);
        }
        if (GUIAwardEarned.Instance != null) {
            GUIAwardEarned.Instance.AwardEarned(renderType, name, description, title, points, progressPoints, requiredPoints);
        }
        else {
            log.Warn("Wasn't able to show received award to player because GUIAwardEarned wasn't available after 20 seconds of waiting");
        }
    }

    public IEnumerator CheckCurrentVersion()
    {
        // Waits updateCheckDelay seconds, fetches the version file and compares it with the
        // running game's version string. Only when VersionForUpdate reports NeedsUpdate is the
        // update dialog given the version.
        yield return new WaitForSeconds(updateCheckDelay);
        if (allowWebAccess) {
            double currentTime = RenraVelUnityUtils.GetCurrentMS();
            WWW www = new WWW(serverBase + currentVersionBase + currentVersionFile);
            log.DebugFormat("Retrieving {0}", www.url);
            yield return www;
            CheckExecutionTime(currentTime, www.url);
            
            if (www.error != null || www.text.ToLower().Contains("<html>")) {
                log.ErrorFormat("Server returned error: {0}, data: {1} ({2})", 
                                www.error, www.text, www.url);
            }
            
            VersionForUpdate version = new VersionForUpdate(www.text);
            version.InstalledVersion = NetworkManager.Instance.mpGameComment;
            if (version.NeedsUpdate) {
                GUIUpdateGame.Instance.Version = version;
                log.DebugFormat("Should now show update");
            }
        }
    }

    /// <summary>
    /// Sends the name, the colour components and code as mode. The server's reply "name;r;g;b;flag"
    /// replaces the local name and wall colour; flag 0 sets status -1, and any other flag sets 0.
    /// </summary>
    public IEnumerator UpdatePlayerData(PlayerData playerData, string playerName, Color playerColor, int code) {
        if (allowWebAccess) {
            double currentTime = RenraVelUnityUtils.GetCurrentMS();
            var www = new WWW(string.Format(
                serverBase + updatePlayerDataCommand, 
                playerData.UniqueID, 
                playerName, 
                playerColor.r, playerColor.g, playerColor.b, 
                code));
            log.DebugFormat("Retrieving {0}", www.url);
            yield return www;
            CheckExecutionTime(currentTime, www.url);
            
            // On a transport error, the player data is left unchanged.
            if (www.error != null) {
                log.ErrorFormat("Server returned error: {0}, data: {1} ({2})", 
                                www.error, www.text, www.url);
                yield break;
            }
            log.DebugFormat("Received result from player-name-check ;-) server: {0}", www.text);
            // Example: "Pilot;1;0.5;0;1" gives the name Pilot, colour (1, 0.5, 0) and status 0.
            string[] result = www.text.Split(new[] {';'});
            playerName = result[0];
            playerColor = new Color(Convert.ToSingle(result[1]),
                                    Convert.ToSingle(result[2]),
                                    Convert.ToSingle(result[3]));
            playerData.WallColor = playerColor;
            playerData.PlayerName = playerName;
            if (Convert.ToInt32(result[4]) == 0) {
                PlayerManager.Instance.RPCChangePlayerDataStatus(-1);
            }
            else {
                PlayerManager.Instance.RPCChangePlayerDataStatus(0);
            }
        } else {
            // Without web access, the requested name and colour are accepted as given, with status
            // 0.
            playerData.WallColor = playerColor;
            playerData.PlayerName = playerName;
            PlayerManager.Instance.RPCChangePlayerDataStatus(0);
        }
    }

    public IEnumerator CheckWebSession() {
        GamePreferences prefs = GamePreferences.Instance;
        PlayerData playerData = GameManager.Instance.PlayerSelfData;

        // In the web player, the page's URL supplies authID01 and authID02; on other platforms
        // both values are random.
        string myPath = Application.srcValue;
		
		int authID01 = 1;
	 	int authID02 = 1;
		
        if (allowWebAccess) {

            if (QualityManager.IsWebPlayer) {
                // Expects authID02 to be the parameter right after authID01. Example:
                // "...&authID01=42&authID02=7&x=1" is cut to "42&authID02=7&x=1", giving 42. The
                // text after the next '=' is then taken and stopped at '&', giving 7.
                if (myPath.Contains("authID01") && myPath.Contains("authID02")) {
                    myPath = myPath.Substring(myPath.IndexOf("authID01"));
                    myPath = myPath.Substring(myPath.IndexOf("=")+1);
                    string authID01Int = myPath.Substring(0,myPath.IndexOf("&"));
                    string authID02Int= myPath.Substring(myPath.IndexOf("=")+1);
                    if (authID02Int.Contains("&")) {
                        authID02Int = authID02Int.Substring(0,authID02Int.IndexOf("&"));
                    }
                    authID01 = int.Parse(authID01Int);
                    authID02 = int.Parse(authID02Int);
                } else {
                    // A web player URL without both values falls back to 1 and 1.
                    authID01 = 1;
                    authID02 = 1;
                }
            } else {
                // Random.Range with ints excludes the maximum, so each value lies between 2 and
                // 9999.
                authID01 = UnityEngine.Random.Range(2, 10000);
                authID02 = UnityEngine.Random.Range(2, 10000);
            }
        
            string checkWebPlayerIDCmd = serverBase + checkWebPlayerIDCommand;
            // The query holds the runtime platform as an int, the game version string, the stored
            // player name ('.' when none), the unique ID, and both auth values zero-padded to five
            // digits (42 becomes 00042).
            checkWebPlayerIDCmd += string.Format("?rp={0}", (int)UnityEngine.Application.platform);
            checkWebPlayerIDCmd += string.Format("&v={0}", NetworkManager.Instance.mpGameComment);
            playerData.PlayerName = prefs.GetString("PlayerName", ".");
            checkWebPlayerIDCmd += string.Format("&n={0}", playerData.PlayerName);
            checkWebPlayerIDCmd += string.Format("&id={0}", playerData.UniqueID);
			checkWebPlayerIDCmd += string.Format("&authID01={0}", authID01.ToString("00000"));
			checkWebPlayerIDCmd += string.Format("&authID02={0}", authID02.ToString("00000"));

            double currentTime = RenraVelUnityUtils.GetCurrentMS();            
            WWW www = new WWW(checkWebPlayerIDCmd);
            log.DebugFormat("Retrieving {0}", www.url);
            yield return www;
            CheckExecutionTime(currentTime, www.url);
            
            // An error reply locks the game before the reply is parsed below.
            if (www.error != null || www.text.Equals("ERROR")) {
                log.ErrorFormat("Server returned error: {0}, data: {1} ({2})", 
                                www.error, www.text, www.url);
                GUIMainConfig.Instance.Persistence.LockTheGame();
            }
            
            // The reply is ';' separated: logging ID, ping interval in seconds, security level,
            // encoded user ID and user name.
            string[] data = www.text.Split(new char[] { ';' });
            try {
                int loggingID = int.Parse(data[0]);
                int pingTimeSeconds = int.Parse(data[1]);
                // Starts the endless award ping loop with the received interval.
                StartCoroutine(PingWebServer(loggingID, pingTimeSeconds));
                
                playerData.LoggingID = loggingID;
                playerData.SecurityLevel = (PlayerManager.SecurityLevel) int.Parse(data[2]);
                string userIDInt = data[3];
                int userID = int.Parse(userIDInt);
    			// Decodes the user ID with the two auth values using integer division. Example: a
    			// received 100 with authID01 3 and authID02 5 gives ((100 - 10) + 3) / 5 = 93 / 5
    			// = 18.
    			userID = ((userID-10) + authID01) / authID02;
           		log.DebugFormat("userID {0} = (userID + 10 - {1}) / {2}", userID, authID01, authID02);
                string userName = data[4];
                
                // A stored PlayerName takes priority over the server's user name, and the
                // placeholder '.' becomes EnterName!.
                playerData.PlayerName = prefs.GetString("PlayerName", userName);
                if (playerData.PlayerName.Equals(".")) {
                    playerData.PlayerName = "EnterName!";
                }
                // A mismatch is only logged. The received ID replaces the local one only in the
                // web player.
                if (playerData.UniqueID != userID) {
                    log.WarnFormat("Sent userID {0}, received userID {1}", playerData.UniqueID, userID);
                }
                
                if (QualityManager.IsWebPlayer) {
                    playerData.UniqueID = userID;
                }
                // An Illegal security level locks the game.
                if (playerData.SecurityLevel == PlayerManager.SecurityLevel.Illegal) {
                    GUIMainConfig.Instance.Persistence.LockTheGame();
                }
            }
            catch (FormatException exc) {
                // Only FormatException is caught here, so the player data keeps whatever was set
                // before the failing field.
                log.FatalFormat("Result from Webserver: {0}", www.text);
                log.Fatal("Caught format exception:", exc);
            }
        }
        else {
            // Without web access, the player gets a fixed name and the PayingCustomer level.
            playerData.PlayerName = "NoWeb!";
            playerData.SecurityLevel = PlayerManager.SecurityLevel.PayingCustomer;
        }
    }
    
    public IEnumerator SaveHiScore(SinglePlayerStateManager singlePlayerStateManager, 
                                   string scoreTypeCode, string level, float scoreValue) {
        PlayerData playerData = GameManager.Instance.PlayerSelfData;

        if (allowWebAccess) {
            string scoreValueString = String.Empty;
            
            // Time scores are rounded to three decimals, and scoreValue is replaced by the rounded
            // value, so the checksum uses exactly what is sent (12.3456 becomes "12.346"). Other
            // scores are sent as whole numbers.
            if (scoreTypeCode.StartsWith("Time")) {
                scoreValueString = scoreValue.ToString("0.000", CultureInfo.InvariantCulture.NumberFormat);
                scoreValue = Convert.ToSingle(scoreValueString, CultureInfo.InvariantCulture.NumberFormat);			
            } else {
                scoreValueString = scoreValue.ToString("0", CultureInfo.InvariantCulture.NumberFormat);
            }
            
            int player_id = GameManager.Instance.PlayerSelfData.UniqueID;
            // The checksum text starts with X. Each character of scoreTypeCode then adds one
            // character: a digit of |(player_id - 120) * round(scoreValue * 1000)| shifted up by
            // half that code character.
            int paramChecksumInt = Math.Abs((player_id-120) * (int)Math.Round(scoreValue*1000));
            string paramChecksumStr = paramChecksumInt.ToString();
            string paramChecksum = "X";
            int pos = 0;
            foreach (char c in scoreTypeCode.ToCharArray()) {
                paramChecksum = paramChecksum + ((char)(paramChecksumStr.ToCharArray()[pos++] + c/2));
                // pos wraps to 0 once it reaches the digit count minus one. Example: player 125
                // and score 2.5 give 5 * 2500 = 12500, so the digits used cycle through 1, 2, 5,
                // 0. With code 'T' (84), the first character is '1' (49) + 42 = 91.
                if (pos >= paramChecksumStr.Length-1) pos = 0;
            }
            
            string cmdSaveHiScore = serverBase + saveHiScoreCommand;
            cmdSaveHiScore = string.Format(cmdSaveHiScore, player_id, scoreTypeCode, scoreValueString, paramChecksum);

            double currentTime = RenraVelUnityUtils.GetCurrentMS();            
            WWW www = new WWW(cmdSaveHiScore);
            log.DebugFormat("Retrieving {0}", www.url);
            yield return www;
            CheckExecutionTime(currentTime, www.url);
            
            // A transport error reports the error text; a non-numeric reply reports the reply
            // text.
            if (www.error != null) {
                singlePlayerStateManager.SavingHiScoreFailed(www.error);
                log.ErrorFormat("Storing high score failed with message: {0}, data: {1} ({2})", 
                                www.error, www.text, www.url);
            }
            else {
                try {
                    // The reply is the score's leaderboard position, routed to the time table or
                    // the score table by the same Time prefix.
                    int position = Convert.ToInt32(www.text);
                    if (scoreTypeCode.StartsWith("Time")) {
                        singlePlayerStateManager.SetHiScorePositionTime(level, position);
                    }
                    else {
                        singlePlayerStateManager.SetHiScorePositionScore(level, position);
                    }
                }
                catch (FormatException exc) {
                    singlePlayerStateManager.SavingHiScoreFailed(www.text);
                    log.ErrorFormat("Could not parse {0} when saving highscores", www.text);
                    log.Debug("Caught exception:", exc);
                }
            }
            // Completion is signalled after failures too, so on its own it does not mean success.
            singlePlayerStateManager.SavingHighScoreCompleted();
        }
        else {
            // Without web access nothing is saved, but the player gets offline defaults and
            // completion is still signalled.
            playerData.PlayerName = "NoWeb!";
            playerData.SecurityLevel = PlayerManager.SecurityLevel.PayingCustomer;
            singlePlayerStateManager.SavingHighScoreCompleted();
        }
    }

    private void CheckExecutionTime(double timestamp, string url)
    {
        // raise an error message if access took a long time
        double diffTime = RenraVelUnityUtils.GetCurrentMS() - timestamp;
        // Reads the thresholds through Instance, not this object. With warn 150 and error 300: 150
        // ms logs nothing, 200 ms logs a warning, and 300 ms or more logs an error.
        if (diffTime > WebAccess.Instance.MaxTimeMSPerWebRequestWarn) {
            string message = string.Format("Retrieving {0} took {1} ms", url, diffTime);
            if (diffTime < WebAccess.Instance.MaxTimeMSPerWebRequestError) {
                log.Warn(message);
            }
            else {
                log.Error(message);
            }
        }
    }

    public void OpenDownloadPage() {
        // Opens one of three download pages on LinkBaseURL: one for the browser web players, one
        // for the OSX dashboard player, and a general page for every other platform.
        if (Application.platform == RuntimePlatform.WindowsWebPlayer ||
            Application.platform == RuntimePlatform.OSXWebPlayer) {
            Application.OpenURL(string.Format("https://{0}/TracesofIlluminationVersions/TOI_Current/tabid/122/Default.aspx",
                LinkBaseURL));
        }
        else if (Application.platform == RuntimePlatform.OSXDashboardPlayer) {
            Application.OpenURL(string.Format("https://{0}/Download/tabid/178/Default.aspx#DashboardWidget",
                LinkBaseURL));
        } else {
            Application.OpenURL(string.Format("https://{0}/Download/tabid/178/Default.aspx",
                LinkBaseURL));
        }

    }

}
