// Unity engine stand-in: SphereCollider, a sphere around its transform.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override bool GetShape(out Shape shape) {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            // Physics.Separate reads half, so this sphere is pushed apart as a cube of side 2r.
            shape = new Shape { center = transform.TransformPoint(center), half = new Vector3(r, r, r), radius = r };
            return true;
        }
    }
}
