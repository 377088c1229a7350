// The prefabs the scenes hand to the scripts, built in code.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// Layers the scripts ask for by name.
        public static int Layer(string name) { return LayerMask.NameToLayer(name); }

        /// A prefab root: out of the scene, so what is added to it takes no life cycle until it is cloned.
        public static GameObject PrefabRoot(string name)
        {
            // Every prefab factory in this class begins with this root and only then adds its
            // components and children. The game-group template in BuildStartup calls MakePrefab
            // the same way.
            var root = new GameObject(name);
            EngineDriver.MakePrefab(root);
            return root;
        }

        /// A child object at a local position (placed in the parent's space).
        public static GameObject Part(GameObject parent, string name, Vector3 localPosition)
        {
            var go = new GameObject(name);
            // With a null parent the object stays at the scene root, so its local position is also
            // its world position.
            if (parent != null) go.transform.parent = parent.transform;
            go.transform.localPosition = localPosition;
            // Rotation is reset, so the child's axes match its parent's: +z is the parent's
            // forward, which the vehicle's reference points rely on.
            go.transform.localRotation = Quaternion.identity;
            return go;
        }

        /// A blank coloured material.
        public static Material Mat(string name, Color color)
        {
            // Each call creates a new Material, so no two callers share one, even when they pass
            // the same name.
            return new Material(Shader.Find("Diffuse")) { name = name, color = color };
        }

        /// A placeholder model: an object with a MeshRenderer and a blank material.
        public static MeshRenderer Model(GameObject parent, string name, Vector3 localPosition, Color color)
        {
            // The renderer gets its own new material named after the object, so changing one
            // model's sharedMaterial leaves other models unchanged.
            MeshRenderer r = Part(parent, name, localPosition).AddComponent<MeshRenderer>();
            r.sharedMaterial = Mat(name, color);
            return r;
        }

        /// <summary>
        /// A box centred on the object's pivot; the overload below does the work.
        /// </summary>
        public static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
        {
            return Box(go, size, Vector3.zero, trigger);
        }

        /// <summary>
        /// Size and center are in the object's local space, so the object's scale stretches the
        /// box. WallPiece relies on this to turn a unit box into a wall's shape.
        /// </summary>
        public static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.center = center;
            box.isTrigger = trigger;
            return box;
        }

        /// <summary>
        /// The clip is silent: seconds × 44100 samples per channel, two channels at 44100 Hz, not
        /// streamed. For example, 0.3 s gives 13230 samples and 2 s gives 88200. The int cast drops
        /// any fractional sample.
        /// </summary>
        public static AudioSource Clip(GameObject go, string name, float seconds, bool loop = false)
        {
            AudioSource s = go.AddComponent<AudioSource>();
            s.clip = AudioClip.Create(name, (int)(seconds * 44100), 2, 44100, false);
            // playOnAwake is off, so a clone of a prefab stays quiet until a script plays its
            // sound.
            s.playOnAwake = false;
            s.loop = loop;
            return s;
        }

        /// A point on a cycle's axis at the height of its box, the given distance ahead.
        private static Vector3 Up(float z) { return new Vector3(0f, 0.75f, z); }

        /// <summary>
        /// Caches for the shared prefabs. Each is built on the first call of its factory, and later
        /// calls return the same Transform. The check is Unity's == null, so a destroyed prefab
        /// counts as missing and is built again.
        /// </summary>
        private static Transform wallPrefab, wallJointPrefab, explosionPrefab, projectilePrefab;

        /// A trace-wall: a box standing on its pivot, scaled along z by its cycle (WallTimer, RootGODelegator).
        public static Transform WallPrefab()
        {
            // Scale 0.2 × 2 × 0.01: the unit box in WallPiece becomes a slab 0.2 wide and 2 high,
            // whose length along z is whatever z scale it is later given.
            if (wallPrefab == null) wallPrefab = WallPiece("LightWall", new Vector3(0.2f, 2f, 0.01f));
            return wallPrefab;
        }

        /// The joint that fills the corner where a cycle turned.
        public static Transform WallJointPrefab()
        {
            // Same width and height as the wall but 0.2 deep, so the joint is a square pillar 0.2
            // across.
            if (wallJointPrefab == null) wallJointPrefab = WallPiece("LightWallJoint", new Vector3(0.2f, 2f, 0.2f));
            return wallJointPrefab;
        }

        /// <summary>
        /// Builds the wall and the joint alike; only the name and scale differ. The unit box
        /// centred 0.5 up spans local y 0 to 1, so the root's scale makes it run from the pivot
        /// upward: for the wall, 0 to 2 high. It is solid, not a trigger.
        /// </summary>
        private static Transform WallPiece(string name, Vector3 scale)
        {
            GameObject root = PrefabRoot(name);
            root.transform.localScale = scale;
            Box(root, Vector3.one, new Vector3(0f, 0.5f, 0f), false);
            root.AddComponent<NetworkView>();
            // Both pieces get a white material named LightWall, whichever piece is being built.
            root.AddComponent<MeshRenderer>().sharedMaterial = Mat("LightWall", Color.white);
            root.AddComponent<RootGODelegator>();
            root.AddComponent<WallTimer>();
            return root.transform;
        }

        /// A cycle's explosion: its sound and particles.
        public static Transform ExplosionPrefab()
        {
            // Built once; the animator's autodestruct removes a clone of this effect once its
            // particles are gone.
            if (explosionPrefab == null) {
                GameObject root = PrefabRoot("Explosion");
                // A 2-second silent clip that does not loop.
                Clip(root, "Explosion", 2f);
                root.AddComponent<ParticleEmitter>();
                root.AddComponent<ParticleAnimator>().autodestruct = true;
                root.AddComponent<ParticleRenderer>();
                explosionPrefab = root.transform;
            }
            return explosionPrefab;
        }

        /// The shot of Shoot Wall: a wall piece flying ahead (Projectile).
        public static Transform ProjectilePrefab()
        {
            if (projectilePrefab == null) {
                GameObject root = PrefabRoot("ShotWall");
                // LayerMask.NameToLayer gives -1 for a layer name the project does not define.
                root.layer = Layer("IgnoreInGameLogic");
                // The trigger is 3 wide, 2 high and 0.5 deep, centred 1 up, so it spans y 0 to 2
                // like a wall. As a trigger it reports overlaps instead of blocking.
                Box(root, new Vector3(3f, 2f, 0.5f), new Vector3(0f, 1f, 0f), true);
                // Kinematic and without gravity, so physics does not move the shot, while its
                // trigger can still take part in trigger events.
                Rigidbody rb = root.AddComponent<Rigidbody>();
                rb.isKinematic = true;
                rb.useGravity = false;
                root.AddComponent<MeshRenderer>().sharedMaterial = Mat("ShotWall", Color.white);
                root.AddComponent<Projectile>();
                projectilePrefab = root.transform;
            }
            return projectilePrefab;
        }

        /// A vehicle: the cycle that a player of that vehicle type rides (MoveCycleDigitally,
        /// CycleCollisions, CycleParameters, CycleAI, PowerUpHandler, models, turn indicator, name label).
        public static Transform VehiclePrefab(string vehicleType)
        {
            // Not cached: each call builds a new root named after the vehicle type, so
            // VehiclePrefabs gets a distinct prefab per type.
            GameObject root = PrefabRoot(vehicleType);
            // The pivot rides on the ground; the trigger box above it: everything solid it enters is a potential crash.
            Box(root, new Vector3(1f, 1f, 0.5f), new Vector3(0f, 0.75f, 0f), true);
            // Kinematic and without gravity: physics does not move the cycle, but its trigger box
            // can still receive trigger events.
            Rigidbody rb = root.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            rb.useGravity = false;
            root.AddComponent<NetworkView>();
            // The engine sound is a looping 4-second clip on the root.
            Clip(root, "Engine", 4f, true);

            // The hi and lo models sit at the same spot; each becomes its own single colour mesh
            // in CycleParameters below.
            MeshRenderer hi = Model(root, "ModelHi", Up(0f), Color.gray);
            MeshRenderer lo = Model(root, "ModelLo", Up(0f), Color.gray);
            // Half a unit behind the pivot, with the wall's width 0.2 and height 2, and a light
            // placed at the same spot.
            MeshRenderer transition = Model(root, "WallTransition", Up(-0.5f), Color.white);
            transition.transform.localScale = new Vector3(0.2f, 2f, 1f);
            Light transitionLight = Part(root, "WallTransitionLight", Up(-0.5f)).AddComponent<Light>();
            transitionLight.intensity = 1f;
            // One unit behind the pivot on the ground. It becomes MoveCycleDigitally's
            // referenceObject and also carries the 0.3-second turn clip.
            GameObject reference = Part(root, "WallReference", new Vector3(0f, 0f, -1f));
            Clip(reference, "Turn", 0.3f);
            GameObject cameraReference = Part(root, "CameraReference", new Vector3(0f, 1.5f, 0f));
            MeshRenderer indicator = Model(root, "TurnIndicator", Vector3.zero, Color.white);
            ParticleEmitter smoke = Part(root, "Smoke", new Vector3(0f, 0f, -1f)).AddComponent<ParticleEmitter>();
            // Both emitters start with emit false, so no smoke or savior particles appear until
            // emit is set.
            smoke.emit = false;
            ParticleEmitter savior = Part(root, "SaviorParticles", Vector3.zero).AddComponent<ParticleEmitter>();
            savior.emit = false;

            // All components are added first and wired together afterwards, so every field set
            // below points at a component already on this root.
            CycleParameters parameters = root.AddComponent<CycleParameters>();
            MoveCycleDigitally move = root.AddComponent<MoveCycleDigitally>();
            CycleCollisions collisions = root.AddComponent<CycleCollisions>();
            PowerUpHandler powerUps = root.AddComponent<PowerUpHandler>();
            CycleAI ai = root.AddComponent<CycleAI>();

            parameters.cameraReference = cameraReference.transform;
            parameters.moveCycleDigitally = move;
            parameters.cycleModelHi = hi.gameObject;
            parameters.cycleModelLo = lo.gameObject;
            parameters.wallTransition = transition.gameObject;
            parameters.wallTransitionLight = transitionLight;
            // Each colour list holds a single model, with colour index 0 for it.
            parameters.cycleMeshesColorHi = new[] { hi.gameObject };
            parameters.cycleMeshesColorLo = new[] { lo.gameObject };
            parameters.cycleColorIndexes = new[] { 0 };
            parameters.cycleSaviorColorIndexes = new[] { 0 };
            parameters.saviorParticles = savior;

            // The engine starts when the round starts (StartEngine).
            move.enabled = false;
            move.referenceObject = reference.transform;
            // Wall, joint, explosion and shot come from the cached factories, so every vehicle
            // type shares those four prefabs.
            move.wallObject = WallPrefab();
            move.wallJointObject = WallJointPrefab();
            move.turnIndicator = indicator.transform;
            move.powerUpHandler = powerUps;
            move.cycleCollisions = collisions;

            collisions.explosion = ExplosionPrefab();

            powerUps.smokeParticles = smoke;
            powerUps.projectilePrefab = ProjectilePrefab();

            // The AI's probe points, all at height 0.75. Front points sit 6, 16 and 40 ahead; the
            // very close pair is offset 0.4 to either side. Side points sit 4, 16 and 40 out, on
            // negative x for left and positive x for right.
            ai.refPointCenter = Part(root, "RefCenter", Up(0f)).transform;
            ai.refPointFront1VeryCloseLeft = Part(root, "RefFrontCloseLeft", new Vector3(-0.4f, 0.75f, 6f)).transform;
            ai.refPointFront1VeryCloseRight = Part(root, "RefFrontCloseRight", new Vector3(0.4f, 0.75f, 6f)).transform;
            ai.refPointFront2Medium = Part(root, "RefFrontMedium", new Vector3(0f, 0.75f, 16f)).transform;
            ai.refPointFront3Far = Part(root, "RefFrontFar", new Vector3(0f, 0.75f, 40f)).transform;
            ai.refPointLeft1Close = Part(root, "RefLeftClose", new Vector3(-4f, 0.75f, 0f)).transform;
            ai.refPointLeft2Medium = Part(root, "RefLeftMedium", new Vector3(-16f, 0.75f, 0f)).transform;
            ai.refPointLeft3Far = Part(root, "RefLeftFar", new Vector3(-40f, 0.75f, 0f)).transform;
            ai.refPointRight1Close = Part(root, "RefRightClose", new Vector3(4f, 0.75f, 0f)).transform;
            ai.refPointRight2Medium = Part(root, "RefRightMedium", new Vector3(16f, 0.75f, 0f)).transform;
            ai.refPointRight3Far = Part(root, "RefRightFar", new Vector3(40f, 0.75f, 0f)).transform;

            // The name label floats 3 above the pivot. Its PlayerNameUpdate is given the
            // CycleParameters built above.
            GameObject label = Part(root, "PlayerName", new Vector3(0f, 3f, 0f));
            label.AddComponent<MeshRenderer>();
            label.AddComponent<TextMesh>();
            label.AddComponent<PlayerNameUpdate>().cycleParameters = parameters;
            return root.transform;
        }

        /// A spawn camera of a team: it blows the cycle in with an explosion effect.
        public static Camera SpawnCamera(GameObject parent, string name, Vector3 localPosition)
        {
            GameObject go = Part(parent, name, localPosition);
            Camera cam = go.AddComponent<Camera>();
            // Each spawn camera brings its own AudioListener along with its ExplosionCamera.
            go.AddComponent<AudioListener>();
            go.AddComponent<ExplosionCamera>();
            return cam;
        }

        /// A team: TRaceONTeam with five spawn points side by side and two spawn cameras.
        public static Transform TeamPrefab(string name, bool isPlayersTeam)
        {
            GameObject root = PrefabRoot(name);
            root.AddComponent<NetworkView>();
            // Five points 6 apart on x, centred on the team root. i − 2 runs from −2 to 2, giving
            // x = −12, −6, 0, 6, 12, named SpawnPoint1 to SpawnPoint5.
            var points = new Transform[5];
            for (int i = 0; i < points.Length; i++) {
                points[i] = Part(root, "SpawnPoint" + (i + 1), new Vector3((i - 2) * 6f, 0f, 0f)).transform;
            }
            // The front camera is 8 up and 30 ahead; the side camera is 8 up, 30 to the right and
            // 5 ahead.
            Camera[] cameras = {
                SpawnCamera(root, "SpawnCameraFront", new Vector3(0f, 8f, 30f)),
                SpawnCamera(root, "SpawnCameraSide", new Vector3(30f, 8f, 5f)),
            };
            TRaceONTeam team = root.AddComponent<TRaceONTeam>();
            team.teamSpawnPoints = points;
            team.teamSpawnCameras = cameras;
            team.isPlayersTeam = isPlayersTeam;
            return root.transform;
        }

        /// <summary>
        /// Cached like the wall prefabs, so every power-up prefab points at the same explosion.
        /// </summary>
        private static Transform powerUpExplosionPrefab;

        /// Where a collected power-up ends: its sound.
        public static Transform PowerUpExplosionPrefab()
        {
            if (powerUpExplosionPrefab == null) {
                GameObject root = PrefabRoot("PowerUpExplosion");
                // A 1-second clip and a bare emitter, with no animator or renderer, unlike the
                // cycle's explosion.
                Clip(root, "PowerUpExplosion", 1f);
                root.AddComponent<ParticleEmitter>();
                powerUpExplosionPrefab = root.transform;
            }
            return powerUpExplosionPrefab;
        }

        /// The particles of a pickup and their two plain replacements for low quality levels.
        private static GameObject PickupParticles(GameObject root, out GameObject replacement, out GameObject simplest)
        {
            // All three objects sit 1 up. The caller stores the emitter and the two models as
            // particles, particlesReplacement and particlesSimplest.
            GameObject particles = Part(root, "Particles", new Vector3(0f, 1f, 0f));
            particles.AddComponent<ParticleEmitter>();
            particles.AddComponent<ParticleAnimator>();
            particles.AddComponent<ParticleRenderer>();
            // Each replacement is a plain model with its own new white material.
            replacement = Model(root, "ParticlesReplacement", new Vector3(0f, 1f, 0f), Color.white).gameObject;
            simplest = Model(root, "ParticlesSimplest", new Vector3(0f, 1f, 0f), Color.white).gameObject;
            return particles;
        }

        /// A power-up of a type (PowerUp, PickupItem): its icon bounces away when collected
        /// (PowerUpCollision), its map icon shows on the map; as an area it gives its power-up
        /// for free while a cycle is inside.
        public static Transform PowerUpPrefab(PowerUp.PowerUpType type, bool isArea)
        {
            // Named by kind and type, for example "PowerUp " or "PowerUpArea " followed by
            // PowerUp.ResolvePowerUpName(type).
            GameObject root = PrefabRoot((isArea ? "PowerUpArea " : "PowerUp ") + PowerUp.ResolvePowerUpName(type));
            root.layer = Layer("PowerUps");
            SphereCollider sphere = root.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.center = new Vector3(0f, 1f, 0f);
            // An area's trigger has radius 12, a sphere 24 across; a single power-up's has radius
            // 1.5. Both are centred 1 up.
            sphere.radius = isArea ? 12f : 1.5f;
            root.AddComponent<NetworkView>();
            PickupItem item = root.AddComponent<PickupItem>();
            item.itemType = isArea ? PickupItem.PickupItemTypes.PowerUpArea : PickupItem.PickupItemTypes.PowerUp;

            GameObject icon = Part(root, "Icon", new Vector3(0f, 1f, 0f));
            icon.layer = Layer("PowerUps");
            // The icon and the map icon get empty MeshFilters; the meshes assigned to PowerUp
            // below are new, empty and only named.
            icon.AddComponent<MeshFilter>();
            icon.AddComponent<MeshRenderer>();
            // The icon has a solid unit box and a kinematic Rigidbody. Its PowerUpCollision gets
            // its own bounce clip, separate from the root's powerUpBounce.
            Box(icon, Vector3.one, false);
            Rigidbody rb = icon.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            PowerUpCollision bounce = icon.AddComponent<PowerUpCollision>();
            bounce.powerUpBounce = Clip(icon, "IconBounce", 0.3f);
            GameObject mapIcon = Part(root, "MapIcon", new Vector3(0f, 5f, 0f));
            // The map icon sits 5 up on the MapOnly layer.
            mapIcon.layer = Layer("MapOnly");
            mapIcon.AddComponent<MeshFilter>();
            mapIcon.AddComponent<MeshRenderer>();
            GameObject replacement, simplest;
            GameObject particles = PickupParticles(root, out replacement, out simplest);
            Light light = Part(root, "Light", new Vector3(0f, 2f, 0f)).AddComponent<Light>();

            PowerUp powerUp = root.AddComponent<PowerUp>();
            powerUp.powerUpType = type;
            powerUp.isPowerUpArea = isArea;
            powerUp.icon = icon;
            powerUp.mapIcon = mapIcon;
            powerUp.particles = particles;
            powerUp.particlesReplacement = replacement;
            powerUp.particlesSimplest = simplest;
            powerUp.myLight = light;
            powerUp.powerUpExplosion = PowerUpExplosionPrefab();
            // Every material is a new white one from Mat: three icon variants and three
            // particle-replacement variants.
            powerUp.materialIconHiResLit = Mat("IconHiResLit", Color.white);
            powerUp.materialIconHiRes = Mat("IconHiRes", Color.white);
            powerUp.materialIconLoRes = Mat("IconLoRes", Color.white);
            powerUp.materialParticlesReplaceHiResLit = Mat("ParticlesHiResLit", Color.white);
            powerUp.materialParticlesReplaceHiRes = Mat("ParticlesHiRes", Color.white);
            powerUp.materialParticlesReplaceLoRes = Mat("ParticlesLoRes", Color.white);
            // Eight empty named meshes, then the same eight names prefixed with Map for the map
            // icon.
            powerUp.meshDreamTime = Mesh("DreamTime");
            powerUp.meshDropWall = Mesh("DropWall");
            powerUp.meshJump = Mesh("Jump");
            powerUp.meshMap = Mesh("Map");
            powerUp.meshShootWall = Mesh("ShootWall");
            powerUp.meshSlowDown = Mesh("SlowDown");
            powerUp.meshDropApples = Mesh("DropApples");
            powerUp.meshSpeedUp = Mesh("SpeedUp");
            powerUp.meshMapDreamTime = Mesh("MapDreamTime");
            powerUp.meshMapDropWall = Mesh("MapDropWall");
            powerUp.meshMapJump = Mesh("MapJump");
            powerUp.meshMapMap = Mesh("MapMap");
            powerUp.meshMapShootWall = Mesh("MapShootWall");
            powerUp.meshMapSlowDown = Mesh("MapSlowDown");
            powerUp.meshMapDropApples = Mesh("MapDropApples");
            powerUp.meshMapSpeedUp = Mesh("MapSpeedUp");
            // Only the hum loops; the other four clips play once.
            powerUp.powerUpSound = Clip(root, "PowerUpHum", 4f, true);
            powerUp.powerUpPickUp = Clip(root, "PowerUpPickUp", 1f);
            powerUp.powerUpBounce = Clip(root, "PowerUpBounce", 0.3f);
            powerUp.powerUpFalling = Clip(root, "PowerUpFalling", 1f);
            powerUp.powerUpStop = Clip(root, "PowerUpStop", 0.5f);
            // The icon tells the power-up when it is seen.
            icon.AddComponent<DelegateVisibilityEvents>().receiver = powerUp;
            return root.transform;
        }

        /// <summary>
        /// Each call gives a separate empty mesh that carries only its name.
        /// </summary>
        private static Mesh Mesh(string name) { return new Mesh { name = name }; }

        /// An apple (green, yellow or red): eaten for its score, and back with a label when dropped.
        public static Transform ApplePrefab(Apple.AppleType type)
        {
            // The name is "Apple " followed by the enum value's name, for example "Apple Green".
            GameObject root = PrefabRoot("Apple " + type);
            root.layer = Layer("PowerUps");
            SphereCollider sphere = root.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.center = new Vector3(0f, 1f, 0f);
            sphere.radius = 1.5f;
            root.AddComponent<NetworkView>();
            PickupItem item = root.AddComponent<PickupItem>();
            item.itemType = PickupItem.PickupItemTypes.Apple;
            // Apples set isAlwaysAvailable to true; the power-up prefabs leave that field as it
            // is.
            item.isAlwaysAvailable = true;
            // Green and Yellow map to their colours; any other type falls through to red.
            Color color = type == Apple.AppleType.Green ? Color.green : type == Apple.AppleType.Yellow ? Color.yellow : Color.red;
            MeshRenderer body = Model(root, "Body", new Vector3(0f, 1f, 0f), color);
            GameObject replacement, simplest;
            GameObject particles = PickupParticles(root, out replacement, out simplest);
            Light light = Part(root, "Light", new Vector3(0f, 2f, 0f)).AddComponent<Light>();
            light.color = color;
            // The DroppedBy label sits 3 up and starts inactive; Apple receives its TextMesh.
            GameObject label = Part(root, "DroppedBy", new Vector3(0f, 3f, 0f));
            TextMesh text = label.AddComponent<TextMesh>();
            label.AddComponent<MeshRenderer>();
            label.active = false;

            Apple apple = root.AddComponent<Apple>();
            apple.appleType = type;
            // The score is 10 for green, 25 for yellow and 50 for any other type, by the same
            // three-way choice as the colour.
            apple.score = type == Apple.AppleType.Green ? 10 : type == Apple.AppleType.Yellow ? 25 : 50;
            apple.particles = particles;
            apple.particlesReplacement = replacement;
            apple.particlesSimplest = simplest;
            apple.myLight = light;
            apple.droppedByTextMesh = text;
            // The three replacement materials take the apple's colour instead of white.
            apple.materialParticlesReplaceHiResLit = Mat("AppleHiResLit", color);
            apple.materialParticlesReplaceHiRes = Mat("AppleHiRes", color);
            apple.materialParticlesReplaceLoRes = Mat("AppleLoRes", color);
            // Two 0.5-second bite clips make up pickupSounds, plus one drop clip.
            apple.pickupSounds = new[] { Clip(root, "AppleBite1", 0.5f), Clip(root, "AppleBite2", 0.5f) };
            apple.dropSound = Clip(root, "AppleDrop", 0.5f);
            // The renderer is on the body, not the root, so the visibility component goes on the
            // body with the Apple as its receiver.
            body.gameObject.AddComponent<DelegateVisibilityEvents>().receiver = apple;
            return root.transform;
        }
    }
}
