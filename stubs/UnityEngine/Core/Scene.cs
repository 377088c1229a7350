// Unity engine stand-in: the scene's object list, destruction at the end of the frame and scene loading by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        private static List<Object> pendingDestroy = new List<Object>();
        private static List<KeyValuePair<Object, float>> delayedDestroy = new List<KeyValuePair<Object, float>>();

        internal static readonly List<string> LevelNames = new List<string>();
        internal static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly List<KeyValuePair<string, bool>> pendingLoads = new List<KeyValuePair<string, bool>>();
        private static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        internal static string LoadedLevelName = "";
        internal static int LoadedLevel;

        internal static void Reset() {
            // Whatever the last run left behind counts as destroyed, so its singletons read as null.
            foreach (GameObject go in Objects) {
                foreach (Component c in go.components) c.isDestroyed = true;
                go.isDestroyed = true;
            }
            Objects = new List<GameObject>();
            pendingDestroy = new List<Object>();
            delayedDestroy = new List<KeyValuePair<Object, float>>();
            pendingLoads.Clear();
            pendingOps.Clear();
            LoadedLevelName = "";
            LoadedLevel = 0;
        }

        internal static void Register(GameObject go) { Objects.Add(go); }

        internal static void MarkForDestroy(Object obj) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }

        internal static void DestroyLater(Object obj, float time) { delayedDestroy.Add(new KeyValuePair<Object, float>(obj, time)); }

        /// Destroys what was marked during the frame and what is due.
        internal static void FlushDestroy() {
            foreach (var pair in delayedDestroy.ToArray()) {
                if (Time.time >= pair.Value) { delayedDestroy.Remove(pair); MarkForDestroy(pair.Key); }
            }
            while (pendingDestroy.Count > 0) {
                Object[] now = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in now) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj) {
            if (ReferenceEquals(obj, null) || obj.isDestroyed) return;
            GameObject go = obj as GameObject;
            if (go != null) {
                foreach (Transform child in go.transform.Children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, true);
                go.isDestroyed = true;
                if (go.transform.parent != null) go.transform.parent.RemoveChild(go.transform);
                Objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null) {
                // Unity refuses to destroy a Transform component and logs an error; here
                // destroying a Transform destroys its whole GameObject, children included.
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp, false);
                return;
            }
            obj.isDestroyed = true;
            obj.OnObjectDestroyed();
        }

        private static void DestroyComponent(Component c, bool withObject) {
            if (c.isDestroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken && !c.gameObject.IsPrefab) {
                if (mb.enabled && c.gameObject.active) Lifecycle.Disable(mb);
                Lifecycle.Call(mb, "OnDestroy", null);
                Scheduler.StopAll(mb);
            }
            c.isDestroyed = true;
            c.OnObjectDestroyed();
            if (!withObject) c.gameObject.components.Remove(c);
        }

        /// Real seconds an asynchronous load takes; a plain load happens at the end of the frame.
        internal const float AsyncLoadSeconds = 0.1f;

        internal static AsyncOperation QueueLoad(string name, bool additive) { return QueueLoad(name, additive, 0f); }

        internal static AsyncOperation QueueLoad(string name, bool additive, float seconds) {
            var op = new AsyncOperation { startTime = Time.realtimeSinceStartup, seconds = seconds };
            pendingLoads.Add(new KeyValuePair<string, bool>(name, additive));
            pendingOps.Add(op);
            return op;
        }

        /// Loads the levels asked for whose time has come, in the order they were asked for.
        internal static void FlushLoads() {
            while (pendingLoads.Count > 0) {
                var load = pendingLoads[0];
                AsyncOperation op = pendingOps[0];
                float elapsed = Time.realtimeSinceStartup - op.startTime;
                if (elapsed < op.seconds) {
                    op.progress = Mathf.Min(0.9f, elapsed / op.seconds);
                    return;
                }
                pendingLoads.RemoveAt(0);
                pendingOps.RemoveAt(0);
                LoadNow(load.Key, load.Value);
                op.isDone = true;
                op.progress = 1f;
            }
        }

        internal static void LoadNow(string name, bool additive) {
            Action builder;
            if (!Builders.TryGetValue(name, out builder)) {
                Debug.LogError(string.Format("Level '{0}' (-1) couldn't be loaded because it has not been added to the build settings.", name));
                return;
            }
            if (!additive) {
                foreach (GameObject go in Objects.ToArray()) {
                    if (!go.isDestroyed && go.transform.parent == null && !go.dontDestroyOnLoad && !go.IsPrefab) DestroyNow(go);
                }
                LoadedLevelName = name;
                LoadedLevel = LevelNames.IndexOf(name);
                Time.levelLoadTime = Time.time;
            }
            builder();
            if (!additive) Lifecycle.Broadcast("OnLevelWasLoaded", LoadedLevel);
        }
    }

    public class AsyncOperation : YieldInstruction, IAwaitable
    {
        public bool isDone;
        public float progress;
        internal float startTime;
        internal float seconds;
        bool IAwaitable.IsDoneForCoroutine { get { return isDone; } }
    }
}
