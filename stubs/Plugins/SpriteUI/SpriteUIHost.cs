// Stand-in helper for the sprite UI kit (an outside Unity asset): makes the sprite-UI controls clickable and readable by the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Registers with the engine driver, once, a click handler for sprite-UI buttons and a screen provider
/// listing the sprite-UI controls shown. Called from the Awake of every sprite-UI control.
/// </summary>
public static class SpriteUIHost
{
    private static readonly Func<string, bool> clickHandler = Click;
    private static readonly Func<string> screenProvider = ScreenLines;

    /// <summary>Adds the click handler and the screen provider unless the driver has them already.</summary>
    public static void Register() {
        if (!EngineDriver.ClickHandlers.Contains(clickHandler)) {
            EngineDriver.ClickHandlers.Add(clickHandler);
        }
        if (!EngineDriver.ScreenProviders.Contains(screenProvider)) {
            EngineDriver.ScreenProviders.Add(screenProvider);
        }
    }

    /// <summary>True when the control is on an active object, enabled and not hidden.</summary>
    private static bool IsShown(UISprite sprite) {
        return sprite != null && sprite.enabled && sprite.gameObject.active && !sprite.IsHidden;
    }

    /// <summary>Clicks the first shown button whose text equals text (exactly, else ignoring case).</summary>
    private static bool Click(string text) {
        UnityEngine.Object[] buttons = UnityEngine.Object.FindObjectsOfType(typeof(UIButton));
        UIButton found = null;
        foreach (UIButton b in buttons) {
            if (IsShown(b) && b.Text == text) {
                found = b;
                break;
            }
        }
        if (found == null) {
            foreach (UIButton b in buttons) {
                if (IsShown(b) && string.Equals(b.Text, text, StringComparison.OrdinalIgnoreCase)) {
                    found = b;
                    break;
                }
            }
        }
        if (found == null) return false;
        found.Press();
        return true;
    }

    /// <summary>One line for each shown button, text, text field and progress bar, in scene order.</summary>
    private static string ScreenLines() {
        var lines = new List<string>();
        foreach (UISprite s in UnityEngine.Object.FindObjectsOfType(typeof(UISprite))) {
            if (!IsShown(s)) continue;
            if (s is UIButton) {
                lines.Add(string.Format("[UIButton] \"{0}\"", ((UIButton)s).Text));
            } else if (s is SpriteText) {
                lines.Add(string.Format("[SpriteText] \"{0}\"", ((SpriteText)s).Text));
            } else if (s is UITextField) {
                lines.Add(string.Format("[UITextField] \"{0}\"", ((UITextField)s).Text));
            } else if (s is UIProgressBar) {
                lines.Add(string.Format("[UIProgressBar] {0}", ((UIProgressBar)s).Value.ToString("0.00", CultureInfo.InvariantCulture)));
            }
        }
        return string.Join(Environment.NewLine, lines);
    }
}
