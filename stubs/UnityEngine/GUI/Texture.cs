// Unity engine stand-in: Texture, the base of images (plain data, nothing is drawn).
namespace UnityEngine
{
    /// <summary>An image: name and size only.</summary>
    public class Texture : Object
    {
        private int textureWidth;
        private int textureHeight;

        public Texture() { }

        /// <summary>Width in pixels.</summary>
        public virtual int width {
            get { return textureWidth; }
            set { textureWidth = value; }
        }

        /// <summary>Height in pixels.</summary>
        public virtual int height {
            get { return textureHeight; }
            set { textureHeight = value; }
        }
    }
}
