/*
 * Draws the level part of the configuration screen: a download progress bar for a streamed level
 * that isn't loadable yet, and a scrollable list of the group's levels with a toggle, a progress
 * or vote bar and a status message per row. DrawSelectLevel measures label widths on its first
 * call and caches them in textWidth and progressWidth, which DrawVoteBar also uses for its bar.
 * Setting showProgress makes both methods draw the stored progress value instead of asking Unity
 * for real stream progress.
 */
using UnityEngine;

/// <summary>
/// GUI main config profiles handles all GUI-layout related issues.
/// </summary>
/// Do not add new GUIMainConfig####.cs files unless they are very essential.
public class GUIMainConfigLevels : GUIMainConfigHelper
{

    public bool showProgress = false;
    /// <summary>
    /// A 0–1 fraction drawn on a 0–10 scrollbar, so 0.5 fills half. When showProgress is false,
    /// DrawSelectLevel overwrites it with each loading level's stream progress, so it keeps the
    /// last value read.
    /// </summary>
    public float progress = 5;

    public void ShowDownloadProgress(GameGroupData currentGameGroup) {
        if (!Main.HasNoGameGroup) {
            LevelData tutLevelToDownload = null;
            // Picks the first tutorial level that can't be loaded yet; it takes priority over the
            // current level in the bar below.
            for (int i=0; i<currentGameGroup.tutorialLevels.Length; i++) {
                if (!Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[i].fileName)) {
                    tutLevelToDownload = currentGameGroup.tutorialLevels[i];
                    break;
                }
            }

            // The bar appears while forced, while the current level is still streaming, or while
            // any tutorial level is missing.
            if (showProgress
                || !Application.CanStreamedLevelBeLoaded(currentGameGroup.CurrentLevel.fileName)
                || tutLevelToDownload != null) {
                LevelData levelToDownload = tutLevelToDownload != null ? tutLevelToDownload : currentGameGroup.CurrentLevel;
                GUIContent labelText = new GUIContent(string.Format("Downloading {0}: ", levelToDownload.shortName));
                Vector2 labelSize = GUI.skin.label.CalcSize(labelText);
                float labelWidth = labelSize.x;
                // The bar starts after the label and its margins; with sideMargin 20, a 150-wide
                // label and 4+4 margins it starts at 178, and on a 1024-wide screen progressWidth
                // is 1024 - 20 - 178 = 826.
                float labelXPos = Layout.sideMargin + labelWidth
                    + GUI.skin.label.margin.left + GUI.skin.label.margin.right;
                float progressWidth = Screen.width - Layout.sideMargin - labelXPos; // end margin
                // each horizontal piece need to be offset by sideMargin + its own width.
                GUI.Label(new Rect(Layout.sideMargin, Layout.sideMargin + 40, labelWidth, labelSize.y), labelText);
                if (!showProgress) {
                    float prog = Application.GetStreamProgressForLevel(levelToDownload.fileName);
                    // Stream progress runs 0–1 and is scaled by 10 to the thumb size on the 0–10
                    // scrollbar, so 0.3 shows a thumb 3 units wide.
                    GUI.HorizontalScrollbar(new Rect(labelXPos, Layout.sideMargin + 40, progressWidth, labelSize.y), 0f, 10 * prog, 0f, 10f);
                } else {
                    GUI.HorizontalScrollbar(new Rect(labelXPos, Layout.sideMargin + 40, progressWidth, labelSize.y), 0f, 10 * progress, 0f, 10f);
                }
            }
        }
    }


    public void DrawSelectLevel(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        GUILayout.Label("Level of Illumination to be Played in Next Round", guiTitleStyle);
        Layout.ScrollPositionStats = GUILayout.BeginScrollView(Layout.ScrollPositionStats);

        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();
        int i=0;
        if (textWidth == null) {
            // HACK: since ConfigurationBoxWidth is 0 at Awake(), all layout stuff must be done here.
            float levelNameWidth = 0;
            foreach(LevelDataInstance level in currentGameGroup.LevelDataInstances) {
                i++;
                string label = level.MetaData.fullName;
                // Only levels 1–9 get a [n] prefix, matching the Ctrl+digit shortcuts in the
                // second pass.
                if (i<10) {
                    label = string.Format("[{1}] {0}", label, i);
                }
                GUIContent content = new GUIContent(label);
                Vector2 size = Layout.mySkin.toggle.CalcSize(content);
                levelNameWidth = Mathf.Max(levelNameWidth, size.x);
            }
            textWidth = GUILayout.Width(levelNameWidth);
            // What is left of the box after the fixed offsets, the scrollbar and the widest label;
            // for example a 480 box, sideMargin 20, a zero-size scrollbar, a 200 label and 4+4
            // margins leave 480 - 80 - 40 - 10 - 208 = 142.
            progressWidth = GUILayout.Width(Layout.ConfigurationBoxWidth
                                            - 80 - 2*Layout.sideMargin
                                            - GUI.skin.horizontalScrollbar.CalcSize(new GUIContent(string.Empty)).x
                                            - GUI.skin.horizontalScrollbar.margin.left - GUI.skin.horizontalScrollbar.margin.right
                                            - 10 // 10 pixels space between toggle button and progress bar
                                            - (levelNameWidth + Layout.mySkin.label.margin.left + Layout.mySkin.label.margin.right));
        }
        bool  isKnownLevel = false;
        bool  needsTutorialExplanation = true;
        int playersInGameGroup = currentGameGroup.PlayersInTeams.Count;
        // The counter restarts so the shortcut digits in the second pass match the prefixes
        // measured in the first.
        i=0;
        foreach(LevelDataInstance lvlData in currentGameGroup.LevelDataInstances) {
            i++;
            isKnownLevel = Application.CanStreamedLevelBeLoaded(lvlData.MetaData.fileName);
            GUILayout.BeginHorizontal();
            string label = lvlData.MetaData.fullName;
            if (i<10) {
                label = string.Format("[{1}] {0}", label, i);
            }
            GUIContent lblContent = new GUIContent(label);
            // Ready levels use the normal toggle. The first level that isn't ready uses
            // "toggleNextLevel" and later ones use "toggleDisabled", because
            // needsTutorialExplanation is cleared once that first level has shown its message.
            GUIStyle toggleLevelButton = lvlData.IsReady ? GUI.skin.toggle : GUI.skin.FindStyle(needsTutorialExplanation ? "toggleNextLevel" : "toggleDisabled");
            // The toggle is on for the current level, so this branch also runs for it every frame;
            // the check below ignores that case.
            if(GUILayout.Toggle(lvlData == currentGameGroup.CurrentLevelInstance, lblContent,
                toggleLevelButton, textWidth) || (i<10 && RenraVelInputManager.InputCtrlKey && Input.GetKeyDown(i.ToString()))) {
                // A level changes only if it is ready, fully streamed, not already current and no
                // network session is active.
                if (lvlData.IsReady && isKnownLevel && lvlData != currentGameGroup.CurrentLevelInstance && !NetworkManager.Instance.IsNetworkActive) {
                    currentGameGroup.CurrentLevel = lvlData.MetaData;
                    AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
                }
            }
            GUILayout.Space(10);

            GUIStyle notAvailMsgStyle = new GUIStyle(GUI.skin.label);
            notAvailMsgStyle.normal.textColor = toggleLevelButton.normal.textColor;
            notAvailMsgStyle.wordWrap = true;

            if (lvlData.IsReady) {
                if (showProgress || !isKnownLevel) {
                    progress = showProgress ? progress : Application.GetStreamProgressForLevel(lvlData.MetaData.fileName);
                    // Below 0.05 an empty label of scrollbar height takes the bar's place, so rows
                    // keep the same height.
                    if (progress > 0.05f) {
                        GUILayout.HorizontalScrollbar(0f, 10 * progress, 0f, 10f, progressWidth);
                    } else {
                        GUILayout.Label(string.Empty, progressWidth, GUILayout.Height(GUI.skin.horizontalScrollbar.CalcHeight(new GUIContent(string.Empty), 100)));
                    }
                } else {
                    // Levels up to the player's highest qualified ID get the vote bar. The level
                    // whose ID equals it also gets the note that the player has qualified for the
                    // next level.
                    if (GameManager.Instance.PlayerSelfData.MaxQualifiedLevel >= lvlData.MetaData.levelID) {
                        GUILayout.BeginVertical();
                        DrawVoteBar(currentGameGroup, playersInGameGroup, lvlData, notAvailMsgStyle);
                        if (GameManager.Instance.PlayerSelfData.MaxQualifiedLevel == lvlData.MetaData.levelID) {
                            GUILayout.Label("You have qualified to play next level", notAvailMsgStyle);
                        }
                        GUILayout.EndVertical();
                    } else if (GameManager.Instance.PlayerSelfData.MaxQualifiedLevel < lvlData.MetaData.levelID + 1) {
                        GUILayout.BeginVertical();
                        DrawVoteBar(currentGameGroup, playersInGameGroup, lvlData, notAvailMsgStyle);
                        GUILayout.Label(lvlData.MetaData.notQualifiedMsg, notAvailMsgStyle);
                        GUILayout.EndVertical();
                    }
                }
            } else if (!lvlData.IsReady) {
                // Only the first level that isn't ready shows its own notAvailableMsg; each later
                // one shows the generic text.
                if (needsTutorialExplanation) {
                    GUILayout.Label(lvlData.MetaData.notAvailableMsg, notAvailMsgStyle);
                    needsTutorialExplanation = false;
                } else {
                    GUILayout.Label("Not available, yet...", notAvailMsgStyle);
                }
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.EndScrollView();
        GUILayout.Space(10);    // More safety space after list of scores. Scrollbar won't get stuck on the labels.
    }

    /// <summary>
    /// Draws only while a network session is active. The bar fills VoteCount / playersInTeams on a
    /// 0–1 scale, so 2 votes from 4 players fills half.
    /// </summary>
    private void DrawVoteBar(GameGroupData currentGameGroup, int playersInTeams, LevelDataInstance levelData, GUIStyle labelStyle) {
        if (NetworkManager.Instance.IsNetworkActive) {
            GUILayout.BeginHorizontal();
            if (levelData.VoteCount > 0) {
                GUILayout.HorizontalScrollbar(0, (float) levelData.VoteCount / (float) playersInTeams, 0, 1f, progressWidth);
            } else {
                GUILayout.Label("No votes", labelStyle, progressWidth);
            }
            // The Vote button is hidden for the level the local player has already voted for.
            if (GameManager.Instance.PlayerSelfData.VotedLevel != levelData) {
                if (GUILayout.Button("Vote")) {
                    currentGameGroup.RegisterLevelVote(levelData.MetaData.levelID);
                    AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
                }
            }
            GUILayout.EndHorizontal();
        }
    }
}
