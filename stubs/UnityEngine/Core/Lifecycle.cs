// Unity engine stand-in: calls the scripts' message methods (Awake, Start, Update, ...) by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<string, MethodInfo> cache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, object arg) {
            string key = type.FullName + "::" + name + "::" + (arg == null ? "" : arg.GetType().FullName);
            MethodInfo found;
            if (cache.TryGetValue(key, out found)) return found;
            found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly)) {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && (found == null)) found = m;
                    if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) { found = m; break; }
                    if (ps.Length == 1 && arg == null && !ps[0].ParameterType.IsValueType && found == null) found = m;
                }
            }
            cache[key] = found;
            return found;
        }

        /// Calls a message method; an IEnumerator result runs as a coroutine. False when there is none.
        internal static bool Call(MonoBehaviour mb, string name, object arg) {
            MethodInfo m = FindMethod(mb.GetType(), name, arg);
            if (m == null) return false;
            try {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
                object result = m.Invoke(mb, args);
                // Any message that returns an IEnumerator runs as a coroutine here, Update
                // included, where Unity accepts coroutines for Start and some other messages but
                // not for Update.
                if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static bool Has(MonoBehaviour mb, string name) { return FindMethod(mb.GetType(), name, null) != null; }

        internal static void OnAdded(Component c) {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || !c.gameObject.active) return;
            Awake(mb);
            if (mb.enabled && !mb.isDestroyed) Enable(mb);
        }

        private static void Awake(MonoBehaviour mb) {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake", null);
        }

        internal static void Enable(MonoBehaviour mb) { Call(mb, "OnEnable", null); }

        internal static void Disable(MonoBehaviour mb) { Call(mb, "OnDisable", null); }

        internal static void OnActivated(GameObject go) {
            foreach (Component c in go.components.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.isDestroyed) continue;
                Awake(mb);
                if (mb.enabled && go.active) Enable(mb);
            }
        }

        internal static void OnDeactivated(GameObject go) {
            foreach (Component c in go.components.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.isDestroyed) continue;
                Scheduler.StopAll(mb);
                if (mb.enabled && mb.awoken) Disable(mb);
            }
        }

        /// Behaviours that run this frame: awake, enabled, on active scene objects.
        internal static List<MonoBehaviour> Running() {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in Scene.Objects.ToArray()) {
                if (go.isDestroyed || !go.active) continue;
                foreach (Component c in go.components) {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.isDestroyed && mb.enabled && mb.awoken) list.Add(mb);
                }
            }
            return list;
        }

        internal static void StartPending() {
            // Objects created by a Start also start before the first Update.
            for (int round = 0; round < 10; round++) {
                bool any = false;
                foreach (MonoBehaviour mb in Running()) {
                    if (mb.started || mb.isDestroyed || !mb.enabled || !mb.gameObject.active) continue;
                    mb.started = true;
                    any = true;
                    Call(mb, "Start", null);
                }
                if (!any) return;
            }
        }

        internal static void Broadcast(string message) { Broadcast(message, null); }

        internal static void Broadcast(string message, object arg) {
            foreach (MonoBehaviour mb in Running()) {
                if (!mb.isDestroyed && mb.enabled && mb.gameObject.active && (message != "Update" && message != "LateUpdate" && message != "FixedUpdate" || mb.started)) {
                    Call(mb, message, arg);
                }
            }
        }
    }
}
