// Unity engine stand-in: BoxCollider, a box around its transform, taken as the axis-aligned box around it in world space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool GetShape(out Shape shape) {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Vector3 h = new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), Mathf.Abs(size.z * scale.z)) * 0.5f;
            Quaternion r = t.rotation;
            shape = new Shape {
                center = t.TransformPoint(center),
                half = Abs(r * Vector3.right) * h.x + Abs(r * Vector3.up) * h.y + Abs(r * Vector3.forward) * h.z,
                radius = -1f
            };
            return true;
        }

        private static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
    }
}
