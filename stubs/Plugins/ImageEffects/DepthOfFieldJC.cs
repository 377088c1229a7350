// Stand-in for a depth of field image effect (an outside Unity asset): its settings as data; nothing is drawn.
using UnityEngine;

/// <summary>
/// Blurs and tints the camera image outside a range around the focal distance.
/// </summary>
public class DepthOfFieldJC : MonoBehaviour
{
    /// <summary>The distance from the camera that is sharp.</summary>
    public float focalDistance = 10f;

    /// <summary>How far around the focal distance stays sharp.</summary>
    public float focalRange = 20f;

    /// <summary>How strong the effect is.</summary>
    public float dofIntensity = 1f;

    /// <summary>How far the blur spreads.</summary>
    public float blurSpread = 1f;

    /// <summary>The tints in use, near and far.</summary>
    public Color tintColor1 = Color.white;
    public Color tintColor2 = Color.white;

    /// <summary>The ends between which callers move tintColor1 and tintColor2.</summary>
    public Color tintColor1A = Color.white;
    public Color tintColor1B = Color.white;
    public Color tintColor2A = Color.white;
    public Color tintColor2B = Color.white;
}
