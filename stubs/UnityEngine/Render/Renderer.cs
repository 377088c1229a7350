// Unity engine stand-in: Renderer and MeshRenderer, data only: the enabled flag and materials are kept; nothing is drawn.
namespace UnityEngine
{
    /// <summary>
    /// Draws nothing. isVisible is enabled while the GameObject is active. OnBecameVisible and
    /// OnBecameInvisible are sent when a visible renderer's position comes into or leaves the view of
    /// every enabled camera (UpdateVisibility, once a frame). material and materials give this renderer its own
    /// copies of the shared materials on first use ("Name (Instance)"), as Unity does; a renderer
    /// without a material gets a plain "Default-Diffuse" one.
    /// </summary>
    public class Renderer : Component
    {
        private const string InstanceSuffix = " (Instance)";

        private bool isEnabled = true;
        private Material[] shared = new Material[0];
        private bool castsShadows = true;
        private bool receivesShadows = true;

        public int lightmapIndex = -1;

        private bool seen;

        /// <summary>Sends OnBecameVisible/OnBecameInvisible to the objects whose renderers came into or
        /// left the view of the enabled cameras since the last frame.</summary>
        internal static void UpdateVisibility() {
            Camera[] cameras = Camera.allCameras;
            foreach (GameObject go in Scene.Objects.ToArray()) {
                if (go.isDestroyed) continue;
                foreach (Component c in go.components.ToArray()) {
                    Renderer r = c as Renderer;
                    if (r == null || r.isDestroyed) continue;
                    bool now = r.isVisible && InView(cameras, r.transform.position);
                    if (now == r.seen) continue;
                    r.seen = now;
                    go.SendMessage(now ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private static bool InView(Camera[] cameras, Vector3 position) {
            foreach (Camera cam in cameras) {
                Vector3 v = cam.WorldToViewportPoint(position);
                if (v.z >= cam.nearClipPlane && v.z <= cam.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
            }
            return false;
        }

        public bool enabled {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        /// <summary>enabled on an active scene object.</summary>
        public bool isVisible {
            get { return isEnabled && !isDestroyed && gameObject != null && gameObject.active && !gameObject.IsPrefab; }
        }

        public bool castShadows {
            get { return castsShadows; }
            set { castsShadows = value; }
        }

        public bool receiveShadows {
            get { return receivesShadows; }
            set { receivesShadows = value; }
        }

        public Material sharedMaterial {
            get { return shared.Length > 0 ? shared[0] : null; }
            set {
                Material[] next = shared.Length > 0 ? (Material[])shared.Clone() : new Material[1];
                next[0] = value;
                shared = next;
            }
        }

        /// <summary>This renderer's own copy of the first material.</summary>
        public Material material {
            get {
                if (shared.Length == 0 || ReferenceEquals(shared[0], null)) sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" };
                return OwnCopy(0);
            }
            set { sharedMaterial = value; }
        }

        /// <summary>This renderer's own copies of all its materials (a new array each call).</summary>
        public Material[] materials {
            get {
                for (int i = 0; i < shared.Length; i++) OwnCopy(i);
                return (Material[])shared.Clone();
            }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        private Material OwnCopy(int index) {
            Material m = shared[index];
            if (ReferenceEquals(m, null) || m.instanceFor == GetInstanceID()) return m;
            var copy = new Material(m);
            if (!copy.name.EndsWith(InstanceSuffix)) copy.name = copy.name + InstanceSuffix;
            copy.instanceFor = GetInstanceID();
            Material[] next = (Material[])shared.Clone();
            next[index] = copy;
            shared = next;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
