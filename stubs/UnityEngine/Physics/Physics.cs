// Unity engine stand-in: Physics, the fixed step (Rigidbody gravity and velocity, overlaps of axis-aligned boxes and spheres with trigger and collision messages) and ray and line casts.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs the fixed step from the frame loop. Each step integrates every Rigidbody, tests pairs
    /// of live shapes for overlap and separates solid pairs. It then compares this step's contacts
    /// with the last step's and sends the Exit, Enter and Stay messages, in that order. Unlike
    /// Unity, every collider is an axis-aligned box or a sphere in world space, so a rotated box is
    /// tested as the larger box around it.
    /// </summary>
    public static class Physics
    {
        /// All layers but "Ignore Raycast" (2).
        internal const int DefaultRaycastLayers = ~(1 << 2);
        /// Solid colliders this close count as touching, so a resting body keeps its contact.
        private const float ContactSkin = 0.001f;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        private class Contact
        {
            public Collider a, b;
            public bool trigger;
            public Collision forA, forB;
        }

        private static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();
        private static HashSet<long> ignored = new HashSet<long>();

        static Physics() { EngineDriver.FixedStep += () => Step(Time.fixedDeltaTime); }

        /// Touching the class registers the step with the frame loop (Collider and Rigidbody do it).
        internal static void Hook() { }

        internal static void Reset() {
            contacts = new Dictionary<long, Contact>();
            ignored = new HashSet<long>();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) {
            long key = Key(collider1, collider2);
            if (ignore) ignored.Add(key); else ignored.Remove(key);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
            return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        /// The nearest enabled collider (triggers too, as in Unity 2/3) on an active object of the mask's layers.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude < 0.5f) return false;
            bool found = false;
            foreach (GameObject go in Scene.Objects) {
                if (go.isDestroyed || !go.active || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.components) {
                    Collider col = c as Collider;
                    Collider.Shape shape;
                    if (col == null || col.isDestroyed || !col.enabled || !col.GetShape(out shape)) continue;
                    float t;
                    Vector3 normal;
                    if (shape.Raycast(origin, dir, out t, out normal) && t <= distance && (!found || t < hitInfo.distance)) {
                        hitInfo = new RaycastHit(origin + dir * t, normal, t, col);
                        found = true;
                    }
                }
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end) {
            RaycastHit hit;
            return Linecast(start, end, out hit, DefaultRaycastLayers);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) {
            RaycastHit hit;
            return Linecast(start, end, out hit, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) {
            Vector3 d = end - start;
            return Raycast(start, d, out hitInfo, d.magnitude, layerMask);
        }

        private static long Key(Collider a, Collider b) {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        private static bool IsLive(Collider c) { return c != null && c.enabled && c.gameObject.active; }

        /// One fixed step: moves the bodies, pushes solid overlaps apart and sends the trigger and collision messages.
        internal static void Step(float dt) {
            var colliders = new List<Collider>();
            var bodies = new List<Rigidbody>();
            foreach (GameObject go in Scene.Objects) {
                if (go.isDestroyed || !go.active) continue;
                foreach (Component c in go.components) {
                    if (c.isDestroyed) continue;
                    if (c is Collider && ((Collider)c).enabled) colliders.Add((Collider)c);
                    if (c is Rigidbody) bodies.Add((Rigidbody)c);
                }
            }
            foreach (Rigidbody rb in bodies) rb.Integrate(dt);

            int n = colliders.Count;
            var shapes = new Collider.Shape[n];
            var hasShape = new bool[n];
            var rbs = new Rigidbody[n];
            for (int i = 0; i < n; i++) {
                hasShape[i] = colliders[i].GetShape(out shapes[i]);
                rbs[i] = colliders[i].attachedRigidbody;
            }

            // Pairs need a Rigidbody on one side; solid pairs need one that physics moves.
            var current = new Dictionary<long, Contact>();
            var entered = new List<Contact>();
            var stayed = new List<Contact>();
            for (int i = 0; i < n; i++) {
                Rigidbody ra = rbs[i];
                if (ra == null || !hasShape[i]) continue;
                for (int j = 0; j < n; j++) {
                    Rigidbody rb = rbs[j];
                    if (j == i || !hasShape[j] || (rb != null && j < i) || ReferenceEquals(ra, rb)) continue;
                    Collider ca = colliders[i], cb = colliders[j];
                    long key = Key(ca, cb);
                    if (ignored.Contains(key)) continue;
                    bool trigger = ca.isTrigger || cb.isTrigger;
                    if (!trigger && ra.isKinematic && (rb == null || rb.isKinematic)) continue;
                    if (!shapes[i].Overlaps(shapes[j], trigger ? 0f : ContactSkin)) continue;
                    Contact contact;
                    if (contacts.TryGetValue(key, out contact) && contact.trigger == trigger) stayed.Add(contact);
                    else {
                        contact = new Contact { a = ca, b = cb, trigger = trigger };
                        entered.Add(contact);
                    }
                    if (!trigger) Separate(contact, shapes[i], ra, shapes[j], rb);
                    current[key] = contact;
                }
            }
            foreach (Rigidbody rb in bodies) rb.CheckSleep();

            var left = new List<Contact>();
            foreach (var pair in contacts) {
                Contact c = pair.Value;
                if (!current.ContainsKey(pair.Key) && IsLive(c.a) && IsLive(c.b)) left.Add(c);
            }
            contacts = current;
            foreach (Contact c in left) Dispatch(c, "Exit");
            foreach (Contact c in entered) Dispatch(c, "Enter");
            foreach (Contact c in stayed) Dispatch(c, "Stay");
        }

        /// Records the collision for both sides and pushes the moving bodies out along the axis of least overlap.
        private static void Separate(Contact contact, Collider.Shape sa, Rigidbody ra, Collider.Shape sb, Rigidbody rb) {
            // Unlike Unity's solver, which uses impulses, friction and bounce and reports several
            // contact points, this moves the bodies straight out along the axis of least overlap,
            // calls StopAlong and reports one point at the middle of the overlap box. A sphere
            // counts as a box of its radius here. For example, with centres at x 1.5 and 0 and
            // half-sizes 1 each, the depth is 0.5 along x and the normal for a is +x; when both
            // bodies move, each shifts by 0.25.
            Vector3 d = sa.center - sb.center;
            int axis = 0;
            float depth = float.MaxValue;
            for (int k = 0; k < 3; k++) {
                float p = sa.half[k] + sb.half[k] - Mathf.Abs(d[k]);
                if (p < depth) { depth = p; axis = k; }
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = d[axis] >= 0f ? 1f : -1f;
            Vector3 point = Vector3.zero;
            for (int k = 0; k < 3; k++) {
                point[k] = (Mathf.Max(sa.center[k] - sa.half[k], sb.center[k] - sb.half[k])
                    + Mathf.Min(sa.center[k] + sa.half[k], sb.center[k] + sb.half[k])) * 0.5f;
            }
            Vector3 va = ra.velocity, vb = rb == null ? Vector3.zero : rb.velocity;
            contact.forA = new Collision(contact.b, va - vb, new[] { new ContactPoint(point, normal, contact.a, contact.b) });
            contact.forB = new Collision(contact.a, vb - va, new[] { new ContactPoint(point, -normal, contact.b, contact.a) });

            bool movesA = ra.IsMoving, movesB = rb != null && rb.IsMoving;
            float share = movesA && movesB ? 0.5f : 1f;
            if (movesA) {
                if (depth > 0f) ra.transform.position += normal * (depth * share);
                ra.StopAlong(normal);
            }
            if (movesB) {
                if (depth > 0f) rb.transform.position -= normal * (depth * share);
                rb.StopAlong(-normal);
            }
        }

        private static void Dispatch(Contact c, string phase) {
            if (c.trigger) {
                Send(c.a, "OnTrigger" + phase, c.b);
                Send(c.b, "OnTrigger" + phase, c.a);
            } else {
                Send(c.a, "OnCollision" + phase, c.forA);
                Send(c.b, "OnCollision" + phase, c.forB);
            }
        }

        /// To the collider's object and, when the collider sits on a child, to the Rigidbody's object.
        private static void Send(Collider c, string message, object arg) {
            if (c == null) return;
            c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
