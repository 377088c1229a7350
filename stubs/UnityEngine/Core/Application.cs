// Unity engine stand-in: Application, scene loading by name through the builders the host registered.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
        public static string dataPath = Environment.CurrentDirectory;
        public static string srcValue = "";
        public static string unityVersion = "3.5.7f6";
        public static string absoluteURL = "";
        /// The last address handed to OpenURL (nothing is opened).
        public static string lastOpenedURL;
        /// Seconds the web player takes to stream in all levels, in build order (host option --stream); 0: all are there.
        public static float streamSeconds;

        public static bool isEditor { get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor; } }

        public static string loadedLevelName { get { return Scene.LoadedLevelName; } }

        public static void LoadLevel(string name) { Scene.QueueLoad(name, false); }

        public static AsyncOperation LoadLevelAsync(string name) { return Scene.QueueLoad(name, false, Scene.AsyncLoadSeconds); }

        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Scene.QueueLoad(name, true, Scene.AsyncLoadSeconds); }

        public static bool CanStreamedLevelBeLoaded(string name) { return name != null && GetStreamProgressForLevel(name) >= 1f; }

        /// The share of the data up to and with the level that has come in since the start.
        public static float GetStreamProgressForLevel(string name) {
            int index = Scene.LevelNames.IndexOf(name);
            if (index < 0) return 0f;
            return streamSeconds <= 0f ? 1f : Mathf.Clamp01(Time.realtimeSinceStartup * Scene.LevelNames.Count / (streamSeconds * (index + 1)));
        }

        public static void OpenURL(string url) {
            lastOpenedURL = url;
            Debug.Log("OpenURL: " + url);
        }
    }
}
