/*
 * Runs an in-game chat window on Unity's immediate-mode GUI: it keeps a short list of chat and
 * system entries, draws them with fading colors, and turns typed lines or hotkeys into messages
 * sent through NetworkView RPCs. Typed text goes through SendChatMessage, which handles help, lets
 * ProcessCommands switch the sticky chat mode and whisper target, echoes the line locally and then
 * sends it to the server with a receiver id picked by mode. Incoming RPCs and local notices all
 * become ChatEntry objects through AddEntryToList, which RenderChatEntries draws on each GUI pass.
 * OnGUICustom is not a Unity message, so the window appears only when some caller invokes it
 * during a GUI pass, and the singleton is only set once Awake has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The required NetworkView is what the networkView.RPC calls below send through.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class GUIChatManager : ResizableWindow {
    private static readonly LoggingFacade log = new LoggingFacade(typeof(GUIChatManager));

    /// <summary>
    /// One line of the chat log. Entries created locally always have type ChatSelf and carry the
    /// real mode in selfType, which picks their wording and, for help lines, their colors.
    /// </summary>
    private class ChatEntry {
        public GUIChatManager.MessageType type;
        public GUIChatManager.MessageType selfType;
        /// <summary>
        /// Taken from Time.realtimeSinceStartup when the entry is made, so the color fade keeps
        /// running even when game time is paused or scaled.
        /// </summary>
        public float receiveTime;
        /// <summary>
        /// Set by RenderChatEntries once the fade is over, after which the entry is drawn in its
        /// resting color with no further time math.
        /// </summary>
        public bool isSteady;
        public bool isHelp;

        public string sender = string.Empty;
        public string text = string.Empty;
    }

    public enum MessageType {
        ChatSelf,
        ChatPrivate,
        ChatTeam,
        ChatGameGroup,
        ChatGlobal,
        ChatAdmin,
        MsgGame,
        MsgNetwork,
        MsgServer
    }

    public Transform GUIMainConfiguration;

    public GUISkin skin;
    /// <summary>
    /// Each array is read as [start, peak, rest]: a new entry blends from index 0 to 1 over flashUp
    /// seconds, then from 1 to 2 over flashDown seconds, then stays at 2. Every array must hold at
    /// least three colors, or rendering throws.
    /// </summary>
    public Color[] colorSelf = new Color[3]{new Color(0f, 0f, 0f, 0f), new Color(0.4f, 0.4f, 0.4f, 0.4f), new Color(0.6f, 0.6f, 0.6f, 0.5f)};
    public Color[] colorPrivate = new Color[3]{new Color(0.3f, 0.3f, 0.3f, 0f), new Color(1f, 1f, 1f, 1f), new Color(0.3f, 1f, 0.3f, 1f)};
    public Color[] colorTeam = new Color[3]{new Color(0.3f, 0.3f, 0.3f, 0f), new Color(1f, 1f, 0.1f, 1f), new Color(0.9f, 0.9f, 0.7f, 0.8f)};
    public Color[] colorGameGroup = new Color[3]{new Color(0.3f, 0.3f, 0.3f, 0f), new Color(1f, 0.7f, 0.1f, 0.8f), new Color(0.7f, 0.7f, 0.7f, 0.7f)};
    public Color[] colorGlobal = new Color[3]{new Color(0.3f, 0.3f, 0.3f, 0f), new Color(1f, 0.7f, 0.1f, 0.6f), new Color(0.5f, 0.5f, 0.7f, 0.5f)};
    public Color[] colorAdmin = new Color[3]{new Color(0.3f, 0.3f, 0.3f, 0f), new Color(1f, 0.0f, 0.0f, 1f), new Color(1f, 0.3f, 0.3f, 1f)};
    public Color[] colorNetwork = new Color[3]{new Color(0.3f, 0.3f, 0.3f, 0f), new Color(0f, 1f, 1f, 1f), new Color(0f, 1f, 1f, 0.4f)};
    public Color[] colorGame = new Color[3]{new Color(0.3f, 0.3f, 0.3f, 0f), new Color(1f, 1f, 0.5f, 1f), new Color(1f, 0.9f, 0f, 0.9f)};
    public Color[] colorServer = new Color[3]{new Color(0.3f, 0.3f, 0.3f, 0f), new Color(1f, 0f, 0f, 1f), new Color(1f, 0.3f, 0.3f, 0.9f)};

    /// <summary>
    /// Fade timings in seconds. With 0.3 and 2, an entry 1.3 s old is at fraction (1.3 - 0.3) / 2 =
    /// 0.5 between peak and rest, and it is steady from 2.3 s on.
    /// </summary>
    public float flashUp = 0.3f;
    public float flashDown = 2f;

    private GUIStyle wrapStyleLabel;
    private GUIStyle wrapStyleTextField;
    /// <summary>
    /// Cached in Start; when true, Update and OnGUICustom return at once and nothing is drawn or
    /// sent by hotkey.
    /// </summary>
    private bool isStandaloneServer = false;

    private GUIMainConfig GUIMainConfig;

    private Vector2 scrollPosition = Vector2.zero;
    private bool showChat = true;
    /// <summary>
    /// ChatEntry objects, oldest first; AddEntryToList keeps the count at 40 or below.
    /// </summary>
    private IList entries = new ArrayList();
    private string inputField = string.Empty;
    /// <summary>
    /// Name of the current whisper target as the player typed it; null unless the last mode command
    /// was a whisper.
    /// </summary>
    private string defaultPrivateReceiver;
    /// <summary>
    /// Sticky mode: a slash command changes it, and every later plain line is sent in that mode
    /// until another command or a failed send resets it.
    /// </summary>
    private MessageType defaultMessageType = MessageType.ChatGameGroup;
    /// <summary>
    /// Together with currentLine, this backs the UpArrow toggle between the last sent line and the
    /// unsent draft.
    /// </summary>
    private string lastLine = string.Empty;
    private string currentLine = string.Empty;

    /// <summary>
    /// Requests that GlobalChatWindow applies and clears on its next non-minimized, non-hotkey
    /// pass, after the text field has been laid out.
    /// </summary>
    private bool focusWindow = false;
    private bool unfocusWindow = false;
    private bool hasFocus = false;

    /// <summary>
    /// Returns the color to be used according to the message type
    /// </summary>
    /// <param name="type">Message type</param>
    /// <returns></returns>
    public Color[] GetMessageColor(MessageType type) {
        // The default branch also covers ints cast to MessageType from RPC arguments that match no
        // member.
        switch (type) {
            case MessageType.ChatSelf:
                return this.colorSelf;
            case MessageType.ChatPrivate:
                return this.colorPrivate;
            case MessageType.ChatTeam:
                return this.colorTeam;
            case MessageType.ChatGameGroup:
                return this.colorGameGroup;
            case MessageType.ChatGlobal:
                return this.colorGlobal;
            case MessageType.ChatAdmin:
                return this.colorAdmin;
            case MessageType.MsgGame:
                return this.colorGame;
            case MessageType.MsgNetwork:
                return this.colorNetwork;
            case MessageType.MsgServer:
                return this.colorServer;
            default:
                return this.colorSelf;
        }
    }

    public bool ShowChat {
        get { return this.showChat; }
    }

    public GUIStyle WrapStyleLabel {
        // Built lazily because GUI.skin can only be read during a GUI pass. This one style is
        // shared by every label, and RenderChatEntries rewrites its normal.textColor before each
        // entry.
        get {
            if (this.wrapStyleLabel == null)
                this.wrapStyleLabel = new GUIStyle(GUI.skin.label) {
                    wordWrap = true
                };
            return this.wrapStyleLabel;
        }
    }

    public GUIStyle WrapStyleTextField {
        get {
            if (this.wrapStyleTextField == null)
                this.wrapStyleTextField = new GUIStyle(GUI.skin.textField) {
                    wordWrap = true
                };
            return this.wrapStyleTextField;
        }
    }

    public bool HasFocus {
        get { return hasFocus; }
    }

    public bool IsHotkeyMode {
        // True only for a connected non-server player whose game group's level is playing, who is
        // alive and in a team. In this mode the text field is replaced by hotkey hints and Return
        // toggles the window instead of typing.
        get {
            if (NetworkManager.Instance.IsStandaloneServer || !NetworkManager.Instance.HasConnected || GameManager.Instance.HasNoGameGroup) {
                return false;
            }
            return GameManager.Instance.CurrentGameGroup.Level.IsPlaying &&
                   GameManager.Instance.PlayerSelfData.IsAlive &&
                   GameManager.Instance.PlayerSelfData.IsInTeam;
        }
    }

    private static GUIChatManager instance = null;
    public static GUIChatManager Instance {
        get { return instance; }
    }

    #region Unity event handling

    private void Awake() {
        log.TraceFormat("{0}.Awake()", this.gameObject.name);

        // A second instance destroys its own game object, so the first one survives scene loads
        // and stays the one Instance returns.
        if (GUIChatManager.instance != null && GUIChatManager.instance != this) {
            GameObject.Destroy(this.gameObject);
            return;
        }
        GUIChatManager.instance = this;
        GameObject.DontDestroyOnLoad(this.gameObject);

        // GUIMainConfiguration must be assigned in the inspector and carry a GUIMainConfig;
        // OnGUICustom reads its layout values for the toggle button.
        GUIMainConfig = GUIMainConfiguration.GetComponent<GUIMainConfig>();
        log.TraceFormat("{0}.Awake() finished", this.gameObject.name);
        Initialize();
    }

    private void Start() {
        base.Start();
        doResizeOnScreenResize = true;
        isStandaloneServer = NetworkManager.Instance.IsStandaloneServer;
    }

    private void Update() {
        if (isStandaloneServer)
            return;

        // Hotkeys fire only while the chat is shown. Each one sends a fixed line through the
        // normal command path, so it also switches the sticky mode.
        if (NetworkManager.Instance.HasConnected && IsHotkeyMode && showChat) {
            if (Input.GetKeyDown("o")) {
                this.SendChatMessage("/team Team spread!");
            }
            if (Input.GetKeyDown("p")) {
                this.SendChatMessage("/team Need Dream-Time!");
            }
            if (Input.GetKeyDown("k")) {
                this.SendChatMessage("/g Harr harr, we won!");
            }
            if (Input.GetKeyDown("l")) {
                this.SendChatMessage("/all OH NOOO!");
            }
        }
    }

    #endregion

    /// <summary>
    /// Clears the focus requests and the typed text, so reopening starts with an empty, unfocused
    /// field.
    /// </summary>
    public void CloseChatWindow() {
        hasFocus = false;
        showChat = false;
        focusWindow = false;
        unfocusWindow = false;
        inputField = string.Empty;
    }

    /// <summary>
    /// Called to overlay a GUI window in the current gui presentation
    /// </summary>
    public void OnGUICustom() {
        if (isStandaloneServer)
            return;

        GUI.skin = this.skin;
        GUI.depth = this.myDepth;

        // While a level is playing, the button sits at the bottom-right, two button rows up from
        // the edge; otherwise it sits two rows below the configured button column. With
        // buttonHeight 30 the offset is 2 * (30 + 5) = 70 pixels.
        Rect buttonRect = !GameManager.Instance.HasNoGameGroup && GameManager.Instance.CurrentGameGroup.Level.IsPlaying ?
            new Rect(Screen.width - (GUIMainConfig.Layout.buttonWidth + 5), Screen.height - (2 * (GUIMainConfig.Layout.buttonHeight + 5)), GUIMainConfig.Layout.buttonWidth, GUIMainConfig.Layout.buttonHeight) :
            new Rect(GUIMainConfig.Layout.XPosButtons, GUIMainConfig.Layout.YPosButtons + (2 * (GUIMainConfig.Layout.buttonHeight + 5)), GUIMainConfig.Layout.buttonWidth, GUIMainConfig.Layout.buttonHeight);
        // One button both closes the window, through CloseChatWindow, and reopens it with a focus
        // request.
        if (GUI.Button(buttonRect, showChat ? "Hide Chat" : "Display Chat")) {
            if (showChat) {
                CloseChatWindow();
            } else {
                showChat = true;
                focusWindow = true;
            }
        }

        if (showChat) {
            // A zero width means no window rect exists yet; the default is 240x160, placed 250
            // pixels from the right edge and 200 from the bottom.
            if (window.width == 0) {
                window = new Rect(Screen.width - 250, Screen.height - 200, 240, 160);
            }
            // When minimized, GUI.Window draws at the stored rect without changing it. Otherwise
            // GUILayout.Window returns the laid-out rect, which is stored back so size and
            // position carry over between frames.
            if (Minimized) {
                GUI.Window(myHint, window, GlobalChatWindow, "Communication", Minimized ? GUI.skin.button : GUI.skin.window);
            } else {
                window = GUILayout.Window(myHint, window, GlobalChatWindow, "Communication", Minimized ? GUI.skin.button : GUI.skin.window);
            }
        }

        // Outside hotkey mode, Return with an empty field opens the chat and requests focus; a
        // non-empty field is left to the window's own Return handling.
        if (Event.current.type == EventType.KeyDown) {
            if (IsHotkeyMode) {
                if (Event.current.keyCode == KeyCode.Return) {
                    showChat = !showChat;
                }
            } else {
                if (inputField.Length == 0 && Event.current.keyCode == KeyCode.Return) {
                    showChat = true;
                    if (!hasFocus) {
                        focusWindow = true;
                        unfocusWindow = false;
                        // Any y beyond the content height clamps to the bottom of the scroll view.
                        scrollPosition.y = 1000000; // cheap hack to force scroll bottom
                    }
                }
            }
        }
    }

    /// <summary>
    /// Window function passed to GUI.Window and GUILayout.Window; id is the window id it was
    /// registered with, used below for focusing.
    /// </summary>
    public void GlobalChatWindow(int id) {
        GUI.skin = this.skin;

        if (!Minimized) {
            // A click inside the window requests focus on the input field, which is applied
            // further down in this same pass.
            if (Event.current.type == EventType.MouseDown) {
                focusWindow = true;
            }

            RenderChatEntries();

            if (IsHotkeyMode) {
                GUILayout.Label("[o] Team spread!, [p] Need Dream-Time!");
                GUILayout.Label("[k] Harr harr, we won!, [L] OH NOOO!");
            } else {
                if (Event.current.type == EventType.KeyDown) {
                    if (Event.current.keyCode == KeyCode.Return) {
                        // Return with an empty field sends nothing. Otherwise the line is
                        // remembered for UpArrow, sent, and the field cleared.
                        if (inputField.Length > 0) {
                            lastLine = inputField;
                            SendChatMessage(inputField);
                            inputField = string.Empty;
                        }
                    } else if (Event.current.keyCode == KeyCode.UpArrow) {
                        if (inputField.Equals(lastLine)) {
                            inputField = currentLine;
                        } else {
                            currentLine = inputField;
                            inputField = lastLine;
                        }
                    }
                    scrollPosition.y = 1000000; // cheap hack to force scrollbar to bottom
                }

                // Names the text field so GUI.FocusControl below can put the cursor in it.
                GUI.SetNextControlName("ChatInput");
                inputField = GUILayout.TextField(inputField, WrapStyleTextField);
                if (unfocusWindow) {
                    GUI.UnfocusWindow();
                    hasFocus = false;
                    unfocusWindow = false;
                }
                // Focus is applied after the field exists in this pass so the named control can be
                // found; hasFocus then stops OnGUICustom from asking again.
                if (focusWindow) {
                    GUI.FocusWindow(id);
                    GUI.FocusControl("ChatInput");
                    hasFocus = true;
                    focusWindow = false;

                }
            }
        }

        // Runs even when minimized, so the window can still be dragged or resized.
        this.HandleDragOrResize(id);
    }

    private void RenderChatEntries() {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        GUIContent chatMessage = null;
        foreach (ChatEntry entry in entries) {

            // Help entries are ChatSelf like local echoes, but take their colors from selfType so
            // each help line matches the mode it describes.
            Color[] col = this.GetMessageColor(entry.type);
			if(entry.isHelp) {
                col = this.GetMessageColor(entry.selfType);
            }

            if (!entry.isSteady) {
                // Worked case: with flashUp 0.3, an entry 0.15 s old gets fraction 0.5, halfway
                // from start to peak color.
                float diff = Time.realtimeSinceStartup - entry.receiveTime;
                if (diff < flashUp) {
                    float fraction = diff / flashUp;
                    WrapStyleLabel.normal.textColor = Color.Lerp(col[0], col[1], fraction);
                } else if (diff < (flashUp + flashDown)) {
                    float fraction = (diff - flashUp) / flashDown;
                    WrapStyleLabel.normal.textColor = Color.Lerp(col[1], col[2], fraction);
                } else {
                    // Marking the entry steady here lets later frames skip the timing branch.
                    entry.isSteady = true;
                    WrapStyleLabel.normal.textColor = col[2];
                }
            } else {
                WrapStyleLabel.normal.textColor = col[2];
            }

            // Wording depends on type; sender is left out for admin, network, game and server
            // entries.
            switch (entry.type) {
                case MessageType.ChatTeam:
                    chatMessage = new GUIContent(string.Format("{0} tells team: {1}", entry.sender, entry.text));
                    break;

                case MessageType.ChatGameGroup:
                    chatMessage = new GUIContent(string.Format("{0}: {1}", entry.sender, entry.text));
                    break;

                case MessageType.ChatGlobal:
                    chatMessage = new GUIContent(string.Format("{0} tells all: {1}", entry.sender, entry.text));
                    break;

                case MessageType.ChatPrivate:
                    chatMessage = new GUIContent(string.Format("{0} whispers to you: {1}", entry.sender, entry.text));
                    break;

                case MessageType.ChatAdmin:
                    chatMessage = new GUIContent(string.Format("ADMIN SAYS: {0}", entry.text));
                    break;

                case MessageType.MsgNetwork:
                    chatMessage = new GUIContent(string.Format("NETWORK: {0}", entry.text));
                    break;

                case MessageType.MsgGame:
                    chatMessage = new GUIContent(string.Format("{0}", entry.text));
                    break;

                case MessageType.MsgServer:
                    chatMessage = new GUIContent(string.Format("SERVER MESSAGE: {0}", entry.text));
                    break;

                // Help lines print bare. Local echoes use selfType, and for whispers sender holds
                // the target's name, as stored by ApplyLocalChatText.
                case MessageType.ChatSelf:
                    if (entry.isHelp) {
                        chatMessage = new GUIContent(string.Format("{0}", entry.text));
                    } else {
                        switch (entry.selfType) {
                            case MessageType.ChatPrivate:
                                chatMessage = new GUIContent(string.Format("You whisper to {0}: {1}", entry.sender, entry.text));
                                break;
                            case MessageType.ChatTeam:
                                chatMessage = new GUIContent(string.Format("You tell team: {0}", entry.text));
                                break;
                            case MessageType.ChatGameGroup:
                                chatMessage = new GUIContent(string.Format("You: {0}", entry.text));
                                break;
                            case MessageType.ChatGlobal:
                                chatMessage = new GUIContent(string.Format("You tell all: {0}", entry.text));
                                break;
                            case MessageType.ChatAdmin:
                                chatMessage = new GUIContent(string.Format("You say as ADMIN: {0}", entry.text));
                                break;
                            case MessageType.MsgGame:
                                chatMessage = new GUIContent(string.Format("{0}", entry.text));
                                break;
                            default:
                                chatMessage = new GUIContent(string.Format("?Self?: {0}", entry.text));
                                break;
                        }
                    }
                    break;

            }

            // The label picks up the color just written into the shared style.
            GUILayout.Label(chatMessage, WrapStyleLabel);
        }
        GUILayout.FlexibleSpace();

        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Handles help, then slash commands, then echoes the line locally and, if networked, sends it
    /// to the server in the current mode.
    /// </summary>
    private void SendChatMessage(string msg) {

        // Help is matched only as the exact strings "/help", "/?" or "?", with no surrounding spaces.
        // It is printed locally and never sent.
        if (msg.Equals("/help") || msg.Equals("/?") || msg.Equals("?")) {
            // Runs as a coroutine because the help lines come out with pauses between them.
            this.StartCoroutine(this.PrintHelpText());
            return;
        }

        // ProcessCommands may change the mode and returns the text after the command, or null when
        // the line was fully handled and must not be sent.
        if (msg.StartsWith("/")) {
            msg = this.ProcessCommands(msg);

            if (msg == null) {
                return;
            }
        }

        // The echo comes before the mode checks below, so a message later discarded still shows
        // locally, followed by the discard notice.
        this.ApplyLocalChatText(msg, this.defaultMessageType, this.defaultPrivateReceiver);

        // With no network session, the local echo is all that happens.
        if (Network.isClient || Network.isServer) {
            // Stays 0 for global chat; otherwise it is the game group, team or player id picked by
            // the mode.
            int receiver = 0;
            switch (this.defaultMessageType) {
                case MessageType.ChatGameGroup:
                    if (GameManager.Instance.HasNoGameGroup) {
                        this.ApplyLocalHelpText("You are in no game session, your message was discarded!", MessageType.MsgGame);
                        return;
                    }
                    receiver = GameManager.Instance.CurrentGameGroup.UniqueID;
                    break;
                case MessageType.ChatTeam:
                    // Leaving a team after choosing team mode is caught here; the line is dropped
                    // and the mode falls back to game session.
                    if (!GameManager.Instance.PlayerSelfData.IsInTeam) {
                        this.ApplyLocalHelpText("You are no longer in a team, your message was discarded and the mode reset to game session!", MessageType.MsgGame);
                        this.defaultMessageType = MessageType.ChatGameGroup;
                        return;
                    }
                    receiver = GameManager.Instance.PlayerSelfData.Team.UniqueID;
                    break;
                case MessageType.ChatPrivate:
                    // Looks the whisper target up again at send time, since that player may have
                    // left after the mode was set.
                    PlayerData pd = PlayerManager.Instance.FindPlayerByName(this.defaultPrivateReceiver, false);
                    if (pd == null) {
                        this.ApplyLocalHelpText(string.Format("{0} is no longer online, your message was discarded and the mode reset to game session!", this.defaultPrivateReceiver), MessageType.MsgGame);
                        this.defaultPrivateReceiver = null;
                        this.defaultMessageType = MessageType.ChatGameGroup;
                        return;
                    }
                    receiver = pd.UniqueID;
                    break;
            }

            // Sends the sender's id, text, mode as int and receiver id to the server only.
            this.networkView.RPC("RPCServerDistributeChatMsg", RPCMode.Server,
                GameManager.Instance.PlayerSelfData.UniqueID, msg, (int)this.defaultMessageType, receiver);
        }
    }

    /// <summary>
    /// Returns the message part after a recognized command and updates the sticky mode, or returns
    /// null after posting a local notice or clearing the log.
    /// </summary>
    private string ProcessCommands(string str) {
        // Matched by prefix, so any line starting with "/cls" clears the log.
        if (str.StartsWith("/cls")) {
            this.entries.Clear();
            return null;
        }

        // A bare command gets a trailing space so the Substring calls below stay in range. For
        // "/team hi there", firstSpace is 5, candidate is "/team" and the result is "hi there";
        // for "/g" alone the result is an empty string.
        int firstSpace = str.IndexOf(' ');
        if (firstSpace < 0) {
            firstSpace = str.Length;
            str += " ";
        }
        string candidate = str.Substring(0, firstSpace);
        switch (candidate) {
            case "/tm":
            case "/team":
                // Team mode is only entered when the player is in a team; otherwise the mode is
                // left unchanged.
                if (GameManager.Instance.PlayerSelfData.IsInTeam) {
                    this.defaultMessageType = MessageType.ChatTeam;
                    this.defaultPrivateReceiver = null;
                    return str.Substring(firstSpace + 1);
                } else {
                    this.ApplyLocalHelpText("You can only start team-chat when you're in a team!", MessageType.MsgGame);
                    return null;
                }
            case "/g":
            case "/gamegroup":
                this.defaultMessageType = MessageType.ChatGameGroup;
                this.defaultPrivateReceiver = null;
                return str.Substring(firstSpace + 1);
            case "/all":
            case "/global":
                this.defaultMessageType = MessageType.ChatGlobal;
                this.defaultPrivateReceiver = null;
                return str.Substring(firstSpace + 1);
            case "/t":
            case "/tell":
            case "/w":
            case "/whisper":
                // The rest of the line is split again into player name and text: "/w Bob hi" gives
                // player "Bob" and text "hi", and "/w Bob" gives an empty text.
                str = str.Substring(firstSpace + 1);
                firstSpace = str.IndexOf(' ');
                if (firstSpace < 0) {
                    firstSpace = str.Length;
                    str += " ";
                }
                string player = str.Substring(0, firstSpace);
                // The first lookup passes false; if it fails, a second lookup with true is used
                // only to suggest a PlayerName in the notice, and the line is discarded either
                // way.
                PlayerData receiver = PlayerManager.Instance.FindPlayerByName(player, false);
                if (receiver == null) {
                    receiver = PlayerManager.Instance.FindPlayerByName(player, true);
                    if (receiver == null) {
                        this.ApplyLocalHelpText(string.Format("{0} is currently not online or name was misspelled - your message was discarded!", player), MessageType.MsgGame);
                    } else {
                        this.ApplyLocalHelpText(string.Format("Did you look for {0}? Please make sure case ans spelling is correct - your message was discarded!", receiver.PlayerName), MessageType.MsgGame);
                    }
                    return null;
                }
                // The name is stored as typed, and SendChatMessage looks it up again on every
                // send.
                this.defaultPrivateReceiver = player;
                this.defaultMessageType = MessageType.ChatPrivate;
                return str.Substring(firstSpace + 1);
            default:
                // Any other slash word is reported back with the word quoted, and the line is
                // dropped.
                this.ApplyLocalHelpText(string.Format("'{0}' is not a legal command, message discarded!", candidate), MessageType.MsgGame);
                return null;
        }
    }

    [RPC]
    public IEnumerator RPCCommandServer(string cmd, string args, NetworkMessageInfo info) {
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Posts the help lines with half-second pauses, each tagged with the mode it describes so it
    /// takes that mode's colors.
    /// </summary>
    private IEnumerator PrintHelpText() {
        this.ApplyLocalHelpText("====== Chat help ======", MessageType.MsgGame);
        this.ApplyLocalHelpText("Commands:", MessageType.MsgGame);
        yield return new WaitForSeconds(0.5f);
        this.ApplyLocalHelpText("/help or simply ? (no space before or after): This help", MessageType.MsgGame);
        yield return new WaitForSeconds(0.5f);
        this.ApplyLocalHelpText("/cls to clear chat messages", MessageType.MsgGame);
        yield return new WaitForSeconds(0.5f);
        this.ApplyLocalHelpText("/tell <player> <msg>: Tells player msg privately", MessageType.ChatPrivate);
        this.ApplyLocalHelpText("Example: /tell Joe Hi Joe, how are you?", MessageType.ChatPrivate);
        yield return new WaitForSeconds(0.5f);
        this.ApplyLocalHelpText("/team <msg>: Sends msg to team", MessageType.ChatTeam);
        this.ApplyLocalHelpText("Example: /team This time, we'll make it!!!", MessageType.ChatTeam);
        yield return new WaitForSeconds(0.5f);
        this.ApplyLocalHelpText("/g <msg>: Sends msg to people in your game session (default)", MessageType.ChatGameGroup);
        this.ApplyLocalHelpText("Example: /g Everyone hit play, so we can start", MessageType.ChatGameGroup);
        yield return new WaitForSeconds(0.5f);
        this.ApplyLocalHelpText("/all <msg>: Sends msg to all people connected to game server", MessageType.ChatGlobal);
        this.ApplyLocalHelpText("Example: /all Any game sessions still looking for people?", MessageType.ChatGlobal);
        yield return new WaitForSeconds(0.5f);
        this.ApplyLocalHelpText("By using a chat command, you automatically enter the respective mode and don't need to enter the command again, until you have changed the mode.", MessageType.MsgGame);
    }

    [RPC]
    public void RPCServerDistributeChatMsg(int playerID, string msg, int typeInt, int receiver, NetworkMessageInfo info) {
    }

    [RPC]
    public void RPCReceiveChatMsg(string msg, int type, int playerID) {
        ChatEntry entry = new ChatEntry();
        PlayerData player = PlayerManager.Instance.GetPlayer(playerID);
        if (player == null) {
            entry.sender = "-?-";
        } else {
            entry.sender = player.PlayerName;
        }
		entry.text = msg;
        // The int is cast without range checks; values outside the enum fall through to the
        // default colors.
        entry.type = (MessageType)type;
        entry.receiveTime = Time.realtimeSinceStartup;
        if (entry.type == MessageType.ChatAdmin && !NetworkManager.Instance.IsStandaloneServer && GUISystemMessages.Instance != null) {
            GUISystemMessages.Instance.ShowGameMessage(msg);
        }
        AddEntryToList(entry);

        switch ((MessageType)type) {
            case MessageType.ChatPrivate:
            case MessageType.ChatAdmin:
                SoundManager.Instance.PlayEffect(SoundManager.Instance.chatPrivateMsgArrived);
                break;
            case MessageType.ChatTeam:
                SoundManager.Instance.PlayEffect(SoundManager.Instance.chatTeamMsgArrived);
                break;
            case MessageType.ChatGameGroup:
                SoundManager.Instance.PlayEffect(SoundManager.Instance.chatGameGroupMsgArrived);
                break;
            case MessageType.ChatGlobal:
                SoundManager.Instance.PlayEffect(SoundManager.Instance.chatGlobalMsgArrived);
                break;
        }
	}
	
	public void SendGlobalMessageFromServer(string msg) {
	}

	/// <summary>
	/// Only sent while a network session exists; the coroutine delivers it to every peer, this one
	/// included.
	/// </summary>
	public void SendNetworkMessage(string msg) {
        if (Network.isClient || Network.isServer) {
            this.StartCoroutine(this.SendReceiveSystemMsgDelayed(RPCMode.All, msg, MessageType.MsgNetwork));
        }
    }

    /// <summary>
    /// With at most one connection it waits 0.05 s first, then checks the session again, since it
    /// may have ended during the wait.
    /// </summary>
    private IEnumerator SendReceiveSystemMsgDelayed(RPCMode mode, string msg, MessageType type) {
        if (Network.connections.Length <= 1) {
            yield return new WaitForSeconds(0.05f);
        }

        if (Network.isClient || Network.isServer) {
            this.networkView.RPC("RPCReceiveSystemMsg", mode, msg, (int)type);
        }
	}

	/// <summary>
	/// Throws on a networked client. Offline, the message is shown locally as a game message
	/// through the same path RPCs use.
	/// </summary>
	public void SendGameMessage(GameGroupData gameGroup, string msg) {
        if (NetworkManager.Instance.IsNetworkActive) {
            if (!NetworkManager.Instance.IsStandaloneServer) {
                throw new ApplicationException("Cannot call SendGameMessage on clients!");
            }
        } else {
            RPCReceiveSystemMsg(msg, (int)MessageType.MsgGame);
        }
	}

    [RPC]
    public void RPCServerDistributeSystemMsg(string msg, int typeInt, int? gameGroupID) {
    }

    /// <summary>
    /// Shown locally only; nothing is sent over the network.
    /// </summary>
    public void ShowHelpLine() {
        this.RPCReceiveSystemMsg("Enter /help for all available chat commands", (int)MessageType.MsgGame);
    }

    [RPC]
    public void RPCReceiveSystemMsg(string msg, int type) {
        ChatEntry entry = new ChatEntry();
        entry.sender = "SERVER";
		entry.text = msg;
        entry.type = (MessageType)type;
        entry.receiveTime = Time.realtimeSinceStartup;

        this.AddEntryToList(entry);
        if (!NetworkManager.Instance.IsStandaloneServer && GUISystemMessages.Instance != null) {
            GUISystemMessages.Instance.ShowGameMessage(msg);
        }
        SoundManager.Instance.PlayEffect(SoundManager.Instance.chatSystemMsgArrived);
	}

    /// <summary>
    /// Adds at the end and drops the oldest once over 40, so the 41st entry removes index 0.
    /// Scrolling to the bottom keeps new lines in view.
    /// </summary>
    private void AddEntryToList(ChatEntry entry) {
        log.DebugFormat("Chat received: {0}", entry.text);
        this.entries.Add(entry);
        if (this.entries.Count > 40) {
            this.entries.RemoveAt(0);
        }
        this.scrollPosition.y = 1000000; // cheap hack to force scroll bottom
    }

	/// <summary>
	/// Local notice: stored as ChatSelf with isHelp set, so it is printed bare and colored by type.
	/// </summary>
	public void ApplyLocalHelpText(string str, MessageType type) {
		ChatEntry entry = new ChatEntry();
		entry.text = str;
		entry.type = MessageType.ChatSelf;
        entry.selfType = type;
        entry.receiveTime = Time.realtimeSinceStartup;
        entry.isHelp = true;
        AddEntryToList(entry);
	}

	/// <summary>
	/// Local echo of a sent line: type picks the wording, and toPlayer, null unless whispering,
	/// fills the "You whisper to" text.
	/// </summary>
	public void ApplyLocalChatText(string str, MessageType type, string toPlayer) {
		ChatEntry entry = new ChatEntry();
        entry.sender = toPlayer;
		entry.text = str;
		entry.type = MessageType.ChatSelf;
		entry.selfType = type;
		entry.receiveTime = Time.realtimeSinceStartup;
        AddEntryToList(entry);
	}

    public enum FadePhase {
        Start,
        Max,
        Final
    }

}
