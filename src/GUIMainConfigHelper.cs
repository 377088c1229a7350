/*
 * Base for the main-menu helper components. It finds the GUIMainConfig on the same GameObject,
 * which RequireComponent makes sure exists, and passes through its layout, persistence and
 * individualization helpers, plus two label styles built lazily.
 */
using UnityEngine;

[RequireComponent(typeof(GUIMainConfig))]
public class GUIMainConfigHelper : MonoBehaviour
{
    private GUIStyle centerAlignedLabel;
    private GUIStyle rightAlignedLabel;
    protected GUILayoutOption textWidth;
    protected GUILayoutOption progressWidth;
    private GUIMainConfig main;

    /// <summary>
    /// Built from GUI.skin the first time it is used and then cached, so a later change of skin is
    /// not picked up.
    /// </summary>
    protected GUIStyle CenterAlignedLabel
    {
        get
        {
            if (centerAlignedLabel == null)
            {
                centerAlignedLabel = new GUIStyle(GUI.skin.label);
                centerAlignedLabel.alignment = TextAnchor.UpperCenter;
            }
            return centerAlignedLabel;
        }
    }
    protected GUIStyle RightAlignedLabel
    {
        get
        {
            if (rightAlignedLabel == null)
            {
                rightAlignedLabel = new GUIStyle(GUI.skin.label);
                rightAlignedLabel.alignment = TextAnchor.UpperRight;
            }
            return rightAlignedLabel;
        }
    }

    protected GUIMainConfig Main
    {
        get
        {
            // The comparison uses Unity's overloaded null check, so a component that has been
            // destroyed is fetched again.
            if (main == null)
            {
                main = GetComponent<GUIMainConfig>();
            }
            return main;
        }
    }

    /// <summary>
    /// These shortcuts go through Main, so GetComponent runs only on first access.
    /// </summary>
    protected GUIMainConfigLayout Layout
    {
        get { return Main.Layout; }
    }

    protected GUIMainConfigPersistence Persistence
    {
        get { return Main.Persistence; }
    }

    protected GUIMainConfigIndividualization HelperIndividualization
    {
        get { return Main.HelperIndividualization; }
    }
}
