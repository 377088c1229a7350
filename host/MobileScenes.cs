// The mobile start: AStartup__Mobile (welcome and loading bar), the menu AMainMenu_Mobile and the
// scenes its SceneLoadingManager adds in a chain (the sprite-UI menu for the screen density, sound,
// awards, tracers), and the performance test scene that leads to the mobile start.
using System.IO;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// The scenes of the mobile start, by the names the scripts load them with.
        public static void RegisterMobile()
        {
            // These names are the ones the scripts load the scenes by, so each must match exactly.
            EngineDriver.RegisterScene("PerformanceTest", BuildPerformanceTest);
            EngineDriver.RegisterScene("AStartup__Mobile", BuildStartupMobile);
            EngineDriver.RegisterScene("AMainMenu_Mobile", BuildMainMenuMobile);
            // The four density scenes share one builder, which differs only in scale and
            // PositionManager states.
            EngineDriver.RegisterScene("MainMenu_MediumLow", () => BuildMenuGui(QualityManager.ScreenDensity.Low));
            EngineDriver.RegisterScene("MainMenu_MediumDensity", () => BuildMenuGui(QualityManager.ScreenDensity.Medium));
            EngineDriver.RegisterScene("MainMenu_HighDensity", () => BuildMenuGui(QualityManager.ScreenDensity.High));
            EngineDriver.RegisterScene("MainMenu_LargeScreen", () => BuildMenuGui(QualityManager.ScreenDensity.Large));
            EngineDriver.RegisterScene("MainMenu_SoundManager", BuildMenuSound);
            EngineDriver.RegisterScene("MainMenu_Awards", BuildMenuAwards);
            EngineDriver.RegisterScene("MainMenu_Tracers", BuildMenuTracers);
        }

        /// The test overlay: frame rate and quality over some scenery that its tap zone switches off.
        public static void BuildPerformanceTest()
        {
            Camera("Main Camera", Color.black);
            MobileManagers();
            // The scenery root holds Floor and Walls children, and only the root is given to the
            // test to disable.
            var scenery = new GameObject("Scenery");
            scenery.AddComponent<MeshRenderer>();
            foreach (string part in new[] { "Floor", "Walls" }) {
                var go = new GameObject(part);
                go.transform.parent = scenery.transform;
                go.AddComponent<MeshRenderer>();
            }
            Child<GUIPerformanceTest>(null, "PerformanceTest", t => {
                t.skin = Skin();
                t.objectsToDisable = new[] { scenery };
            });
        }

        /// The first scene on a phone: the welcome text and the bar that fills while the menu loads.
        public static void BuildStartupMobile()
        {
            Camera("Main Camera", Color.black);
            MobileManagers();
            // The loader is set to load the mobile menu and is handed to the startup GUI along
            // with the progress bar.
            LevelLoader loader = Child<LevelLoader>(null, "LevelLoader", l => l.levelToLoad = "AMainMenu_Mobile");
            var welcome = new GameObject("Welcome");
            GUIManagerStartup startup = welcome.AddComponent<GUIManagerStartup>();
            startup.welcomeTitle = Child<SpriteText>(welcome, "WelcomeTitle");
            startup.welcomeText = Child<SpriteText>(welcome, "WelcomeText");
            startup.progressLevelLoading = Child<UIProgressBar>(welcome, "ProgressLevelLoading");
            startup.levelLoader = loader;
        }

        /// The managers the mobile start makes first; later scenes find them alive.
        private static void MobileManagers()
        {
            // Each manager is created only when its Instance is null, so scenes that call this
            // again reuse the existing ones. The logging configuration shares the GamePreferences
            // check and reads logging.txt from the assets, so a missing file throws here.
            if (GamePreferences.Instance == null) {
                Child<UnityLoggingConfiguration>(null, "LoggingConfiguration",
                    c => c.configFile = new TextAsset("logging", File.ReadAllText(AssetPath("logging.txt"))));
                Child<GamePreferences>(null, "GamePreferences");
            }
            if (QualityManager.Instance == null) Child<QualityManager>(null, "QualityManager");
            if (Localizer.Instance == null) {
                // Only an English language file is loaded, from Languages/en.txt.
                Child<Localizer>(null, "Localizer", l => l.languageFiles = new[] {
                    new LanguageFile { languageKey = "en", translationFile = new TextAsset("en", File.ReadAllText(AssetPath("Languages/en.txt"))) }
                });
            }
        }

        /// The mobile menu: the camera turned by the menu's transitions, and the managers the game
        /// needs; its SceneLoadingManager adds the sprite-UI menu, sound, awards and tracers.
        public static void BuildMainMenuMobile()
        {
            // The camera is parented under this rotator, so the menu's transition clip turns the
            // camera. The clip is added but not played automatically.
            var rotator = new GameObject("CameraRotator");
            Animation turn = rotator.AddComponent<Animation>();
            turn.playAutomatically = false;
            turn.AddClip(new AnimationClip("MainMenu_MainFrom", 1f), "MainMenu_MainFrom");
            Camera("Main Camera", Color.black).transform.parent = rotator.transform;
            MobileManagers();
            // When a GameManager already exists, the menu is being reloaded. Only the camera rig
            // and the checks in MobileManagers run again, and everything below is kept from the
            // first load.
            if (GameManager.Instance != null) return;

            Child<NetworkManager>(null, "NetworkManager");
            var template = new GameObject("GameGroupTemplate");
            // The template is made into a prefab before its GameGroupData is added and given the
            // level lists.
            EngineDriver.MakePrefab(template);
            GameGroupData groupTemplate = template.AddComponent<GameGroupData>();
            groupTemplate.levels = Levels;
            groupTemplate.tutorialLevels = TutorialLevels;
            Child<GameManager>(null, "GameManager", g => {
                g.startupLevel = "AMainMenu_Mobile";
                g.gameGroupTemplate = groupTemplate;
                g.vehiclePrefabs = VehiclePrefabs();
            });
            Child<PlayerManager>(null, "PlayerManager");
            Child<WebAccess>(null, "WebAccess", w => w.serverBase = portalBase);
            Child<InputManager>(null, "InputManager");
            // The sprite-UI menu shows the stats line; the OnGUI one and the desktop menu stay off.
            Child<GUIPerformance>(null, "GUIPerformance", p => { p.skin = Skin(); p.enabled = false; });
            Child<GUIUpdateGame>(null, "GUIUpdateGame", u => u.skin = Skin());
            Child<GUISystemMessages>(null, "GUISystemMessages", m => m.skin = Skin());
            Child<GUILevelStatus>(null, "GUILevelStatus", s => s.mySkin = Skin());
            MenuAndStateManagers(false);
            Child<ScreenOrientationHandler>(null, "ScreenOrientationHandler");
            // Created last, with loadOptimizedGUI true, after the managers it works alongside.
            Child<SceneLoadingManager>(null, "SceneLoadingManager", s => s.loadOptimizedGUI = true);
        }

        /// The sprite-UI menu of one screen density: border texts, the main menu buttons and the
        /// nickname panel, each placed by a PositionManager for the density's out, landscape and
        /// portrait states. Sizes grow with the density.
        private static void BuildMenuGui(QualityManager.ScreenDensity density)
        {
            // Low uses a scale of 0.5, High 1.33 and Large 1.2. Medium, and any other value, falls
            // to the default of 1 with the medium-density states.
            float s;
            PositionManager.State outState, landscape, portrait;
            switch (density) {
                case QualityManager.ScreenDensity.Low:
                    s = 0.5f; outState = PositionManager.State.LowDensityOut;
                    landscape = PositionManager.State.LowDensityLandscape; portrait = PositionManager.State.LowDensityPortrait;
                    break;
                case QualityManager.ScreenDensity.High:
                    s = 1.33f; outState = PositionManager.State.HighDensityOut;
                    landscape = PositionManager.State.HighDensityLandscape; portrait = PositionManager.State.HighDensityPortrait;
                    break;
                case QualityManager.ScreenDensity.Large:
                    s = 1.2f; outState = PositionManager.State.LargeScreenOut;
                    landscape = PositionManager.State.LargeScreenLandscape; portrait = PositionManager.State.LargeScreenPortrait;
                    break;
                default:
                    s = 1f; outState = PositionManager.State.MediumDensityOut;
                    landscape = PositionManager.State.MediumDensityLandscape; portrait = PositionManager.State.MediumDensityPortrait;
                    break;
            }
            const EZScreenPlacement.HORIZONTAL_ALIGN Left = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT;
            const EZScreenPlacement.HORIZONTAL_ALIGN Right = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT;
            const EZScreenPlacement.HORIZONTAL_ALIGN Center = EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_CENTER;
            const EZScreenPlacement.VERTICAL_ALIGN Top = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP;
            const EZScreenPlacement.VERTICAL_ALIGN Bottom = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM;
            const EZScreenPlacement.VERTICAL_ALIGN Middle = EZScreenPlacement.VERTICAL_ALIGN.SCREEN_CENTER;
            // The order out, landscape, portrait fixes how each element's six numbers are read, in
            // x, y pairs.
            PositionManager.State[] states = { outState, landscape, portrait };

            var root = new GameObject("GUIManager");
            GUIActions actions = root.AddComponent<GUIActions>();
            actions.switchScreenSound = Sound(root, "SwitchScreen", 0.5f);
            GUIManager gui = root.AddComponent<GUIManager>();

            // Out, landscape and portrait places (pixels from the anchor at medium density).
            gui.borderGameTitle = Element<SpriteText>(root, "GameTitle", Left, Top, states, s, 20, 100, 20, -30, 20, -40);
            gui.borderGameSubTitle = Element<SpriteText>(root, "GameSubTitle", Left, Top, states, s, 20, 70, 20, -60, 20, -70);
            gui.borderIsNonProduction = Element<SpriteText>(root, "IsNonProduction", Right, Bottom, states, s, 300, 20, -200, 20, -200, 20);
            gui.borderHelpText = Element<SpriteText>(root, "HelpText", Left, Bottom, states, s, -400, 40, 20, 40, 20, 60);
            // The stats text gets no PositionManager. It keeps one bottom-anchored place, 5 × s
            // pixels in, for example 2.5 at low density.
            gui.borderPerformanceStats = Child<SpriteText>(root, "PerformanceStats", t => {
                EZScreenPlacement p = t.gameObject.AddComponent<EZScreenPlacement>();
                p.relativeTo.vertical = Bottom;
                p.screenPos = new Vector3(5 * s, 5 * s, 1f);
            });

            var mainMenu = new GameObject("MainMenu");
            mainMenu.transform.parent = root.transform;
            UIButton[] buttons = new UIButton[5];
            string[] names = { "Play", "Tutorials", "Practice", "Multiplayer", "Configuration" };
            string[] methods = { "StartSinglePlayerGame", "EnterTutorials", "EnterPractice", "EnterMultiplayer", "EnterConfiguration" };
            for (int i = 0; i < buttons.Length; i++) {
                // Buttons start out at x -300, left of the anchor, and move to x 40. Rows step 60
                // in landscape and 80 in portrait, so Practice (i = 2) has out (-300, -240),
                // landscape (40, -240) and portrait (40, -360), before scaling.
                buttons[i] = Element<UIButton>(mainMenu, names[i], Left, Top, states, s, -300, -120 - i * 60, 40, -120 - i * 60, 40, -200 - i * 80);
                buttons[i].scriptWithMethodToInvoke = actions;
                // Each method is invoked by its name on GUIActions, so these strings must name
                // methods there.
                buttons[i].methodToInvoke = methods[i];
            }
            gui.mainMenuPlay = buttons[0];
            gui.mainMenuTutorials = buttons[1];
            gui.mainMenuPractice = buttons[2];
            gui.mainMenuMultiplayer = buttons[3];
            gui.mainMenuConfiguration = buttons[4];

            gui.startupPanels = Child<UIPanelManager>(root, "StartupPanels");
            // The panel hangs under the panel manager, and its label, text field and button hang
            // under the panel.
            gui.panel1Nickname = Child<UIPanel>(gui.startupPanels.gameObject, "Panel1Nickname");
            GameObject panel = gui.panel1Nickname.gameObject;
            // The out place sits 600 to the right of the centre anchor, and the landscape and
            // portrait places are centred.
            gui.panel1LabelNickname = Element<SpriteText>(panel, "LabelNickname", Center, Middle, states, s, 600, 60, 0, 60, 0, 120);
            gui.panel1TextFieldNickname = Element<UITextField>(panel, "TextFieldNickname", Center, Middle, states, s, 600, 0, 0, 0, 0, 40);
            gui.panel1ButtonNext = Element<UIButton>(panel, "ButtonNext", Center, Middle, states, s, 600, -60, 0, -60, 0, -60);
            gui.panel1ButtonNext.scriptWithMethodToInvoke = actions;
            gui.panel1ButtonNext.methodToInvoke = "EnterMainMenu";
        }

        /// A sprite-UI control placed from a screen anchor, with its out, landscape and portrait
        /// places (x, y pairs scaled by s) for the PositionManager; it starts out.
        private static T Element<T>(GameObject parent, string name, EZScreenPlacement.HORIZONTAL_ALIGN h, EZScreenPlacement.VERTICAL_ALIGN v,
            PositionManager.State[] states, float s, params float[] xy) where T : UISprite
        {
            // xy must hold two values per state, out first; fewer values throw
            // IndexOutOfRangeException. Each place gets z 1, and the control starts at the out
            // place.
            return Child<T>(parent, name, c => {
                PositionManager manager = c.gameObject.AddComponent<PositionManager>();
                EZScreenPlacement placement = c.GetComponent<EZScreenPlacement>();
                placement.relativeTo.horizontal = h;
                placement.relativeTo.vertical = v;
                manager.locations = new StateLocation[states.Length];
                for (int i = 0; i < states.Length; i++) {
                    manager.locations[i] = new StateLocation { state = states[i], location = new Vector3(xy[2 * i] * s, xy[2 * i + 1] * s, 1f) };
                }
                placement.screenPos = manager.locations[0].location;
            });
        }

        /// The menu's sounds; the SoundManager reports itself to the SceneLoadingManager.
        public static void BuildMenuSound()
        {
            // The object stays inactive until every clip is assigned and audioSources is set to an
            // empty array, so the manager starts with its fields already filled.
            var sounds = new GameObject("SoundManager");
            sounds.active = false;
            SoundManager soundManager = sounds.AddComponent<SoundManager>();
            soundManager.lobbyLoop = Sound(sounds, "LobbyLoop", 32f, true);
            soundManager.lobbyLoopWhilePlaying = Sound(sounds, "LobbyLoopWhilePlaying", 32f, true);
            soundManager.userLoggedIn = Sound(sounds, "UserLoggedIn", 1f);
            soundManager.userLoggedOut = Sound(sounds, "UserLoggedOut", 1f);
            soundManager.chatPrivateMsgArrived = Sound(sounds, "ChatPrivate", 0.5f);
            soundManager.chatGlobalMsgArrived = Sound(sounds, "ChatGlobal", 0.5f);
            soundManager.chatTeamMsgArrived = Sound(sounds, "ChatTeam", 0.5f);
            soundManager.chatGameGroupMsgArrived = Sound(sounds, "ChatGameGroup", 0.5f);
            soundManager.chatSystemMsgArrived = Sound(sounds, "ChatSystem", 0.5f);
            soundManager.audioSources = new AudioSource[0];
            sounds.active = true;
        }

        /// The award pop-up; it reports itself to the SceneLoadingManager.
        public static void BuildMenuAwards()
        {
            Child<GUIAwardEarned>(null, "GUIAwardEarned", a => a.skin = Skin());
        }

        /// The tracer models of the menu; the TracerManager reports itself to the SceneLoadingManager.
        public static void BuildMenuTracers()
        {
            // The same pattern as the sound manager applies: the object is inactive while the
            // spawn sound and models are set, then activated.
            var tracers = new GameObject("TracerManager");
            tracers.active = false;
            TracerManager tracerManager = tracers.AddComponent<TracerManager>();
            tracerManager.tracerSpawnSound = Sound(tracers, "TracerSpawn", 1f);
            tracerManager.playerModels = TracerModels(tracers);
            tracers.active = true;
        }
    }
}
