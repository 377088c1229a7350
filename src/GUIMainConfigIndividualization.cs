/*
 * Provides default player names and wall colours and draws the name and colour editor for the
 * local player. DrawIndividualization edits the player's data in place. It strips disallowed
 * characters from a changed name and stores it, and it rejects wall colours that are too dark. In
 * update mode it sends Store or Cancel by network RPC or by web request. Which controls appear
 * depends on Persistence.UpdatePlayerData and the security level. The configuration-type control
 * is drawn at the top when the network is active and at the right otherwise.
 */
using UnityEngine;

public class GUIMainConfigIndividualization : GUIMainConfigHelper
{
    private static readonly LoggingFacade log = new LoggingFacade(typeof(GUIMainConfigIndividualization));

    /// <summary>
    /// These five colours are drawn as swatch buttons in the editor, and PickRandomDefaultColor
    /// chooses among them.
    /// </summary>
    public Color[] defaultColors = new Color[]
    {
        new Color(1.0f, 1.0f, 0.0f, 1.0f),
        new Color(1.0f, 0.0f, 1.0f, 1.0f),
        new Color(0.0f, 1.0f, 1.0f, 1.0f),
        new Color(1.0f, 0.0f, 0.0f, 1.0f),
        new Color(0.5f, 1.0f, 1.0f, 1.0f)
    };

    public string[] defaultNames = new[]
    {
        "Kevin",
        "TraceOn",
        "BadProgram",
        "TraceOff",
        "Unity",
        "Cheetah3d",
        "Melnoza",
        "David",
        "Bash",
        "Tux",
        "Notepad",
        "Dillinger",
        "Flynn",
    };

    /// <summary>
    /// A value of -1 means no name has been pulled yet; the first PullName call then picks a random
    /// starting index.
    /// </summary>
    public int namePointer = -1;

    public string PickRandomDefaultName()
    {
        // Random.Range with int arguments excludes the maximum, so the index is always valid.
        return defaultNames[Random.Range(0, defaultNames.Length)];
    }

    /// <summary>
    /// Walks the list from a random start and wraps around. For example, with 13 names and a start
    /// of 12, it returns index 12, then 0, then 1, so no name repeats until every name has been
    /// returned.
    /// </summary>
    public string PullName()
    {
        if (namePointer < 0)
        {
            namePointer = Random.Range(0, defaultNames.Length);
        }

        var name = defaultNames[namePointer++];

        if (namePointer >= defaultNames.Length)
        {
            namePointer = 0;
        }

        return name;
    }

    public Color PickRandomDefaultColor()
    {
        return defaultColors[Random.Range(0, defaultColors.Length)];
    }

    public void DrawIndividualization(GUIStyle guiTitleStyle, bool drawTitle)
    {
        var playerData = GameManager.Instance.PlayerSelfData;

        // This applies to players above RegisteredUser, or to anyone when not running as a web
        // player or widget.
        if ((GameManager.Instance.PlayerSelfData.SecurityLevel > PlayerManager.SecurityLevel.RegisteredUser) ||
            !QualityManager.IsWebPlayerOrWidget)
        {
            if (!Persistence.UpdatePlayerData && NetworkManager.Instance.IsNetworkActive)
            {
                GUILayout.Space(10.0f);

                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                Main.DrawConfigurationType();
                GUILayout.EndHorizontal();
            }
        }

        if (drawTitle)
        {
            GUILayout.Label("Individualization", guiTitleStyle);
        }

        GUILayout.BeginHorizontal();

        GUILayout.BeginVertical();

        var labelLbl = new GUIContent("Your name in the game: ");
        var colLbl = new GUIContent("The color of your lightwall: ");
        var playNameLbl = new GUIContent("Mr. Coolio");
        // The label column is sized from the longer colour label plus 10 so both rows line up. The
        // name field width comes from measuring sample text in the text-field style.
        var labelSize = GUI.skin.label.CalcSize(colLbl);
        var playerNameSize = GUI.skin.textField.CalcSize(playNameLbl);
        float viewPlayerNameWidth = playerNameSize.x;

        GUILayout.BeginHorizontal();
        labelSize = new Vector2(labelSize.x + 10, labelSize.y);
        GUILayout.Label(labelLbl, GUILayout.Width(labelSize.x));
        // The name is editable in update mode and always for players below RegisteredUser.
        bool showNameEdit = Persistence.UpdatePlayerData;
        if (GameManager.Instance.PlayerSelfData.SecurityLevel < PlayerManager.SecurityLevel.RegisteredUser)
        {
            showNameEdit = true;
        }
        else if (!showNameEdit)
        {
            // In display mode for registered users, the colour swatch is half the width of the
            // name field.
            viewPlayerNameWidth = playerNameSize.x / 2.0f;
        }

        if (showNameEdit)
        {
            string oldPlayerName = playerData.PlayerName;
            // The field holds at most 10 characters, and its return value replaces the name on
            // every pass.
            playerData.PlayerName = GUILayout.TextField(playerData.PlayerName, 10, GUILayout.Width(playerNameSize.x));
            // #472 Fixed: Player name cannot contains spaces
            if (!oldPlayerName.Equals(playerData.PlayerName))
            {
                // Cleaning runs only when the text changed this pass. Removals come first, then
                // the tag and word substitutions, and then the name is stored.
                playerData.PlayerName = playerData.PlayerName.Replace(" ", string.Empty);
                playerData.PlayerName = playerData.PlayerName.Replace("'", string.Empty);
                playerData.PlayerName = playerData.PlayerName.Replace("´", string.Empty);
                playerData.PlayerName = playerData.PlayerName.Replace("`", string.Empty);
                playerData.PlayerName = playerData.PlayerName.Replace("^", string.Empty); 
                playerData.PlayerName = playerData.PlayerName.Replace("/", string.Empty);
                playerData.PlayerName = playerData.PlayerName.Replace("\\", string.Empty);
                playerData.PlayerName = playerData.PlayerName.Replace("\"", string.Empty);
                playerData.PlayerName = playerData.PlayerName.Replace(",", string.Empty);
                playerData.PlayerName = playerData.PlayerName.Replace(";", string.Empty);
                playerData.PlayerName = playerData.PlayerName.Replace(".", string.Empty);
                playerData.PlayerName = playerData.PlayerName.Replace("%", string.Empty);
                
                // #543 Fixed: Hero status cannot be set via nickname!
                playerData.PlayerName = playerData.PlayerName.Replace("[Hero]", "[Wanna-Be]");
                
                // #742: Nicknames cannot contain swear words
                playerData.PlayerName = playerData.PlayerName.Replace("fuck", "oooo");
                playerData.PlayerName = playerData.PlayerName.Replace("shit", "nono");
                
                Persistence.StorePlayerName();
            }
            // In edit mode the name row ends here and a new row begins with the colour label, so
            // the swatch sits under the name. In display mode the swatch stays on the name row.
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label(colLbl, GUILayout.Width(labelSize.x));
        }
        else
        {
            GUILayout.Label(playerData.PlayerName, GUILayout.Width(playerNameSize.x));
        }

        Color oldColor = GUI.backgroundColor;
        // An empty text field tinted with WallColor serves as the colour swatch. The background
        // colour is restored right after so later controls are not tinted.
        GUI.backgroundColor = playerData.WallColor;

        GUIStyle boldBgTextFieldStyle = GUI.skin.FindStyle("bgtextfield");
        GUILayout.TextField(string.Empty, boldBgTextFieldStyle, GUILayout.Width(viewPlayerNameWidth));
        GUI.backgroundColor = oldColor;
        // Registered users outside update mode get a Change button, which switches Persistence
        // into update mode for the next pass.
        if (!Persistence.UpdatePlayerData && GameManager.Instance.PlayerSelfData.SecurityLevel >= PlayerManager.SecurityLevel.RegisteredUser)
        {
            GUILayout.Space(Layout.sidePadding);
            if (GUILayout.Button("Change", GUILayout.Width(Layout.buttonWidth)))
            {
                Persistence.DoUpdatePlayerData();
                AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
            }
        }

        GUILayout.EndHorizontal();

        if (showNameEdit)
        {
            GUILayout.BeginHorizontal();
            // Draws one 20-unit button for each default colour.
            foreach (var col in defaultColors)
            {
                Layout.DrawColorButton(playerData, col, 20.0f, " ");
            }
            GUILayout.EndHorizontal();
        }

        GUILayout.EndVertical();

        bool enableStoreButton = true;

        if (showNameEdit)
        {
            GUILayout.Space(5.0f);

            Color oldWallColor = playerData.WallColor;
            // There is one vertical slider per RGB channel, with the top at 1 and the bottom at 0.
            // Each slider writes its channel directly into WallColor.
            playerData.WallColor.r = GUILayout.VerticalSlider(playerData.WallColor.r, 1.0f, 0.0f, GUILayout.Height(65));
            playerData.WallColor.g = GUILayout.VerticalSlider(playerData.WallColor.g, 1.0f, 0.0f, GUILayout.Height(65));
            playerData.WallColor.b = GUILayout.VerticalSlider(playerData.WallColor.b, 1.0f, 0.0f, GUILayout.Height(65));
            // grayscale is a weighted luminance of about 0.299r + 0.587g + 0.114b. Pure blue
            // (0,0,1) gives 0.114, which is below 0.2, so it shows the error, disables Store and
            // is not stored.
            if (playerData.WallColor.grayscale < 0.2f)
            {
                Main.Invalidate();
                enableStoreButton = false;
                // #821: Fixed: No message for dark player colors
                Layout.DrawErrorLabel("Trace-Wall color is too dark!");
            }
            else if (!oldWallColor.Equals(playerData.WallColor))
            {
                log.Debug("Storing trace-wall color");
                Persistence.StoreWallColor();
            }

            if (Persistence.UpdatePlayerData)
            {
                GUILayout.Space(Layout.sidePadding);
                GUILayout.BeginVertical();
                // action stays -1 unless a button is clicked: 1 means Store and 0 means Cancel.
                // Either action is sent along with the current name and colour.
                int action = -1;
                GUI.enabled = enableStoreButton;

                if (GUILayout.Button("Store", GUILayout.Width(Layout.buttonWidth)))
                {
                    AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
                    action = 1;
                }
                GUI.enabled = true;
                if (GUILayout.Button("Cancel", GUILayout.Width(Layout.buttonWidth)))
                {
                    AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
                    action = 0;
                }
                // #472 fixed: Name in use is mentioned in dialog box
                if (action >= 0)
                {
                    // The failure flag is cleared before sending, so the old error disappears
                    // until a new reply arrives.
                    Persistence.ResetUpdatePlayerDataFailed();
                    if (NetworkManager.Instance.IsNetworkActive)
                    {
                        PlayerManager.Instance.SendRPCPlayerDataToServer(playerData.PlayerName, playerData.WallColor, action);
                    }
                    else
                    {
                        // Without an active network, the request runs as a coroutine on this
                        // component, so it continues only while this MonoBehaviour is active.
                        StartCoroutine(WebAccess.Instance.UpdatePlayerData(playerData, playerData.PlayerName, playerData.WallColor, action));
                    }
                }

                var msg = "Please use another name - this one is in use!";
                if (Persistence.HasUpdatePlayerDataFailed)
                {
                    Layout.DrawErrorLabel(msg);
                }
                
                GUILayout.EndVertical();
            }
        }

        GUILayout.FlexibleSpace();


        // This uses the same check as at the top, but it draws only when the network is inactive
        // and not in update mode. The top block needs an active network, so at most one of the two
        // draws the control in a pass.
        if ((GameManager.Instance.PlayerSelfData.SecurityLevel > PlayerManager.SecurityLevel.RegisteredUser) ||
            !QualityManager.IsWebPlayerOrWidget)
        {
            if (!NetworkManager.Instance.IsNetworkActive && !Persistence.UpdatePlayerData)
            {
                GUILayout.BeginVertical();

                Main.DrawConfigurationType();

                GUILayout.EndVertical();
            }
        }

        GUILayout.EndHorizontal();
    }
}
