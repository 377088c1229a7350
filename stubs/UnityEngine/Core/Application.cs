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

        public static string loadedLevelName { get { return Scene.LoadedLevelName; } }

        public static void LoadLevel(string name) { Scene.QueueLoad(name, false); }

        public static AsyncOperation LoadLevelAsync(string name) { return Scene.QueueLoad(name, false, Scene.AsyncLoadSeconds); }

        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Scene.QueueLoad(name, true, Scene.AsyncLoadSeconds); }

        public static bool CanStreamedLevelBeLoaded(string name) { return name != null && Scene.Builders.ContainsKey(name); }

        public static float GetStreamProgressForLevel(string name) { return Scene.Builders.ContainsKey(name) ? 1f : 0f; }

        public static void OpenURL(string url) {
            lastOpenedURL = url;
            Debug.Log("OpenURL: " + url);
        }
    }
}
