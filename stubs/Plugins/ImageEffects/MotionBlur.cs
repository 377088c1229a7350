// Stand-in for the motion blur image effect (an outside Unity asset): its settings as data; nothing is drawn.
using UnityEngine;

/// <summary>
/// Blurs the camera image with the frames before it.
/// </summary>
public class MotionBlur : MonoBehaviour
{
    /// <summary>How much of the earlier frames stays in the image.</summary>
    public float blurAmount = 0.8f;
}
