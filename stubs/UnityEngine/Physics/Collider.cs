// Unity engine stand-in: Collider, the base of the box and sphere colliders.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }
}
