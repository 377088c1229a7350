/*
 * Scales a particle emitter's size and emission and sets its renderer's render mode and shadows
 * according to the global quality level. Awake records the emitter's and renderer's original
 * values, applies the current level, and starts a coroutine that re-applies the settings whenever
 * the level changes. Every update multiplies the recorded originals rather than the current
 * values, so switching levels back and forth never compounds the factors.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("ValnoLor/Quality Manager/Particle Quality Settings")]
[RequireComponent(typeof(ParticleRenderer))]
[RequireComponent(typeof(ParticleEmitter))]
public class ParticleQualitySettings : MonoBehaviour
{
    /// <summary>
    /// Seconds between quality checks, so a level change takes up to this long to show.
    /// </summary>
    public float updateDelay = 0.1f;
    public ParticleRenderMode fastestParticleRenderMode;
    public ParticleRenderMode fastParticleRenderMode;
    public ParticleRenderMode simpleParticleRenderMode;
    public ParticleRenderMode goodParticleRenderMode;
    public ParticleRenderMode beautifulParticleRenderMode = ParticleRenderMode.SortedBillboard;
    public ParticleRenderMode fantasticParticleRenderMode = ParticleRenderMode.SortedBillboard;
    /// <summary>
    /// Per-level multipliers. With the defaults, size factors rise above 1 and emission factors
    /// fall below 1 as quality drops, and Fantastic keeps both at 1 to restore the original values.
    /// </summary>
    public float fastestFactorSize = 2f;
    public float fastestFactorEmission = 0.2f;
    public float fastFactorSize = 1.8f;
    public float fastFactorEmission = 0.3f;
    public float simpleFactorSize = 1.6f;
    public float simpleFactorEmission = 0.5f;
    public float goodFactorSize = 1.4f;
    public float goodFactorEmission = 0.6f;
    public float beautifulFactorSize = 1.2f;
    public float beautifulFactorEmission = 0.8f;
    public float fantasticFactorSize = 1.0f;
    public float fantasticFactorEmission = 1.0f;
    private ParticleEmitter emitter;
    private ParticleRenderer pRenderer;
    private float origMinSize;
    private float origMaxSize;
    private float origMinEmission;
    private float origMaxEmission;
    /// <summary>
    /// Shadow flags as they were at Awake; the three higher levels restore them.
    /// </summary>
    private bool origCastShadows;
    private bool origReceiveShadows;

    public void Awake()
    {
        // RequireComponent makes the editor add both components, and the cached references are
        // used without null checks.
        emitter = gameObject.particleEmitter;
        pRenderer = gameObject.GetComponent<ParticleRenderer>();

        origMinSize = emitter.minSize;
        origMaxSize = emitter.maxSize;
        origMinEmission = emitter.minEmission;
        origMaxEmission = emitter.maxEmission;
        origCastShadows = pRenderer.castShadows;
        origReceiveShadows = pRenderer.receiveShadows;

        // The coroutine captures the level before its first wait, and UpdateQualitySettings
        // applies that level at once, so the starting level needs no poll.
        StartCoroutine(CheckQuality());
        UpdateQualitySettings();
    }

    public IEnumerator CheckQuality()
    {
        // Only a change from the last applied level triggers an update, so an unchanged level
        // costs one comparison per wait.
        QualityLevel previousLevel = QualitySettings.currentLevel;
        while (true)
        {
            yield return new WaitForSeconds(updateDelay);
            if (previousLevel != QualitySettings.currentLevel)
            {
                previousLevel = QualitySettings.currentLevel;
                UpdateQualitySettings();
            }
        }
    }

    private void UpdateQualitySettings()
    {
        float factorSize = 1f;
        float factorEmission = 1f;
        // Fastest, Fast and Simple force shadows off; Good, Beautiful and Fantastic put back the
        // original shadow flags.
        switch (QualitySettings.currentLevel)
        {
            case QualityLevel.Fastest:
                factorSize = fastestFactorSize;
                factorEmission = fastestFactorEmission;
                pRenderer.castShadows = false;
                pRenderer.receiveShadows = false;
                pRenderer.particleRenderMode = fastestParticleRenderMode;
                break;
            case QualityLevel.Fast:
                factorSize = fastFactorSize;
                factorEmission = fastFactorEmission;
                pRenderer.castShadows = false;
                pRenderer.receiveShadows = false;
                pRenderer.particleRenderMode = fastParticleRenderMode;
                break;
            case QualityLevel.Simple:
                factorSize = simpleFactorSize;
                factorEmission = simpleFactorEmission;
                pRenderer.castShadows = false;
                pRenderer.receiveShadows = false;
                pRenderer.particleRenderMode = simpleParticleRenderMode;
                break;
            case QualityLevel.Good:
                factorSize = goodFactorSize;
                factorEmission = goodFactorEmission;
                pRenderer.castShadows = origCastShadows;
                pRenderer.receiveShadows = origReceiveShadows;
                pRenderer.particleRenderMode = goodParticleRenderMode;
                break;
            case QualityLevel.Beautiful:
                factorSize = beautifulFactorSize;
                factorEmission = beautifulFactorEmission;
                pRenderer.castShadows = origCastShadows;
                pRenderer.receiveShadows = origReceiveShadows;
                pRenderer.particleRenderMode = beautifulParticleRenderMode;
                break;
            case QualityLevel.Fantastic:
                factorSize = fantasticFactorSize;
                factorEmission = fantasticFactorEmission;
                pRenderer.castShadows = origCastShadows;
                pRenderer.receiveShadows = origReceiveShadows;
                pRenderer.particleRenderMode = fantasticParticleRenderMode;
                break;
        }
        // With the defaults at Fast, an emitter that began with maxSize 0.5 and maxEmission 50
        // gets 0.5 × 1.8 = 0.9 and 50 × 0.3 = 15.
        emitter.minSize = origMinSize * factorSize;
        emitter.maxSize = origMaxSize * factorSize;
        emitter.minEmission = origMinEmission * factorEmission;
        emitter.maxEmission = origMaxEmission * factorEmission;
    }
}
