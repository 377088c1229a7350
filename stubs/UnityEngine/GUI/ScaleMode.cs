// Unity engine stand-in: ScaleMode, how GUI.DrawTexture fits an image into its rect.
namespace UnityEngine
{
    /// <summary>How a texture is fitted into a rect.</summary>
    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleAndCrop = 1,
        ScaleToFit = 2,
    }
}
