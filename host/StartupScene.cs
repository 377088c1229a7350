// The AStartup scene: the desktop menu and the managers that live through scene loads.
using System;
using System.IO;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// The single-player levels, in play order, and the three tutorial parts.
        public static readonly LevelData[] Levels = {
            Level(0, "Arena", "The Arena", "Level01_Arena", "Where it all begins"),
            Level(1, "Bridges", "Bridges over Water", "Level02_Bridges", "Mind the gaps"),
            Level(2, "Maze", "The Maze", "Level03_Maze", "Walls everywhere"),
        };

        /// <summary>
        /// Tutorial IDs start at 100, apart from the level IDs 0 to 2.
        /// </summary>
        public static readonly LevelData[] TutorialLevels = {
            Level(100, "Newbie", "Tutorial Part 1: Newbie", "Tutorial_Part1", "Turning and crashing"),
            Level(101, "Amateur", "Tutorial Part 2: Amateur", "Tutorial_Part2", "Power-ups"),
            Level(102, "Pro", "Tutorial Part 3: Pro", "Tutorial_Part3", "Tricks of the pros"),
        };

        /// <summary>
        /// Both messages are built from shortName. For Bridges: "Finish the level before this one
        /// to play Bridges." and "Bridges is still being downloaded."
        /// </summary>
        private static LevelData Level(int id, string shortName, string fullName, string fileName, string subtitle)
        {
            return new LevelData {
                levelID = id, shortName = shortName, fullName = fullName, fileName = fileName, subtitle = subtitle,
                notQualifiedMsg = "Finish the level before this one to play " + shortName + ".",
                notAvailableMsg = shortName + " is still being downloaded.",
            };
        }

        public static string AssetPath(string relative)
        {
            // Resolves under Assets in the program's base directory. BuildStartup reads
            // logging.txt and Languages/en.txt through it with File.ReadAllText.
            return Path.Combine(AppContext.BaseDirectory, "Assets", relative);
        }

        /// A blank sound of the given length.
        public static AudioSource Sound(GameObject parent, string name, float seconds, bool loop = false)
        {
            // Like Clip in the prefab code, but the clip is set inside Child's setup, before the
            // object is activated; 1 s gives 44100 samples.
            return Child<AudioSource>(parent, name, s => {
                s.clip = AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
                s.playOnAwake = false;
                s.loop = loop;
            });
        }

        public static void BuildStartup()
        {
            // The tracer switch blows the new tracer in with the camera's explosion effect.
            Camera("Main Camera", Color.black).gameObject.AddComponent<ExplosionCamera>();
            // Quality-dependent placeholders: an effect shown from Good up, and a particle effect scaled by the level.
            var effect = new GameObject("MenuEffect");
            effect.AddComponent<MeshRenderer>();
            // The switch is its own object and points at the root-level effect object.
            Child<DisableForQualityLevels>(null, "MenuEffectSwitch", d => d.objectToDisable = effect);
            Child<ParticleQualitySettings>(null, "MenuParticles");
            Child<CapFPS>(null, "CapFPS");
            // The managers live through scene loads: they are made once.
            if (GameManager.Instance != null) return;

            // Everything from here on runs only when no GameManager exists yet, so a reload of
            // AStartup adds just the camera and the three quality helpers above.
            Child<UnityLoggingConfiguration>(null, "LoggingConfiguration",
                c => c.configFile = new TextAsset("logging", File.ReadAllText(AssetPath("logging.txt"))));
            Child<GamePreferences>(null, "GamePreferences");
            Child<QualityManager>(null, "QualityManager");
            Child<Localizer>(null, "Localizer", l => l.languageFiles = new[] {
                new LanguageFile { languageKey = "en", translationFile = new TextAsset("en", File.ReadAllText(AssetPath("Languages/en.txt"))) }
            });
            Child<NetworkManager>(null, "NetworkManager", n => {
                n.mpGameTypeName = "LightCycles";
                n.minPlayersPerGameGroup = 0;
            });

            // The template is kept out of the scene with MakePrefab. GameManager receives the
            // GameGroupData component, which holds both level lists.
            var template = new GameObject("GameGroupTemplate");
            EngineDriver.MakePrefab(template);
            GameGroupData groupTemplate = template.AddComponent<GameGroupData>();
            groupTemplate.levels = Levels;
            groupTemplate.tutorialLevels = TutorialLevels;

            Child<GameManager>(null, "GameManager", g => {
                g.gameGroupTemplate = groupTemplate;
                // VehiclePrefabs builds a new prefab for each vehicle type every time it runs;
                // here that happens once, behind the GameManager check.
                g.vehiclePrefabs = VehiclePrefabs();
            });
            Child<PlayerManager>(null, "PlayerManager");
            Child<WebAccess>(null, "WebAccess", w => w.serverBase = portalBase);
            Child<InputManager>(null, "InputManager");

            BuildMenuSound();

            // Built inactive, like Child does, so the spawn sound and the models, both made as its
            // children, are set before the object is switched on.
            var tracers = new GameObject("TracerManager");
            tracers.active = false;
            TracerManager tracerManager = tracers.AddComponent<TracerManager>();
            tracerManager.tracerSpawnSound = Sound(tracers, "TracerSpawn", 1f);
            tracerManager.playerModels = TracerModels(tracers);
            tracers.active = true;

            // All GUI helpers share the one cached skin; GUILevelStatus takes it through mySkin.
            Child<GUIPerformance>(null, "GUIPerformance", p => p.skin = Skin());
            Child<GUIUpdateGame>(null, "GUIUpdateGame", u => u.skin = Skin());
            Child<GUISystemMessages>(null, "GUISystemMessages", m => m.skin = Skin());
            Child<GUIAwardEarned>(null, "GUIAwardEarned", a => a.skin = Skin());
            Child<GUILevelStatus>(null, "GUILevelStatus", s => s.mySkin = Skin());

            // Drawn here; passing false gives the same objects with GUIMainConfig disabled.
            MenuAndStateManagers(true);
            BuildTutorialManager();
            PlaySessions();
        }

        /// The desktop menu object with its helpers (drawn or only there for its calls), the chat and the
        /// state managers.
        public static void MenuAndStateManagers(bool drawn)
        {
            // Inactive until all its components are added, so every component is present when the
            // object becomes active.
            var menu = new GameObject("GUIMainConfiguration");
            menu.active = false;
            menu.AddComponent<NetworkView>();
            menu.AddComponent<GUIMainConfigLayout>().mySkin = Skin();
            menu.AddComponent<GUIMainConfig>().enabled = drawn;
            menu.AddComponent<GUIMainConfigEvaluation>();
            menu.AddComponent<GUIMainConfigIndividualization>();
            menu.AddComponent<GUIMainConfigLevels>();
            menu.AddComponent<GUIMainConfigTracers>();
            menu.AddComponent<GUIMainConfigMultiplayer>();
            menu.active = true;
            // The chat manager gets both the shared skin and the menu's transform.
            Child<GUIChatManager>(null, "GUIChatManager", c => { c.skin = Skin(); c.GUIMainConfiguration = menu.transform; });
            Child<SinglePlayerStateManager>(null, "SinglePlayerStateManager", st => st.levels = Levels);
            Child<PracticeStateManager>(null, "PracticeStateManager");
            Child<MultiplayerStateManager>(null, "MultiplayerStateManager");
        }

        /// The scripted play sessions: one group of two teams of two computer players.
        private static void PlaySessions()
        {
            // The root stays inactive until every group, team and session under it is built and
            // linked.
            var root = new GameObject("PlaySessionManager");
            root.active = false;
            PlaySessionGameGroup group = Child<PlaySessionGameGroup>(root, "TestPlay");
            var teams = new PlaySessionTeam[2];
            string[][] riders = { new[] { "Tester A1", "Tester A2" }, new[] { "Tester B1", "Tester B2" } };
            for (int i = 0; i < teams.Length; i++) {
                // The lambda captures i, but Child runs setup at once, so the first team gets
                // teamID 1 and "Testers A", and the second gets 2 and "Testers B".
                teams[i] = Child<PlaySessionTeam>(group.gameObject, "Team" + (i + 1), t => { t.teamID = i + 1; t.teamName = "Testers " + (char)('A' + i); });
                teams[i].playSessions = new PlaySession[riders[i].Length];
                for (int j = 0; j < riders[i].Length; j++) {
                    // rider is copied into a local so the setup lambda uses it as the player name,
                    // matching the object's name.
                    string rider = riders[i][j];
                    teams[i].playSessions[j] = Child<PlaySession>(teams[i].gameObject, rider, p => {
                        p.playerName = rider;
                        // The first team's walls are (1, 0.5, 0) and the second's (0.6, 0.2, 1).
                        p.wallColor = i == 0 ? new Color(1f, 0.5f, 0f) : new Color(0.6f, 0.2f, 1f);
                    });
                }
            }
            group.playSessionTeams = teams;
            root.AddComponent<PlaySessionManager>().playSessionGameGroups = new[] { group };
            root.active = true;
        }

        /// One prefab a vehicle type, indexed by PlayerData.VehicleType.
        private static Transform[] VehiclePrefabs()
        {
            // Entry i is the prefab for the i-th name in the order Enum.GetNames returns them, one
            // per vehicle type.
            string[] names = Enum.GetNames(typeof(PlayerData.VehicleType));
            var prefabs = new Transform[names.Length];
            for (int i = 0; i < names.Length; i++) prefabs[i] = VehiclePrefab(names[i]);
            return prefabs;
        }

        /// The tracer models shown in the menu's tracer choice, one a vehicle type.
        private static Transform[] TracerModels(GameObject parent)
        {
            string[] names = Enum.GetNames(typeof(PlayerData.VehicleType));
            var models = new Transform[names.Length];
            // Each model is a child of the tracer manager object and starts inactive, with only a
            // MeshRenderer.
            for (int i = 0; i < names.Length; i++) {
                var model = new GameObject(names[i] + "Model");
                model.transform.parent = parent.transform;
                model.AddComponent<MeshRenderer>();
                model.active = false;
                models[i] = model.transform;
            }
            return models;
        }
    }
}
