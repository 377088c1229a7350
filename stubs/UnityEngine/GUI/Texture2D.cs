// Unity engine stand-in: Texture2D, a 2D image (its size and name only).
using System;

namespace UnityEngine
{
    /// <summary>A 2D image: its size and name.</summary>
    public class Texture2D : Texture
    {
        /// <summary>An empty image (the host may set width, height and name).</summary>
        public Texture2D() { }

        /// <summary>An image of the given size.</summary>
        public Texture2D(int width, int height) {
            this.width = Math.Max(0, width);
            this.height = Math.Max(0, height);
        }
    }
}
