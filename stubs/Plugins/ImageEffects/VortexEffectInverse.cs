// Stand-in for an inverse vortex image effect (an outside Unity asset): its settings as data; nothing is drawn.
using UnityEngine;

/// <summary>
/// Twists the camera image around the screen centre, strongest outside the radius.
/// </summary>
public class VortexEffectInverse : MonoBehaviour
{
    /// <summary>How far the image is twisted.</summary>
    public float angle;

    /// <summary>How many ripples run through the twist.</summary>
    public float ripples;

    /// <summary>The size of the untwisted middle, as a part of the screen width and height.</summary>
    public Vector2 radius = new Vector2(0.4f, 0.4f);
}
