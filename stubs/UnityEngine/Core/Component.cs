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

        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }

        public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }

        /// <summary>
        /// Only the name-only form is here; Unity's Component also has SendMessage overloads that
        /// take a value and SendMessageOptions.
        /// </summary>
        public void SendMessage(string methodName) { owner.SendMessage(methodName); }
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
