// Unity engine stand-in: Collider, the base of the box and sphere colliders: an axis-aligned shape in world space.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Collider() { Physics.Hook(); }

        /// The Rigidbody on this object or the nearest parent that has one.
        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// The shape in world space; false for a collider without one.
        internal virtual bool GetShape(out Shape shape) {
            shape = new Shape();
            return false;
        }

        /// A world-space box (radius below zero) or sphere (half is the radius on each axis).
        internal struct Shape
        {
            private const float SurfaceSkin = 0.001f;

            public Vector3 center;
            public Vector3 half;
            public float radius;

            public bool IsSphere { get { return radius >= 0f; } }

            /// True when the shapes overlap, or come closer than skin.
            public bool Overlaps(Shape o, float skin) {
                if (IsSphere && o.IsSphere) {
                    float r = radius + o.radius + skin;
                    return (center - o.center).sqrMagnitude < r * r;
                }
                if (IsSphere || o.IsSphere) {
                    Shape sphere = IsSphere ? this : o;
                    Shape box = IsSphere ? o : this;
                    Vector3 d = sphere.center - box.center;
                    Vector3 closest = new Vector3(Mathf.Clamp(d.x, -box.half.x, box.half.x),
                        Mathf.Clamp(d.y, -box.half.y, box.half.y), Mathf.Clamp(d.z, -box.half.z, box.half.z));
                    float r = sphere.radius + skin;
                    return (d - closest).sqrMagnitude < r * r;
                }
                for (int i = 0; i < 3; i++) {
                    if (Mathf.Abs(center[i] - o.center[i]) >= half[i] + o.half[i] + skin) return false;
                }
                return true;
            }

            /// Where a ray (normalized direction) enters the shape; a ray starting inside does not hit it.
            public bool Raycast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal) {
                distance = 0f;
                normal = Vector3.zero;
                if (IsSphere) {
                    Vector3 oc = origin - center;
                    float b = Vector3.Dot(oc, dir);
                    float c = oc.sqrMagnitude - radius * radius;
                    float disc = b * b - c;
                    if (c < 0f || disc < 0f) return false;
                    distance = -b - Mathf.Sqrt(disc);
                    if (distance < 0f) return false;
                    normal = (origin + dir * distance - center).normalized;
                    return true;
                }
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                for (int i = 0; i < 3; i++) {
                    float min = center[i] - half[i], max = center[i] + half[i];
                    if (Mathf.Abs(dir[i]) < 1e-8f) {
                        if (origin[i] < min || origin[i] > max) return false;
                        continue;
                    }
                    float t1 = (min - origin[i]) / dir[i], t2 = (max - origin[i]) / dir[i];
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > enter) {
                        enter = t1;
                        normal = Vector3.zero;
                        normal[i] = dir[i] > 0f ? -1f : 1f;
                    }
                    if (t2 < exit) exit = t2;
                }
                // A ray starting on the surface (within the contact skin) hits it at distance 0.
                if (enter > exit || enter < -SurfaceSkin) return false;
                distance = Mathf.Max(0f, enter);
                return true;
            }
        }
    }
}
