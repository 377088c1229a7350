// Stand-in for the sprite UI kit's UIButton (an outside Unity asset): data only, clicked by the host.
using UnityEngine;

/// <summary>
/// A button with a text. A click sends methodToInvoke to the GameObject of scriptWithMethodToInvoke.
/// </summary>
public class UIButton : UISprite
{
    /// <summary>The script whose GameObject gets the click message.</summary>
    public MonoBehaviour scriptWithMethodToInvoke;

    /// <summary>The name of the method called on a click.</summary>
    public string methodToInvoke = string.Empty;

    /// <summary>The label that draws the text, if the button has one.</summary>
    public SpriteText spriteText;

    [SerializeField]
    private string text = string.Empty;

    /// <summary>The text on the button.</summary>
    public string Text {
        get { return text; }
        set { text = value ?? string.Empty; }
    }

    /// <summary>Does what a tap on the button does: sends methodToInvoke to the script's GameObject.</summary>
    internal void Press() {
        if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke)) {
            scriptWithMethodToInvoke.SendMessage(methodToInvoke);
        }
    }
}
