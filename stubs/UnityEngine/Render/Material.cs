// Unity engine stand-in: Material, data only: a shader and named colours, numbers and textures; nothing is drawn.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// The properties a script sets are kept by name. color is "_Color" (white until set),
    /// mainTexture "_MainTex". HasProperty is true for these two and for every property set.
    /// </summary>
    public class Material : Object
    {
        private Shader materialShader;
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        // The instance owning the dictionaries: a plain copy made by Instantiate shares them until
        // it first writes.
        private int propertyOwner;
        // The renderer (by instance id) for which Renderer.material made this copy, 0 for none.
        internal int instanceFor;

        public int renderQueue = -1;

        public Material(Shader shader) {
            propertyOwner = GetInstanceID();
            materialShader = shader;
        }

        /// <summary>A copy of the source's shader, name and properties.</summary>
        public Material(Material source) {
            propertyOwner = GetInstanceID();
            if (ReferenceEquals(source, null)) return;
            name = source.name;
            materialShader = source.materialShader;
            renderQueue = source.renderQueue;
            CopyPropertiesFromMaterial(source);
        }

        /// <summary>From shader source text (Unity 2/3); the shader takes the name the text gives.</summary>
        public Material(string contents) {
            propertyOwner = GetInstanceID();
            Match m = Regex.Match(contents ?? "", "Shader\\s*\"([^\"]*)\"");
            materialShader = Shader.Find(m.Success ? m.Groups[1].Value : "Custom");
            name = materialShader.name;
        }

        public Shader shader {
            get { return materialShader; }
            set { materialShader = value; }
        }

        public Color color {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Vector2 mainTextureScale {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }

        public void SetColor(string propertyName, Color value) { Own(); colors[propertyName] = value; }

        /// <summary>The colour set, white for an unset "_Color", clear for other unset names.</summary>
        public Color GetColor(string propertyName) {
            Color c;
            if (colors.TryGetValue(propertyName, out c)) return c;
            return propertyName == "_Color" ? new Color(1f, 1f, 1f, 1f) : new Color(0f, 0f, 0f, 0f);
        }

        public void SetFloat(string propertyName, float value) { Own(); floats[propertyName] = value; }

        public float GetFloat(string propertyName) {
            float f;
            return floats.TryGetValue(propertyName, out f) ? f : 0f;
        }

        public void SetTexture(string propertyName, Texture texture) { Own(); textures[propertyName] = texture; }

        public Texture GetTexture(string propertyName) {
            Texture t;
            return textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) { Own(); offsets[propertyName] = offset; }

        public Vector2 GetTextureOffset(string propertyName) {
            Vector2 v;
            return offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f);
        }

        public void SetTextureScale(string propertyName, Vector2 scale) { Own(); scales[propertyName] = scale; }

        public Vector2 GetTextureScale(string propertyName) {
            Vector2 v;
            return scales.TryGetValue(propertyName, out v) ? v : new Vector2(1f, 1f);
        }

        public bool HasProperty(string propertyName) {
            return propertyName == "_Color" || propertyName == "_MainTex"
                || colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName)
                || textures.ContainsKey(propertyName) || offsets.ContainsKey(propertyName)
                || scales.ContainsKey(propertyName);
        }

        public void CopyPropertiesFromMaterial(Material mat) {
            if (ReferenceEquals(mat, null)) return;
            propertyOwner = GetInstanceID();
            colors = new Dictionary<string, Color>(mat.colors);
            floats = new Dictionary<string, float>(mat.floats);
            textures = new Dictionary<string, Texture>(mat.textures);
            offsets = new Dictionary<string, Vector2>(mat.offsets);
            scales = new Dictionary<string, Vector2>(mat.scales);
        }

        private void Own() {
            if (propertyOwner == GetInstanceID()) return;
            CopyPropertiesFromMaterial(this);
        }
    }
}
