// The scenes the editor held, built in code: only the objects and inspector values the jobs need.
using System;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public static readonly string[] StartupParts = { "Startup_01", "Startup_02", "Startup_03", "Startup_04", "Startup_05" };

        /// Registers every scene by the name the scripts load it with; the order is the build order.
        public static void Register(string portal)
        {
            portalBase = portal ?? "http://127.0.0.1:8090/";
            EngineDriver.RegisterScene("Boot", BuildBoot);
            foreach (string part in StartupParts) EngineDriver.RegisterScene(part, () => { });
            EngineDriver.RegisterScene("AStartup", BuildStartup);
            RegisterMobile();
            RegisterLevels();
            RegisterTutorials();
        }

        /// The web portal's address for WebAccess: the --portal option, else the portal stand-in's default port here.
        private static string portalBase;

        /// The boot scene: the loader's title and part bars over a black screen.
        public static void BuildBoot()
        {
            var go = new GameObject("LevelLoader");
            go.active = false;
            var loader = go.AddComponent<RenraVelLevelLoader>();
            loader.mySkin = Skin();
            go.active = true;
            Camera("Main Camera", Color.black);
        }

        private static GUISkin skin;

        /// The menu skin; every style the scripts ask for is made on demand.
        public static GUISkin Skin()
        {
            if (skin == null) skin = new GUISkin { name = "MainMenuSkin" };
            return skin;
        }

        public static Camera Camera(string name, Color background)
        {
            var go = new GameObject(name);
            go.tag = "MainCamera";
            Camera cam = go.AddComponent<Camera>();
            cam.backgroundColor = background;
            return cam;
        }

        /// A child object with a component, set up before its Awake runs.
        public static T Child<T>(GameObject parent, string name, Action<T> setup = null) where T : Component
        {
            var go = new GameObject(name);
            go.active = false;
            if (parent != null) go.transform.parent = parent.transform;
            T c = go.AddComponent<T>();
            if (setup != null) setup(c);
            go.active = true;
            return c;
        }
    }
}
