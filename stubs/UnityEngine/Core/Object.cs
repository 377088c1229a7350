// Unity engine stand-in: UnityEngine.Object, the base of every engine object, with Unity's null for destroyed objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceID = 1;
        private int instanceID = nextInstanceID++;
        internal bool isDestroyed;
        private string objectName = "";

        public virtual string name {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID() { return instanceID; }

        internal void AssignNewInstanceID() { instanceID = nextInstanceID++; }

        public override int GetHashCode() { return instanceID; }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override string ToString() { return string.Format("{0} ({1})", name, GetType().Name); }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            if (t <= 0f) Scene.MarkForDestroy(obj);
            else Scene.DestroyLater(obj, Time.time + t);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static void DestroyImmediate(Object obj) {
            if (IsNull(obj)) return;
            Scene.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            // A child object here marks its whole root hierarchy, where Unity applies
            // DontDestroyOnLoad only to root GameObjects and their components and warns for
            // anything else.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Cloner.Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)Cloner.Clone(original, null, null);
        }

        public static Object FindObjectOfType(Type type) {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        /// Active scene objects of the type (prefabs and inactive GameObjects are left out).
        public static Object[] FindObjectsOfType(Type type) {
            var result = new List<Object>();
            foreach (GameObject go in Scene.Objects) {
                if (go.isDestroyed || !go.active) continue;
                // A type that GameObject derives from, Object itself for example, yields only the
                // GameObjects here and none of their components, where Unity returns every loaded
                // object of that type.
                if (type.IsAssignableFrom(typeof(GameObject))) { result.Add(go); continue; }
                foreach (Component c in go.components) {
                    if (!c.isDestroyed && type.IsInstanceOfType(c)) result.Add(c);
                }
            }
            // As in Unity, the array is of the type asked for, so (T[])FindObjectsOfType(typeof(T)) works.
            if (!typeof(Object).IsAssignableFrom(type)) return result.ToArray();
            Object[] typed = (Object[])Array.CreateInstance(type, result.Count);
            result.CopyTo(typed);
            return typed;
        }

        /// Called once when the object is really destroyed.
        internal virtual void OnObjectDestroyed() { }
    }
}
