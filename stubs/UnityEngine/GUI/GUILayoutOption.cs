// Unity engine stand-in: GUILayoutOption, a size option for a GUILayout control (GUILayout.Width and others).
namespace UnityEngine
{
    /// <summary>A layout option made by GUILayout.Width or Height.</summary>
    public sealed class GUILayoutOption
    {
        internal enum Kind
        {
            FixedWidth, FixedHeight,
        }

        internal readonly Kind kind;
        internal readonly float value;

        internal GUILayoutOption(Kind kind, float value) {
            this.kind = kind;
            this.value = value;
        }

        public override string ToString() { return string.Format("{0}({1})", kind, value); }
    }
}
