using System.Collections;
using UnityEngine;

/// <summary>
/// The desktop menu, drawn with OnGUI. It lives as long as the game and sits on one object with
/// its helpers (GUIMainConfigLayout, -Evaluation, -Individualization, -Levels, -Tracers,
/// -Multiplayer). Evaluation users (up to RegisteredUser) get the evaluation screen, everyone
/// above it the full game configuration; the configuration types switch between the game screen,
/// the tracer choice and the system settings. While the player's game runs only the chat is drawn.
/// </summary>
/// Do not add new GUIMainConfig####.cs files unless they are very essential.
public class GUIMainConfig : AnimEffectBox {

    private static readonly LoggingFacade log = new LoggingFacade(typeof(GUIMainConfig));

    private static GUIMainConfig instance = null;

    /// <summary>
    /// The int value is stored as "SelectedGameType" and sent to the portal as gameType_id, so the
    /// order must stay.
    /// </summary>
    public enum GameType {
        Tutorial,
        TestPlay,
        SinglePlayer,
        Practice,
        Multiplayer
    }

    /// <summary>
    /// The screens of the menu: the game screen, the tracer choice and the system settings.
    /// </summary>
    public enum ConfigurationType {
        Game,
        Tracer,
        SystemSettings
    }

    public GameType selectedGameType = GameType.SinglePlayer;

    public GUIMainConfigLayout layout;
    public GUIMainConfigEvaluation helperEvaluation;
    public GUIMainConfigIndividualization helperIndividualization;
    public GUIMainConfigLevels helperLevels;
    public GUIMainConfigTracers helperTracers;
    public GUIMainConfigMultiplayer helperMultiplayer;

    private GUIMainConfigPersistence persistence = new GUIMainConfigPersistence();
    private GUIMainConfigSinglePlayer helperSinglePlayer = new GUIMainConfigSinglePlayer();
    private GUIMainConfigSystemSettings helperSystemSettings = new GUIMainConfigSystemSettings();

    private ConfigurationType currentConfigType = ConfigurationType.Game;
    private bool isSwitchingConfigType;
    private bool isStartPlay;
    private bool isRetry;
    /// <summary>
    /// Reset at the start of each OnGUI pass; Invalidate clears it while the pass draws, and the
    /// play button is enabled only while it holds.
    /// </summary>
    private bool isConfigurationValid = true;
    private int lastVehicleFailedFrame = -1;

    public static GUIMainConfig Instance {
        get { return instance; }
    }

    public GUIMainConfigLayout Layout {
        get {
            if (layout == null) {
                layout = GetComponent<GUIMainConfigLayout>();
            }
            return layout;
        }
    }

    public GUIMainConfigPersistence Persistence {
        get { return persistence; }
    }

    public GUIMainConfigIndividualization HelperIndividualization {
        get {
            if (helperIndividualization == null) {
                helperIndividualization = GetComponent<GUIMainConfigIndividualization>();
            }
            return helperIndividualization;
        }
    }

    public GUIMainConfigMultiplayer HelperMultiplayer {
        get {
            if (helperMultiplayer == null) {
                helperMultiplayer = GetComponent<GUIMainConfigMultiplayer>();
            }
            return helperMultiplayer;
        }
    }

    private GUIMainConfigEvaluation HelperEvaluation {
        get {
            if (helperEvaluation == null) {
                helperEvaluation = GetComponent<GUIMainConfigEvaluation>();
            }
            return helperEvaluation;
        }
    }

    private GUIMainConfigLevels HelperLevels {
        get {
            if (helperLevels == null) {
                helperLevels = GetComponent<GUIMainConfigLevels>();
            }
            return helperLevels;
        }
    }

    private GUIMainConfigTracers HelperTracers {
        get {
            if (helperTracers == null) {
                helperTracers = GetComponent<GUIMainConfigTracers>();
            }
            return helperTracers;
        }
    }

    /// <summary>
    /// The setter also stores the game type in the preferences.
    /// </summary>
    public GameType SelectedGameType {
        get { return selectedGameType; }
        set {
            selectedGameType = value;
            Persistence.StoreSelectedGameType();
        }
    }

    public bool HasNoGameGroup {
        get { return GameManager.Instance.HasNoGameGroup; }
    }

    /// <summary>
    /// True from starting a single-player or practice game until its level has started.
    /// </summary>
    public bool IsStartPlay {
        get { return isStartPlay; }
    }

    /// <summary>
    /// True from a Try Again until the new game's level has started.
    /// </summary>
    public bool IsRetry {
        get { return isRetry; }
    }

    public bool DisableHUD {
        get { return Layout.DisableHUD; }
        set { Layout.DisableHUD = value; }
    }

    private void Awake() {
        log.TraceFormat("{0}.Awake()", gameObject.name);

        // The menu outlives the levels; the copy in a reloaded startup scene removes itself.
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        AEBInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start() {
        // A copy that removed itself in Awake sets nothing up.
        if (instance != this) {
            return;
        }
        // The preferences are read once per run; the flag is static in GUIMainConfigPersistence.
        if (!GUIMainConfigPersistence.PreferencesLoaded && !NetworkManager.Instance.IsStandaloneServer) {
            LoadPreferences();
        }
        StartCoroutine(Layout.DoBlink());
        StartAnimation(AnimType.FadeIn);
        // The portal's web session gives the player's security level; an illegal session locks the game.
        if (!NetworkManager.Instance.IsStandaloneServer) {
            StartCoroutine(WebAccess.Instance.CheckWebSession());
        }
    }

    /// <summary>
    /// Reads what GUIMainConfigPersistence writes. Without stored values the player keeps the ID,
    /// gets one of the default names and colours, and single player is selected.
    /// </summary>
    private void LoadPreferences() {
        GamePreferences settings = GamePreferences.Instance;
        PlayerData playerData = GameManager.Instance.PlayerSelfData;

        playerData.UniqueID = settings.GetInt("PlayerID", playerData.UniqueID);
        playerData.PlayerName = settings.GetString("PlayerName", HelperIndividualization.PickRandomDefaultName());
        playerData.WallColor = settings.GetColor("WallColor", HelperIndividualization.PickRandomDefaultColor());
        selectedGameType = (GameType)settings.GetInt("SelectedGameType", (int)GameType.SinglePlayer);
        HelperMultiplayer.UserName = settings.GetString("UserName", string.Empty);
        HelperMultiplayer.UserDataTM = RenraVelUnityUtils.Decrypt(settings.GetString("UserData", string.Empty));

        log.DebugFormat("Preferences loaded: {0} ({1}), {2}", playerData.PlayerName, playerData.UniqueID, selectedGameType);
        GUIMainConfigPersistence.HasLoadedPreferences();
    }

    /// <summary>
    /// Back in the startup level the menu fades in again (a tutorial leaves the box faded out).
    /// </summary>
    private void OnLevelWasLoaded(int level) {
        if (Application.loadedLevelName.Equals(GameManager.Instance.StartupLevel)) {
            StartAnimation(AnimType.FadeIn);
        }
    }

    /// <summary>
    /// Ctrl+0 shows or hides the performance window.
    /// </summary>
    private void Update() {
        if (RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("0") && GUIPerformance.Instance != null) {
            GUIPerformance.Instance.showPerformance = !GUIPerformance.Instance.showPerformance;
        }
    }

    private void OnGUI() {
        GUI.skin = Layout.mySkin;
        GUI.depth = Layout.myDepth;

        // The box width follows the screen width; it never reaches into the button column.
        float boxWidth = Layout.largeConfigBoxWidth;
        if (Screen.width <= Layout.smallToMediumThreshold) {
            boxWidth = Layout.smallConfigBoxWidth;
        } else if (Screen.width <= Layout.mediumToLargeThreshold) {
            boxWidth = Layout.mediumConfigBoxWidth;
        }
        Layout.XPosButtons = Layout.sideMargin + 2 * Layout.buttonWidth + 20;
        Layout.YPosButtons = Layout.sideMargin + 80;
        float boxX = Mathf.Max(Layout.XPosButtons + Layout.buttonWidth + Layout.sideMargin,
                               Screen.width - boxWidth - Layout.sideMargin);
        Layout.ConfigurationBoxWidth = Mathf.Min(boxWidth, Screen.width - boxX - Layout.sideMargin);

        // A player without a team stays in the menu while the group plays (the lobby tells so);
        // once the level scene is loaded the menu is hidden for everyone.
        bool isInGame = !HasNoGameGroup && GameManager.Instance.CurrentGameGroup.Level.IsPlaying
            && (GameManager.Instance.PlayerSelfData.IsInTeam
                || !Application.loadedLevelName.Equals(GameManager.Instance.StartupLevel));
        if (!isInGame && !isStartPlay && !isRetry) {
            isConfigurationValid = true;
            DrawMenu(new Rect(boxX, Layout.YPosButtons, Layout.ConfigurationBoxWidth,
                              Screen.height - Layout.YPosButtons - Layout.sideMargin - 20));
        }

        // The chat overlays menu and level once the server has accepted the player.
        if (NetworkManager.Instance.HasConnected && !HasNoGameGroup && GUIChatManager.Instance != null) {
            GUIChatManager.Instance.OnGUICustom();
        }
    }

    private void DrawMenu(Rect box) {
        GameGroupData currentGameGroup = GameManager.Instance.CurrentGameGroup;
        PlayerData playerData = GameManager.Instance.PlayerSelfData;

        if (playerData.SecurityLevel == PlayerManager.SecurityLevel.Illegal) {
            GUI.Label(new Rect(Layout.sideMargin, Layout.YPosButtons, Screen.width - 2 * Layout.sideMargin, 60),
                      "Your session could not be verified - the game is locked!",
                      GUI.skin.FindStyle("errormsg"));
            return;
        }

        HelperLevels.ShowDownloadProgress(currentGameGroup);

        if (HasNoGameGroup) {
            GUI.Label(new Rect(Layout.sideMargin, Layout.YPosButtons, Screen.width - 2 * Layout.sideMargin, 30),
                      "Joining game group ...");
            return;
        }

        switch (currentConfigType) {
            case ConfigurationType.Game:
                if (playerData.SecurityLevel <= PlayerManager.SecurityLevel.RegisteredUser) {
                    GUIStyle guiTitleStyle = GUI.skin.FindStyle("guititle");
                    float yPosButton2 = Layout.YPosButtons;
                    RenraVelProfilerMethod pm = RenraVelProfiler.Instance.StartCallStopWatch("GUIMainConfig", gameObject.name, "RenderEvaluationGUI");
                    HelperEvaluation.RenderEvaluationGUI(currentGameGroup, pm, ref guiTitleStyle, ref yPosButton2);
                } else {
                    DrawConfigurationBox(box, currentGameGroup);
                    if (!NetworkManager.Instance.IsStandaloneServer) {
                        DrawPlayButtons(currentGameGroup);
                    }
                }
                break;
            case ConfigurationType.Tracer:
            case ConfigurationType.SystemSettings:
                DrawConfigurationBox(box, currentGameGroup);
                break;
        }
    }

    /// <summary>
    /// The animated box of the current configuration type.
    /// </summary>
    private void DrawConfigurationBox(Rect box, GameGroupData currentGameGroup) {
        GUIStyle guiTitleStyle = GUI.skin.FindStyle("guititle");
        // AnimateBoxEffects changes GUI.matrix, so it is restored after the box.
        Matrix4x4 oldMatrix = GUI.matrix;
        if (AnimateBoxEffects(box)) {
            GUI.BeginGroup(box);
            Rect inner = new Rect(0, 0, box.width, box.height);
            GUI.Box(inner, string.Empty);
            GUILayout.BeginArea(new Rect(Layout.sidePadding, Layout.sidePadding,
                                         box.width - 2 * Layout.sidePadding, box.height - 2 * Layout.sidePadding));

            switch (currentConfigType) {
                case ConfigurationType.Game:
                    DrawGameConfiguration(guiTitleStyle, currentGameGroup);
                    break;
                case ConfigurationType.Tracer:
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    DrawConfigurationType();
                    GUILayout.EndHorizontal();
                    HelperTracers.DrawSelectTracer(guiTitleStyle);
                    break;
                case ConfigurationType.SystemSettings:
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
                    DrawConfigurationType();
                    GUILayout.EndHorizontal();
                    helperSystemSettings.DrawSystemSettings(guiTitleStyle);
                    break;
            }

            GUILayout.EndArea();
            GUI.EndGroup();
        }
        GUI.matrix = oldMatrix;
    }

    /// <summary>
    /// Name and colour, the game type and its settings; a standalone server only gets the game
    /// groups of the multiplayer panel.
    /// </summary>
    private void DrawGameConfiguration(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        if (NetworkManager.Instance.IsStandaloneServer) {
            HelperMultiplayer.DrawConfigurationMultiPlayer(guiTitleStyle, currentGameGroup);
            return;
        }

        HelperIndividualization.DrawIndividualization(guiTitleStyle, true);
        GUILayout.Space(10);

        // Once connected to a game server only multiplayer can be chosen.
        GameType newGameType = selectedGameType;
        GUILayout.BeginHorizontal();
        GUI.enabled = !NetworkManager.Instance.IsNetworkActive;
        if (GUILayout.Toggle(newGameType == GameType.Tutorial, "Tutorial")) {
            newGameType = GameType.Tutorial;
        }
        if (GUILayout.Toggle(newGameType == GameType.SinglePlayer, "Single Player")) {
            newGameType = GameType.SinglePlayer;
        }
        if (GUILayout.Toggle(newGameType == GameType.Practice, "Practice")) {
            newGameType = GameType.Practice;
        }
        GUI.enabled = true;
        if (GUILayout.Toggle(newGameType == GameType.Multiplayer, "Multiplayer")) {
            newGameType = GameType.Multiplayer;
        }
        GUILayout.EndHorizontal();
        if (newGameType != selectedGameType) {
            SelectedGameType = newGameType;
            StartAnimation(AnimType.Bump);
        }
        GUILayout.Space(10);

        switch (selectedGameType) {
            case GameType.Tutorial:
                helperSinglePlayer.DrawConfigurationTutorial(guiTitleStyle);
                break;
            case GameType.SinglePlayer:
                helperSinglePlayer.DrawConfigurationSinglePlayer(guiTitleStyle);
                break;
            case GameType.Practice:
                helperSinglePlayer.DrawConfigurationPractice(guiTitleStyle);
                GUILayout.Space(10);
                HelperLevels.DrawSelectLevel(guiTitleStyle, currentGameGroup);
                break;
            case GameType.Multiplayer:
                HelperMultiplayer.DrawConfigurationMultiPlayer(guiTitleStyle, currentGameGroup);
                break;
        }
    }

    /// <summary>
    /// The play button for the selected game type (Ctrl+P as well), the full-screen toggle and
    /// the tooltip of the control under the mouse. In multiplayer, play tells the server that the
    /// player is ready; once the wait for the others has run out it becomes force-play.
    /// </summary>
    private void DrawPlayButtons(GameGroupData currentGameGroup) {
        PlayerData playerData = GameManager.Instance.PlayerSelfData;
        float yPosButton = Layout.YPosButtons + Layout.buttonHeight + 15;

        LevelData level = currentGameGroup.CurrentLevel;
        GUIContent playContent = new GUIContent("[P]lay Single Player", "Play the three levels of the single-player mode - the faster you win, the better your score!");
        bool canPlay = true;
        switch (selectedGameType) {
            case GameType.Tutorial:
                level = currentGameGroup.tutorialLevels[(int)TutorialStateManager.Instance.CurrentTutorialLevel];
                playContent = new GUIContent("[P]lay Tutorial", "Start the selected part of the tutorial.");
                break;
            case GameType.Practice:
                playContent = new GUIContent("[P]lay Practice", "Practice in the selected level against the teams you have configured.");
                break;
            case GameType.Multiplayer:
                bool forcePlay = playerData.IsReadyToPlay
                    && currentGameGroup.TimeWaitingForPlayers >= currentGameGroup.maxWaitTimeForPlayers;
                playContent = forcePlay
                    ? new GUIContent("Force-[P]lay", "Start without waiting for the players who have not hit play.")
                    : new GUIContent("[P]lay Multiplayer", "Tell the others in your game group that you are ready to play.");
                canPlay = NetworkManager.Instance.HasConnected && playerData.IsInTeam && !currentGameGroup.Level.IsPlaying
                    && (!playerData.IsReadyToPlay || (forcePlay && !playerData.WantsForcePlay));
                break;
        }

        GUIStyle playStyle = Layout.Blink ? GUI.skin.FindStyle("buttonPlayNow") : GUI.skin.button;
        GUI.enabled = canPlay && isConfigurationValid && Application.CanStreamedLevelBeLoaded(level.fileName);
        if (GUI.Button(new Rect(Layout.XPosButtons - Layout.buttonWidth, yPosButton, Layout.buttonWidth * 2,
                                Layout.buttonHeight * 2), playContent, playStyle)
            || (GUI.enabled && RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("p")
                && Event.current.type == EventType.KeyDown)) {
            switch (selectedGameType) {
                case GameType.Tutorial:
                    SelectedGameType = GameType.Tutorial;
                    currentGameGroup.StartTutorialLevel();
                    TutorialStateManager.Instance.StartSession();
                    break;
                case GameType.Practice:
                    StartPracticeGame(currentGameGroup);
                    break;
                case GameType.Multiplayer:
                    MultiplayerStateManager.Instance.StartSession();
                    currentGameGroup.StartGame(true);
                    StartAnimation(AnimType.Bump);
                    break;
                default:
                    StartSinglePlayerGame(currentGameGroup);
                    break;
            }
        }
        GUI.enabled = true;
        yPosButton += 2 * Layout.buttonHeight + 20;

        Layout.PaintFullScreenToggleButton(Layout.XPosButtons, yPosButton, Layout.buttonWidth, Layout.buttonHeight);
        yPosButton += Layout.buttonHeight + 20;

        // GUI.tooltip only knows the controls drawn so far, so the tooltip comes last.
        if (!string.IsNullOrEmpty(GUI.tooltip)) {
            GUIStyle tooltipStyle = new GUIStyle(GUI.skin.label);
            tooltipStyle.wordWrap = true;
            Rect tooltipRect = new Rect(Layout.sideMargin, yPosButton, Layout.XPosButtons + Layout.buttonWidth - Layout.sideMargin, 140);
            GUI.Box(tooltipRect, string.Empty);
            GUI.Label(new Rect(tooltipRect.x + 10, tooltipRect.y + 10, tooltipRect.width - 20, tooltipRect.height - 20),
                      GUI.tooltip, tooltipStyle);
        }
    }

    /// <summary>
    /// Toggles for the configuration types, one above the other, drawn into the caller's layout
    /// group.
    /// </summary>
    public void DrawConfigurationType() {
        GUILayout.BeginVertical();
        if (GUILayout.Toggle(currentConfigType == ConfigurationType.Game, new GUIContent("Game", "Your name, your color and the game to play."))
            && currentConfigType != ConfigurationType.Game) {
            StartCoroutine(SwitchConfigType(ConfigurationType.Game));
        }
        if (GUILayout.Toggle(currentConfigType == ConfigurationType.Tracer, new GUIContent("Tracer", "Choose the vehicle you ride."))
            && currentConfigType != ConfigurationType.Tracer) {
            StartCoroutine(SwitchConfigType(ConfigurationType.Tracer));
        }
        if (GUILayout.Toggle(currentConfigType == ConfigurationType.SystemSettings, new GUIContent("System", "Screen, quality and audio settings."))
            && currentConfigType != ConfigurationType.SystemSettings) {
            StartCoroutine(SwitchConfigType(ConfigurationType.SystemSettings));
        }
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Turns the box to the new configuration type: to the right for a later type, to the left for
    /// an earlier one; the content changes when the box stands edge-on. While another animation
    /// runs, the type changes at once.
    /// </summary>
    public IEnumerator SwitchConfigType(ConfigurationType configType) {
        if (configType == currentConfigType || isSwitchingConfigType) {
            yield break;
        }
        if (AllAnimationsDone) {
            isSwitchingConfigType = true;
            StartAnimation(configType > currentConfigType ? AnimType.RotateFadeRight : AnimType.RotateFadeLeft);
            yield return new WaitForSeconds(rotationTime * 0.5f);
            isSwitchingConfigType = false;
        }
        log.DebugFormat("Configuration type {0} -> {1}", currentConfigType, configType);
        currentConfigType = configType;
    }

    /// <summary>
    /// Marks the configuration drawn in this GUI pass as not playable, e.g. a too dark wall color.
    /// </summary>
    public void Invalidate() {
        isConfigurationValid = false;
    }

    /// <summary>
    /// Starts the single-player session from its first level.
    /// </summary>
    public void StartSinglePlayerGame(GameGroupData gameGroup) {
        log.Debug("Starting single player game");
        SelectedGameType = GameType.SinglePlayer;
        isStartPlay = true;
        SinglePlayerStateManager.Instance.StartSession();
        gameGroup.CurrentLevel = gameGroup.LevelDataInstances[0].MetaData;
        gameGroup.StartGame(true);
    }

    /// <summary>
    /// Starts a practice game in the selected level with the practice settings of GameManager.
    /// </summary>
    public void StartPracticeGame(GameGroupData gameGroup) {
        log.Debug("Starting practice game");
        SelectedGameType = GameType.Practice;
        isStartPlay = true;
        PracticeStateManager.Instance.StartSession();
        gameGroup.StartGame(true);
    }

    /// <summary>
    /// Called by the level once it has started.
    /// </summary>
    public void StartPlayDone() {
        isStartPlay = false;
        isRetry = false;
    }

    /// <summary>
    /// A lost single-player game is tried again.
    /// </summary>
    public void DoRetry() {
        isRetry = true;
    }

    /// <summary>
    /// The chosen tracer is above the ones the player has qualified for. The tracer GUI asks on
    /// every GUI event of the frame, so the message is shown once per frame.
    /// </summary>
    [RPC]
    public void RPCPlayerChangedVehicleFailed() {
        if (lastVehicleFailedFrame == Time.frameCount) {
            return;
        }
        lastVehicleFailedFrame = Time.frameCount;
        GUISystemMessages.Instance.ShowGameMessage("You have not qualified for this tracer, yet!");
        StartAnimation(AnimType.RotateFadeLeft);
    }
}
