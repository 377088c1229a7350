// Stand-in for the sprite UI kit's UITextField (an outside Unity asset): a text input; data only, listed on the host's screen.
using UnityEngine;

/// <summary>
/// A field the user types a text into.
/// </summary>
public class UITextField : UISprite
{
    /// <summary>The label that draws the text, if the field has one.</summary>
    public SpriteText spriteText;

    [SerializeField]
    private string text = string.Empty;

    /// <summary>The text in the field.</summary>
    public string Text {
        get { return text; }
        set { text = value ?? string.Empty; }
    }

    /// <summary>The sprite of the text cursor, if the field has one.</summary>
    public UISprite Caret { get; set; }
}
