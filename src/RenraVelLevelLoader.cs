/*
 * Draws a centered loading box over the screen, animates it, and starts loading a fixed list of
 * scenes one after another before handing over to a final scene. AnimEffectBox holds one animation
 * state and its real-time start. Each OnGUI call to AnimateBoxEffects turns the elapsed time into
 * a scale and rotation around the box center and chains to the next state when a timed animation
 * ends. RenraVelLevelLoader draws one progress row per listed scene. Whenever one more scene
 * counts as loaded, it requests that scene and plays a Bump. Once all are counted and the final
 * scene is streamable, it fades out, destroys itself and its sounds, and loads the final scene.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

#endregion

/// <summary>
/// Applies scale and rotation effects to a GUI area, driven by one animation state at a time and
/// timed with real time rather than scaled game time.
/// </summary>
public class AnimEffectBox : MonoBehaviour {
    /// <summary>
    /// Negative values are resting states in which the box is not visible, None is the visible
    /// resting state, and positive values are timed animations that end in another state.
    /// </summary>
    public enum AnimType {
        Off = -2,
        Invisible = -1,
        None = 0,
        FadeIn = 1,
        FadeOut = 2,
        FadeOutToOff = 3,
        FadeOutIn = 4,
        RotateFadeLeft = 5,
        RotateFadeRight = 6,
        Bump = 7
    }

    public AudioSource soundFadeIn;
    public AudioSource soundFadeOut;
    public AudioSource soundRotateLeft;
    public AudioSource soundRotateRight;
    public AudioSource soundBump;

    #region Instance Variables
    /// <summary>
    /// Durations in seconds of real time; each is the divisor that turns elapsed time into a
    /// progress between 0 and 1.
    /// </summary>
    public float fadeInTime = 0.2f;
    public float fadeOutTime = .8f;
    public float fadeOutInDelay = 0.2f;
    public float rotationTime = 0.4f;
    public float bumpTime = 0.4f;
    /// <summary>
    /// Frequencies count sine cycles over a whole bump; amplitude is a scale fraction, so 0.01
    /// keeps the scale between 0.99 and 1.01.
    /// </summary>
    public float bumpFrequency = 3;
    public float bumpAmplitude = 0.01f;
    public float bumpRotationFrequency = 23f;
    public float bumpRotationDegrees = 1.5f;
    /// <summary>
    /// Kept between frames and reapplied unchanged on any frame that does not compute new values,
    /// such as the frame on which a timed animation ends.
    /// </summary>
    private Vector2 currentScale = new Vector2(1, 1);
    private float currentRotation = 0;
    /// <summary>
    /// Zero means no timed animation is running, which makes CurrentAnimTime report 0.
    /// </summary>
    private float lastAnimStartTime = 0;
    protected AnimType currentAnimType;
    /// <summary>
    /// Shared reference set by the loader's Awake through AEBInstance.
    /// </summary>
    static AnimEffectBox instance;

    private static readonly LoggingFacade log = new LoggingFacade(typeof (AnimEffectBox));
    #endregion

    /// <summary>
    /// Seconds since the current animation started, using realtimeSinceStartup so that
    /// Time.timeScale does not affect it.
    /// </summary>
    protected float CurrentAnimTime {
        get {
            if (lastAnimStartTime == 0) {
                return 0;
            }
            return Time.realtimeSinceStartup - lastAnimStartTime;
        }
    }

    /*
     * Gets a value indicating whether this animation is fading out to off.
     */

    public bool IsFadingOutToOff {
        get { return currentAnimType == AnimType.FadeOutToOff; }
    }

    /*
	 * Gets a value indicating whether this animation is off or invisible.
	 */

    public bool IsOffOrInvisible {
        get { return currentAnimType == AnimType.Off || currentAnimType == AnimType.Invisible; }
    }

    /*
	 * Gets a value indicating whether all animations are done.
	 */

    public bool AllAnimationsDone {
        get { return currentAnimType == AnimType.None || currentAnimType == AnimType.Off || currentAnimType == AnimType.Invisible; }
    }

    public static AnimEffectBox AEBInstance {
        get { return instance; }

        set { instance = value; }
    }

    /*
	 * Starts an animation.
	 * 	type: The type
	 */

    public void StartAnimation(AnimType type) {
        StartAnimation(type, true);
    }

    /*
	 * Starts an animation with an optional sound.
	 * 	type: The type
	 *  sound: The sound
	 */

    public void StartAnimation(AnimType type, bool playSound) {
        // Resetting the start time means calling this again, even with the same type, restarts the
        // animation from zero progress.
        currentAnimType = type;
        lastAnimStartTime = Time.realtimeSinceStartup;

        if (!playSound) {
            return;
        }

        AudioSource sound = null;

        // All three fade-out variants share one sound; Off, Invisible and None play nothing.
        switch (currentAnimType) {
            case AnimType.FadeIn:
                sound = soundFadeIn;
                break;
            case AnimType.FadeOut:
            case AnimType.FadeOutToOff:
            case AnimType.FadeOutIn:
                sound = soundFadeOut;
                break;
            case AnimType.RotateFadeLeft:
                sound = soundRotateLeft;
                break;
            case AnimType.RotateFadeRight:
                sound = soundRotateRight;
                break;
            case AnimType.Bump:
                sound = soundBump;
                break;
        }

        if (sound != null) {
            // Routes through the SoundManager when one exists, otherwise plays the source
            // directly.
            if (SoundManager.Instance != null) {
                log.TraceFormat("Playing {0}", sound.name);
                SoundManager.Instance.PlayEffect(sound);
            } else {
                sound.Play();
            }
        }
    }

    /*
	 * Finishes the animation.
	 */

    public void FinishAnimation() {
        // Returns to the visible resting state at full scale, and CurrentAnimTime reads 0 from now
        // on.
        currentAnimType = AnimType.None;
        lastAnimStartTime = 0;
    }

    /*
	 * Animates the box effects.
	 */

    public bool AnimateBoxEffects(Rect myArea) {
        // Center of the area; scaling and rotating around it keeps the box centered while it
        // animates.
        var pivot = new Vector2(myArea.x + myArea.width*.5f, myArea.y + myArea.height*.5f);

        float progress = 0;

        // Picks the duration for timed animations; resting states set fixed transforms and keep
        // progress at 0, so the second stage is skipped for them.
        switch (currentAnimType) {
            case AnimType.Off:
                // Off reports false so the caller draws nothing, and the GUI matrix is left
                // untouched.
                return false;
            case AnimType.Invisible:
                // Invisible still lets the caller draw, but at a nearly zero scale.
                currentScale = new Vector2(0.0001f, 0.0001f);
                currentRotation = 0;
                break;
            case AnimType.None:
                currentScale = new Vector2(1, 1);
                currentRotation = 0;
                break;
            case AnimType.FadeIn:
                progress = CurrentAnimTime/fadeInTime;
                break;
            case AnimType.FadeOut:
            case AnimType.FadeOutToOff:
            case AnimType.FadeOutIn:
                progress = CurrentAnimTime/fadeOutTime;
                break;
            case AnimType.RotateFadeLeft:
            case AnimType.RotateFadeRight:
                progress = CurrentAnimTime/rotationTime;
                break;
            case AnimType.Bump:
                progress = CurrentAnimTime/bumpTime;
                break;
        }

        // SmoothStep clamps to 0..1 and eases; a raw 0.25 (0.05 s into a 0.2 s fade-in) becomes
        // 0.15625, and any raw value at or above 1 becomes exactly 1, which selects the completion
        // branch.
        progress = Mathf.SmoothStep(0, 1, progress);

        // Zero progress, for a resting state or no elapsed time, leaves the stored scale and
        // rotation as they are.
        if (progress > 0) {
            if (progress < 1) {
                switch (currentAnimType) {
                    case AnimType.FadeIn:
                        currentScale = new Vector2(progress, progress);
                        break;
                    case AnimType.FadeOut:
                    case AnimType.FadeOutToOff:
                    case AnimType.FadeOutIn:
                        progress = 1 - progress;
                        currentScale = new Vector2(progress, progress);
                        break;
                    case AnimType.Bump:
                        // A sine wave damped linearly by (1 - progress), so the wobble fades out
                        // by the end; with frequency 3 the scale swings through three cycles.
                        var rotationSinus = Mathf.Sin(2*Mathf.PI*bumpFrequency*progress);
                        float scaleModificator = rotationSinus*bumpAmplitude*(1 - progress);
                        currentScale = new Vector2(1 + scaleModificator, 1 + scaleModificator);

                        rotationSinus = Mathf.Sin(2*Mathf.PI*bumpRotationFrequency*progress);
                        currentRotation = rotationSinus*bumpRotationDegrees*(1 - progress);
                        break;
                    case AnimType.RotateFadeLeft:
                    case AnimType.RotateFadeRight:
                        // |2p - 1| falls from 1 to 0 at the halfway point and climbs back to 1, so
                        // the box seems to flip; the 0.001 floor keeps the width from reaching
                        // zero.
                        float scaleX = Mathf.Clamp(Mathf.Abs(-1 + progress*2), 0.001f, 1);
                        currentScale = new Vector2(scaleX, 1);

                        // One full turn over the animation, counter-clockwise (negative) for the
                        // left variant.
                        currentRotation = progress*360*(currentAnimType == AnimType.RotateFadeLeft ? -1 : 1);
                        break;
                }
            } else {
                // Completion chain: FadeIn becomes a silent Bump, rotations and Bump return to
                // None, FadeOut rests as Invisible, FadeOutToOff rests as Off, and FadeOutIn rests
                // as Off until the delayed fade-in starts.
                switch (currentAnimType) {
                    case AnimType.RotateFadeLeft:
                    case AnimType.RotateFadeRight:
                    case AnimType.Bump:
                        FinishAnimation();
                        break;
                    case AnimType.FadeIn:
                        StartAnimation(AnimType.Bump, false);
                        break;
                    case AnimType.FadeOut:
                        currentAnimType = AnimType.Invisible;
                        break;
                    case AnimType.FadeOutToOff:
                        currentAnimType = AnimType.Off;
                        break;
                    case AnimType.FadeOutIn:
                        currentAnimType = AnimType.Off;
                        // The box stays Off, and so is not drawn, during the delay.
                        StartCoroutine(StartFadeInDelayed());
                        break;
                }
            }
        }
        // Changes GUI.matrix for everything drawn afterwards, so the caller must save and restore
        // it.
        GUIUtility.ScaleAroundPivot(currentScale, pivot);
        GUIUtility.RotateAroundPivot(currentRotation, pivot);

        return true;
    }

    /// <summary>
    /// WaitForSeconds counts scaled game time, unlike the real-time animation timing.
    /// </summary>
    public IEnumerator StartFadeInDelayed() {
        yield return new WaitForSeconds(fadeOutInDelay);
        StartAnimation(AnimType.FadeIn);
    }
}

/*
 * Main level loader script for Traces of Illumination
 * 
 * This script sits on top of a black screen and shows progress bars for all levels with a loading time.
 */

public class RenraVelLevelLoader : AnimEffectBox {
    #region Instance Variables
    /// <summary>
    /// Drawn above the box each frame; DestroyMe clears it to an empty string.
    /// </summary>
    public string title = "Booting Traces of Illumination...";

    public GUISkin mySkin;
    public int myDepth = 0;

    /// <summary>
    /// Style name looked up in the current GUI skin for the title.
    /// </summary>
    public string titleGUIStyle = "mainmenutitle";
    public float titleBottomPadding = 30;
    /// <summary>
    /// Box size in pixels; the box is centered on the screen.
    /// </summary>
    public float boxWidth = 500;
    public float boxHeight = 300;
    public float boxInnerPadding = 20;
    public float listInnerHPadding = 5;
    public string levelWhenCompleted = "AStartup";
    public GUIContent loadedText = new GUIContent("Done!");

    /// <summary>
    /// Pairs of [row label, scene name], loaded in this order; the scene for the n-th load request
    /// is entry n - 1.
    /// </summary>
    private string[][] loaderLevels = new[] {
        new[] {"Materializing Basic Models", "Startup_01"},
        new[] {"Materializing First Tracers", "Startup_02"},
        new[] {"Filling Arena with Water", "Startup_03"},
        new[] {"Materializing Purple Sunshine", "Startup_04"},
        new[] {"Initializing Audio", "Startup_05"}
    };

    /// <summary>
    /// Stay null until the first OnGUI measures them, and that null check also gates the
    /// measurement.
    /// </summary>
    private GUILayoutOption textWidth = null;
    private GUILayoutOption progressWidth = null;
    /// <summary>
    /// currentNumberOfLevelsLoaded counts scenes already requested; levelsLoadedProgress counts
    /// simulated steps advanced by the timer.
    /// </summary>
    private int currentNumberOfLevelsLoaded = 0;
    private int levelsLoadedProgress = 0;
    /// <summary>
    /// Set once the final load coroutine starts, so it is started only once.
    /// </summary>
    private bool isLoadingStartupLevel;
    /// <summary>
    /// Real time of the last simulated step.
    /// </summary>
    private float lastTime = 0;


    // Progressbar

    /*
	 * If true, the progress bars are simulated for each level
	 * If false, the real streaming progress of each level (GetStreamProgressForLevel) is shown
	 * and the loader is skipped when the startup level can already be loaded
	 */
    public bool showProgress = true;

    /*
	 * Only needed for simulation of "loading process" bar
	 * The maximum % that bar will stop at
	 */
    public float progress = 0.3f;

    #endregion

    /*
	 * Things to do when object awakes...
	 */

    void Awake() {
        // Without simulation and with the final scene already streamable, the loader is skipped:
        // it loads that scene at once and removes itself.
        if (!showProgress && Application.CanStreamedLevelBeLoaded(levelWhenCompleted)) {
            gameObject.active = false;
            Network.SetLevelPrefix(0);
            Application.LoadLevelAsync(levelWhenCompleted);
            DestroyMe();
        } else {
            // Otherwise the object survives the scene loads it requests, which would otherwise
            // destroy it mid-sequence.
            AEBInstance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /*
	 * Things to do at startup...
	 */

    // Use this for initialization
    void Start() {
        // The opening fade-in ends in a Bump through the completion chain.
        StartAnimation(AnimType.FadeIn);
        lastTime = Time.realtimeSinceStartup;
    }

    public IEnumerator LoadStartupLevel() {
        // Polls every frame until the final scene has streamed far enough to load.
        while (!Application.CanStreamedLevelBeLoaded(levelWhenCompleted)) {
            yield return new WaitForEndOfFrame();
        }

        Network.SetLevelPrefix(0);
        Debug.Log(string.Format("Now loading actual startup level: {0}", levelWhenCompleted));
        // Fades to Off and waits the fade time plus a margin, so the fade has finished before the
        // object goes away.
        StartAnimation(AnimType.FadeOutToOff);
        yield return new WaitForSeconds(fadeOutTime + 0.3f);

        // Cleanup runs first; the final load request is then issued in the same step.
        DestroyMe();

        Application.LoadLevelAsync(levelWhenCompleted);
    }

    /// <summary>
    /// Deactivates the loader, destroys the objects holding each assigned sound source and the
    /// SoundManager's object, then destroys itself; used both by the Awake skip path and after the
    /// final fade-out.
    /// </summary>
    public void DestroyMe() {
        Debug.Log("Cleaning up...");
        gameObject.SetActiveRecursively(false);

        if (soundBump != null) {
            Destroy(soundBump.gameObject);
        }
        if (soundFadeIn != null) {
            Destroy(soundFadeIn.gameObject);
        }
        if (soundFadeOut != null) {
            Destroy(soundFadeOut.gameObject);
        }
        if (soundRotateLeft != null) {
            Destroy(soundRotateLeft.gameObject);
        }
        if (soundRotateRight != null) {
            Destroy(soundRotateRight.gameObject);
        }
        if (SoundManager.Instance != null) {
            Destroy(SoundManager.Instance.gameObject);
        }

        title = string.Empty;

        Debug.Log("Boot Sequence for Trace of Illumination Finished ;-)");

        Destroy(gameObject);
    }

    /*
	 * Do the job ;-)
	 */

    void OnGUI() {
        // Depth and skin are set every frame because GUI state is not kept between OnGUI calls.
        GUI.depth = myDepth;
        GUI.skin = mySkin;

        // One-time layout: the label column takes the widest label, and the bar takes what remains
        // of the box width. With boxWidth 500, padding 20, list padding 5, a 200 px label, a 40 px
        // Done text and 4 px margins, the bar is 500 - 40 - 10 - 208 - 48 = 194 px.
        if (textWidth == null) {
            // calculate width for the headers
            float width = 0;
            foreach (var texts in loaderLevels) {
                string text = texts[0];
                var headerContent = new GUIContent(text);
                var size = mySkin.label.CalcSize(headerContent);
                width = Mathf.Max(width, size.x);
            }
            textWidth = GUILayout.Width(width);


            progressWidth = GUILayout.Width(
                boxWidth
                - 2*boxInnerPadding
                - 2*listInnerHPadding
                - (width + mySkin.label.margin.left + mySkin.label.margin.right)
                - (mySkin.label.CalcSize(loadedText).x + mySkin.label.margin.left + mySkin.label.margin.right)
                );
        }

        if (title != null) {
            var content = new GUIContent(title);
            var style = GUI.skin.FindStyle(titleGUIStyle);
            Vector2 size = style.CalcSize(content);

            // Centers the title horizontally and places it above the box by its own height plus
            // the padding.
            float labelX = (0.5f*Screen.width) - (0.5f*size.x);
            float labelY = 0.5f*(Screen.height - boxHeight) - size.y - titleBottomPadding;
            GUI.Label(new Rect(labelX, labelY, size.x, size.y), content, style);
        }

        // Saved because AnimateBoxEffects changes GUI.matrix; restoring it keeps later GUI at this
        // depth from being scaled or rotated.
        Matrix4x4 originalMatrix = GUI.matrix;

        Rect windowRect = new Rect(0.5f*(Screen.width - boxWidth), 0.5f*(Screen.height - boxHeight), boxWidth, boxHeight);

        // Rebuilt every frame from the rows, then compared with the count of scenes already
        // requested.
        int numberOfLoadedLevels = 0;

        if (AnimateBoxEffects(windowRect)) {
            GUI.BeginGroup(windowRect);

            // Inside the group, coordinates are relative to the box, so the rect restarts at the
            // origin.
            windowRect = new Rect(0, 0, windowRect.width, windowRect.height);

            GUI.Box(windowRect, string.Empty);

            GUILayout.BeginArea(windowRect);

            GUILayout.BeginHorizontal();
            GUILayout.Space(boxInnerPadding);
            GUILayout.BeginVertical();
            GUILayout.Space(boxInnerPadding);

            foreach (var texts in loaderLevels) {
                GUILayout.BeginHorizontal();

                string text = texts[0];
                string level = texts[1];
                var leftText = new GUIContent(text);
                GUILayout.Label(leftText, textWidth);

                GUILayout.Space(listInnerHPadding);

                // A row shows a live bar while simulating or while its scene is not yet
                // streamable; otherwise it shows a full bar and counts as loaded.
                if (showProgress || !Application.CanStreamedLevelBeLoaded(level)) {
                    // In live mode the field is overwritten with this scene's stream progress, so
                    // after the loop it holds the last such row's value.
                    progress = showProgress ? progress : Application.GetStreamProgressForLevel(level);
                    // The bar is a scrollbar thumb of size 10 * progress on a 0..10 range; below
                    // 5% an empty label of scrollbar height keeps the row layout steady.
                    if (progress > 0.05f) {
                        GUILayout.HorizontalScrollbar(
                            0,
                            10*progress,
                            0,
                            10,
                            progressWidth
                            );
                    } else {
                        GUILayout.Label(
                            string.Empty,
                            progressWidth,
                            GUILayout.Height(
                                GUI.skin.horizontalScrollbar.CalcHeight(new GUIContent(string.Empty), 100)
                                )
                            );
                    }

                    // In simulation progress doubles as the step interval in seconds: with 0.3,
                    // one step roughly every 0.3 s. Because lastTime resets, at most one row
                    // advances the count per frame.
                    if (showProgress && Time.realtimeSinceStartup - lastTime > progress) {
                        numberOfLoadedLevels = ++levelsLoadedProgress;
                        lastTime = Time.realtimeSinceStartup;
                    }
                } else {
                    ++numberOfLoadedLevels;
                    GUILayout.HorizontalScrollbar(0, 10, 0, 10, progressWidth);
                }

                GUILayout.Space(listInnerHPadding);

                // While simulating every row shows Done; in live mode only rows whose scene is
                // streamable do.
                if (showProgress || Application.CanStreamedLevelBeLoaded(level)) {
                    GUILayout.Label(loadedText);
                }

                GUILayout.EndHorizontal();
            }

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            GUILayout.EndArea();
            GUI.EndGroup();
        }

        GUI.matrix = originalMatrix;

        if (!isLoadingStartupLevel) {
            // Final handover needs every listed scene requested (or no simulation) and a
            // streamable final scene. It also waits for the animation to be idle and retries each
            // frame until then.
            if ((!showProgress || currentNumberOfLevelsLoaded >= loaderLevels.Length)
                && Application.CanStreamedLevelBeLoaded(levelWhenCompleted)) {
                if (AllAnimationsDone) {
                    StartCoroutine(LoadStartupLevel());
                    isLoadingStartupLevel = true;
                }
            } else if (numberOfLoadedLevels > currentNumberOfLevelsLoaded
                       && numberOfLoadedLevels <= loaderLevels.Length) {
                // At most one new scene is requested per frame, and the upper bound keeps the
                // index inside the list. With 2 already requested and a count of 3, entry 2
                // ("Startup_03") is loaded. The Bump plays only when idle, so a running animation
                // is not cut off.
                currentNumberOfLevelsLoaded++;
                if (AllAnimationsDone) {
                    StartAnimation(AnimType.Bump);
                }
                string loadLevel = loaderLevels[currentNumberOfLevelsLoaded - 1][1];
                Debug.Log(string.Format("Now loading level: {0}", loadLevel));
                Application.LoadLevelAsync(loadLevel);
            }
        }
    }
}
