// Unity engine stand-in: SphereCollider, a sphere around its transform.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
    }
}
