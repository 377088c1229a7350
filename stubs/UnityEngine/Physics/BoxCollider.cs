// Unity engine stand-in: BoxCollider, an axis-aligned box around its transform.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }
}
