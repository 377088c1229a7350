// Unity engine stand-in: RaycastHit, what a Physics.Raycast or Linecast hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        private Collider hitCollider;

        internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider) : this() {
            this.point = point;
            this.normal = normal;
            this.distance = distance;
            hitCollider = collider;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        /// <summary>
        /// Unlike Unity, this stub gives no transform or rigidbody.
        /// </summary>
        public Collider collider { get { return hitCollider; } }
    }
}
