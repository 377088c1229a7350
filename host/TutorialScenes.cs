// The tutorial: its manager in AStartup and the three tutorial scenes, built in code.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public static readonly string[] TutorialScenes = { "Tutorial_Part1", "Tutorial_Part2", "Tutorial_Part3" };

        /// Registers the tutorial scenes and adds the tutorial's manager to the menu scene.
        public static void RegisterTutorials()
        {
            for (int i = 0; i < TutorialScenes.Length; i++) {
                LevelData level = TutorialLevels[i];
                EngineDriver.RegisterScene(TutorialScenes[i], () => BuildTutorial(level));
            }
        }

        /// The TutorialStateManager lives through scene loads; the menu sets its part before the load.
        public static void BuildTutorialManager()
        {
            if (TutorialStateManager.Instance != null) return;
            Child<TutorialStateManager>(null, "TutorialStateManager", t => {
                t.usualMaterial = Mat("TutorialFloor", Color.gray);
                t.materialForEnd = Mat("TutorialFloorEnd", Color.white);
                t.powerUpPrefab = TutorialPowerUpPrefab();
                t.codeTexture = new Texture2D(256, 512) { name = "ComputerCode" };
                // Offsets from the player's cycle: x right, y up, z ahead.
                t.leftRightDistance = 10f;
                t.structureDistance = new Vector3(0f, -60f, 160f);
                t.crashWallDistance = new Vector3(40f, -40f, 300f);
                t.powerUpPositionMap = new Vector3(0f, 30f, 70f);
                t.powerUpPositionsJump = new[] { new Vector3(0f, 6f, 100f), new Vector3(0f, 6f, 110f), new Vector3(0f, 6f, 120f) };
                t.powerUpInitVelocityJump = new[] { new Vector3(0f, 2f, 0f), new Vector3(0f, 2f, 0f), new Vector3(0f, 2f, 0f) };
                t.powerUpJumpCycles = new[] { new Vector3(-40f, 0f, 120f), new Vector3(40f, 0f, 120f), Vector3.zero };
                t.powerUpSmokeCycle = new Vector3(-20f, 0f, 40f);
                t.powerUpPositionDropWall = new Vector3(0f, 30f, 70f);
                t.crashWallDropWallDistance = new Vector3(-40f, -40f, 300f);
                t.powerUpDropWallCycle = new[] { new Vector3(-60f, 0f, 20f), new Vector3(60f, 0f, 20f) };
                t.powerUpDrowWallTurnTimesLeft = new[] { 1f, 1f, 2f, 3f };
                t.powerUpDrowWallTurnTimesRight = new[] { 0.5f, 1f, 2f, 3f };
                t.powerUpPositionSlowDown = new[] { new Vector3(0f, 30f, 70f), new Vector3(0f, 30f, 100f) };
                t.slowDownMazeDistance = new Vector3(0f, -40f, 300f);
                t.powerUpSpeedUpCycle = new[] { new Vector3(-60f, 0f, 10f), new Vector3(60f, 0f, 10f) };
                t.powerUpPositionsShootWall = new[] { new Vector3(0f, 6f, 80f), new Vector3(0f, 6f, 100f), new Vector3(0f, 6f, 120f) };
                t.powerUpInitVelocityShootWall = new[] { new Vector3(0f, 2f, 0f), new Vector3(0f, 2f, 0f), new Vector3(0f, 2f, 0f) };
                // Dream time asks for five speed-ups: one position each.
                t.powerUpPositionsBTSpeedUps = new[] {
                    new Vector3(0f, 6f, 60f), new Vector3(0f, 6f, 70f), new Vector3(0f, 6f, 80f), new Vector3(0f, 6f, 90f), new Vector3(0f, 6f, 100f)
                };
                t.powerUpInitVelocityBTSpeedUps = new Vector3[5];
                // The dream-time trainers start far out on both sides, ride in and turn ahead to
                // leave a corridor; then each weaves outwards.
                t.powerUpBulletTimeCycle = new[] {
                    new Vector3(-275f, 0f, 200f), new Vector3(275f, 0f, 200f), new Vector3(-315f, 0f, 240f), new Vector3(315f, 0f, 240f)
                };
                t.jumpPlatformDistance = new Vector3(0f, -30f, 150f);
                var right = MoveCycleDigitally.Direction.Right;
                var left = MoveCycleDigitally.Direction.Left;
                t.distancesLeftA = new[] { 150f, 40f, 150f, 40f };
                t.directionsLeftA = new[] { left, right, left, right };
                t.distancesRightA = new[] { 150f, 40f, 150f, 40f };
                t.directionsRightA = new[] { right, left, right, left };
                t.distancesLeftB = new[] { 170f, 40f, 170f, 40f };
                t.directionsLeftB = new[] { left, right, left, right };
                t.distancesRightB = new[] { 170f, 40f, 170f, 40f };
                t.directionsRightB = new[] { right, left, right, left };
            });
        }

        /// The power-up that the tutorial drops in front of the player: a pickup trigger with its
        /// icon, map icon, particles, light, sounds and explosion.
        private static Transform TutorialPowerUpPrefab()
        {
            GameObject root = PrefabRoot("TutorialPowerUp");
            SphereCollider trigger = root.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 5f;
            root.AddComponent<PickupItem>().itemType = PickupItem.PickupItemTypes.PowerUp;
            PowerUp powerUp = root.AddComponent<PowerUp>();
            powerUp.icon = PowerUpPart(root, "Icon");
            Box(powerUp.icon, Vector3.one, false);
            powerUp.icon.AddComponent<Rigidbody>().isKinematic = true;
            powerUp.mapIcon = PowerUpPart(root, "MapIcon");
            powerUp.particles = Part(root, "Particles", Vector3.zero);
            powerUp.particles.AddComponent<ParticleEmitter>();
            powerUp.particles.AddComponent<ParticleRenderer>();
            powerUp.particles.AddComponent<ParticleAnimator>();
            powerUp.myLight = Part(root, "Light", Vector3.zero).AddComponent<Light>();
            powerUp.powerUpSound = Sound(root, "PowerUpSound", 2f, true);
            powerUp.powerUpPickUp = Sound(root, "PowerUpPickUp", 1f);
            powerUp.powerUpBounce = Sound(root, "PowerUpBounce", 0.5f);
            powerUp.powerUpFalling = Sound(root, "PowerUpFalling", 1f);
            powerUp.powerUpStop = Sound(root, "PowerUpStop", 0.5f);
            GameObject explosion = PrefabRoot("PowerUpExplosion");
            Clip(explosion, "PowerUpExplosion", 1f);
            powerUp.powerUpExplosion = explosion.transform;
            return root.transform;
        }

        private static GameObject PowerUpPart(GameObject root, string name)
        {
            GameObject part = Part(root, name, Vector3.zero);
            part.AddComponent<MeshFilter>();
            part.AddComponent<MeshRenderer>();
            return part;
        }

        /// A tutorial part: the level the steps play in, with the objects they find by name, the
        /// music and the voices.
        public static void BuildTutorial(LevelData level)
        {
            CameraManager cameras = LevelCameras(new Color(0.05f, 0.05f, 0.15f));
            // The steps find the follow camera by this name and switch its sky on at the end.
            GameObject follow = cameras.cameraMain.gameObject;
            follow.name = "CameraPlayerFollow";
            Skybox sky = follow.AddComponent<Skybox>();
            sky.material = Mat("NightSky", Color.black);
            sky.enabled = false;

            // One floor far wider than a part's ride; no outer walls.
            Solid(null, "AFloor", new Vector3(0f, -0.5f, 0f), new Vector3(200000f, 1f, 200000f));

            var spawnPoints = new Transform[4];
            for (int i = 0; i < spawnPoints.Length; i++) spawnPoints[i] = SpawnPoint("TeamSpawn" + (i + 1), new Vector3(i * 40f, 0f, 0f), 0f);
            var wallRoot = new GameObject("Walls");
            var teamRoot = new GameObject("Teams");
            LevelStatus status = Child<LevelStatus>(null, "LevelStatus", l => {
                l.levelData = level;
                l.cameraManager = cameras;
                l.teamSpawnPoints = spawnPoints;
                l.teamRoot = teamRoot.transform;
                l.wallRoot = wallRoot.transform;
                l.teamPrefabs = new[] { TeamPrefab("PlayersTeam", true), TeamPrefab("Team", false) };
                l.spawnBackgroundSound = Sound(l.gameObject, "SpawnBackground", 8f, true);
                l.powerUps = new PowerUp[0];
            });
            Child<GUILevelStatus>(null, "GUILevelStatus", s => { s.mySkin = Skin(); s.levelStatus = status; });

            TutorialStructures();
            TutorialMusic();
            Voices("VoiceFiles_08", new[] { 8.1f, 3f });
            Voices("VoiceFiles_09", new[] { 7.5f, 6.5f, 8f, 7f, 5.5f, 5.1f, 2.5f, 3.9f, 2.5f, 10f, 1f, 4.9f, 5.9f, 6.5f, 5.5f, 9.5f, 3.5f });
        }

        /// The structures the steps lift up beside the player; they wait below the floor.
        private static void TutorialStructures()
        {
            var hidden = new Vector3(0f, -200f, 0f);
            GameObject crashWall = Structure("Tutorial_CrashWall", hidden);
            Block(crashWall, "Wall", new Vector3(0f, 5f, 0f), new Vector3(2f, 10f, 1000f));

            GameObject maze = Structure("Tutorial_SlowDownMaze", hidden);
            Clip(maze, "MazeRising", 2f);
            Block(maze, "WallLeft", new Vector3(-12f, 5f, 0f), new Vector3(2f, 10f, 200f));
            Block(maze, "WallRight", new Vector3(12f, 5f, 0f), new Vector3(2f, 10f, 200f));

            GameObject demo = Structure("Tutorial_CameraDemo", hidden);
            Clip(demo, "CameraDemoRising", 2f);
            Block(demo, "WallLeft", new Vector3(-15f, 5f, 0f), new Vector3(2f, 10f, 300f));
            Block(demo, "WallRight", new Vector3(15f, 5f, 0f), new Vector3(2f, 10f, 300f));

            Block(Structure("Tutorial_JumpFloor_01", hidden), "Platform", new Vector3(0f, 8f, 0f), new Vector3(30f, 1f, 60f));
            Block(Structure("Tutorial_JumpFloor_02", hidden), "Platform", new Vector3(0f, 12f, 0f), new Vector3(30f, 1f, 60f));

            GameObject particles = Structure("PowerUpAreaParticles", Vector3.zero);
            particles.AddComponent<ParticleEmitter>();
            Clip(particles, "PowerUpArea", 4f, true);

            // Found by name while active, it is switched off except in the last Pro section.
            Model(null, "RenraVelNighttimeWater", new Vector3(0f, -60f, 0f), new Color(0f, 0.1f, 0.3f));
        }

        private static GameObject Structure(string name, Vector3 position)
        {
            return Part(null, name, position);
        }

        /// A solid part of a structure: a placeholder model with a box of the given size.
        private static void Block(GameObject parent, string name, Vector3 center, Vector3 size)
        {
            Box(Model(parent, name, center, Color.white).gameObject, size, false);
        }

        /// The music: 21 looping tracks of one 8 s cycle at 120 bpm (4 bars of 4 beats) and the
        /// transition effects.
        private static void TutorialMusic()
        {
            var go = new GameObject("MusicManager");
            go.active = false;
            MusicManager music = go.AddComponent<MusicManager>();
            music.beatsPerMinute = 120f;
            music.beatsPerBar = 4;
            music.barsPerCycle = 4;
            music.soundTracks = new AudioSource[21];
            for (int i = 0; i < music.soundTracks.Length; i++) music.soundTracks[i] = Sound(go, "Track" + i.ToString("00"), 8f, true);
            music.soundTrackTransitions = new[] { Sound(go, "AnyKeyCloseToFinish", 2f), Sound(go, "DrumsEnding", 4f) };
            go.active = true;
        }

        /// A numbered set of voice lines, each a blank clip of its length.
        private static void Voices(string name, float[] seconds)
        {
            var go = new GameObject(name);
            go.active = false;
            AudioFileManager files = go.AddComponent<AudioFileManager>();
            files.audioFiles = new AudioSource[seconds.Length];
            for (int i = 0; i < seconds.Length; i++) files.audioFiles[i] = Sound(go, name + "_" + i.ToString("00"), seconds[i]);
            go.active = true;
        }
    }
}
