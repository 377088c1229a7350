// Unity engine stand-in: RectOffset, the margins and paddings of a GUIStyle.
namespace UnityEngine
{
    /// <summary>Four edge offsets (left, right, top, bottom); a class, so callers change its fields in place.</summary>
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom) {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        /// <summary>left + right.</summary>
        public int horizontal { get { return left + right; } }

        /// <summary>top + bottom.</summary>
        public int vertical { get { return top + bottom; } }

        /// <summary>The rect grown by these offsets.</summary>
        public Rect Add(Rect rect) {
            return new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical);
        }

        /// <summary>The rect shrunk by these offsets.</summary>
        public Rect Remove(Rect rect) {
            return new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical);
        }

        internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }

        public override string ToString() {
            return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom);
        }
    }
}
