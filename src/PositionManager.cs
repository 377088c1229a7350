/*
 * Moves one EZ GUI element between screen positions chosen per layout state. Each position is set
 * in the inspector as a StateLocation and indexed into a dictionary on Awake. A state switch
 * either tweens the element with AnimateScreenPosition or snaps it through ResetRendering, which
 * refreshes the cameras of the element's EZ components before placing it. currentState is shared:
 * AdjustScreenPosForRotation compares it as the old state, SwitchState then overwrites it, and
 * ResetRendering positions from it.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("EZ GUI/Utility/EZ Position Manager")]
[RequireComponent(typeof(EZScreenPlacement))]
public class PositionManager : MonoBehaviour
{
    /// <summary>
    /// Four screen classes, each with an off-screen Out position plus landscape and portrait
    /// positions. GUIManager tweens elements to the class's Out state to move the GUI away.
    /// </summary>
    public enum State
    {
        LowDensityOut,
        LowDensityLandscape,
        LowDensityPortrait,
        MediumDensityOut,
        MediumDensityLandscape,
        MediumDensityPortrait,
        HighDensityOut,
        HighDensityLandscape,
        HighDensityPortrait,
        LargeScreenOut,
        LargeScreenLandscape,
        LargeScreenPortrait
    }

    private EZScreenPlacement placement;

    /// <summary>
    /// Starts as LowDensityOut, the enum's default value, until the first successful switch.
    /// </summary>
    private State currentState;

    public StateLocation[] locations = new StateLocation[1];
    Dictionary<State, Vector3> locationsLookup = new Dictionary<State, Vector3>();

    public void Awake()
    {
        placement = this.GetComponent<EZScreenPlacement>();

        locationsLookup.Clear();

        foreach (StateLocation loc in locations)
        {
            // Assigning through the indexer lets a later entry with the same state replace an
            // earlier one instead of throwing.
            locationsLookup[loc.state] = loc.location;
        }
    }

    public void SwitchState(State newState)
    {
        // Snaps without animation and is not skipped for an unchanged state, so calling it again
        // re-applies the current position. The interpolator is not used on this path.
        SwitchState(newState, 0, 0, new EZAnimation.Interpolator(EZAnimation.elasticInOut), null, false);
    }

    public void SwitchState(State newState, float duration)
    {
        SwitchState(newState, duration, 0, new EZAnimation.Interpolator(EZAnimation.elasticInOut), null, true);
    }

    public void SwitchState(State newState, float duration, float delay, EZAnimation.Interpolator interpolator, EZAnimation.CompletionDelegate endDel, bool animate)
    {
        // Only animated requests are skipped when the element already holds the target state.
        if (animate && currentState == newState) { return; }

        // An unassigned state logs a warning and leaves currentState and the element unchanged.
        if (!locationsLookup.ContainsKey(newState))
        {
            Debug.LogWarning(string.Format("{0} has no state {1} assigned", this.gameObject.name, newState));
            return;
        }

        // Has to run before currentState is overwritten, because the rotation adjustment compares
        // the old state with the new one.
        Vector3 adjustedLocation = AdjustScreenPosForRotation(newState);
        currentState = newState;

        if (animate)
        {
            AnimateScreenPosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, adjustedLocation, interpolator, duration, delay, null, endDel);
        }
        else
        {
            // The snap path positions the element from the stored location of the new state,
            // without the rotation adjustment computed above.
            ResetRendering(null);
        }
    }

    private Vector3 AdjustScreenPosForRotation(State newState)
    {
        bool adjustCCW = (currentState == State.LowDensityLandscape && newState == State.LowDensityPortrait)
                       || (currentState == State.MediumDensityLandscape && newState == State.MediumDensityPortrait)
                       || (currentState == State.HighDensityLandscape && newState == State.HighDensityPortrait)
                       || (currentState == State.LargeScreenLandscape && newState == State.LargeScreenPortrait);
                       
        bool adjustCW = (currentState == State.LowDensityPortrait && newState == State.LowDensityLandscape)
                       || (currentState == State.MediumDensityPortrait && newState == State.MediumDensityLandscape)
                       || (currentState == State.HighDensityPortrait && newState == State.HighDensityLandscape)
                       || (currentState == State.LargeScreenPortrait && newState == State.LargeScreenLandscape);

        // Example: on an 800x480 screen, big is 800 and small is 480, so a rotation shift moves
        // the element by (800 - 480) * 0.5 = 160 units.
        float big = Mathf.Max(Screen.width, Screen.height);
        float small = Mathf.Min(Screen.width, Screen.height);

        Vector3 finalLocation = locationsLookup[newState];

        // In that example, going from landscape to portrait within one screen class moves left-
        // and top-aligned elements by +160 and right- and bottom-aligned ones by -160. Portrait to
        // landscape uses the opposite signs, and any other alignment or transition keeps the
        // stored location.
        if (adjustCCW)
        {
            switch (placement.relativeTo.horizontal)
            {
                case EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT:
                    finalLocation.x += (big - small) * 0.5f;
                    break;
                case EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT:
                    finalLocation.x -= (big - small) * 0.5f;
                    break;
            }
            switch (placement.relativeTo.vertical)
            {
                case EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP:
                    finalLocation.y += (big - small) * 0.5f;
                    break;
                case EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM:
                    finalLocation.y -= (big - small) * 0.5f;
                    break;
            }
        }
        else if (adjustCW)
        {
            switch (placement.relativeTo.horizontal)
            {
                case EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_LEFT:
                    finalLocation.x -= (big - small) * 0.5f;
                    break;
                case EZScreenPlacement.HORIZONTAL_ALIGN.SCREEN_RIGHT:
                    finalLocation.x += (big - small) * 0.5f;
                    break;
            }
            switch (placement.relativeTo.vertical)
            {
                case EZScreenPlacement.VERTICAL_ALIGN.SCREEN_TOP:
                    finalLocation.y -= (big - small) * 0.5f;
                    break;
                case EZScreenPlacement.VERTICAL_ALIGN.SCREEN_BOTTOM:
                    finalLocation.y += (big - small) * 0.5f;
                    break;
            }
        }

        return finalLocation;
    }

    public void ResetRendering(EZAnimation anim)
    {
        // Falls back to Vector3.zero when the state has no location, though in that case the
        // element is placed by the parameterless PositionOnScreen call below.
        Vector3 newPos = locationsLookup.ContainsKey(currentState) ? locationsLookup[currentState] : Vector3.zero;

        // Each optional EZ component on this object, along with its nested sprite text, caret or
        // empty sprite, gets its camera set before the element is positioned.
        placement.SetCamera();

        SpriteText text = GetComponent<SpriteText>();
        if (text != null)
        {
            text.SetCamera();
        }

        UIButton button = GetComponent<UIButton>();
        if (button != null)
        {
            button.SetCamera();

            if (button.spriteText != null)
            {
                button.spriteText.SetCamera();
            }
        }

        UITextField textField = GetComponent<UITextField>();
        if (textField != null)
        {
            textField.SetCamera();

            if (textField.spriteText != null)
            {
                textField.spriteText.SetCamera();
            }

            if (textField.Caret != null)
            {
                textField.Caret.SetCamera();
            }
        }

        UIProgressBar progressBar = GetComponent<UIProgressBar>();
        if (progressBar != null)
        {
            progressBar.SetCamera();

            if (progressBar.EmptySprite != null)
            {
                progressBar.EmptySprite.SetCamera();
            }
        }

        if (locationsLookup.ContainsKey(currentState))
        {
            placement.PositionOnScreen(newPos);
        }
        else
        {
            placement.PositionOnScreen();
        }
    }
}

/// <summary>
/// One inspector row pairing a layout state with its screen position for PositionManager.
/// </summary>
[System.Serializable]
public class StateLocation
{
    public PositionManager.State state;
    public Vector3 location;
}
