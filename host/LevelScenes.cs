// The single-player level scenes: the arena, the bridges and the maze, each with its LevelStatus,
// AI teams, cameras, HUD and geometry.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// Registers the single-player levels under the scene names of Scenes.Levels.
        public static void RegisterLevels()
        {
            // Each level's fileName is bound to a builder with a fixed index. Only the first three
            // entries of Levels are registered.
            EngineDriver.RegisterScene(Levels[0].fileName, () => BuildLevel(0));
            EngineDriver.RegisterScene(Levels[1].fileName, () => BuildLevel(1));
            EngineDriver.RegisterScene(Levels[2].fileName, () => BuildLevel(2));
        }

        /// The height of the outer walls and the ceiling on them.
        private const float WallHeight = 30f;

        /// Half the side of each level's square floor.
        private static readonly float[] LevelHalfSizes = { 100f, 110f, 90f };

        /// <summary>
        /// Index 0, 1 or 2 picks the floor size from LevelHalfSizes; any other index throws at the
        /// first line. The cameras, AI opponents, spawn points and power-ups are built before the
        /// LevelStatus, because its setup lambda stores references to all of them, and the GUI
        /// comes last because it needs the LevelStatus.
        /// </summary>
        public static void BuildLevel(int index)
        {
            float half = LevelHalfSizes[index];
            CameraManager cameras = LevelCameras(new Color(0.02f, 0.02f, 0.1f));

            var geometry = new GameObject("Geometry");
            // With half 110, each floor half is 100 deep and centred at z ±60, so the halves cover
            // z -110..-10 and 10..110, leaving a 20-unit gap. The two 20x20 bridges at x ±55 span
            // that gap at z -10..10.
            if (index == 1) {
                // Two halves joined by two bridges over the gap in the middle.
                Solid(geometry, "FloorSouth", new Vector3(0f, -0.5f, -(half + 10f) * 0.5f), new Vector3(half * 2f, 1f, half - 10f));
                Solid(geometry, "FloorNorth", new Vector3(0f, -0.5f, (half + 10f) * 0.5f), new Vector3(half * 2f, 1f, half - 10f));
                Solid(geometry, "BridgeWest", new Vector3(-half * 0.5f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
                Solid(geometry, "BridgeEast", new Vector3(half * 0.5f, -0.5f, 0f), new Vector3(20f, 1f, 20f));
                // The water sits 60 below the floors, and its layer is set separately from the
                // gray solid geometry.
                Solid(geometry, "Water", new Vector3(0f, -60f, 0f), new Vector3(half * 2f, 1f, half * 2f)).gameObject.layer = Layer("Water");
            } else {
                // Every floor is 1 thick and centred at y -0.5, so its top face lies at y 0, where
                // spawn points and pickups are placed.
                Solid(geometry, "Floor", new Vector3(0f, -0.5f, 0f), new Vector3(half * 2f, 1f, half * 2f));
            }
            OuterWalls(geometry, half, WallHeight);
            if (index == 2) {
                // The maze: inner walls with openings between them.
                for (int i = -1; i <= 1; i += 2) {
                    // Each maze wall is 10 high and 2 thick, centred at y 5, so it stands on the
                    // floor. The loop runs for i = -1 and 1, mirroring the positions and giving
                    // names that end in -1 or 1.
                    Solid(geometry, "MazeWallX" + i, new Vector3(i * half * 0.3f, 5f, half * 0.35f), new Vector3(half * 0.9f, 10f, 2f));
                    Solid(geometry, "MazeWallZ" + i, new Vector3(-half * 0.35f * i, 5f, -i * half * 0.3f), new Vector3(2f, 10f, half * 0.7f));
                }
            }
            // The 1-thick ceiling centred at WallHeight + 0.5 has its underside at y 30, flush
            // with the wall tops. Its extra 2 units of width cover the walls, which stand half a
            // unit outside the floor.
            Solid(geometry, "Ceiling", new Vector3(0f, WallHeight + 0.5f, 0f), new Vector3(half * 2f + 2f, 1f, half * 2f + 2f));
            PlaneTransitions(geometry, half, WallHeight);

            // These are empty roots handed to LevelStatus as parents for the walls and teams it
            // creates later.
            var wallRoot = new GameObject("Walls");
            var teamRoot = new GameObject("Teams");
            var spawnPoints = new Transform[4];
            // With half 100, d is 75. Team 1 spawns at (-35, 0, -75) with yaw 0 and team 2 at (35,
            // 0, 75) with yaw 180. Teams 3 and 4 sit on the x sides with yaw 90 and 270, so each
            // start faces inward.
            float d = half * 0.75f;
            spawnPoints[0] = SpawnPoint("TeamSpawn1", new Vector3(-half * 0.35f, 0f, -d), 0f);
            spawnPoints[1] = SpawnPoint("TeamSpawn2", new Vector3(half * 0.35f, 0f, d), 180f);
            spawnPoints[2] = SpawnPoint("TeamSpawn3", new Vector3(-d, 0f, half * 0.35f), 90f);
            spawnPoints[3] = SpawnPoint("TeamSpawn4", new Vector3(d, 0f, -half * 0.35f), 270f);

            // A row of every power-up and the three apples ahead of the player's start, and a jump area.
            var pickups = new GameObject("PowerUps");
            var powerUps = new System.Collections.Generic.List<PowerUp>();
            // On level 0 the row starts at (-47, 0, -61), offset 12 to the side and 14 forward
            // from team 1's spawn. Items are 6 apart along z, so the nine power-ups run to z -13
            // and the apples take slots 9 to 11, at z -7, -1 and 5.
            Vector3 row = spawnPoints[0].position + new Vector3(-12f, 0f, 14f);
            PowerUp.PowerUpType[] types = {
                PowerUp.PowerUpType.DropWall, PowerUp.PowerUpType.Jump, PowerUp.PowerUpType.Map,
                PowerUp.PowerUpType.ShootWall, PowerUp.PowerUpType.DreamTime, PowerUp.PowerUpType.SlowDown,
                PowerUp.PowerUpType.DropApples, PowerUp.PowerUpType.SpeedUp, PowerUp.PowerUpType.Smoke,
            };
            for (int i = 0; i < types.Length; i++) {
                // Only power-ups are gathered into the list for LevelStatus; the apples are placed
                // but not collected.
                powerUps.Add(Place(PowerUpPrefab(types[i], false), pickups, row + new Vector3(0f, 0f, 6f * i)).GetComponent<PowerUp>());
            }
            Apple.AppleType[] apples = { Apple.AppleType.Green, Apple.AppleType.Yellow, Apple.AppleType.Red };
            for (int i = 0; i < apples.Length; i++) {
                Place(ApplePrefab(apples[i]), pickups, row + new Vector3(0f, 0f, 6f * (types.Length + i)));
            }
            // This extra Jump power-up, built with the flag true, sits on the centre line at x =
            // 0.4 × half, for example 40 on level 0. It is also added to LevelStatus.powerUps.
            powerUps.Add(Place(PowerUpPrefab(PowerUp.PowerUpType.Jump, true), pickups, new Vector3(half * 0.4f, 0f, 0f)).GetComponent<PowerUp>());

            LevelAIOpponents opponents = Child<LevelAIOpponents>(null, "AIOpponents", ai => {
                ai.team1Name = "Your Team";
                ai.team2Name = "Red Riders";
                ai.team3Name = "Green Ghosts";
                ai.team4Name = "Yellow Flash";
                ai.team2Names = new[] { "Rubin", "Ruby", "Rusty", "Rex", "Rosa" };
                ai.team3Names = new[] { "Gabe", "Gina", "Glen", "Greta", "Gus" };
                ai.team4Names = new[] { "Yuri", "Yara", "Yves", "Yola", "Yann" };
                ai.team1Colors = Shades(new Color(0.3f, 0.5f, 1f));
                ai.team2Colors = Shades(new Color(1f, 0.2f, 0.2f));
                ai.team3Colors = Shades(new Color(0.2f, 1f, 0.3f));
                ai.team4Colors = Shades(new Color(1f, 1f, 0.2f));
                // Later levels have fewer but better opponents.
                int[] difficulties = index == 0 ? new[] { 3, 2, 2, 1, 1 } : index == 1 ? new[] { 6, 5, 4, 3, 3 } : new[] { 9, 8, 7, 6, 5 };
                // Level 0 uses 2, 3, 3, 4, 4, while levels 1 and 2 share 1 to 5. This array too is
                // shared by all four teams.
                int[] proactivity = index == 0 ? new[] { 2, 3, 3, 4, 4 } : new[] { 1, 2, 3, 4, 5 };
                ai.team1Difficulties = ai.team2Difficulties = ai.team3Difficulties = ai.team4Difficulties = difficulties;
                ai.team1Proactivity = ai.team2Proactivity = ai.team3Proactivity = ai.team4Proactivity = proactivity;
            });

            LevelStatus level = Child<LevelStatus>(null, "LevelStatus", l => {
                l.levelData = Levels[index];
                l.aiOpponents = opponents;
                l.cameraManager = cameras;
                l.teamSpawnPoints = spawnPoints;
                l.teamRoot = teamRoot.transform;
                l.wallRoot = wallRoot.transform;
                // The first prefab is built with true and the second with false, in that order.
                l.teamPrefabs = new[] { TeamPrefab("PlayersTeam", true), TeamPrefab("Team", false) };
                l.spawnBackgroundSound = Sound(l.gameObject, "SpawnBackground", 8f, true);
                // The track name counts from 1, so index 0 gives "SoundTrack1".
                l.soundTrack = Sound(l.gameObject, "SoundTrack" + (index + 1), 120f, true);
                l.powerUps = powerUps.ToArray();
            });

            Child<GUILevelStatus>(null, "GUILevelStatus", s => { s.mySkin = Skin(); s.levelStatus = level; });
        }

        /// An instance of a prefab in the scene, under the parent, named as the prefab.
        public static Transform Place(Transform prefab, GameObject parent, Vector3 position)
        {
            // Instantiate names its copy with a "(Clone)" suffix, so the prefab's name is restored
            // for code that looks objects up by name.
            Transform t = (Transform)Object.Instantiate(prefab, position, Quaternion.identity);
            t.name = prefab.name;
            t.parent = parent.transform;
            return t;
        }

        /// <summary>
        /// Blends from the base colour toward white in steps of 0.12, up to 0.48. For example, red
        /// (1, 0.2, 0.2) at step 4 becomes about (1, 0.58, 0.58).
        /// </summary>
        private static Color[] Shades(Color c)
        {
            var shades = new Color[5];
            for (int i = 0; i < 5; i++) shades[i] = Color.Lerp(c, Color.white, i * 0.12f);
            return shades;
        }

        /// <summary>
        /// Only a rotation around the vertical axis is set, so yaw 180 faces -z.
        /// </summary>
        private static Transform SpawnPoint(string name, Vector3 position, float yaw)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            return go.transform;
        }

        /// Level geometry: a solid box with a placeholder renderer.
        public static BoxCollider Solid(GameObject parent, string name, Vector3 position, Vector3 size)
        {
            // The size is carried by the local scale, and Box receives Vector3.one, so the
            // collider follows the scaled box. The material is named after the part and coloured
            // gray.
            GameObject go = Part(parent, name, position);
            go.transform.localScale = size;
            go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name, Color.gray);
            return Box(go, Vector3.one, false);
        }

        /// A trigger volume carrying the given marker component.
        public static T Trigger<T>(GameObject parent, string name, Vector3 position, Vector3 size, int layer) where T : Component
        {
            // The layer is set on the object before the trigger box and the marker component are
            // added.
            GameObject go = Part(parent, name, position);
            go.layer = layer;
            go.transform.localScale = size;
            Box(go, Vector3.one, true);
            return go.AddComponent<T>();
        }

        /// Four walls of the given height around a square floor.
        public static void OuterWalls(GameObject parent, float half, float height)
        {
            // Each wall is 1 thick, centred half a unit outside the floor edge, so its inner face
            // lies at ±half. The walls are 2 units longer than the floor so the corners close.
            // With half 100 and height 30, WallNorth is centred at z 100.5 and spans x -101..101
            // and y 0..30.
            Solid(parent, "WallNorth", new Vector3(0f, height * 0.5f, half + 0.5f), new Vector3(half * 2f + 2f, height, 1f));
            Solid(parent, "WallSouth", new Vector3(0f, height * 0.5f, -half - 0.5f), new Vector3(half * 2f + 2f, height, 1f));
            Solid(parent, "WallEast", new Vector3(half + 0.5f, height * 0.5f, 0f), new Vector3(1f, height, half * 2f + 2f));
            Solid(parent, "WallWest", new Vector3(-half - 0.5f, height * 0.5f, 0f), new Vector3(1f, height, half * 2f + 2f));
        }

        /// Strips along the foot and the top of the outer walls: a cycle riding into one turns up onto
        /// the wall, or from the wall onto the ceiling.
        public static void PlaneTransitions(GameObject parent, float half, float height)
        {
            int layer = Layer("PlaneTransitions");
            // Two rows of strips: y 1 for the foot and height - 1, which is 29, for the top. Being
            // 2 tall, they cover y 0..2 and 28..30.
            float[] ys = { 1f, height - 1f };
            foreach (float y in ys) {
                // Heights below mid-wall are named Foot and the rest Top.
                string level = y < height * 0.5f ? "Foot" : "Top";
                // Each strip is 1.5 deep, centred 0.75 inside the wall, so it runs from the wall's
                // inner face 1.5 units into the level along the full side.
                Trigger<PlaneTransition>(parent, "PlaneTransitionNorth" + level, new Vector3(0f, y, half - 0.75f), new Vector3(half * 2f, 2f, 1.5f), layer);
                Trigger<PlaneTransition>(parent, "PlaneTransitionSouth" + level, new Vector3(0f, y, -half + 0.75f), new Vector3(half * 2f, 2f, 1.5f), layer);
                Trigger<PlaneTransition>(parent, "PlaneTransitionEast" + level, new Vector3(half - 0.75f, y, 0f), new Vector3(1.5f, 2f, half * 2f), layer);
                Trigger<PlaneTransition>(parent, "PlaneTransitionWest" + level, new Vector3(-half + 0.75f, y, 0f), new Vector3(1.5f, 2f, half * 2f), layer);
            }
        }

        /// The cameras of a level: the main follow camera (CameraController, ExplosionCamera,
        /// DreamTimeCamera and image effects), the jump, map, black and overview cameras, switched
        /// by the CameraManager.
        public static CameraManager LevelCameras(Color background)
        {
            // The main camera object is made inactive while its components are added and wired,
            // and is only reactivated at the end. This way its components start with their fields
            // already set. The map camera below follows the same pattern.
            var rig = new GameObject("CameraMainRig");
            LerpSyncTransforms follow = rig.AddComponent<LerpSyncTransforms>();
            // The follow component's target is set to its own rig.
            follow.target = rig.transform;
            GameObject rotator = Part(rig, "CameraMainRotator", Vector3.zero);
            GameObject main = Part(rotator, "Main Camera", Vector3.zero);
            main.active = false;
            main.tag = "MainCamera";
            Camera mainCamera = main.AddComponent<Camera>();
            mainCamera.backgroundColor = background;
            main.AddComponent<AudioListener>();
            main.AddComponent<ExplosionCamera>();
            // Depth of field and the vortex start disabled and are handed to DreamTimeCamera
            // below.
            main.AddComponent<DepthOfFieldJC>().enabled = false;
            main.AddComponent<VortexEffectInverse>().enabled = false;
            Light saviorLight = Part(main, "SaviorLight", Vector3.zero).AddComponent<Light>();
            saviorLight.enabled = false;
            GameObject heatWave = Part(main, "HeatWave", new Vector3(0f, 0f, 2f));
            heatWave.AddComponent<MeshRenderer>();
            ParticleEmitter dreamParticles = Part(heatWave, "DreamParticles", Vector3.zero).AddComponent<ParticleEmitter>();
            dreamParticles.emit = false;
            // Deactivates the heat wave together with its particle child, after the particles'
            // emit has been set to false.
            heatWave.SetActiveRecursively(false);
            DreamTimeCamera dream = main.AddComponent<DreamTimeCamera>();
            dream.heatWave = heatWave.transform;
            dream.depthOfField = main.GetComponent<DepthOfFieldJC>();
            dream.vortexEffect = main.GetComponent<VortexEffectInverse>();
            dream.bulletTimeParticles = dreamParticles;
            CameraController controller = main.AddComponent<CameraController>();
            controller.rotator = rotator.transform;
            controller.lerpSyncTransforms = follow;
            controller.saviorLight = saviorLight;
            main.active = true;

            // Unlike the main camera, the jump camera is left inactive after setup.
            GameObject jump = new GameObject("Jump Camera");
            jump.AddComponent<Camera>().backgroundColor = background;
            jump.AddComponent<AudioListener>();
            jump.AddComponent<SmoothJumpCam>();
            jump.active = false;

            var mapRig = new GameObject("CameraMapRig");
            LerpSyncTransforms mapFollow = mapRig.AddComponent<LerpSyncTransforms>();
            mapFollow.target = mapRig.transform;
            GameObject mapPitch = Part(mapRig, "CameraMapPitch", Vector3.zero);
            // Pitches the map camera 90 degrees so it looks straight down while the rig follows.
            mapPitch.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            GameObject map = Part(mapPitch, "Map Camera", Vector3.zero);
            map.active = false;
            Camera mapCamera = map.AddComponent<Camera>();
            mapCamera.backgroundColor = Color.black;
            map.AddComponent<MapCamController>().lerpSyncTransforms = mapFollow;
            map.active = true;

            GameObject black = new GameObject("Black Camera");
            black.AddComponent<Camera>().backgroundColor = Color.black;
            black.AddComponent<AudioListener>();
            // The black plane sits 1 unit in front of the black camera and uses a black material.
            MeshRenderer blackPlane = Part(black, "BlackPlane", new Vector3(0f, 0f, 1f)).AddComponent<MeshRenderer>();
            blackPlane.sharedMaterial = Mat("Black", Color.black);
            blackPlane.gameObject.AddComponent<EnableBlackPlaneOnRestart>();

            var overviews = new Camera[2];
            for (int i = 0; i < overviews.Length; i++) {
                var overview = new GameObject("Overview Camera " + (i + 1));
                // Camera 1 is placed at (-150, 120, -150) and camera 2 at (150, 120, 150).
                // LookRotation of the negated position aims each one at the origin, and both start
                // inactive.
                overview.transform.position = new Vector3(i == 0 ? -150f : 150f, 120f, i == 0 ? -150f : 150f);
                overview.transform.rotation = Quaternion.LookRotation(-overview.transform.position);
                overviews[i] = overview.AddComponent<Camera>();
                overview.AddComponent<AudioListener>();
                overview.active = false;
            }

            // Only references are handed over here; the CameraManager switches between these
            // cameras.
            return Child<CameraManager>(null, "CameraManager", m => {
                m.cameraMain = mainCamera;
                m.cameraMainFollowSide = controller;
                m.cameraJump = jump.GetComponent<Camera>();
                m.cameraMap = mapCamera;
                m.cameraBlack = black.GetComponent<Camera>();
                m.overviewCameras = overviews;
            });
        }
    }
}
