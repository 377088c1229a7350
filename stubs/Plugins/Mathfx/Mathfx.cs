// Stand-in for the Mathfx interpolation helpers (an outside Unity asset): the functions the scripts call, written from their names.
using UnityEngine;

public static class Mathfx
{
    /// Ease in and out between start and end: the smoothstep curve 3t² - 2t³ over t.
    public static float Hermite(float start, float end, float value) {
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }

    /// Linear interpolation with t clamped to 0..1.
    public static float Lerp(float start, float end, float value) {
        value = Mathf.Clamp01(value);
        return start + (end - start) * value;
    }

    /// A bounce that dies away: swings between 0 and 1 - x, at rest at both ends of 0..1.
    public static float Bounce(float x) {
        return Mathf.Abs(Mathf.Sin(6.28f * (x + 1f) * (x + 1f)) * (1f - x));
    }
}
