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
        log.DebugFormat("Timer triggered for {0}", triggeredAnimation.name);
        
        yield return new WaitForSeconds(delayAfterStart);
        
        log.DebugFormat("Now starting animation {0}", triggeredAnimation.name);
        
        // AnimationPlayMode.Stop halts other animations on the same component before playing.
        triggeredAnimation.Play(AnimationPlayMode.Stop);
    }
}
