using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class to store the Level State Information (delegate of Game Group).
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class LevelStatusGameGroup : MonoBehaviour {

    #region fields

    /// <summary>
    /// Logging Facade for this class.
    /// </summary>
    private static readonly LoggingFacade log = new LoggingFacade(typeof(LevelStatusGameGroup));

    /// <summary>
    /// Data of Game Group.
    /// </summary>
    public GameGroupData gameGroup;

    /// <summary>
    /// Indicates if a games server waiting for connection to all players
    /// </summary>
    private bool isServerWaitingForPlayers = false;

    /// <summary>
    /// Indicates if the level is currently loading.
    /// </summary>
    private bool isLoading = false;

    /// <summary>
    /// If set to true, the spawning sequence can be skipped with space bar
    /// </summary>
    private bool skipSpawning = false;

    /// <summary>
    /// Indicates if the game level is currently spawning (at least one team is spawning).
    /// </summary>
    private bool isSpawning = false;

    /// <summary>
    /// Indicates if the game level is already spawned completely.
    /// </summary>
    private bool isSpawningFinished = false;

    /// <summary>
    /// Indicates if the game level is already playing.
    /// </summary>
    private bool isPlaying = false;

    /// <summary>
    /// Reference to Level Status (within current level).
    /// </summary>
    private LevelStatus levelStatus;

    #endregion fields

    #region properties

    /// <summary>
    /// Gets or sets a value indicating whether this 'LevelStatusGameGroup' is waiting for players.
    /// </summary>
    /// <value><c>true</c> if this server is still waiting for players; otherwise, <c>false</c>.</value>
    public bool IsServerWaitingForPlayers {
        get { return this.isServerWaitingForPlayers; }
        set { this.isServerWaitingForPlayers = value; }
    }

    /// <summary>
    /// Gets a value indicating whether ... the level is curerntly loading.
    /// </summary>
    public bool IsLoading {
        get { return this.isLoading; }
    }

    /// <summary>
    /// Gets a value indicating whether the spawning sequence can be skipped.
    /// </summary>
    public bool SkipSpawning {
        get { return this.skipSpawning; }
    }

    /// <summary>
    /// Gets a value indicating whether ... the game level is currently spawning (at least one team is spawning).
    /// </summary>
    public bool IsSpawning {
        get { return this.isSpawning; }
    }

    /// <summary>
    /// Gets a value indicating whether ... the game level is already spawned completely.
    /// </summary>
    public bool IsSpawningFinished {
        get { return this.isSpawningFinished; }
    }

    /// <summary>
    /// Gets a value indicating whether ... the game level is already playing (J and K pressed, respectively any jump or turn occured, after spawning).
    /// </summary>
    public bool IsPlaying {
        get { return this.isPlaying; }
    }

    #endregion

    #region initialization

    /// <summary>
    /// Resets the state of the level (e.g. if new game is created in this game session ).
    /// </summary>
    public void ResetLevelStatus() {
        // skipSpawning and IsServerWaitingForPlayers are left unchanged; SpawnTeams resets
        // skipSpawning itself.
        this.isPlaying = false;
        this.isLoading = false;
        this.isSpawning = false;
        this.isSpawningFinished = false;
        this.levelStatus = null;
    }

    /// <summary> Sets the IsPlaying status of the local player for the whole game group.
    /// </summary>
    /// <param name='serverPlaying'>
    /// If set to <c>true</c>, local player control the cycles.
    /// If set to <c>false</c>, the game is over for this player/team.
    /// </param>
    public void SetIsServerPlaying(bool serverPlaying) {
        log.DebugFormat("SetIsServerPlaying(serverPlaying:{0})", serverPlaying);
        this.isPlaying = serverPlaying;
        if (!this.isPlaying) { // if the server stops playing reset spawning finished
            this.isSpawningFinished = false;
        }
    }

    /// <summary>
    /// Loads the level locally (single player or client, not on dedicated server).
    /// </summary>
    /// <param name='doActivateCycles'>
    /// Indicates if the cycles are activated ... use <c>false</c> for instance in main menu!
    /// </param>
    public void LoadLocalLevel(bool doActivateCycles) {
        this.isLoading = true;

        log.DebugFormat("Loading level {0}", this.gameGroup.CurrentLevel.fullName);

        RenraVelProfilerMethod profilerMethod = RenraVelProfiler.Instance.StartCallStopWatch("GUIMainConfig", this.gameObject.name, "LoadLocalLevel");
        if (doActivateCycles && TracerManager.Instance != null) { // if the world is not reset, the TracerManager has to be activated manually
            TracerManager.Instance.ActivateCycles();
        }
        // LoadLevelAsync only starts the load and returns at once. The "loaded" log and the flag
        // changes below run before the scene exists, and RegisterWithLevel polls until its
        // LevelStatus can be found.
        Application.LoadLevelAsync(this.gameGroup.CurrentLevel.fileName);
        profilerMethod.CallIsFinished();

        log.DebugFormat("Level {0} loaded", this.gameGroup.CurrentLevel.fullName);

        this.isLoading = false;
        this.isSpawning = true;
        // isPlaying becomes true right away, before any team has spawned.
        this.isPlaying = true;

        this.InitializeLevel();
    }

    /// <summary>
    /// Loads level after network has been synchronized (called on clients).
    /// </summary>
    /// <param name='level'>
    /// Index of Level within Game Group in LevelStatus component of current level.
    /// </param>
    [RPC]
    public IEnumerator RPCLoadLevel(int level) {
        // The waiting flag clears as soon as the load RPC arrives, before the level loads.
        this.isServerWaitingForPlayers = false;

        if (NetworkManager.Instance.IsNetworkActive) {
            log.DebugFormat("RPC-Call started: RPCLoadLevel(level={0})", level);
            // The prefix is the level's levelID plus 10, for example levelID 3 gives prefix 13.
            // CheckGameOver sets it back to 0 before loading the startup level.
            Network.SetLevelPrefix(this.gameGroup.Levels[level].levelID + 10);
        }

        this.isLoading = true;
        log.DebugFormat("Loading level {0}", level);
        // A standalone server loads no scene and activates no cycles, but still runs
        // InitializeLevel below.
        if (!NetworkManager.Instance.IsStandaloneServer) {
            RenraVelProfilerMethod profilerMethod = RenraVelProfiler.Instance.StartCallStopWatch("GUIMainConfig", this.gameObject.name, "RPCLoadLevel.LL");
            TracerManager.Instance.ActivateCycles();
            Application.LoadLevelAsync(this.gameGroup.Levels[level].fileName);
            profilerMethod.CallIsFinished();
        }
        log.DebugFormat("Level {0} loaded", level);

        this.InitializeLevel();

        if (NetworkManager.Instance.IsNetworkActive) {
            // Only in network games: wait one frame end plus half a second before telling every
            // GameObject the level is loaded. DontRequireReceiver lets objects without an
            // OnNetworkLoadedLevel handler be skipped without error.
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(0.5f);

            log.DebugFormat("RPC-Call finished: RPCLoadLevel(level={0})", level);

            foreach (GameObject gameObj in FindObjectsOfType(typeof(GameObject))) {
                gameObj.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
            }
        }
        // isLoading stays true through the network wait above.
        this.isLoading = false;
    }

    /// <summary>
    /// Initializes the level, e.g. gather the LevelStatus component and the camera manager.
    /// </summary>
    public void InitializeLevel() {
        this.StartCoroutine(this.RegisterWithLevel());
    }

    /// <summary>
    /// Registers this Game Group with the Level and waits until this has finished.
    /// </summary>
    private IEnumerator RegisterWithLevel() {
        // Two frame ends pass before the first lookup so the newly loading scene can start.
        this.levelStatus = null;
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        bool hasRegistered = false;
        int countFrames = 0;
        // The loop ends only once GetLevelByData returns a LevelStatus and the group is added;
        // there is no frame limit. KeyNotFoundException means the level is not known yet and is
        // counted and logged. A null result retries silently.
        while (!hasRegistered) {
            yield return new WaitForEndOfFrame();
            try {
                this.levelStatus = LevelStatus.GetLevelByData(this.gameGroup.CurrentLevel);
                if (this.levelStatus != null) {
                    this.levelStatus.AddGameGroup(this.gameGroup);
                    hasRegistered = true;
                }
            } catch (KeyNotFoundException exc) {
                countFrames++;
                log.WarnFormat("Waited for {0} frames to register {1} ({2})", countFrames, this.gameGroup.CurrentLevel, exc.Message);
            }
        }
        if (GUIManager.Instance != null) {
            GUIManager.Instance.CurrentGuiState = GUIManager.GuiState.Playing;
        }

        // We do the level game group setup ourself for local and test only (Practice, Tutorial, SinglePlayer), otherwise the NetViewSynchronizer does it with RPCs
        if (!NetworkManager.Instance.IsNetworkActive && GUIMainConfig.Instance.selectedGameType != GUIMainConfig.GameType.TestPlay) {
            this.StartCoroutine(this.CreateLevelGameGroup());
        }
    }

    /// <summary>
    /// Called when the game really starts (after spawning sequence).
    /// </summary>
    public void StartPlaying() {
        this.isSpawning = false;
        this.isSpawningFinished = true;
    }

    /// <summary>
	/// Starts the game level (if loaded) by spawning the teams.
	/// </summary>
	public void StartGameLevel() {
        log.InfoFormat("StartGameLevel({0}) started", gameGroup.GameGroupName);
        if (this.levelStatus == null) {
            this.levelStatus = LevelStatus.GetLevelByData(this.gameGroup.CurrentLevel);
        }

        this.levelStatus.isTestLevel = false;
        if (this.levelStatus.SoundTrack != null) {
            SoundManager.Instance.PlayMusic(this.levelStatus.SoundTrack);
        }
        // The spawn background sound fades over half a second while the level music starts.
        SoundManager.Instance.FadeOutAudioSource(this.levelStatus.SpawnBackgroundSound, 0.5f);

        // initialize all Power Ups of this level
        foreach (PowerUp powerUp in FindObjectsOfType(typeof(PowerUp))) {
            powerUp.Activate();
        }

        // SetUI
        switch (GUIMainConfig.Instance.selectedGameType) {
            case GUIMainConfig.GameType.SinglePlayer:
                SinglePlayerStateManager.Instance.StartLevel();
                break;
            case GUIMainConfig.GameType.Tutorial:
                TutorialStateManager.Instance.StartLevel();
                break;
        }
    
    
        // start all timers
        if (this.levelStatus.timedAnimations != null && this.levelStatus.timedAnimations.Length > 0) {
            foreach (TimeTriggeredAnimationController animCtrl in this.levelStatus.timedAnimations) {
                if (animCtrl != null) {
                    animCtrl.TriggerTimer();
                }
            }
        }

        // Game-over polling starts only here, after spawning has finished.
        this.StartCoroutine(this.CheckGameOver(this.gameGroup));

        log.InfoFormat("StartGameLevel({0}) finished", gameGroup.GameGroupName);
    }

    /// <summary>
    /// Periodically checks if the game is over, if yes the global actions for this are performed (e.g. destroy of level, player lobby etc.)
    /// </summary>
    public IEnumerator CheckGameOver(GameGroupData gameGroup) {
        if (this.levelStatus == null) {
            this.levelStatus = LevelStatus.GetLevelByData(gameGroup.CurrentLevel);
        }

        log.InfoFormat("CheckGameOver({0}) started - checking if game is still playing...", gameGroup.GameGroupName);
        bool gamePlaying = true;
        while (gamePlaying) {
            // On a standalone server neither branch runs, so gamePlaying stays true and this loop
            // keeps polling without ending. Local game types without a case below, such as
            // TestPlay, do the same.
            if (!NetworkManager.Instance.IsStandaloneServer && !NetworkManager.Instance.IsNetworkActive) {
                switch (GUIMainConfig.Instance.selectedGameType) {
                    case GUIMainConfig.GameType.Tutorial:
                        gamePlaying = TutorialStateManager.Instance.CheckStillPlaying(this.levelStatus, gameGroup);
                        break;
                    case GUIMainConfig.GameType.Practice:
                        gamePlaying = PracticeStateManager.Instance.CheckStillPlaying(this.levelStatus, gameGroup);
                        break;
                    case GUIMainConfig.GameType.SinglePlayer:
                        gamePlaying = SinglePlayerStateManager.Instance.CheckStillPlaying(this.levelStatus, gameGroup);
                        break;
                }
            } else if (!NetworkManager.Instance.IsStandaloneServer) {
                gamePlaying = MultiplayerStateManager.Instance.CheckStillPlayingClient(this.levelStatus, gameGroup);
            }

            log.DebugFormat("CheckGameOver({0}): ... checked - now waiting!", gameGroup.GameGroupName);
            yield return new WaitForSeconds(0.5f); // once every 500 msecs
        }

        log.DebugFormat("Game is no longer playing - initiating level end sequence (depends on game type)");

        // SinglePlayer hands level end to CompleteLevel. Fade-out, prefix reset and loading the
        // startup level only happen for other game types.
        if (GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.SinglePlayer) {
            SinglePlayerStateManager.Instance.CompleteLevel(levelStatus, gameGroup);
        } else {
            SoundManager.Instance.FadeOutFull(.9f);
            // The one-second wait covers the 0.9 second music fade before the scene is replaced.
            yield return new WaitForSeconds(1.0f); // one second for fade out...

            gameGroup.GameFinished();

            Network.SetLevelPrefix(0);
            Application.LoadLevel(GameManager.Instance.StartupLevel);
        
            if (GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.Tutorial) { // need to set tutorial as done only on tutorial to not flag normal and practice games as done
                // This uses GameManager's current game group, not the gameGroup parameter.
                GameManager.Instance.CurrentGameGroup.FinishTutorialLevel();
            }
            log.InfoFormat("CheckGameOver({0}) finished - that means: GAME OVER, loading startup level!", gameGroup.GameGroupName);
        }
    }

    #endregion initialization

    #region spawning

    /// <summary>
    /// Creates the level game group (gets the player datas and far the teams, call SpawnTeams then).
    /// </summary>
    public IEnumerator CreateLevelGameGroup() {
        PlayerData playerData = GameManager.Instance.PlayerSelfData;
        PlayerData enemyPlayerData = null;

        // Teams are cleared first so a repeated call does not add to teams from a previous run.
        this.gameGroup.ClearTeams();
        if (this.levelStatus == null) {
            this.levelStatus = LevelStatus.GetLevelByData(this.gameGroup.CurrentLevel);
        }
        switch (GUIMainConfig.Instance.selectedGameType) {
            case GUIMainConfig.GameType.Tutorial:
                gameGroup.CreateTeam("Your Team");
                gameGroup.JoinTeam(gameGroup.GetTeamByIndex(0), playerData);
                break;
            case GUIMainConfig.GameType.SinglePlayer:
                SinglePlayerStateManager.Instance.CreateGameGroupTeamsAndPlayers(levelStatus, levelStatus.aiOpponents, gameGroup);
                break;
            case GUIMainConfig.GameType.Practice:
                gameGroup.CreateTeam("Your Team");
                gameGroup.JoinTeam(gameGroup.GetTeamByIndex(0), playerData);
                // Own team: the player plus TeamSize - 1 computer helpers at difficulty 10. Every
                // other team gets TeamSize computer players at the global difficulty. Example:
                // TeamCount 3 and TeamSize 2 give the player with 1 helper, plus two teams of 2,
                // so 5 computer players.
                for (int playerID = 0; playerID < (GameManager.Instance.TeamSize - 1); playerID++) {
                    enemyPlayerData = new PlayerData(UniqueIDManager.Instance.NewUniqueID(), GUIMainConfig.Instance.HelperIndividualization.PullName(), this.levelStatus.PullWallColor());
                    enemyPlayerData.DifficultyLevel = 10; // DummyTeam Settings
                    enemyPlayerData.ProactiveLevel = GameManager.Instance.ProactiveLevel;
                    enemyPlayerData.IsUserControlled = false;
                    gameGroup.JoinTeam(gameGroup.GetTeamByIndex(0), enemyPlayerData);
                }
                for (int teamID = 1; teamID < GameManager.Instance.TeamCount; teamID++) {
                    gameGroup.CreateTeam(this.levelStatus.PullTeamName());
                    for (int playerID = 0; playerID < (GameManager.Instance.TeamSize); playerID++) {
                        enemyPlayerData = new PlayerData(UniqueIDManager.Instance.NewUniqueID(), GUIMainConfig.Instance.HelperIndividualization.PullName(), this.levelStatus.PullWallColor());
                        enemyPlayerData.DifficultyLevel = GameManager.Instance.DifficultyLevel;
                        enemyPlayerData.ProactiveLevel = GameManager.Instance.ProactiveLevel;
                        enemyPlayerData.IsUserControlled = false;
                        gameGroup.JoinTeam(gameGroup.GetTeamByIndex(teamID), enemyPlayerData);
                    }
                }
                break;
        }

        yield return new WaitForEndOfFrame();
        this.StartCoroutine(this.SpawnTeams(gameGroup));
    }

    /// <summary>
    /// Update this instance (mainly for spawning skip control).
    /// </summary>
    public void Update() {
        // The |= keeps the flag set once Space is pressed until SpawnTeams resets it. Update only
        // runs while SpawnTeams keeps this component enabled.
        this.skipSpawning |= Input.GetKey(KeyCode.Space);
    }

    /// <summary>
    /// Spawns the teams (by instantiation) of active game group (controlled by its data), game over delay negative -> no game over control, 0-> immediate game over control, otherwise -> delay of gameover control.
    /// </summary>
    /// <param name='gameGroup'>
    /// Active game group.
    /// </param>
    public IEnumerator SpawnTeams(GameGroupData gameGroup) {
        log.InfoFormat("SpawnTeams({0}): Sending RPCSpawnTeamsInit on {1}", gameGroup.GameGroupName, this.networkView.group);
        this.enabled = true; // to enable skipping
        this.skipSpawning = false;
        gameGroup.ActionOccured(); // avoid idle on spawning

        // Called directly on this instance, like RPCPullTeamInformation below, not sent through
        // the network view.
        this.RPCSpawnTeamsInit();

        this.levelStatus = LevelStatus.GetLevelByData(gameGroup.CurrentLevel);
        // Teams spawn one after another, each waiting for the previous one to finish. The loop
        // stops early once the group's idle time is exceeded, and RPCSpawnTeamsFinish still runs
        // afterwards.
        for (int teamID = 0; teamID < gameGroup.TeamCount && !gameGroup.IsIdleTimeExceeded; teamID++) {
            // Prefab 0 is used only for team 0 in Practice and SinglePlayer; every other team uses
            // prefab 1. teamPrefabs needs at least two entries and teamSpawnPoints at least
            // TeamCount entries.
            int teamPrefabID = 1;
            if (teamID == 0) {
                if (GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.Practice || //
                    GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.SinglePlayer) { // Own team
                    teamPrefabID = 0;
                }
            }
            Transform teamTransform = (Transform)Instantiate(levelStatus.teamPrefabs[teamPrefabID],
                levelStatus.teamSpawnPoints[teamID].position, levelStatus.teamSpawnPoints[teamID].rotation);
            log.InfoFormat("SPAWN Team {1} Position: {0}", teamTransform.localPosition, teamID);

            if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive) {
                teamTransform.networkView.group = gameGroup.NetworkGroupInLevel;
            }

            TRaceONTeam team = teamTransform.GetComponent<TRaceONTeam>();
            team.RPCPullTeamInformation(gameGroup.UniqueID, teamID);

            // needed to change camera background color for current level,
            // otherwise the background color changes to the current one only after map camera flight (not "smooth")
            if (NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer) {
                CameraManager.Instance.SetTeamSpawnCamerasBackgroundColor(team);
            }

            // Set before the coroutine starts so the wait loop below does not end at once. The
            // wait ends when team.isSpawning turns false or idle time is exceeded.
            team.isSpawning = true;
            this.StartCoroutine(team.SpawnCyclesNetwork(this.levelStatus, teamID, gameGroup));

            gameGroup.ActionOccured(); // avoid idle on spawning
            while (team.isSpawning && !gameGroup.IsIdleTimeExceeded) {
                yield return new WaitForEndOfFrame();
            }
        }

        this.RPCSpawnTeamsFinish();
        // Disabling stops Update, so Space is no longer polled after spawning.
        this.enabled = false;
    }

    /// <summary>
    /// RPC called at the beginning of spawning cycles of all teams.
    /// </summary>
    [RPC]
    public void RPCSpawnTeamsInit() {
        log.DebugFormat("RPC-Call started: RPCSpawnTeamsInit()");
        if (!NetworkManager.Instance.IsStandaloneServer) {
            if (this.levelStatus == null) {
                this.levelStatus = LevelStatus.GetLevelByData(this.gameGroup.CurrentLevel);
            }
            // For the spawn sequence the main camera is off and the black and map cameras are on,
            // until RPCSpawnTeamsFinish switches them back.
            levelStatus.CameraManager.CameraMainActivation(false);
            levelStatus.CameraManager.CameraBlackActivation(true);
            levelStatus.CameraManager.CameraMap.gameObject.active = true;

            GUIPerformance.Instance.IsSpawnSequence = true;
        }
        this.isSpawning = true;
        log.DebugFormat("RPC-Call finished: RPCSpawnTeamsInit()");
    }

    [RPC]
    public void RPCSpawnTeam(int gameGroupID, NetworkViewID viewID, int teamPrefabID, Vector3 position, Quaternion rotation) {
        if (this.levelStatus == null) {
            this.levelStatus = LevelStatus.GetLevelByData(this.gameGroup.CurrentLevel);
        }
        Transform teamTransform = (Transform)Instantiate(levelStatus.teamPrefabs[teamPrefabID], position, rotation);
        log.InfoFormat("SPAWN Team {1} Position: {0}", teamTransform.localPosition, teamPrefabID);
        // The given view ID is assigned to the new instance's network view so it matches the
        // sender's. The log prints the prefab index in the team slot.
        teamTransform.networkView.viewID = viewID;
        teamTransform.networkView.group = GameManager.Instance.GetGameGroup(gameGroupID).NetworkGroupInLevel;
    }

    /// <summary>
    /// RPC called at the ending of spawning all teams.
    /// </summary>
    [RPC]
    public void RPCSpawnTeamsFinish() {
        log.DebugFormat("RPC-Call started: RPCSpawnTeamsFinish()");
        if (!NetworkManager.Instance.IsStandaloneServer) {
            if (this.levelStatus == null) {
                this.levelStatus = LevelStatus.GetLevelByData(this.gameGroup.CurrentLevel);
            }
            // This reverses RPCSpawnTeamsInit: black camera off, main camera on, map camera
            // hidden.
            levelStatus.CameraManager.CameraBlackActivation(false);
            levelStatus.CameraManager.CameraMainActivation(true);
            levelStatus.CameraManager.CameraMap.gameObject.active = false;
            MapCamController mapCamComp = levelStatus.CameraManager.CameraMap.GetComponent<MapCamController>();
            mapCamComp.FarCameraScale(); // prepare MapCam for last spectator camera mode
        }

        // Order: spawning flags are cleared first, then the group switches to playing, then the
        // level start begins game-over polling.
        this.SpawningFinished();
        this.gameGroup.StartPlayingInLevel(); // needed for local game switches in NetViewSynchronizer
        this.gameGroup.Level.StartGameLevel();
        log.DebugFormat("RPC-Call finished: RPCSpawnTeamsFinish()");
    }

    /// <summary>
    /// Calles if all cycles of the level have spawned.
    /// </summary>
    public void SpawningFinished() {
        this.isSpawning = false;

        if (!NetworkManager.Instance.IsStandaloneServer) {
            GUIPerformance.Instance.IsSpawnSequence = false;
        }
    }

    #endregion spawning

    #region working RPCs

    /// <summary>
    /// All clients start the camera animations.
    /// </summary>
    [RPC]
    public void RPCCameraBlackActivation(bool doActivate) {
        log.DebugFormat("RPC-Call started: RPCCameraBlackActivation(doActivate={0})", doActivate);
        if (this.levelStatus == null) {
            this.levelStatus = LevelStatus.GetLevelByData(this.gameGroup.CurrentLevel);
        }
        levelStatus.CameraManager.CameraBlackActivation(doActivate);
        log.DebugFormat("RPC-Call finished: RPCCameraBlackActivation(doActivate={0})", doActivate);
    }

    #endregion working RPCs
}
