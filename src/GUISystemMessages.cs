using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows short game messages centred in the upper part of the screen, newest at the bottom. Each
/// stays displaySeconds of real time and fades out during its last fadeSeconds, so bullet time does
/// not keep it longer; only the newest maxMessages are shown.
/// </summary>
public class GUISystemMessages : MonoBehaviour {

    private static readonly LoggingFacade log = new LoggingFacade(typeof(GUISystemMessages));

    private static GUISystemMessages instance = null;

    private class GameMessage {
        public string text;
        public float shownSince;
    }

    public GUISkin skin;
    public int myDepth = 0;
    public float displaySeconds = 6f;
    public float fadeSeconds = 1f;
    public int maxMessages = 3;
    /// <summary>
    /// Width of the message column as part of the screen width.
    /// </summary>
    public float widthFactor = 0.6f;
    /// <summary>
    /// Top of the message column as part of the screen height.
    /// </summary>
    public float topFactor = 0.2f;

    private List<GameMessage> messages = new List<GameMessage>();
    private GUIStyle messageStyle;

    public static GUISystemMessages Instance {
        get { return instance; }
    }

    private void Awake() {
        log.TraceFormat("{0}.Awake()", gameObject.name);

        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Shows msg at once; the oldest message gives way when more than maxMessages are shown.
    /// </summary>
    public void ShowGameMessage(string msg) {
        log.InfoFormat("Game message: {0}", msg);
        GameMessage message = new GameMessage();
        message.text = msg;
        message.shownSince = Time.realtimeSinceStartup;
        messages.Add(message);
        while (messages.Count > maxMessages) {
            messages.RemoveAt(0);
        }
    }

    private void Update() {
        messages.RemoveAll(m => Time.realtimeSinceStartup - m.shownSince > displaySeconds);
    }

    private void OnGUI() {
        if (messages.Count == 0) {
            return;
        }
        if (skin != null) {
            GUI.skin = skin;
        }
        GUI.depth = myDepth;

        // The style is built here, because GUI.skin can only be read during OnGUI.
        if (messageStyle == null) {
            messageStyle = new GUIStyle(GUI.skin.label);
            messageStyle.alignment = TextAnchor.UpperCenter;
            messageStyle.wordWrap = true;
        }

        Color oldColor = GUI.color;
        float width = Screen.width * widthFactor;
        float y = Screen.height * topFactor;
        foreach (GameMessage message in messages) {
            GUIContent content = new GUIContent(message.text);
            float height = messageStyle.CalcHeight(content, width);
            // Alpha goes from 1 to 0 over the last fadeSeconds of the display time.
            float remaining = displaySeconds - (Time.realtimeSinceStartup - message.shownSince);
            Color color = oldColor;
            color.a = oldColor.a * Mathf.Clamp01(remaining / fadeSeconds);
            GUI.color = color;
            GUI.Label(new Rect((Screen.width - width) * 0.5f, y, width, height), content, messageStyle);
            y += height;
        }
        GUI.color = oldColor;
    }
}
