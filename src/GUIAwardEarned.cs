/*
 * Queues the awards reported through AwardEarned and shows them one at a time in a box centred at
 * the top of the screen. Update steps through the queue: once the shown award has been up longer
 * than displaySeconds of real time it is dropped, and the next one is taken and its start time
 * noted. OnGUI draws only the current award, so awards that arrive meanwhile wait their turn. One
 * instance outlives scene loads, and later copies destroy their own object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pop-up for the awards the web portal reports. Awards queue up and are shown one after the other,
/// each for displaySeconds of real time, at the top of the screen.
/// </summary>
public class GUIAwardEarned : MonoBehaviour {

    private static readonly LoggingFacade log = new LoggingFacade(typeof(GUIAwardEarned));

    private static GUIAwardEarned instance = null;

    private class AwardMessage {
        public Award.RenderType renderType;
        public string name;
        public string description;
        public string title;
        public int points;
        public int progressPoints;
        public int requiredPoints;
    }

    public GUISkin skin;
    public int myDepth = 0;
    public float displaySeconds = 6f;
    public float boxWidth = 320f;
    public float boxHeight = 130f;
    public float boxTop = 40f;

    private Queue<AwardMessage> awards = new Queue<AwardMessage>();
    private AwardMessage current;
    private float currentShownSince;
    private GUIStyle wrapStyleLabel;

    public static GUIAwardEarned Instance {
        get { return instance; }
    }

    private void Awake() {
        log.TraceFormat("{0}.Awake()", gameObject.name);

        // A second copy, such as one from a reloaded scene, removes its whole GameObject so that
        // only the first instance holds the queue.
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start() {
        // On the mobile start the awards scene is part of the loading chain.
        if (SceneLoadingManager.Instance != null) {
            SceneLoadingManager.Instance.OnAwardsLoaded(transform);
        }
    }

    /// <summary>
    /// Queues an award for the pop-up. title is the title the award gives the player, if any.
    /// </summary>
    public void AwardEarned(Award.RenderType renderType, string name, string description, string title,
                            int points, int progressPoints, int requiredPoints) {
        log.InfoFormat("Award {0}: {1} ({2} points, {3}/{4})", renderType, name, points, progressPoints, requiredPoints);
        AwardMessage award = new AwardMessage();
        award.renderType = renderType;
        award.name = name;
        award.description = description;
        award.title = title;
        award.points = points;
        award.progressPoints = progressPoints;
        award.requiredPoints = requiredPoints;
        awards.Enqueue(award);
    }

    private void Update() {
        // Real time ignores Time.timeScale, so a paused or slowed game still moves through the
        // queue.
        if (current != null && Time.realtimeSinceStartup - currentShownSince > displaySeconds) {
            current = null;
        }
        // This runs right after the expiry check, so the next award replaces the old one without
        // an empty frame. With three queued and displaySeconds 6, the last one goes after about 18
        // s.
        if (current == null && awards.Count > 0) {
            current = awards.Dequeue();
            currentShownSince = Time.realtimeSinceStartup;
        }
    }

    private void OnGUI() {
        if (current == null) {
            return;
        }
        if (skin != null) {
            GUI.skin = skin;
        }
        GUI.depth = myDepth;

        // The style copies the skin's label once, on the first drawn pass, so it keeps that pass's
        // skin.
        if (wrapStyleLabel == null) {
            wrapStyleLabel = new GUIStyle(GUI.skin.label);
            wrapStyleLabel.wordWrap = true;
        }

        Rect box = new Rect((Screen.width - boxWidth) * 0.5f, boxTop, boxWidth, boxHeight);
        string heading = current.renderType == Award.RenderType.Earned ? "Award Earned!" : "Award Progress";
        GUI.Box(box, heading);
        GUILayout.BeginArea(new Rect(box.x + 10f, box.y + 25f, box.width - 20f, box.height - 30f));
        GUILayout.Label(current.name, GUI.skin.FindStyle("guititle"));
        GUILayout.Label(current.description, wrapStyleLabel);
        if (current.renderType == Award.RenderType.Earned) {
            GUILayout.Label(string.Format("+{0} points", current.points));
            if (!string.IsNullOrEmpty(current.title)) {
                GUILayout.Label(string.Format("New title: {0}", current.title));
            }
        } else {
            GUILayout.Label(string.Format("Progress: {0} / {1}", current.progressPoints, current.requiredPoints));
            if (current.requiredPoints > 0) {
                // The float cast avoids integer division: 30 of 120 points gives 0.25. Clamp01
                // holds overshooting progress at 1, and the check above skips a zero divisor.
                GUILayout.HorizontalScrollbar(0f, Mathf.Clamp01((float)current.progressPoints / current.requiredPoints), 0f, 1f);
            }
        }
        GUILayout.EndArea();
    }
}
