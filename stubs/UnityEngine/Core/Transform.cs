// Unity engine stand-in: Transform, position, rotation and scale in a parent hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Vector3 localPos = Vector3.zero;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;
        private Transform parentTransform;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }

        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 localEulerAngles {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale {
            get {
                // Multiplies the local scales axis by axis up the parent chain and ignores
                // rotation, so under a rotated, non-uniformly scaled parent this can differ from
                // Unity, which takes the scale from the whole world matrix.
                Vector3 s = localScl;
                for (Transform p = parentTransform; p != null; p = p.parentTransform) {
                    s = new Vector3(s.x * p.localScl.x, s.y * p.localScl.y, s.z * p.localScl.z);
                }
                return s;
            }
        }

        public Vector3 position {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 right {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 up {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 forward {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        /// Setting the parent keeps the world position and rotation, as in Unity.
        public Transform parent {
            get { return parentTransform; }
            set {
                if (parentTransform == value) return;
                Vector3 worldPos = position;
                Quaternion worldRot = rotation;
                if (parentTransform != null) parentTransform.Children.Remove(this);
                parentTransform = value;
                if (value != null) {
                    value.Children.Add(this);
                    if (value.gameObject.IsPrefab) Scene.Objects.Remove(gameObject);
                }
                // Only the world position and rotation are restored here; localScale stays as it
                // was, whereas Unity also adjusts localScale to keep the world scale, so
                // reparenting under a scaled parent changes the object's size in this stub.
                position = worldPos;
                rotation = worldRot;
            }
        }

        internal void RemoveChild(Transform child) {
            Children.Remove(child);
            child.parentTransform = null;
        }

        public Transform root {
            get {
                Transform t = this;
                while (t.parentTransform != null) t = t.parentTransform;
                return t;
            }
        }

        public int childCount { get { return Children.Count; } }

        public IEnumerator GetEnumerator() { return Children.ToArray().GetEnumerator(); }

        /// Finds a child by name, or by a path such as "a/b".
        public Transform Find(string name) {
            Transform t = this;
            foreach (string part in name.Split('/')) {
                Transform next = null;
                foreach (Transform c in t.Children) {
                    if (c.gameObject.name == part && !c.gameObject.isDestroyed) { next = c; break; }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 p) {
            Vector3 scaled = new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            Vector3 local = localRot * scaled + localPos;
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            Vector3 unrotated = Quaternion.Inverse(localRot) * (inParent - localPos);
            return new Vector3(Div(unrotated.x, localScl.x), Div(unrotated.y, localScl.y), Div(unrotated.z, localScl.z));
        }

        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo) {
            position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

        public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

        public void Rotate(Vector3 eulerAngles, Space relativeTo) {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self) localRot = localRot * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }

        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }
}
