/*
 * Draws the multiplayer section of an immediate-mode configuration panel: a login form that starts
 * a master-server host lookup, the resulting host list with connect choices, and, once networking
 * is active, one of four views picked with toggle buttons. DrawConfigurationMultiPlayer is the
 * entry point and runs on every GUI event, because each call both lays out the controls and
 * handles input for them. It dispatches to one private Draw method per view, and each of those
 * finishes with DrawStatusLineBottom. The fields keep state between calls: the selected view, the
 * typed login data, an error message set from outside through AuthenticationFailed, and a flag
 * that stops host-list notices from repeating. ShowHostList runs while NetworkManager reports a
 * host-list request, and that request ends through Connect or through StopRequestingHostList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GUIMainConfigMultiplayer : GUIMainConfigHelper {

    /// <summary>
    /// Declaration order matters. DrawConfigurationMultiPlayer compares two values of this enum to
    /// pick the slide direction of the view-change animation, so reordering the members flips those
    /// animations.
    /// </summary>
    private enum MultiplayerView {
        GameGroups,
        Teams,
        TeamStats,
        PlayerStats
    }

    /// <summary>
    /// The selected tab survives between GUI events. When the process is a standalone server,
    /// DrawConfigurationMultiPlayer overwrites it with GameGroups.
    /// </summary>
    private MultiplayerView currentView = MultiplayerView.Teams;
    /// <summary>
    /// Bound to the "Remember login data?" toggle. It is only read when Login is pressed, to decide
    /// whether Persistence.StoreCredentials runs.
    /// </summary>
    private bool storeLoginData;
    private string userName = string.Empty;
    private string userDataTM = string.Empty;
    /// <summary>
    /// Null means no error to show. AuthenticationFailed sets it, and each Login press clears it.
    /// While it is set, it replaces the registration hints under the login form.
    /// </summary>
    private string authenticationErrorMsg = null;
    /// <summary>
    /// Makes sure the "server not found" and "select server" notices and their fade-in animation
    /// fire once rather than on every GUI event. ShowHostList sets it, and it is reset only while
    /// polling with zero hosts.
    /// </summary>
    private bool serverNotFoundShown = false;


    #region accessors

    /// <summary>
    /// Exposes the user name field so other code can read or preset what the login form shows. The
    /// form writes it back on every GUI event.
    /// </summary>
    public string UserName {
        get {
            return userName;
        }
        set {
            userName = value;
        }
    }

    /// <summary>
    /// Same pattern as UserName, for the masked password text the login form edits.
    /// </summary>
    public string UserDataTM {
        get {
            return userDataTM;
        }
        set {
            userDataTM = value;
        }
    }

    #endregion

    #region methods

    /// <summary>
    /// Called on every GUI event, so the Begin/End layout calls below must pair up identically on
    /// every pass. The login block shows only on a process that is neither a connected client nor a
    /// standalone server. The view toggles show only on a connected client. The host list shows
    /// while a lookup is running, and the selected view is drawn while the network is active.
    /// </summary>
    public void DrawConfigurationMultiPlayer(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        if (!NetworkManager.Instance.IsStandaloneServer) {
            GUILayout.Label("Configuration for Multiplayer", guiTitleStyle);
        }
        // Created outside the login block because the Login button can be drawn in either the
        // credential branch or the browser branch.
        GUILayoutOption uLoginWidth = GUILayout.Width(120);
        if (!Network.isClient && !NetworkManager.Instance.IsStandaloneServer) {
	    	GUILayout.BeginVertical();
            // Credential fields are drawn everywhere except web player or widget builds. The OSX
            // dashboard player counts as an exception and still gets the fields.
            if (!QualityManager.IsWebPlayerOrWidget || Application.platform == RuntimePlatform.OSXDashboardPlayer) {
                GUIContent c1 = new GUIContent("User Name: ");
                GUIContent c2 = new GUIContent("Password: ");
                GUIContent c3 = new GUIContent("THISisACOOLname");    // could be any other user name! But that is the longest
                Vector2 vLabel1 = GUI.skin.label.CalcSize(c1);
                Vector2 vLabel2 = GUI.skin.label.CalcSize(c2);
                Vector2 vTextBox = GUI.skin.textField.CalcSize(c3);
                // Both rows use the wider of the two label widths, so the user name and password
                // text fields start at the same x position.
                GUILayoutOption uLabelWidth = GUILayout.Width(Mathf.Max(vLabel1.x, vLabel2.x));
                GUILayoutOption uTextBoxWidth = GUILayout.Width(vTextBox.x);

	    	    GUILayout.BeginHorizontal();
		        GUILayout.Label("User Name: ", uLabelWidth);
		        GUILayout.Space(Layout.sidePadding);
                userName = GUILayout.TextField(userName, uTextBoxWidth);
    		    GUILayout.Space(2 * Layout.sidePadding);
		        storeLoginData = GUILayout.Toggle(storeLoginData, "Remember login data?");
            	GUILayout.EndHorizontal();
            	// This horizontal group, or the one opened in the else branch, stays open on
            	// purpose. The Login button joins the same row, and the EndHorizontal after the
            	// button closes whichever group was opened.
            	GUILayout.BeginHorizontal();
    		    GUILayout.Label("Password: ", uLabelWidth);
    		    GUILayout.Space(Layout.sidePadding);
                // Edits go through PasswordField, so the typed characters are masked on screen
                // while userDataTM keeps the real text.
                userDataTM = PasswordField(userDataTM, "*", uTextBoxWidth);
                GUILayout.Space(2 * Layout.sidePadding);
            }
            else {  // don't show login data in browser
                GUILayout.Space(5.0f);
                GUILayout.BeginHorizontal();
            }
            if (!NetworkManager.Instance.IsStandaloneServer) {
	    	    // Login fires either from the button or from Ctrl+L. The key check uses
	    	    // GetKeyDown, so holding the keys does not repeat the action within the same
	    	    // press.
	    	    if (GUILayout.Button("[L]ogin", uLoginWidth) || (RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("l"))) {
                    // A press is ignored while a lookup is already running, so repeated presses
                    // cannot start a second GetHostList coroutine.
                    if (!NetworkManager.Instance.IsRequestingHostList) {
                        GUISystemMessages.Instance.ShowGameMessage("Trying to establish connection to game server...");
                        // Order matters here. The old error is cleared and the credentials are
                        // handed to PlayerManager before the host-list coroutine starts. That way,
                        // a failure reported later through AuthenticationFailed is not wiped by
                        // this press.
                        ClearAuthenticationError();
                        PlayerManager.Instance.StoreAuthenticationData(userName, userDataTM);
                        StartCoroutine(NetworkManager.Instance.GetHostList());
                        AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.FadeOut);
                        // Credentials are persisted only after the request has started, and only
                        // when the remember toggle is on.
                        if (storeLoginData) {
                            Persistence.StoreCredentials();
                        }
                    }
                }
            }
            GUILayout.EndHorizontal();
            GUILayout.Space(5.0f);
            GUIStyle loginNote = new GUIStyle(GUI.skin.label);
            loginNote.wordWrap = true;
            // An authentication error takes priority over the registration hints. The hints appear
            // only under the same platform test that shows the credential fields.
            if (authenticationErrorMsg != null) {
                GUILayout.Label(authenticationErrorMsg, loginNote);
            }
            else if (!QualityManager.IsWebPlayerOrWidget || Application.platform == RuntimePlatform.OSXDashboardPlayer) {
                GUILayout.Label("Please use the login data you have registered with at "
                                + WebAccess.Instance.LinkBaseURL + "! If you haven't joined there, yet - you should "
                                + "do that now. Registration is free!", loginNote);
                GUILayout.Space(5.0f);
                GUILayout.Label("Only use clients downloaded directly from http://"
                                + WebAccess.Instance.LinkBaseURL + " - otherwise you cannot be sure that "
                                + " you are not dealing with a hacked client that sends your password to people you "
                                + " wouldn't want to know your password!", loginNote);
            }
		    GUILayout.EndVertical();
        }

        if (Network.isClient) {              // show these buttons only if client
            GUILayout.BeginHorizontal();
            // Each toggle reads currentView after any earlier toggle in this pass may have changed
            // it. Clicking an unselected tab therefore moves the selection. Clicking the selected
            // tab turns that toggle off, but nothing is assigned, so the view stays the same.
            MultiplayerView oldView = currentView;
            if (GUILayout.Toggle(currentView == MultiplayerView.GameGroups, "Game Groups")) {
                currentView = MultiplayerView.GameGroups;
            }
            GUILayout.Space(5.0f);
            if (GUILayout.Toggle(currentView == MultiplayerView.Teams, "Teams")) {
                currentView = MultiplayerView.Teams;
            }
            GUILayout.Space(5.0f);
            if (GUILayout.Toggle(currentView == MultiplayerView.TeamStats, "Team Stats")) {
                currentView = MultiplayerView.TeamStats;
            }
            GUILayout.Space(5.0f);
            if (GUILayout.Toggle(currentView == MultiplayerView.PlayerStats, "Player Stats")) {
                currentView = MultiplayerView.PlayerStats;
            }
            // The animation direction follows enum order. Going from Teams (1) to PlayerStats (3)
            // gives 1 < 3, so RotateFadeRight plays. Going back gives RotateFadeLeft.
            if (oldView != currentView) {
                AnimEffectBox.AEBInstance.StartAnimation(oldView < currentView ? AnimEffectBox.AnimType.RotateFadeRight : AnimEffectBox.AnimType.RotateFadeLeft);
            }
            GUILayout.EndHorizontal();
        }

        if (NetworkManager.Instance.IsRequestingHostList) {
            ShowHostList();
        }

        if (NetworkManager.Instance.IsNetworkActive) {
            // A standalone server never shows the tab toggles, so it always gets the game group
            // list.
            if (NetworkManager.Instance.IsStandaloneServer) {
                currentView = MultiplayerView.GameGroups;
            }
            switch (currentView) {
            case MultiplayerView.GameGroups:
                DrawGameGroupConfiguration(guiTitleStyle, currentGameGroup);
                break;
            case MultiplayerView.Teams:
                DrawTeamConfiguration(guiTitleStyle, currentGameGroup);
                break;
            case MultiplayerView.TeamStats:
                DrawTeamStatsViewer(guiTitleStyle, currentGameGroup);
                break;
            case MultiplayerView.PlayerStats:
                DrawPlayerStatsViewer(guiTitleStyle, currentGameGroup);
                break;
            }
        }
    }

    public void ClearAuthenticationError() {
        authenticationErrorMsg = null;
    }

    public void AuthenticationFailed(string errorMsg) {
        authenticationErrorMsg = errorMsg;
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////////////////
    //                                                                                                             //
    // PasswordField()                                                                                             //
    //                                                                                                             //
    // This function behaves much like GUILayout.TextField(), with the exception that                             //
    // it un-prints the typed characters and instead prints a trivial character                                    //
    // (ie. "*"), so that its user can better hide input.                                                          //
    // Usage: Identical to GUILayout.TextField().                                                                  //
    //                                                                                                             //
    // SEE ALSO:                                                                                                   //
    // http://forum.unity3d.com/viewtopic.php?p=218863#218863                                                      //
    //                                                                                                             //
    /////////////////////////////////////////////////////////////////////////////////////////////////////////////////
    public static string PasswordField(string password, string maskChar, params GUILayoutOption[] layoutOptions) {
        // Immediate-mode trick. On Repaint and MouseDown the text field receives a string of
        // maskChar repeated once per password character, so "abc" with "*" is drawn as "***". On
        // every other event, such as a key press, it receives the real text. Edits therefore apply
        // to the real string: typing "d" turns "abc" into "abcd", and the next repaint shows
        // "****".
        string outputText = string.Empty;

        if (Event.current.type == EventType.Repaint || Event.current.type == EventType.MouseDown) {
            for (int i = 0; i < password.Length; i++) {
                outputText += maskChar;
            }
        }
        else {
            outputText = password;
        }

        // GUI.changed is cleared right before the field so that it reflects only this text field's
        // edit. Only then is the field's output taken as the new password. Otherwise the input is
        // returned unchanged, which keeps the mask string from ever replacing the real text.
        GUI.changed = false;

        outputText = GUILayout.TextField(outputText, layoutOptions);

        if (GUI.changed) {
            password = outputText;
        }

        return password;
    }

    /// <summary>
    /// Shows one row per game group: name, team count, player count, optional uptime and rounds,
    /// arena, and status. Other groups get a Join button. The current group's name can be edited,
    /// except on a standalone server. A button to create a new group appears only when every listed
    /// group is above the minimum player count.
    /// </summary>
    private void DrawGameGroupConfiguration(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        int teamNum = 0;
        GUILayout.Label("Game Groups", guiTitleStyle);
        // Column widths come from measuring sample strings in the current skin, so they follow
        // font changes. The sample texts themselves are never drawn.
        GUIContent c1 = new GUIContent("Game Group Name!!");
        Vector2 vText1 = GUI.skin.textField.CalcSize(c1);
        GUILayoutOption maxTextWidth = GUILayout.Width(vText1.x);
        GUILayoutOption maxTextHeight = GUILayout.Height(vText1.y);
        GUIContent c2 = new GUIContent("Create new Game Group");
        Vector2 vButton = GUI.skin.button.CalcSize(c2);
        GUILayoutOption buttonWidth = GUILayout.Width(vButton.x);
        Vector2 vText2 = GUI.skin.label.CalcSize(new GUIContent("UpTime1"));
        GUILayoutOption maxNumWidth = GUILayout.Width(vText2.x);
        GUILayout.BeginHorizontal();
        GUILayout.Label(string.Empty, maxTextWidth);
        GUILayout.Label("Teams", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("Players", CenterAlignedLabel, maxNumWidth);
        // The UpTime and Rounds columns are dropped on narrow panels. The header and the rows use
        // the same width test, so the columns stay aligned.
        if (Layout.ConfigurationBoxWidth > Layout.smallConfigBoxWidth) {
            GUILayout.Label("UpTime", CenterAlignedLabel, maxNumWidth);
            GUILayout.Label("Rounds", CenterAlignedLabel, maxNumWidth);
        }
        GUILayout.Label("Arena", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("Status", CenterAlignedLabel, maxNumWidth);
        GUILayout.EndHorizontal();
        GameGroupData.UpdateEnum ge = GameManager.Instance.GetEnumerator();
        Layout.ScrollPositionStats = GUILayout.BeginScrollView(Layout.ScrollPositionStats);
        // Tracks the smallest player count across all groups. With groups of 3 and 5 players and
        // MinPlayersPerGameGroup at 2, the minimum is 3, and 3 > 2 shows the create button. With
        // no groups at all, the value stays at its starting 20.
        int minPlayerCount = 20;
        while (ge.MoveNext()) {
            GUILayout.BeginHorizontal();
            GameGroupData g = ge.Current;
            bool isCurrentGameGroup = g.Equals(GameManager.Instance.CurrentGameGroup);
            if (isCurrentGameGroup && !NetworkManager.Instance.IsStandaloneServer) {
                // The text field's return value is passed to RenameGameGroup on every GUI event,
                // including passes where nothing was typed.
                g.RenameGameGroup(GUILayout.TextField(g.GameGroupName, maxTextWidth));
            }
            else {
                GUILayout.Label(g.GameGroupName, maxTextWidth, maxTextHeight);
            }
            GUILayout.Label(g.TeamCount.ToString(), RightAlignedLabel, maxNumWidth);
            GUILayout.Label(g.Players.Count.ToString(), RightAlignedLabel, maxNumWidth);
            if (Layout.ConfigurationBoxWidth > Layout.smallConfigBoxWidth) {
                GUILayout.Label(RenraVelUnityUtils.FormatFloatTime(g.TimeOfGameGroup), RightAlignedLabel, maxNumWidth);
                GUILayout.Label(g.RoundCount.ToString(), RightAlignedLabel, maxNumWidth);
            }
            GUILayout.Label(g.CurrentLevel.shortName, RightAlignedLabel, maxNumWidth);
            GUILayout.Label(g.Level.IsPlaying ? "Playing" : "Idle", RightAlignedLabel, maxNumWidth);
            GUILayout.Space(5);
            // Joining updates both the group object and GameManager.CurrentGameGroup. From the
            // next GUI event on, the row's Join button disappears and its name becomes editable.
            if (!GameManager.Instance.CurrentGameGroup.Equals(g)) {
                if (GUILayout.Button("Join", maxNumWidth)) {
                    g.JoinGameGroup();
                    GameManager.Instance.CurrentGameGroup = g;
                    AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
                }
            }
            GUILayout.EndHorizontal();
            minPlayerCount = Mathf.Min(minPlayerCount, g.Players.Count);
            teamNum++;
        }
        if (minPlayerCount > NetworkManager.Instance.MinPlayersPerGameGroup) {
            GUILayout.Space(5);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button(c2, buttonWidth)) {
                // The new group is named after the local player, for example "Ann's Game". It is
                // created with the local player's UniqueID.
                string newName = string.Format("{0}'s Game", GameManager.Instance.PlayerSelfData.PlayerName);
                GameManager.Instance.CreateGameGroup(
                    GameManager.Instance.PlayerSelfData.UniqueID, newName, false);
                AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        GUILayout.FlexibleSpace();
        DrawStatusLineBottom(currentGameGroup);
    }

    /// <summary>
    /// Lays out the current group's teams side by side, one vertical column per team, holding the
    /// team name, a delete button where allowed, member rows, and Join/Leave buttons. A "+" button
    /// after the columns adds a team. Team membership changes are only offered while the level is
    /// not playing.
    /// </summary>
    private void DrawTeamConfiguration(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        int teamNum = 0;
        string title = string.Format("Teams in {0} ({1})", currentGameGroup.GameGroupName, currentGameGroup.CurrentLevel.fullName);
        GUILayout.Label(title, guiTitleStyle);
        GUILayout.BeginHorizontal();
        GUILayoutOption buttonWidth = GUILayout.Width(Layout.addTeamButtonWidth);
        GUIContent c1 = new GUIContent("Mr. Coolio");    // could be any other user name! But that is the longest
        Vector2 vtf = GUI.skin.textField.CalcSize(c1);
        // Width for a team name is a quarter of the panel, after removing the side margins, four
        // add-team button widths and their left/right margins, so that four team columns fit.
        // Example: box 800, sideMargin 10, button 30, margins 4 and 4 gives (800 - 20 - 120 - 16 -
        // 16) / 4 = 157. The result is then clamped between the measured sample width and
        // maxTeamNameWidth.
        float maxsize = 0.25f * (Layout.ConfigurationBoxWidth - 2 * Layout.sideMargin - 4 * Layout.addTeamButtonWidth
                                 - 4 * GUI.skin.button.margin.left - 4 * GUI.skin.button.margin.right);
        GUILayoutOption maxTextWidth = GUILayout.Width(Mathf.Min(Layout.maxTeamNameWidth, Mathf.Max(vtf.x, maxsize)));
        GUILayoutOption maxTextHeight = GUILayout.Height(vtf.y);

        foreach (TeamData t in GameManager.Instance.CurrentGameGroup.TeamsCopy) {
            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();
            // A team counts as editable here when its first member exists and is user controlled.
            // Only those team names get a text field. All other teams show a plain label.
            bool isDefaultTeam = t.TeamMembers.Count > 0 && t.TeamMembers[0] != null && t.TeamMembers[0].IsUserControlled;
            if (isDefaultTeam) {
                currentGameGroup.RenameTeam(t, GUILayout.TextField(t.TeamName, maxTextWidth));
            }
            else {
                GUILayout.Label(t.TeamName, maxTextWidth, maxTextHeight);
            }
            // After both tests: a server can delete any team. A client can delete only an empty
            // team, because an empty team is never a default team.
            if (!isDefaultTeam || Network.isServer) {
                if (t.TeamMembers.Count == 0 || Network.isServer) {
                    if (GUILayout.Button("-", buttonWidth)) {
                        currentGameGroup.DeleteTeam(t);
                        AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
                    }
                }
            }
            GUILayout.EndHorizontal();
            bool isInTeam = false;
            foreach (PlayerData p in t.TeamMembers) {
                GUILayout.BeginHorizontal();
                if (p == GameManager.Instance.PlayerSelfData) {
                    GUIStyle ownNameStyle = new GUIStyle(GUI.skin.label);
                    ownNameStyle.normal.textColor = p.WallColor;
                    GUILayout.Label(p.PlayerName, ownNameStyle, maxTextWidth);
                }
                else {
                    GUILayout.Label(p.PlayerName, maxTextWidth);
                }
                // The marker on the color button stays blank until the player is ready. It then
                // shows "F" if the player also asked for force-play, otherwise "P".
                string rString = " ";
                if (p.IsReadyToPlay) {
                    rString = p.WantsForcePlay ? "F" : "P";
                }
                Layout.DrawColorButton(p, p.WallColor, 20.0f, rString);
                // Accumulated across the member loop, so the Join/Leave choice below is known only
                // after all members are drawn.
                isInTeam |= p.Equals(GameManager.Instance.PlayerSelfData);
                GUILayout.EndHorizontal();
            }
            if (!currentGameGroup.Level.IsPlaying) {
                PlayerData playerTM = GameManager.Instance.PlayerSelfData;
                if (isInTeam) {
                    if (GUILayout.Button("Leave", maxTextWidth)) {
                        // Leaving is done by joining a null team.
                        currentGameGroup.JoinTeam(null, playerTM);
                        AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
                    }
                }
                else {
                    // Join is hidden once a team has 5 members. A player already in this team sees
                    // Leave instead.
                    if (t.TeamMembers.Count < 5) {
                        if (GUILayout.Button("Join", maxTextWidth)) {
                            currentGameGroup.JoinTeam(t, playerTM);
                            AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
                        }
                    }
                }
            }
	        GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
            teamNum++;
        }
 	    if (!currentGameGroup.Level.IsPlaying) {
            // No more than 4 teams can be added, matching the four-column width computed above.
            // The default name numbers the team by its position, so with 2 teams the new one is
            // "Ann's Team 3".
            if (teamNum < 4) {
                if (GUILayout.Button("+", buttonWidth)) {
                    string newName = string.Format("{0}'s Team {1}", GameManager.Instance.PlayerSelfData.PlayerName, teamNum + 1);
                    currentGameGroup.CreateTeam(newName);
                    AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
                }
            }
            // The hint is drawn only on Blink phases, so it flashes, and only while the group has
            // no teams.
            if (teamNum == 0 && Layout.Blink) {
                GUIStyle buttonBlink = new GUIStyle(GUI.skin.label);
                buttonBlink.normal.textColor = GUI.skin.FindStyle("guititle").normal.textColor;
                GUILayout.Label("Click + to create first team!", buttonBlink);
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(10);
        GUILayout.FlexibleSpace();
        DrawStatusLineBottom(currentGameGroup);
    }

    /// <summary>
    /// Prints a hint about what the local player should do next, followed by a player-count
    /// summary. The standalone server skips both. The state is checked in this order: a running
    /// session, then a wait for players (the local player is ready or the server is waiting), then
    /// the idle reasons why no session can start.
    /// </summary>
    private void DrawStatusLineBottom(GameGroupData currentGameGroup) {
        if (NetworkManager.Instance.IsStandaloneServer) {
            return;
        }

        GUIStyle ss = new GUIStyle(GUI.skin.label);
        ss.wordWrap = true;
        ss.normal.textColor = GUI.skin.FindStyle("guititle").normal.textColor;
        if (currentGameGroup.Level.IsPlaying) {
            if (Layout.Blink) {
                GUILayout.Label("Game group is currently in a session. Please wait a few moments to join a team in "
                        + "this game group - or join another game group...", ss);
            }
            GUILayout.Label(string.Format("Active teams: {0}, Players riding: {1}, Time played: {2}s",
                        currentGameGroup.TeamsWithPlayers,
                        currentGameGroup.TotalPlayerCount,
                        Mathf.RoundToInt(currentGameGroup.TimePlaying)));
        }
        else if (GameManager.Instance.PlayerSelfData.IsReadyToPlay || currentGameGroup.Level.IsServerWaitingForPlayers) {
            // The wait time selects the message. With maxWaitTimeForPlayers 30 and rt 12, the
            // countdown shows 18 remaining. Once rt reaches 30 or more, the force-play
            // instructions replace it. When rt is not positive, no wait is running and a plain
            // prompt is shown.
            float rt = currentGameGroup.TimeWaitingForPlayers;
            if (rt > 0.0f) {
                if (rt < currentGameGroup.maxWaitTimeForPlayers) {
                    float ft = currentGameGroup.maxWaitTimeForPlayers - rt;
                    if (Layout.Blink) {
                        GUILayout.Label("Time until force-play becomes available: " + RenraVelUnityUtils.FormatFloatTime(ft), ss);
                    }
                }
                else {
                    if (Layout.Blink) {
                        GUILayout.Label("Hit Force-[P]lay to start game without waiting for others!", ss);
                    }
                    // Unlike the blinking line above, these explanation lines use the default
                    // label style and are shown on every pass.
                    GUILayout.Label("When " + currentGameGroup.minPlayersForForcePlay
                                    + " people have hit Force-[P]lay, game starts immediately!");
                    GUILayout.Label("Who has not hit play until then will be removed from their team.");
                    GUILayout.Label("... but can re-join after the session is finished...");
                }
            }
            else {
                if (Layout.Blink) {
                    if (GameManager.Instance.PlayerSelfData.IsReadyToPlay) {
                        GUILayout.Label("Waiting for other players to hit [P]lay...", ss);
                    }
                    else if (GameManager.Instance.PlayerSelfData.IsInTeam) {
                        GUILayout.Label("Please hit [P]lay to start Multiplayer Game!", ss);
                    }
                    else {
                        GUILayout.Label("Can you join a team? If so, do now to participate in next session!", ss);
                    }
                }
            }
        }
        else {
            if (Layout.Blink) {
                if (!GameManager.Instance.PlayerSelfData.IsInTeam) {
                    if (currentGameGroup.TeamCount > 0) {
                        GUILayout.Label("You need to join a team to play in multiplayer mode!", ss);
                    }
                    else {
                        GUILayout.Label("You're the first player in this game group - please click on the (+)-Button "
                                        + "to create the first team!", ss);
                    }
                }
                else if (!NetworkManager.Instance.IsServerWithTestMode 
                        && NetworkManager.Instance.HasConnected
                    ) {
                    if (currentGameGroup.TeamCount < 2) {
                        if (currentGameGroup.Players.Count > 1) {
                            GUILayout.Label("There must be at least 2 teams for a multiplayer session! Click on the "
                                            + "(+)-Button to create new team!", ss);
                        }
                        else {
                            GUILayout.Label("You need two teams - wait for other players or invite some friends to "
                                            + "play with you!", ss);
                        }
                    }
                    else if (currentGameGroup.TeamsWithPlayersGeneral < 2) {
                        GUILayout.Label("Each team must have at least one player - wait for other players or "
                                        + "invite some friends to play with you!", ss);
                    }
                }
            }
        }
        // The summary is skipped entirely when PlayerManager lists no players.
        if (PlayerManager.Instance.Players.Count > 0) {
            string mp = string.Format("Players [Online: {0} | Game group: {1} | In Teams: {2}]",
                                      PlayerManager.Instance.PlayerCount, currentGameGroup.Players.Count, currentGameGroup.PlayersInTeams.Count);
            GUILayout.Label(mp);
            string notStr = string.Empty;
            // Builds a list of the names with IsInTeam false, each followed by ", ", then trims
            // the last separator. For example, "Ann, Bo, " becomes "Not in teams: Ann, Bo".
            if ((currentGameGroup.Players.Count - currentGameGroup.PlayersInTeams.Count) > 0) {
                foreach (PlayerData p in currentGameGroup.Players) {
                    if (!p.IsInTeam) {
                        notStr += p.PlayerName + ", ";
                    }
                }
                if (notStr.Length > 2) {
                    notStr = "Not in teams: " + notStr.Substring(0, notStr.Length - 2);
                }
                else {
                    notStr = string.Format("ERROR: currentGameGroup.Players.Count = {0} - currentGameGroup.PlayersInTeams.Count = {1} > 0", currentGameGroup.Players.Count, currentGameGroup.PlayersInTeams.Count);
                }
            }
            // An empty string at this point means the count difference was zero or less. That case
            // is reported as everyone being in a team.
            if (notStr.Equals(string.Empty)) {
                notStr = "All players of this game group are in teams - so play!!! ;-)";
            }
            GUIStyle playersNotInTeams = new GUIStyle(GUI.skin.label);
            playersNotInTeams.wordWrap = true;
            GUILayout.Label(notStr, playersNotInTeams);
        }
        GUILayout.Space(10);
    }

    /// <summary>
    /// Shows one row per team of the current game group with member count and its Stats values.
    /// Times are rounded to whole seconds. The local player's team name is drawn in that player's
    /// wall color.
    /// </summary>
    private void DrawTeamStatsViewer(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        Vector2 vtf = GUI.skin.label.CalcSize(new GUIContent("Mr. Coolio"));    // could be any other user name! But that is the longest

        GUILayoutOption maxNameWidth = GUILayout.Width(vtf.x);

        // The longest header text serves as the sample, so every numeric column is at least as
        // wide as "NoRespect".
        vtf = GUI.skin.label.CalcSize(new GUIContent("NoRespect"));

        GUILayoutOption maxNumWidth = GUILayout.Width(vtf.x);

        string title = string.Format("Teams Stats of {0}", currentGameGroup.GameGroupName);
        GUILayout.Label(title, guiTitleStyle);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Team", maxNameWidth);
        GUILayout.Label("Players", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("Sessions", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("LvlTime", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("PlayTime", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("Wins", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("Tie Count", CenterAlignedLabel, maxNumWidth);
        GUILayout.EndHorizontal();
        Layout.ScrollPositionStats = GUILayout.BeginScrollView(Layout.ScrollPositionStats);
        // Enumerates the game group object itself to get its teams, inside the shared scroll
        // position that the other list views also use.
        foreach (TeamData t in GameManager.Instance.CurrentGameGroup) {
            GUILayout.BeginHorizontal();
            if (t.TeamMembers.Contains(GameManager.Instance.PlayerSelfData)) {
                GUIStyle ownNameStyle = new GUIStyle(GUI.skin.label);
                ownNameStyle.normal.textColor = GameManager.Instance.PlayerSelfData.WallColor;
                GUILayout.Label(t.TeamName, ownNameStyle, maxNameWidth);
            }
            else {
                GUILayout.Label(t.TeamName, maxNameWidth);
            }
            GUILayout.Label(t.TeamMembers.Count.ToString(), RightAlignedLabel, maxNumWidth);
            GUILayout.Label(t.Stats.SessionCount.ToString(), RightAlignedLabel, maxNumWidth);
            GUILayout.Label(Mathf.RoundToInt(t.Stats.LevelTime) + "s", RightAlignedLabel, maxNumWidth);
            GUILayout.Label(Mathf.RoundToInt(t.Stats.PlayTime) + "s", RightAlignedLabel, maxNumWidth);
            GUILayout.Label(t.Stats.Wins.ToString(), RightAlignedLabel, maxNumWidth);
            GUILayout.Label(t.Stats.TieCount.ToString(), RightAlignedLabel, maxNumWidth);
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        GUILayout.Space(10);
        GUILayout.FlexibleSpace();
        DrawStatusLineBottom(currentGameGroup);
    }

    /// <summary>
    /// Shows one row per player of the current game group. Every number is colored with that
    /// player's wall color, and columns drop out as the panel narrows.
    /// </summary>
    private void DrawPlayerStatsViewer(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        Vector2 vtf = GUI.skin.label.CalcSize(new GUIContent("Mr. Coolio"));    // could be any other user name! But that is the longest

        GUILayoutOption maxNameWidth = GUILayout.Width(vtf.x);

        vtf = GUI.skin.label.CalcSize(new GUIContent("NoRespect"));

        GUILayoutOption maxNumWidth = GUILayout.Width(vtf.x);

        string title = string.Format("Player Stats of {0}", currentGameGroup.GameGroupName);
        GUILayout.Label(title, guiTitleStyle);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Player", maxNameWidth);
        GUILayout.Label("Sessions", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("LvlTime", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("PlayTime", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("Wins", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("Victims", CenterAlignedLabel, maxNumWidth);
        GUILayout.Label("Kamikaze", CenterAlignedLabel, maxNumWidth);
        // Extra columns appear at two widths. Above the small width, ShotSelf and NoRespect are
        // added. Above the medium width, OwnWall also appears between them. The row code repeats
        // the same tests so the values line up under the headers.
        if (Layout.ConfigurationBoxWidth > Layout.smallConfigBoxWidth) {
            GUILayout.Label("ShotSelf", CenterAlignedLabel, maxNumWidth);
            if (Layout.ConfigurationBoxWidth > Layout.mediumConfigBoxWidth) {
                GUILayout.Label("OwnWall", CenterAlignedLabel, maxNumWidth);
            }
            GUILayout.Label("NoRespect", CenterAlignedLabel, maxNumWidth);
        }
        GUILayout.EndHorizontal();
        // One style object is reused for all rows. Its text color is set again before each row, so
        // each number takes the color of its player.
        GUIStyle rightAlignedNumber = new GUIStyle(RightAlignedLabel);
        Layout.ScrollPositionStats = GUILayout.BeginScrollView(Layout.ScrollPositionStats);
        foreach (PlayerData p in GameManager.Instance.CurrentGameGroup.Players) {
            rightAlignedNumber.normal.textColor = p.WallColor;
            GUILayout.BeginHorizontal();
            if (p == GameManager.Instance.PlayerSelfData) {
                GUIStyle ownNameStyle = new GUIStyle(GUI.skin.label);
                ownNameStyle.normal.textColor = p.WallColor;
                GUILayout.Label(p.PlayerName, ownNameStyle, maxNameWidth);
            }
            else {
                GUILayout.Label(p.PlayerName, maxNameWidth);
            }
            GUILayout.Label(p.Stats.SessionCount.ToString(), rightAlignedNumber, maxNumWidth);
            GUILayout.Label(Mathf.RoundToInt(p.Stats.LevelTime) + "s", rightAlignedNumber, maxNumWidth);
            GUILayout.Label(Mathf.RoundToInt(p.Stats.PlayTime) + "s", rightAlignedNumber, maxNumWidth);
            GUILayout.Label(p.Stats.Wins.ToString(), rightAlignedNumber, maxNumWidth);
            GUILayout.Label(p.Stats.WallVictims.ToString(), rightAlignedNumber, maxNumWidth);
            GUILayout.Label(p.Stats.KamikazeCrashs.ToString(), rightAlignedNumber, maxNumWidth);
            if (Layout.ConfigurationBoxWidth > Layout.smallConfigBoxWidth) {
                GUILayout.Label(p.Stats.ShotSelf.ToString(), rightAlignedNumber, maxNumWidth);
                if (Layout.ConfigurationBoxWidth > Layout.mediumConfigBoxWidth) {
                    // The OwnWall column shows the SuicideCount stat.
                    GUILayout.Label(p.Stats.SuicideCount.ToString(), rightAlignedNumber, maxNumWidth);
                }
                GUILayout.Label(p.Stats.NoRespectCrashs.ToString(), rightAlignedNumber, maxNumWidth);
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        GUILayout.Space(10);
        GUILayout.FlexibleSpace();
        DrawStatusLineBottom(currentGameGroup);
    }

    /// <summary>
    /// Runs every GUI event while a lookup is in progress and acts on the number of hosts the
    /// master server has returned so far. Zero hosts shows polling or, after the timeout, a retry
    /// notice. Exactly one host connects automatically when its comment matches this build's
    /// mpGameComment. Several hosts are listed, and the matching ones get Connect buttons.
    /// </summary>
    public void ShowHostList() {
        HostData[] hostData = MasterServer.PollHostList();
        if (hostData.Length == 0) {
            if (!NetworkManager.Instance.IsPollingTimedOut) {
                GUILayout.Label("Polling...");
                serverNotFoundShown = false;
            }
            else {
                GUILayout.Label("Server not found - please retry!");
                // The notice, animation and stop request happen once per timeout. The flag stays
                // set, so later passes only redraw the label.
                if (!serverNotFoundShown) {
                    AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.FadeIn);
                    GUISystemMessages.Instance.ShowGameMessage("Server not found - please try again later!");
                    serverNotFoundShown = true;
                    // The request flag is cleared only at the end of the frame, so this frame's
                    // remaining GUI events still take the same ShowHostList path as its layout
                    // pass.
                    StartCoroutine(StopRequestingHostList());
                }
            }
        } else if (hostData.Length == 1) {
            string ws = NetworkManager.Instance.mpGameComment;
            string fs = hostData[0].comment;
            // A single host is used only if its comment exactly equals this build's comment.
            // Otherwise both values are shown and no connection is attempted.
            if (fs.Equals(ws)) {
                Connect(hostData[0]);
            }
            else {
                string txt = string.Format("Server currently running is for version {0}, this build is for {1}!", fs, ws);
                GUILayout.Label(txt);
                txt = string.Format("Please get version {0} of Traces of Illumination to play!", fs);
                GUILayout.Label(txt);
            }
        } else {
            // Shares the once-only flag with the timeout notice, so only the first of the two
            // notices fires until zero-host polling resets it.
            if (!serverNotFoundShown) {
                AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.FadeIn);
                GUISystemMessages.Instance.ShowGameMessage("Automatic server detection failed. Please select server to connect to...");
                serverNotFoundShown = true;
            }
            string ws = NetworkManager.Instance.mpGameComment;
            foreach (HostData hd in hostData) {
                string fs = hd.comment;
                string hdName = hd.gameName + " " + hd.connectedPlayers + " / " + hd.playerLimit;
                // Hosts whose comment differs from this build's are listed as text only, with no
                // Connect button.
                if (!fs.Equals(ws)) {
                    string txt = string.Format("{0} - is for {1}, but this build is for {2}!", hdName, fs, ws);
                    GUILayout.Label(txt);
                }
                else {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(hdName);
                    GUILayout.Space(5.0f);
                    GUILayout.Label(hd.comment);
                    GUILayout.Space(5.0f);
                    GUILayout.FlexibleSpace();
                    // With NAT filtering on, only hosts that report useNat can be connected to.
                    // The rest show "NAT disabled".
                    if (!NetworkManager.Instance.FilterNATHosts || hd.useNat) {
                        if (GUILayout.Button("Connect")) {
                            Connect(hd);
                            AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
                        }
                    }
                    else {
                        GUILayout.Label("NAT disabled");
                    }
                    GUILayout.EndHorizontal();
                }
            }
        }
    }

    /// <summary>
    /// Waits for the end of the current frame before ending the host-list request, so ShowHostList
    /// stops being drawn from the next frame on.
    /// </summary>
    private IEnumerator StopRequestingHostList() {
        yield return new WaitForEndOfFrame();
        NetworkManager.Instance.IsRequestingHostList = false;
    }

    /// <summary>
    /// Ending the request right after Network.Connect means the next GUI pass skips ShowHostList.
    /// In the single-host case, that stops Connect from running again on every pass.
    /// </summary>
    private void Connect(HostData hostData) {
        Network.Connect(hostData);
        NetworkManager.Instance.IsRequestingHostList = false;
    }

    #endregion

}
