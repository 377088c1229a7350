using System.Collections;
using UnityEngine;

/// <summary>
/// Control tutorial animations
/// </summary>
[RequireComponent(typeof (BoxCollider))]
public class TimeTriggeredAnimationController : MonoBehaviour
{
    private static readonly LoggingFacade log = new LoggingFacade(typeof(TimeTriggeredAnimationController));
    
    /// <summary> The animation to trigger </summary>
    public Animation triggeredAnimation;
    
    /// <summary> The delay after start </summary>
    public float delayAfterStart;

    private void Start()
    {
        log.DebugFormat("{0}.TimeTriggeredAnimationController.Start() called", gameObject.name);
        TriggerTimer();
    }

    /// <summary> Start a better timing of the animation </summary>
    public void TriggerTimer()
    {
        StartCoroutine(StartAnimationAfterDelay());
    }

    /// <summary> Start a delayed animation </summary>
    public IEnumerator StartAnimationAfterDelay()
    {
        // This logs the name of this object's own Animation component, not triggeredAnimation, so
        // it throws when no Animation is attached here.
        log.DebugFormat("Timer triggered for {0}", animation.name);
        
        yield return new WaitForSeconds(delayAfterStart);
        
        log.DebugFormat("Now starting animation {0}", animation.name);
        
        // AnimationPlayMode.Stop halts other animations on the same component before playing.
        triggeredAnimation.Play(AnimationPlayMode.Stop);
    }
}
