// Stand-in for the glow image effect (an outside Unity asset): its settings as data; nothing is drawn.
using UnityEngine;

/// <summary>
/// Makes bright parts of the camera image glow.
/// </summary>
public class GlowEffect : MonoBehaviour
{
    /// <summary>The colour of the glow.</summary>
    public Color glowTint = Color.white;

    /// <summary>How strong the glow is.</summary>
    public float glowIntensity = 1.5f;

    /// <summary>How far the glow spreads.</summary>
    public float blurSpread = 0.6f;
}
