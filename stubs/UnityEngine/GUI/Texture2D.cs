// Unity engine stand-in: Texture2D, a 2D image kept as plain pixel data.
using System;

namespace UnityEngine
{
    /// <summary>A 2D image with a pixel array; SetPixel/GetPixel/Apply work on the data.</summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;

        /// <summary>An empty image (the host may set width, height and name).</summary>
        public Texture2D() { }

        /// <summary>An image of the given size, all pixels clear.</summary>
        public Texture2D(int width, int height) {
            this.width = Math.Max(0, width);
            this.height = Math.Max(0, height);
        }

        private Color[] Pixels {
            get {
                int n = Math.Max(0, width) * Math.Max(0, height);
                if (pixels == null || pixels.Length != n)
                    pixels = new Color[n];
                return pixels;
            }
        }

        public void SetPixel(int x, int y, Color color) {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y) {
            if (width <= 0 || height <= 0) return new Color(0f, 0f, 0f, 0f);
            x = Math.Min(Math.Max(x, 0), width - 1);
            y = Math.Min(Math.Max(y, 0), height - 1);
            return Pixels[y * width + x];
        }

        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

        public void SetPixels(Color[] colors) {
            if (colors == null) return;
            Color[] p = Pixels;
            Array.Copy(colors, p, Math.Min(colors.Length, p.Length));
        }

        /// <summary>Uploads the pixels (nothing to do here).</summary>
        public void Apply() { }

        public void Apply(bool updateMipmaps) { }

        /// <summary>Changes the size; the pixels are cleared.</summary>
        public bool Resize(int width, int height) {
            this.width = Math.Max(0, width);
            this.height = Math.Max(0, height);
            pixels = null;
            return true;
        }
    }
}
