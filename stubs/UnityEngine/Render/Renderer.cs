// Unity engine stand-in: Renderer and MeshRenderer, data only: the enabled flag and materials are kept; nothing is drawn.
namespace UnityEngine
{
    /// <summary>
    /// Draws nothing. isVisible is enabled while the GameObject is active; no OnBecameVisible or
    /// OnBecameInvisible message is sent. material and materials give this renderer its own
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

        public Material[] sharedMaterials {
            get { return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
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
            set { sharedMaterials = value; }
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
