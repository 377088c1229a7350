// Unity engine stand-in: Component, the base of everything attached to a GameObject, with the old shortcut properties.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        private GameObject owner;

        internal void AttachTo(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner == null ? null : owner.transform; } }

        public override string name {
            get { return owner == null ? base.name : owner.name; }
            set { if (owner != null) owner.name = value; else base.name = value; }
        }

        public string tag {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public bool CompareTag(string t) { return owner.tag == t; }

        public Component GetComponent(Type type) { return owner.GetComponent(type); }

        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }

        public Component GetComponent(string type) { return owner.GetComponent(type); }

        public Component[] GetComponents(Type type) { return owner.GetComponents(type); }

        public T[] GetComponents<T>() where T : Component { return owner.GetComponents<T>(); }

        public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }

        public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }

        public Component[] GetComponentsInChildren(Type type) { return owner.GetComponentsInChildren(type); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return owner.GetComponentsInChildren(type, includeInactive); }

        public T[] GetComponentsInChildren<T>() where T : Component { return owner.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return owner.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { owner.SendMessage(methodName); }

        public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }

        public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }

        public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }

        public void BroadcastMessage(string methodName, object value) { owner.BroadcastMessage(methodName, value); }

        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { owner.BroadcastMessage(methodName, value, options); }
    }

    /// Components with an enabled flag that switches their life cycle messages.
    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled == value) return;
                isEnabled = value;
                if (isDestroyed || gameObject == null || !gameObject.active || gameObject.IsPrefab) return;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb == null) return;
                if (value) Lifecycle.Enable(mb);
                else Lifecycle.Disable(mb);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.active; } }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }
}
