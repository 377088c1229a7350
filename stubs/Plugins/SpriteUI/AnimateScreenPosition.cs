// Stand-in for the sprite UI kit's AnimateScreenPosition (an outside Unity asset): moves an object's screen placement over time.
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the EZScreenPlacement of an object to a screen position along an easing curve, frame by frame
/// in game time, after an optional delay.
/// </summary>
public class AnimateScreenPosition : EZAnimation
{
    private EZScreenPlacement placement;
    private Vector3 start;
    private Vector3 destination;
    private Interpolator interpolator;
    private float duration;
    private float delay;
    private CompletionDelegate startDelegate;
    private CompletionDelegate endDelegate;

    /// <summary>
    /// Starts moving the screen placement of sub to dest (mode To: from where it is now) over duration
    /// seconds after delay seconds; startDel and endDel (either may be null) are called with the
    /// animation when the move starts and when it has arrived. A newer move of the same object stops this one.
    /// </summary>
    public static AnimateScreenPosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate endDel) {
        AnimateScreenPosition anim = new AnimateScreenPosition();
        anim.placement = sub.GetComponent<EZScreenPlacement>();
        anim.destination = dest;
        anim.interpolator = interp;
        anim.duration = dur;
        anim.delay = delay;
        anim.startDelegate = startDel;
        anim.endDelegate = endDel;
        anim.placement.activeAnimation = anim;
        anim.placement.StartCoroutine(anim.Run());
        return anim;
    }

    private IEnumerator Run() {
        float waited = 0f;
        while (waited < delay) {
            yield return null;
            if (placement == null || placement.activeAnimation != this) yield break;
            waited += Time.deltaTime;
        }

        start = placement.screenPos;
        if (startDelegate != null) startDelegate(this);

        float elapsed = 0f;
        while (elapsed < duration) {
            placement.PositionOnScreen(new Vector3(
                interpolator(elapsed, start.x, destination.x - start.x, duration),
                interpolator(elapsed, start.y, destination.y - start.y, duration),
                interpolator(elapsed, start.z, destination.z - start.z, duration)));
            yield return null;
            if (placement == null || placement.activeAnimation != this) yield break;
            elapsed += Time.deltaTime;
        }

        placement.PositionOnScreen(destination);
        placement.activeAnimation = null;
        if (endDelegate != null) endDelegate(this);
    }
}
