using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Controls all GUIs in the game. Mostly transitions. Caution: State handling may get mixed up with e.g. GameManager.
/// </summary>
public class GUIManager : MonoBehaviour
{
    /// <summary>
    /// Every State the GUI may take. These states get handled in UpdateVisibility().
    /// </summary>
    public enum GuiState { 
        MainMenu = 0, 
        Playing, 
        Tutorials, 
        Practice, 
        Multiplayer, 
        Configuration,
        StartupPanels,
    }

    /// <summary>
    /// A public field so it can be set in the inspector; the property below only wraps it.
    /// </summary>
    public GuiState currentGuiState = GuiState.MainMenu;

    public GuiState CurrentGuiState {
        get { return currentGuiState; }
        set { currentGuiState = value; }
    }

    // Editor: Fonts
    public FontDefinition fontGameTitle;
    public FontDefinition fontLabel;
    public FontDefinition fontSmall;
    public Texture2D buttonSquare;
    public Texture2D buttonSquareActive;
    public Texture2D buttonNarrow;
    public Texture2D buttonNarrowActive;
    public Texture2D buttonWide;
    public Texture2D buttonWideActive;
    public Texture2D textBoxNormal;
    public Material atlasMaterial;

    // Editor: Components

    // border
    public SpriteText borderGameTitle;
    public SpriteText borderGameSubTitle;
    public SpriteText borderIsNonProduction;
    public SpriteText borderPerformanceStats;
    public SpriteText borderHelpText;

    // main menu
    public UIButton mainMenuPlay;
    public UIButton mainMenuTutorials;
    public UIButton mainMenuPractice;
    public UIButton mainMenuMultiplayer;
    public UIButton mainMenuConfiguration;

    // config
    public UIPanelManager startupPanels; // Contains panel1Nicknames and generated panels (for startup)

    // config panel 1 nicknames
    public UIPanel panel1Nickname;
    public SpriteText panel1LabelNickname;
    public UITextField panel1TextFieldNickname;
    public UIButton panel1ButtonNext;

    public float moveOutTimeSeconds = 1f;
    public float moveInTimeSeconds = 2f;
    public PositionManager.State currentPositionState = PositionManager.State.MediumDensityLandscape;

    /// <summary>
    /// Defines the update interval for computations like performance measurements.
    /// </summary>
    public float updateInterval = 0.5f;

    /// <summary>
    /// Set by the first Awake; duplicates destroy their own game object.
    /// </summary>
    private static GUIManager instance = null;
    private static readonly LoggingFacade log = new LoggingFacade(typeof(GUIManager));

    /// <summary>
    /// Used by SceneLoadingManager to be informed when everything was initialized.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>
    public static GUIManager Instance
    {
        get { return GUIManager.instance; }
    }

    /// <summary>
    /// Used to keep track what PositionManagers or elements are being transitioned.
    /// </summary>
    /// <value>
    /// The state of the current position.
    /// </value>
    public PositionManager.State CurrentPositionState
    {
        get
        {
            return currentPositionState;
        }
        set
        {
            // Every PositionManager then snaps to the new state, with no animation.
            log.TraceFormat("GUIManager.CurrentPositionState {0} -> {1}", currentPositionState, value);
            currentPositionState = value;

            // Position all current known elements
            PositionManager[] children = (PositionManager[])UnityEngine.Object.FindObjectsOfType(typeof(PositionManager));

            foreach (PositionManager child in children)
            {
                child.SwitchState(currentPositionState);
            }
        }
    }

    /// <summary>
    /// Switches the GUI state.
    /// </summary>
    /// <param name='state'>
    /// State. 
    /// </param>
    public void SwitchGuiState(GuiState state)
    {
        // Runs as a coroutine because the state may only change after the move-out time has
        // passed.
        this.StartCoroutine(this.SwitchState(state));
    }
    
    private IEnumerator SwitchState(GuiState state)
    {
        this.MoveGUIOut(this.moveOutTimeSeconds);
        
        yield return new WaitForSeconds(this.moveOutTimeSeconds);
        
        // The state changes while the elements are out of view, then they animate back to the
        // current layout.
        this.CurrentGuiState = state;
        this.CheckVisibility();
        this.UpdatePositionManagers(this.CurrentPositionState, this.moveInTimeSeconds);
    }

    public void MoveGUIOut(float switchTimeSeconds)
    {
        // Medium is used if the density matches none of the cases.
        PositionManager.State newState = PositionManager.State.MediumDensityOut; //Default
        
        switch(QualityManager.Instance.CurrentScreenDensity)
        {
            case QualityManager.ScreenDensity.Low:
                newState = PositionManager.State.LowDensityOut;
                break;
            
            case QualityManager.ScreenDensity.Medium:
                newState = PositionManager.State.MediumDensityOut;
                break;
            
            case QualityManager.ScreenDensity.High:
                newState = PositionManager.State.HighDensityOut;
                break;
            
            case QualityManager.ScreenDensity.Large:
                newState = PositionManager.State.LargeScreenOut;
                break;
        }
        
        this.UpdatePositionManagers(newState, switchTimeSeconds);
    }
    
    public void UpdatePositionManagers(PositionManager.State state, float switchTimeSeconds)
    {
        PositionManager[] children = (PositionManager[])UnityEngine.Object.FindObjectsOfType(typeof(PositionManager));

        foreach (PositionManager child in children)
        {
            // Hidden elements snap with no animation, so they are already in place once they are
            // shown again.
            if (child.renderer.enabled)
                child.SwitchState(state, switchTimeSeconds);
            else
                child.SwitchState(state);
        }
    }

    public void Awake()
    {
        log.TraceFormat("{0}.Awake()", this.gameObject.name);

        if (GUIManager.instance != null && GUIManager.instance != this)
        {
			// don't allow multiple instances of GUIManager
			UnityEngine.Object.Destroy(this.gameObject);       
            return;
        }

        GUIManager.instance = this;

        UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
    }

    // <summary>
    // Start this instance after all Awake calls of all GUIManagers have been performed.
    // </summary>
    public void Start()
    {
        // Will trigger lobby loading if last GUIManager was initialized
        if (SceneLoadingManager.Instance != null)
        {
            // Reported before localizing, so the loading manager finds out as soon as this GUI has
            // started.
            SceneLoadingManager.Instance.OnGuiLoaded(this.transform);
        }

        this.Localize();

        // Updates every update interval for performance measurement, visibility status, etc.
        this.StartCoroutine(this.UpdateCoroutine());

        // Show correct orientation
        ScreenOrientationHandler screenOrientationHandler = ScreenOrientationHandler.Instance;

        if (screenOrientationHandler != null)
        {
            screenOrientationHandler.UpdateRotation(true);
        }
    }

    /// <summary>
    /// Back in the startup level after a game, the main menu comes in again.
    /// </summary>
    public void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName.Equals(GameManager.Instance.StartupLevel))
        {
            this.SwitchGuiState(GuiState.MainMenu);
        }
    }

    /// <summary>
    /// Updates all GUI Elements that have text.
    /// </summary>
    public void Localize()
    {
        // In production the non-production label is destroyed. In other builds it must be
        // assigned, or this line would fail.
        if (WebAccess.Instance.IsProduction)
        {
            if (this.borderIsNonProduction != null)
            {
                UnityEngine.Object.Destroy(this.borderIsNonProduction.gameObject);
            }
        }
        else
        {
            // Shows the user's locale next to the testing note.
            this.borderIsNonProduction.Text = this.GetText("MainMenu.Testing") + " - " + Localizer.Instance.UserLocaleName;
        }

        this.borderGameTitle.Text = this.GetText("Game.Title");
        this.borderGameSubTitle.Text = this.GameSubTitle;
        this.mainMenuPlay.Text = this.GetText("MainMenu.Main.Play");
        this.mainMenuTutorials.Text = this.GetText("MainMenu.Main.Tutorials");
        this.mainMenuPractice.Text = this.GetText("MainMenu.Main.Practice");
        this.mainMenuMultiplayer.Text = this.GetText("MainMenu.Main.Multiplayer");
        this.mainMenuConfiguration.Text = this.GetText("MainMenu.Main.Configuration");
        this.panel1LabelNickname.Text = this.GetText("Panel1Nickname.Picknickname");
        this.panel1ButtonNext.Text = this.GetText("Generic.Next");
        this.borderHelpText.Text = this.GetText("MainMenu.Help.EnterChat");
    }

    /// <summary>
    /// Periodically updates gui stuff like statistics and visibility.
    /// </summary>
    /// <returns>
    /// Yields an waiting for this.updateInterval half second instance
    /// </returns>
    public IEnumerator UpdateCoroutine()
    {
        // Runs until the object is destroyed, which with DontDestroyOnLoad means for the life of
        // the game.
        while (true)
        {
            this.ShowPerformance();
            this.CheckVisibility();
            yield return new WaitForSeconds(this.updateInterval);
        }
    }

    public void CheckVisibility()
    {
        // Hide(true) hides, so the flag is true for every state except the one where these
        // elements belong.
        bool invisibleInMainMenu = this.CurrentGuiState != GuiState.MainMenu;
        this.mainMenuPlay.Hide(invisibleInMainMenu);
        this.mainMenuTutorials.Hide(invisibleInMainMenu);
        this.mainMenuPractice.Hide(invisibleInMainMenu);
        this.mainMenuMultiplayer.Hide(invisibleInMainMenu);
        this.mainMenuConfiguration.Hide(invisibleInMainMenu);

        bool invisibleInStartupPanels = this.CurrentGuiState != GuiState.StartupPanels;
        this.panel1LabelNickname.Hide(invisibleInStartupPanels);
        this.panel1TextFieldNickname.Hide(invisibleInStartupPanels);
        this.panel1ButtonNext.Hide(invisibleInStartupPanels);
        
        // Hide Title and Description for playing state
        bool invisibleInPlaying = true;
        
        if (GUIMainConfig.Instance != null)
        {
            // A null game group would fail on CurrentGameGroup, but HasNoGameGroup is tested first
            // and the check stops there.
            invisibleInPlaying = GUIMainConfig.Instance.HasNoGameGroup
                                 || NetworkManager.Instance.IsStandaloneServer
                                 || !GameManager.Instance.CurrentGameGroup.Level.IsPlaying
                                 || !GameManager.Instance.PlayerSelfData.IsInTeam;
        }

        // The Title must be available in the first scenes - otherwise there's a Nullpointer.
        this.borderGameTitle.Hide(!invisibleInPlaying);
        this.borderGameSubTitle.Hide(!invisibleInPlaying);

        // non production hint should only be shown when developing in unity
        invisibleInPlaying &= Application.isEditor;

        // The label can already be destroyed by Localize in production, so it is checked before
        // use.
        if (this.borderIsNonProduction != null)
        {
            this.borderIsNonProduction.Hide(!invisibleInPlaying);
        }
    }

    public void ShowPerformance()
    {
        if (!GUIPerformance.Instance.showHUDStats)
        {
            this.borderPerformanceStats.Hide(true);
        }
        else
        {
            this.borderPerformanceStats.Hide(false);
            string performanceDisplay = string.Empty;

            if (NetworkManager.Instance.IsNetworkActive)
            {
                // Display network statistics
                performanceDisplay = string.Format("[ONLINE ({6})]   {0}x{1} | Quality: {3} | {2} FPS   [Ping: {4}ms, ServerFPS: {5}]",
                            Screen.width,
                            Screen.height,
                            QualityManager.Instance.CurrentFPS.ToString("000"),
                            QualitySettings.currentLevel.ToString(),
                            Network.GetLastPing(this.networkView.owner).ToString("0"),
                            GUIPerformance.Instance.ServerFPS.ToString("000"),
                            GameManager.Instance.PlayerSelfData.SecurityLevel);
            }
            else
            {
                string modePrefix = string.Empty;

                // show only my stats when not connected to other player
                // offline mode
                modePrefix = string.Format("[OFFLINE ({0})] ", GameManager.Instance.PlayerSelfData.SecurityLevel);
                // The layout of the offline text comes from the localized string, and the
                // arguments follow a fixed order.
                performanceDisplay = this.GetText("Performance.OfflineText", Screen.width, Screen.height, QualityManager.Instance.CurrentFPS,
                                                    QualitySettings.currentLevel.ToString(), modePrefix, QualityManager.Instance.AvgFPS,
                                                    QualityManager.Instance.MinFPS, QualityManager.Instance.MaxFPS);
            }

            this.borderPerformanceStats.Text = performanceDisplay;
        }
    }

    /// <summary>
    /// Gets the game sub title.
    /// </summary>
    public string GameSubTitle
    {
        get
        {
            // The comment alone is the default when the security level is above RegisteredUser.
            string subTitle = string.Format("{0}", NetworkManager.Instance.mpGameComment);

            // Evaluation Mode for registered users
            if (GameManager.Instance.PlayerSelfData.SecurityLevel == PlayerManager.SecurityLevel.RegisteredUser)
            {
                subTitle = string.Format("{1} - {0}", NetworkManager.Instance.mpGameComment, this.GetText("MainMenu.EvalReg"));
            }

            // Evaluation Mode for non registered users
            if (GameManager.Instance.PlayerSelfData.SecurityLevel < PlayerManager.SecurityLevel.RegisteredUser)
            {
                subTitle = string.Format("{1} - {0}", NetworkManager.Instance.mpGameComment, this.GetText("MainMenu.Eval"));
            }

            // Outside the web player or widget the evaluation prefix is always dropped, whatever
            // the security level.
            if (!QualityManager.IsWebPlayerOrWidget)
            {
                subTitle = string.Format("{0}", NetworkManager.Instance.mpGameComment);
            }
            
            return subTitle;
        }
    }

    private string GetText(string key, params object[] args)
    {
        return Localizer.Instance.GetText(key, args);
    }
}
