// Stand-in for the sprite UI kit's UIProgressBar (an outside Unity asset): a bar's value; data only, listed on the host's screen.
using UnityEngine;

/// <summary>
/// A bar filled by its value (0 empty, 1 full).
/// </summary>
public class UIProgressBar : UISprite
{
    [SerializeField]
    private float value;

    /// <summary>How full the bar is (0 empty, 1 full); a value set beyond either end is held there.</summary>
    public float Value {
        get { return value; }
        set { this.value = Mathf.Clamp01(value); }
    }

    /// <summary>The sprite drawn for the empty part, if the bar has one.</summary>
    public UISprite EmptySprite { get; set; }
}
