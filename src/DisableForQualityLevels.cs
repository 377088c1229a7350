/*
 * Checks the global quality level every reactionTime seconds. On the first pass and on each
 * change, it switches a target object, or only its renderer, on or off depending on whether the
 * level has reached minQualityLevel.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ValnoLor/Quality Manager/Disable For Quality Levels")]
public class DisableForQualityLevels : MonoBehaviour
{
    public GameObject objectToDisable;
    public bool onlyDisableRenderer = false;
    public QualityLevel minQualityLevel = QualityLevel.Good;
    /// <summary>
    /// When false, the rule is inverted: the object is switched off at or above minQualityLevel and
    /// on below it.
    /// </summary>
    public bool enable = true;
    public float reactionTime = 0.1f;

    private void Start()
    {
        StartCoroutine(DisableLevels());
    }

    public IEnumerator DisableLevels()
    {
        // firstPass forces the first update, so the starting value here does not matter.
        QualityLevel previousLevel = QualityLevel.Fantastic;
        bool firstPass = true;
        while (true)
        {
            if (firstPass || QualitySettings.currentLevel != previousLevel)
            {
                ActivateForCurrentQuality();
                previousLevel = QualitySettings.currentLevel;
                firstPass = false;
            }
            yield return new WaitForSeconds(reactionTime);
        }
    }

    public void ActivateForCurrentQuality()
    {
        if (objectToDisable != null)
        {
            if (onlyDisableRenderer)
            {
                if (objectToDisable.renderer != null)
                {
                    // CompareTo follows the QualityLevel order, so a result of zero or less means
                    // the current level is at least the minimum. With minimum Good and current
                    // Simple the result is positive, so the renderer gets !enable.
                    if (minQualityLevel.CompareTo(QualitySettings.currentLevel) <= 0)
                        objectToDisable.renderer.enabled = enable;
                    else
                        objectToDisable.renderer.enabled = !enable;
                }
            }
            else
            {
                if (minQualityLevel.CompareTo(QualitySettings.currentLevel) <= 0)
                    objectToDisable.SetActiveRecursively(enable);
                else
                    objectToDisable.SetActiveRecursively(!enable);
            }
        }
    }

}
