// Stand-in for the sprite UI kit's animation base (an outside Unity asset): the delegate types, mode and easing curve the scripts name.
using UnityEngine;

/// <summary>
/// An animation of a sprite-UI object over time. The subclasses say what is animated.
/// </summary>
public abstract class EZAnimation
{
    /// <summary>How the animation treats its values: To goes from where the object is to the given value.</summary>
    public enum ANIM_MODE
    {
        To
    }

    /// <summary>An easing curve: the value at time of duration, going from start by delta.</summary>
    public delegate float Interpolator(float time, float start, float delta, float duration);

    /// <summary>Called with the animation when it starts or ends.</summary>
    public delegate void CompletionDelegate(EZAnimation anim);

    /// <summary>
    /// Elastic ease in and out: swings around start, then around the target, and settles there.
    /// </summary>
    public static float elasticInOut(float time, float start, float delta, float duration) {
        if (duration <= 0f || time >= duration) {
            return start + delta;
        }
        if (time <= 0f) {
            return start;
        }
        float period = duration * 0.45f;
        float shift = period / 4f;
        float t = time / (duration * 0.5f) - 1f;
        float wave = Mathf.Sin((t * duration - shift) * (2f * Mathf.PI) / period);
        if (t < 0f) {
            return start - 0.5f * delta * Mathf.Pow(2f, 10f * t) * wave;
        }
        return start + delta + 0.5f * delta * Mathf.Pow(2f, -10f * t) * wave;
    }
}
