// Unity engine stand-in: Instantiate, cloning a GameObject hierarchy and remapping references that point inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null) {
                // Here any other Object gets a shallow memberwise copy, so its array and reference
                // fields stay shared with the original; Unity's Instantiate copies their
                // serialized data instead.
                Object copy = (Object)CopyPlain(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = go ?? comp.gameObject;
            var map = new Dictionary<Object, Object>();
            var created = new List<GameObject>();
            GameObject cloneRoot = CloneHierarchy(root, null, map, created);
            cloneRoot.name = root.name + "(Clone)";
            foreach (var pair in map) {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            if (position.HasValue) cloneRoot.transform.position = position.Value;
            if (rotation.HasValue) cloneRoot.transform.rotation = rotation.Value;
            foreach (GameObject g in created) {
                if (g.active) Lifecycle.OnActivated(g);
            }
            return go != null ? (Object)cloneRoot : map[comp];
        }

        private static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> created) {
            var dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.active = src.active;
            map[src] = dst;
            map[src.transform] = dst.transform;
            created.Add(dst);
            if (parent != null) dst.transform.parent = parent;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components) {
                if (c is Transform || c.isDestroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.AttachTo(dst);
                dst.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.Children) CloneHierarchy(child.gameObject, dst.transform, map, created);
            return dst;
        }

        private static bool IsEngineCoreField(FieldInfo f) {
            Type d = f.DeclaringType;
            return d == typeof(Object) || d == typeof(Component) || d == typeof(MonoBehaviour);
        }

        /// As in Unity, a script's private fields are not copied unless marked SerializeField: the clone keeps its own.
        private static bool IsSerialized(FieldInfo f) {
            return f.IsPublic || f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsDefined(typeof(SerializeField), true);
        }

        private static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map) {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(Flags)) {
                    if (IsEngineCoreField(f) || !IsSerialized(f)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map) {
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            Array arr = value as Array;
            if (arr != null && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType())) {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && !(value is Array) && value.GetType().IsGenericType) {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Here, values other than Objects, Object arrays and generic lists (arrays of numbers
            // or serializable class instances, for example) go to the clone by reference; Unity
            // gives the clone its own copies.
            return value;
        }

        private static object CopyPlain(object src) {
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            object copy = clone.Invoke(src, null);
            ((Object)copy).AssignNewInstanceID();
            return copy;
        }
    }
}
