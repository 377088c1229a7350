// Unity engine stand-in: Material, data only: named colours; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The colours a script sets are kept by name; color is "_Color" (white until set).
    /// </summary>
    public class Material : Object
    {
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        // The instance owning the dictionaries: a plain copy made by Instantiate shares them until
        // it first writes.
        private int propertyOwner;
        // The renderer (by instance id) for which Renderer.material made this copy, 0 for none.
        internal int instanceFor;

        public int renderQueue = -1;

        public Material(Shader shader) {
            propertyOwner = GetInstanceID();
        }

        /// <summary>A copy of the source's name and properties.</summary>
        public Material(Material source) {
            propertyOwner = GetInstanceID();
            if (ReferenceEquals(source, null)) return;
            name = source.name;
            renderQueue = source.renderQueue;
            CopyPropertiesFromMaterial(source);
        }

        public Color color {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) { Own(); colors[propertyName] = value; }

        /// <summary>The colour set, white for an unset "_Color", clear for other unset names.</summary>
        public Color GetColor(string propertyName) {
            Color c;
            if (colors.TryGetValue(propertyName, out c)) return c;
            return propertyName == "_Color" ? new Color(1f, 1f, 1f, 1f) : new Color(0f, 0f, 0f, 0f);
        }

        public void CopyPropertiesFromMaterial(Material mat) {
            if (ReferenceEquals(mat, null)) return;
            propertyOwner = GetInstanceID();
            colors = new Dictionary<string, Color>(mat.colors);
        }

        private void Own() {
            if (propertyOwner == GetInstanceID()) return;
            CopyPropertiesFromMaterial(this);
        }
    }
}
