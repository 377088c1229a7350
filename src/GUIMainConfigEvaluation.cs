/*
 * Draws the evaluation-mode main menu on each GUI pass. The panel is built in this order: an
 * animated box with the name and colour editor, the play and tutorial buttons, bottom-left quality
 * and audio toggles, and a tooltip box drawn last. The ref parameter yPosButton2 works as a
 * running vertical cursor, and each section moves it down by its own height plus a gap, so moving
 * a section shifts everything below it. evalBoxHeight keeps its value between calls so the box
 * height can ease toward a target. Buttons also respond to Ctrl plus a key, and several are
 * disabled unless their level can be loaded.
 */
using System;
using UnityEngine;

public class GUIMainConfigEvaluation : GUIMainConfigHelper
{
    /// <summary>
    /// The current animated height of the box. It is kept across frames and moved a little toward
    /// one of the two targets below on every call.
    /// </summary>
    public float evalBoxHeight = 100f;
    /// <summary>
    /// The target height while the name and colour editor is open, which happens in update mode or
    /// for players below RegisteredUser.
    /// </summary>
    public float evalBoxHeightChange = 140f;
    /// <summary>
    /// The target height when the name and colour are only displayed.
    /// </summary>
    public float evalBoxHeightDisplay = 80f;

    /// <summary>
    /// This must run inside OnGUI because it calls GUI functions and reads Event.current. When it
    /// returns, yPosButton2 points just below the last button.
    /// </summary>
    public void RenderEvaluationGUI(GameGroupData currentGameGroup, RenraVelProfilerMethod pm, ref GUIStyle guiTitleStyle,
                                    ref float yPosButton2)
    {
        // Leaves one button row above the box, where the spectator button is placed at yPosButton2
        // minus (buttonHeight + 20).
        yPosButton2 += Layout.buttonHeight + 15.0f;

        // The box grows while the name and colour can be edited and shrinks to the display height
        // otherwise.
        float boxHeightChange = Persistence.UpdatePlayerData
            || GameManager.Instance.PlayerSelfData.SecurityLevel < PlayerManager.SecurityLevel.RegisteredUser
            ? evalBoxHeightChange : evalBoxHeightDisplay;

        // Each frame this moves a fraction of the remaining gap. For example, at 60 fps t is about
        // 0.067, so going from 100 toward 140 the first step gives about 102.7. The value
        // approaches the target but never lands on it exactly.
        evalBoxHeight = Mathf.Lerp(evalBoxHeight, boxHeightChange, Time.deltaTime * 4.0f);

        // The box is 320 wide and right-aligned, so its left edge is Screen.width minus 320 minus
        // the side margin.
        var initAnimBoxSinglePlayer = new Rect(Screen.width - (320.0f + Layout.sideMargin), yPosButton2, 320.0f,
                                               evalBoxHeight);
        // GUI.matrix is restored after the box, so a transform applied while the box animates does
        // not carry over to the buttons below.
        var oldMatrix = GUI.matrix;
        // The box contents are drawn only when AnimateBoxEffects returns true. The code after this
        // block runs either way.
        if (Main.AnimateBoxEffects(initAnimBoxSinglePlayer))
        {
            GUI.BeginGroup(initAnimBoxSinglePlayer);
            // Inside BeginGroup, coordinates are relative to the group, so the rect is moved to
            // (0,0) with the same size.
            initAnimBoxSinglePlayer = new Rect(0, 0, initAnimBoxSinglePlayer.width, initAnimBoxSinglePlayer.height);
            GUI.Box(initAnimBoxSinglePlayer, string.Empty);
            GUILayout.BeginArea(initAnimBoxSinglePlayer);
            GUILayout.BeginHorizontal();
            GUILayout.Space(Layout.sidePadding);
            GUILayout.BeginVertical();
            GUILayout.Space(Layout.sidePadding);

            // A new style is built on every call from the label style, with font, colour and
            // bottom margin taken from named skin styles. The caller gets it back through ref.
            guiTitleStyle = new GUIStyle(GUI.skin.label);
            guiTitleStyle.font = GUI.skin.FindStyle("guititle").font;
            guiTitleStyle.normal.textColor = GUI.skin.FindStyle("mainmenutitle").normal.textColor;
            guiTitleStyle.margin.bottom = GUI.skin.FindStyle("guititle").margin.bottom;

            // Passing false means the individualization title label is not drawn.
            HelperIndividualization.DrawIndividualization(guiTitleStyle, false);

            GUILayout.EndVertical();
            GUILayout.Space(20.0f);
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
            GUI.EndGroup();
        }
        GUI.matrix = oldMatrix;

        // Stores the box's top edge before the cursor moves on. The tooltip box is later placed
        // level with the spectator row above it.
        float rightButtonPosY = yPosButton2;

        // This holds the style used for the buttons below. It is swapped for the blink style on
        // the play button and then reset.
        var oldStyle = GUI.skin.button;

        // Only players whose level is exactly RegisteredUser get this button, drawn disabled in
        // the row above the box.
        if (GameManager.Instance.PlayerSelfData.SecurityLevel == PlayerManager.SecurityLevel.RegisteredUser)
        {
            // The button spans three button widths plus 20, and its left edge sits two widths and
            // 20 left of XPosButtons.
            var multiplayerRect = new Rect(Layout.XPosButtons - (Layout.buttonWidth * 2) - 20.0f,
                                           (yPosButton2) - (Layout.buttonHeight + 20.0f), (Layout.buttonWidth * 3) + 20.0f,
                                           Layout.buttonHeight);
            var multiplayerContent = new GUIContent("Watch [M]ultiplayer Sessions (Spectator Mode)!", "Once the beta-test is more advanced, you will be able to watch other players while playing - to get a feeling for what multiplayer TOI is like...\n\nNot implemented, yet...");

            GUI.enabled = false;
            if (GUI.Button(multiplayerRect, multiplayerContent, oldStyle))
            {
            }
            else if (RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("m") && Event.current.type == EventType.KeyDown)
            {
            }
            GUI.enabled = true;
        }

        // Moves the cursor below the box using its current, still-easing height, so the buttons
        // below slide along as it grows or shrinks.
        yPosButton2 += evalBoxHeight + 20.0f;

        // The play button is enabled only when the current level can be loaded. The Ctrl+P check
        // also requires GUI.enabled, so the shortcut does nothing while the button is greyed.
        GUI.enabled = Application.CanStreamedLevelBeLoaded(currentGameGroup.CurrentLevel.fileName);
        var tiSinglePlayer = new GUIContent("[P]lay Single Player TOI",
                                            "The evaluation version only lets you play in single-player mode. But hey - that's a lot of fun, too!\n\nLearn to match those AI-cycles and discover the first three levels of TOI!");
        // When Layout.Blink is true this pass, the play button uses the "buttonPlayNow" skin
        // style; otherwise it uses the plain button style.
        if (Layout.Blink)
        {
            oldStyle = GUI.skin.FindStyle("buttonPlayNow");
        }
        // The button is double size and centred on XPosButtons, with its left edge one width to
        // the left. It fires on a click, or on Ctrl+P during a KeyDown event.
        if (GUI.Button(new Rect(Layout.XPosButtons - Layout.buttonWidth, yPosButton2, Layout.buttonWidth * 2.0f,
                                Layout.buttonHeight * 2.0f), tiSinglePlayer, oldStyle) ||
            (GUI.enabled && RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("p") &&
             Event.current.type == EventType.KeyDown))
        {
            Main.StartSinglePlayerGame(currentGameGroup);
        }
        GUI.enabled = true;

        yPosButton2 += (2.0f * Layout.buttonHeight) + 20.0f;

        // Resets to the plain style so the tutorial buttons never pick up the blink style.
        oldStyle = GUI.skin.button;

        var tutorialContent = new GUIContent("Start Tutorial Part [1]", "This is the Newbie-Tutorial which teaches you how to control your vehicle, and what those walls you leave behind do!\n\nRecommended for all beginners!");
        // Each tutorial button is gated on its own entry of tutorialLevels, using indices 0, 1 and
        // 2.
        GUI.enabled = Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[0].fileName);
        if (GUI.Button(new Rect(Layout.XPosButtons - (Layout.buttonWidth * 0.5f), yPosButton2, Layout.buttonWidth * 1.5f,
                                Layout.buttonHeight), tutorialContent, oldStyle) ||
            GUI.enabled && RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("1") && Event.current.type == EventType.KeyDown)
        {
            // All three parts run the same sequence: set the game type and tutorial level, then
            // start the level, then start the session.
            Main.SelectedGameType = GUIMainConfig.GameType.Tutorial;
            TutorialStateManager.Instance.CurrentTutorialLevel = TutorialStateManager.TutorialLevel.Newbie;
            currentGameGroup.StartTutorialLevel();
            TutorialStateManager.Instance.StartSession();
        }

        yPosButton2 += Layout.buttonHeight + 10.0f;

        tutorialContent = new GUIContent("Start Tutorial Part [2]", "Learn how to control the camera in the tutorial for TOI-Amateurs! This is recommended for everyone who starts playing Traces of Illumination - you'll have much more fun when you know and use this!");
        GUI.enabled = Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[1].fileName);
        if (GUI.Button(new Rect(Layout.XPosButtons - (Layout.buttonWidth * 0.5f), yPosButton2, Layout.buttonWidth * 1.5f,
                                Layout.buttonHeight), tutorialContent, oldStyle) ||
            GUI.enabled && RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("2") && Event.current.type == EventType.KeyDown)
        {
            Main.SelectedGameType = GUIMainConfig.GameType.Tutorial;
            TutorialStateManager.Instance.CurrentTutorialLevel = TutorialStateManager.TutorialLevel.Amateur;
            currentGameGroup.StartTutorialLevel();
            TutorialStateManager.Instance.StartSession();
        }

        yPosButton2 += Layout.buttonHeight + 10.0f;

        tutorialContent = new GUIContent("Start Tutorial Part [3]", "This tutorial is a challenge for TOI-Pros who want to know everything there is to know about those funky TOI power-ups!\n\nDon't do this until you're ready for it!!!");
        GUI.enabled = Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[2].fileName);
        if (GUI.Button(new Rect(Layout.XPosButtons - (Layout.buttonWidth * 0.5f), yPosButton2, Layout.buttonWidth * 1.5f,
                                Layout.buttonHeight), tutorialContent, oldStyle) ||
            GUI.enabled && RenraVelInputManager.InputCtrlKey && Input.GetKeyDown("3") && Event.current.type == EventType.KeyDown)
        {
            Main.SelectedGameType = GUIMainConfig.GameType.Tutorial;
            TutorialStateManager.Instance.CurrentTutorialLevel = TutorialStateManager.TutorialLevel.Pro;
            currentGameGroup.StartTutorialLevel();
            TutorialStateManager.Instance.StartSession();
        }

        // Resets GUI.enabled so the last tutorial gate does not grey out the fullscreen toggle.
        GUI.enabled = true;

        yPosButton2 += Layout.buttonHeight + 20.0f;

        Layout.PaintFullScreenToggleButton(Layout.XPosButtons, yPosButton2, Layout.buttonWidth, Layout.buttonHeight);

        // Both explosion rows are greyed while DisableAllImageEffects is set.
        GUI.enabled = !QualityManager.Instance.DisableAllImageEffects;

        string explosionDesc = "Switch this on for improved visual effects if you have a very powerful computer. Switch it to off, if explosions of others tracers give you stuttering frames. Default is off.";
        var explosionLbl = new GUIContent("Show opponent explosion-effects", explosionDesc);
        // The settings rows stack upward from the bottom-left corner: Audio at height minus 45,
        // opponent explosions at minus 65, own explosions at minus 85 and Fancy Effects at minus
        // 105. Each row is a 200-wide label followed by two 40-wide toggles.
        var explosionOnOffRect = new Rect(5, Screen.height - 65, 200, 15);
        GUI.Label(explosionOnOffRect, explosionLbl);
        bool effectsDisabled = QualityManager.Instance.DisableExplosionEffects;
        explosionOnOffRect.x += explosionOnOffRect.width;
        explosionOnOffRect.width = 40;
        // The On and Off toggles act as a radio pair. Clicking the inactive one returns true and
        // flips the local value. The Off toggle is then drawn from the updated value, so it reads
        // false and does not flip it back. Clicking the active one returns false and changes
        // nothing.
        if (GUI.Toggle(explosionOnOffRect, !effectsDisabled, new GUIContent("On", explosionDesc)))
        {
            effectsDisabled = false;
        }
        explosionOnOffRect.x += explosionOnOffRect.width;
        if (GUI.Toggle(explosionOnOffRect, effectsDisabled, new GUIContent("Off", explosionDesc)))
        {
            effectsDisabled = true;
        }
        // The setting is written only when it changes, so the setter is not called every frame.
        if (effectsDisabled != QualityManager.Instance.DisableExplosionEffects)
        {
            QualityManager.Instance.DisableExplosionEffects = effectsDisabled;
        }

        GUI.enabled = !QualityManager.Instance.DisableAllImageEffects;

        explosionDesc = "Switch this on for improved visual effects if you have a very powerful computer. Switch it to off, if your own explosions slow down your machine too badly. Default is off.";
        explosionLbl = new GUIContent("Show own explosion-effects", explosionDesc);
        explosionOnOffRect = new Rect(5, Screen.height - 85, 200, 15);
        GUI.Label(explosionOnOffRect, explosionLbl);
        effectsDisabled = QualityManager.Instance.DisableSelfExplosionEffects;
        explosionOnOffRect.x += explosionOnOffRect.width;
        explosionOnOffRect.width = 40;
        if (GUI.Toggle(explosionOnOffRect, !effectsDisabled, new GUIContent("On", explosionDesc)))
        {
            effectsDisabled = false;
        }
        explosionOnOffRect.x += explosionOnOffRect.width;
        if (GUI.Toggle(explosionOnOffRect, effectsDisabled, new GUIContent("Off", explosionDesc)))
        {
            effectsDisabled = true;
        }
        if (effectsDisabled != QualityManager.Instance.DisableSelfExplosionEffects)
        {
            QualityManager.Instance.DisableSelfExplosionEffects = effectsDisabled;
        }

        GUI.enabled = true;

        explosionDesc = "Switch this to off, if your machine really has a hard time with Traces of Illumination - if will disable almost all visual effects. Default is on, so you get the effects.";
        explosionLbl = new GUIContent("Fancy Effects", explosionDesc);
        explosionOnOffRect = new Rect(5, Screen.height - 105, 200, 15);
        GUI.Label(explosionOnOffRect, explosionLbl);
        // A change made here greys out the two explosion rows only on the next pass, because they
        // were drawn earlier in this one.
        effectsDisabled = QualityManager.Instance.DisableAllImageEffects;
        explosionOnOffRect.x += explosionOnOffRect.width;
        explosionOnOffRect.width = 40;
        if (GUI.Toggle(explosionOnOffRect, !effectsDisabled, new GUIContent("On", explosionDesc)))
        {
            effectsDisabled = false;
        }
        explosionOnOffRect.x += explosionOnOffRect.width;
        explosionOnOffRect.width = 40;
        if (GUI.Toggle(explosionOnOffRect, effectsDisabled, new GUIContent("Off", explosionDesc)))
        {
            effectsDisabled = true;
        }
        if (effectsDisabled != QualityManager.Instance.DisableAllImageEffects)
        {
            QualityManager.Instance.DisableAllImageEffects = effectsDisabled;
        }


        // The three audio toggles act as a radio group over AudioMode. Each toggle compares
        // against wantedAudioMode, which an earlier toggle in this pass may already have changed.
        var wantedAudioMode = SoundManager.Instance.CurrentAudioMode;

        explosionDesc = "Adjust the audio settings to your needs.";
        explosionLbl = new GUIContent("Audio", explosionDesc);
        // The label width is its measured text plus its right margin. Each toggle is then placed
        // after the previous one, with its width measured from its own text plus the toggle's
        // right margin.
        float audioLabelWidth = GUI.skin.label.CalcSize(explosionLbl).x + GUI.skin.label.margin.right;
        explosionOnOffRect = new Rect(5, Screen.height - 45, audioLabelWidth, 15);
        GUI.Label(explosionOnOffRect, explosionLbl);

        explosionDesc = "OBVATO whispers: Good choice!!!";
        explosionLbl = new GUIContent("Music & Effects", explosionDesc);
        float checkBoxWidth = GUI.skin.toggle.margin.right;
        float singleCheckboxWidth = GUI.skin.toggle.CalcSize(explosionLbl).x + checkBoxWidth;
        explosionOnOffRect.x += audioLabelWidth + 10;
        explosionOnOffRect.width = singleCheckboxWidth;
        if (GUI.Toggle(explosionOnOffRect, wantedAudioMode == SoundManager.AudioMode.AllSound, explosionLbl))
        {
            wantedAudioMode = SoundManager.AudioMode.AllSound;
        }


        explosionDesc = "OBVATO whispers: Are you sure? The music's cool! You really shouldn't switch it off... It's what made the download that big!";
        explosionLbl = new GUIContent("Only Effects", explosionDesc);
        float singleCheckboxWidth2 = GUI.skin.toggle.CalcSize(explosionLbl).x + checkBoxWidth;
        explosionOnOffRect.x += singleCheckboxWidth;
        explosionOnOffRect.width = singleCheckboxWidth2;
        if (GUI.Toggle(explosionOnOffRect, wantedAudioMode == SoundManager.AudioMode.OnlyEffects, explosionLbl))
        {
            wantedAudioMode = SoundManager.AudioMode.OnlyEffects;
        }


        explosionDesc = "OBVATO whispers: WHAT? You can't be serious! DO NOT DO THAT! " +
                                                    "C'mon, put on a headphone, turn it up real loud and switch to Music & Effects. " +
                                                    "That's the way it was designed. You won't regret it!";
        explosionLbl = new GUIContent("No Sound", explosionDesc);
        float singleCheckboxWidth3 = GUI.skin.toggle.CalcSize(explosionLbl).x + checkBoxWidth;
        explosionOnOffRect.x += singleCheckboxWidth2;
        explosionOnOffRect.width = singleCheckboxWidth3;
        if (GUI.Toggle(explosionOnOffRect, wantedAudioMode == SoundManager.AudioMode.Mute, explosionLbl))
        {
            wantedAudioMode = SoundManager.AudioMode.Mute;
        }

        // The audio mode is written only on a change, just like the quality flags.
        if (wantedAudioMode != SoundManager.Instance.CurrentAudioMode)
        {
            SoundManager.Instance.CurrentAudioMode = wantedAudioMode;
        }

        // GUI.tooltip holds the tooltip of the control under the mouse from this pass. Drawing the
        // box last puts it above everything else.
        if (!string.IsNullOrEmpty(GUI.tooltip))
        {
            var boxStyle = new GUIStyle(GUI.skin.label);
            boxStyle.wordWrap = true;
            
            Rect tooltipRect;
            
            // At a screen width of exactly 900, the 180x140 box is centred horizontally. Otherwise
            // it sits left of the animated box, separated by two side margins.
            if (Screen.width == 900)
            {
                tooltipRect = new Rect((Screen.width * 0.5f) - 90, rightButtonPosY - (Layout.buttonHeight + 20.0f),
                                   180, 140);
            }
            else
            {
                tooltipRect = new Rect(Screen.width - 180 - initAnimBoxSinglePlayer.width - (2.0f * Layout.sideMargin),
                                   rightButtonPosY - (Layout.buttonHeight + 20.0f), 180, 140);
            }
            
            GUI.Box(tooltipRect, string.Empty);
            // The wrapping label is inset 10 on every side, leaving 160x120 for the text.
            GUI.Label(new Rect(tooltipRect.x + 10.0f, tooltipRect.y + 10.0f, tooltipRect.width - 20.0f,
                               tooltipRect.height - 20.0f), GUI.tooltip, boxStyle);
        }


        // Called only after everything else has been drawn.
        pm.CallIsFinished();
    }
}
