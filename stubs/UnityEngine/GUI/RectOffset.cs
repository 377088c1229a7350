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

        internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }

        public override string ToString() {
            return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom);
        }
    }
}
