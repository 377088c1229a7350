// Stand-in helper for the sprite UI kit (an outside Unity asset): makes the sprite-UI controls clickable and readable by the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Registers with the engine driver, once, a click handler for sprite-UI buttons, a type handler for
/// sprite-UI text fields and a screen provider listing the sprite-UI controls shown. Called from the
/// Awake of every sprite-UI control.
/// </summary>
public static class SpriteUIHost
{
    private static readonly Func<string, bool> clickHandler = Click;
    private static readonly Func<string, bool> typeHandler = Type;
    private static readonly Func<string> screenProvider = ScreenLines;

    /// <summary>Adds the handlers and the screen provider unless the driver has them already.</summary>
    public static void Register() {
        if (!EngineDriver.ClickHandlers.Contains(clickHandler)) {
            EngineDriver.ClickHandlers.Add(clickHandler);
        }
        if (!EngineDriver.TypeHandlers.Contains(typeHandler)) {
            EngineDriver.TypeHandlers.Add(typeHandler);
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

    /// <summary>Types text into the first shown text field: the text replaces what the field held.</summary>
    private static bool Type(string text) {
        foreach (UITextField f in UnityEngine.Object.FindObjectsOfType(typeof(UITextField))) {
            if (IsShown(f)) {
                f.Text = text;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One line for each shown button, text, text field and progress bar, in scene order, with the
    /// screen point (pixels, origin bottom left) of a control that has a screen placement.
    /// </summary>
    private static string ScreenLines() {
        var lines = new List<string>();
        foreach (UISprite s in UnityEngine.Object.FindObjectsOfType(typeof(UISprite))) {
            if (!IsShown(s)) continue;
            string line = null;
            if (s is UIButton) {
                line = string.Format("[UIButton] \"{0}\"", ((UIButton)s).Text);
            } else if (s is SpriteText) {
                line = string.Format("[SpriteText] \"{0}\"", ((SpriteText)s).Text);
            } else if (s is UITextField) {
                line = string.Format("[UITextField] \"{0}\"", ((UITextField)s).Text);
            } else if (s is UIProgressBar) {
                line = string.Format("[UIProgressBar] {0}", ((UIProgressBar)s).Value.ToString("0.00", CultureInfo.InvariantCulture));
            }
            if (line == null) continue;
            EZScreenPlacement placement = s.GetComponent<EZScreenPlacement>();
            if (placement != null) {
                Vector3 p = placement.ScreenPoint;
                line += string.Format(CultureInfo.InvariantCulture, " ({0:0},{1:0})", p.x, p.y);
            }
            lines.Add(line);
        }
        return string.Join(Environment.NewLine, lines);
    }
}
