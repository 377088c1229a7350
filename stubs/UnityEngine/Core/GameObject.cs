// Unity engine stand-in: GameObject, a named holder of components with the old Unity 2/3 `active` flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        internal bool isPrefab;
        private bool activeSelf = true;
        private Transform myTransform;

        /// <summary>
        /// This stub accepts any string as a tag, unlike Unity, which throws for a tag not defined
        /// in the project; layer likewise takes any int, where Unity only allows 0 to 31.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] componentTypes) {
            this.name = name;
            myTransform = new Transform();
            myTransform.AttachTo(this);
            components.Add(myTransform);
            Scene.Register(this);
            foreach (Type t in componentTypes) AddComponent(t);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return myTransform; } }

        /// The object's own flag (Unity 2/3): children are switched by SetActiveRecursively.
        public bool active {
            get { return activeSelf; }
            set {
                if (activeSelf == value) return;
                activeSelf = value;
                if (isDestroyed || IsPrefab) return;
                if (value) Lifecycle.OnActivated(this);
                else Lifecycle.OnDeactivated(this);
            }
        }

        internal bool IsPrefab {
            get {
                Transform t = myTransform;
                while (t != null) {
                    if (t.gameObject.isPrefab) return true;
                    t = t.parent;
                }
                return false;
            }
        }

        public void SetActiveRecursively(bool state) {
            active = state;
            foreach (Transform child in myTransform.Children) child.gameObject.SetActiveRecursively(state);
        }

        public Component AddComponent(Type type) {
            foreach (object attr in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                RequireComponent req = (RequireComponent)attr;
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 }) {
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.AttachTo(this);
            components.Add(c);
            if (!IsPrefab) Lifecycle.OnAdded(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) {
            foreach (Component c in components) {
                if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Component[] GetComponents(Type type) {
            var result = new List<Component>();
            foreach (Component c in components) {
                if (!c.isDestroyed && type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }

        public Component GetComponentInChildren(Type type) {
            if (!active) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in myTransform.Children) {
                c = child.gameObject.GetComponentInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive) {
            var result = new List<Component>();
            CollectInChildren(type, includeInactive, result);
            return result.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> result) {
            if (!includeInactive && !active) return;
            result.AddRange(GetComponents(type));
            foreach (Transform child in myTransform.Children) child.gameObject.CollectInChildren(type, includeInactive, result);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            bool received = false;
            foreach (Component c in components.ToArray()) {
                if (c is MonoBehaviour && !c.isDestroyed) received |= Lifecycle.Call((MonoBehaviour)c, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver) {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
            }
        }

        /// Finds an active scene object by name, or by a path such as "Parent/Child".
        public static GameObject Find(string name) {
            if (name.Contains("/")) {
                string[] parts = name.TrimStart('/').Split('/');
                foreach (GameObject go in Scene.Objects) {
                    if (go.isDestroyed || !go.active || go.transform.parent != null || go.name != parts[0]) continue;
                    Transform t = go.transform;
                    for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
                    if (t != null && t.gameObject.active) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Scene.Objects) {
                if (!go.isDestroyed && go.active && go.name == name) return go;
            }
            return null;
        }
    }
}
