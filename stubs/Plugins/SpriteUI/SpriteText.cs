// Stand-in for the sprite UI kit's SpriteText (an outside Unity asset): a text label; data only, listed on the host's screen.
using UnityEngine;

/// <summary>
/// A text label drawn as sprites.
/// </summary>
public class SpriteText : UISprite
{
    /// <summary>The width in pixels after which the text wraps; 0 for no limit.</summary>
    public float maxWidth;

    [SerializeField]
    private string text = string.Empty;

    /// <summary>The text shown.</summary>
    public string Text {
        get { return text; }
        set { text = value ?? string.Empty; }
    }
}
