/*
 * Draws the in-level heads-up display with Unity's immediate-mode GUI, choosing one layout per
 * OnGUI call. While the level spawns, the level title is shown. After that the display depends on
 * the game type: tutorial step controls, single-player stats or end screens, or a generic stats
 * box plus a "Game-Stats" window listing teams and players, and in every case a velocity readout.
 * The score and AI-bot highlight flashes survive between calls through previous-value and
 * timestamp fields, and both HUD variants share the score fields. The player-list window rebuilds
 * its width and height estimates on every call and eases currentWidth toward the estimate.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUILevelStatus : ResizableWindow
{
	/// <summary>
	/// Static logger; in this file it only records switches into spectator mode from the player
	/// list.
	/// </summary>
	private static readonly LoggingFacade log = new LoggingFacade(typeof(GUILevelStatus));
	
	/// <summary>
	/// Assigned to GUI.skin at the start of every OnGUI call, so every FindStyle and GetStyle
	/// lookup below resolves against it.
	/// </summary>
	public GUISkin mySkin;
	/// <summary>
	/// When this is null OnGUI draws nothing. It also supplies the camera manager and the level
	/// names and subtitle.
	/// </summary>
	public LevelStatus levelStatus;
	
	/// <summary>
	/// Multiplier on Time.deltaTime in the width easing at the end of RenderPlayerList; with 3 at
	/// 60 fps the factor is 0.05, so currentWidth closes 5% of the gap to idealWidth per call.
	/// </summary>
	public float widthDamping = 3;
	
	/// <summary>
	/// Only ever raised through Mathf.Max and never reset here, so the player-name column keeps the
	/// widest label seen so far and rows stay aligned across frames.
	/// </summary>
	private float labelWidth;
	/// <summary>
	/// RenderPlayerList resets idealWidth to 80 and height to 60 on each call, then grows both with
	/// every row, header and button it lays out.
	/// </summary>
	private float idealWidth = 20;
	/// <summary>
	/// Together with height, this gives the stats window its size the first time it is drawn, when
	/// the window rect still has zero width.
	/// </summary>
	private float currentWidth = 100;
	private float height = 15;
	
	/// <summary>
	/// In each HUD pair the first rect is the background box and the second is the GUILayout area
	/// that the rows are laid out in.
	/// </summary>
	public Rect singlePlayerGUIRect = new Rect(5, 5, 150, 150);
	public Rect singlePlayerGUIRectArea = new Rect(5, 0, 160, 155);
	
	public Rect genericHUDRect = new Rect(5, 5, 150, 150);
	public Rect genericHUDRectArea = new Rect(5, 0, 160, 155);

	/// <summary>
	/// A changed value flashes in hiLightColor and returns to its style colour over hiLightFadeOut
	/// seconds. That value is both the cutoff for the flash and the divisor of the Lerp factor.
	/// </summary>
	public Color hiLightColor = new Color(1,1,1,1);
	public float hiLightFadeOut = 1;
	
	/// <summary>
	/// Timestamps come from Time.realtimeSinceStartup, so the flashes are not affected by
	/// Time.timeScale.
	/// </summary>
	private float levelScoreChangedTime;
	private bool levelScoreChanged;
	
	private float opponentsRidingCountChangedTime;
	private bool opponentsRidingCountChanged;
	
	/// <summary>
	/// Write-only; the values arrive from outside through the setters below and are drawn by
	/// RenderHiScoreGUI while a save is in progress.
	/// </summary>
	private string rankMessage = string.Empty;
	private string progressMessage = string.Empty;
	
	public string RankMessage { set { rankMessage = value; } }
	public string ProgressMessage { set { progressMessage = value; } }
	
	/// <summary>
	/// -1 means no value has been seen yet, so the first real value is stored without starting a
	/// highlight flash.
	/// </summary>
	private int previousLevelScore = -1;
	private int previousOpponentsRidingCount = -1;
	
	/// <summary>
	/// The GUI is initialised only when this process is not a standalone server; a missing
	/// NetworkManager counts as not a server.
	/// </summary>
	private void Awake()
	{
		if (NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer) 
		{
			Initialize();
		}
	}
	
	/// <summary>
	/// Unity may call this several times per frame, once for each GUI event, so all state changes
	/// here are time-based rather than per-call.
	/// </summary>
	private void OnGUI()
	{
		// Depth and skin are set before any branch, so every sub-renderer below draws with them.
		GUI.depth = this.myDepth;
		GUI.skin = this.mySkin;
		if (levelStatus != null)
		{
			// only draw a level HUD if there is a levelStatus script 
			// and the Game is in normal Game mode (not the MainMenu)
			if (NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer)
			{
				//Do NOT draw GUIs if this is a dedicated server!
				return;
			}
			
			// No HUD at all when it is disabled in config or the level is not in its playing
			// state.
			if (GUIMainConfig.Instance.DisableHUD || !GameManager.Instance.CurrentGameGroup.Level.IsPlaying) { return; }
			
			// While spawning, only the level title and subtitle are shown, without a box; the
			// mode-specific HUDs and the velocity readout wait until spawning ends.
			if (GameManager.Instance.CurrentGameGroup.Level.IsSpawning)
			{
				RenderMainMessage(levelStatus.levelData.fullName, levelStatus.levelData.subtitle, false);
			}
			else
			{
				if (GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.Tutorial)
				{
					// The tutorial HUD keeps drawing while the exit fade runs, so the fade-out
					// started by "Exit Tutorial" can finish after the tutorial is no longer
					// active.
					if (TutorialStateManager.Instance.IsActive || AnimEffectBox.AEBInstance.IsFadingOutToOff)
					{
						RenderTutorialHUD();
					}
				}
				else if (GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.SinglePlayer)
				{
					RenderSinglePlayerLevelGUI();
				}
				else 
				{
					// Every game type other than Tutorial and SinglePlayer gets the generic stats
					// box plus the draggable player-list window.
					RenderGenericHUD();
					// Lazily gives the window its first size, 100 by 15 with the initial fields,
					// when it has never been set.
					if (window.width == 0) { window = new Rect(10, 10, currentWidth, height); }
					
					// disable normal window, if the user has minimized it
					if (Minimized)
					{
						// When minimized, the rect returned by GUI.Window is discarded, so the
						// stored window rect keeps its last laid-out size.
						GUI.Window(myHint, this.window, RenderPlayerList, "Game-Stats", Minimized ? GUI.skin.button : GUI.skin.window);	
					}
					else
					{
						// When expanded, GUILayout.Window sizes the window to its content, and the
						// resulting rect is stored back for the next call.
						window = GUILayout.Window(myHint, this.window, RenderPlayerList, "Game-Stats", Minimized ? GUI.skin.button : GUI.skin.window);
					}
				}
				
				// The velocity readout follows every non-spawning mode, including the tutorial and
				// the single-player end screens.
				RenderVelocity();
			}
		}
	}
	/// <summary>
	/// Render the velocity on screen
	/// </summary>
	public void RenderVelocity()
	{
		// Relies on levelStatus being non-null, which OnGUI checks before calling; nothing is
		// drawn for the mobile camera or while the main camera is inactive.
		Camera mainCamera = levelStatus.CameraManager.CameraMain;
		if (mainCamera.gameObject.active && ! this.levelStatus.CameraManager.UseMobileCam)
		{
			CameraController cameraController = levelStatus.CameraManager.CameraMainFollowSide;
			if (cameraController != null && cameraController.moveCycleDigitally != null)
			{
				MoveCycleDigitally moveCycleDigitally = cameraController.moveCycleDigitally;
				GUIContent velContent = null;
				// A copied style, so the text colour changes below do not alter the skin's shared
				// label style.
				GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
				if (moveCycleDigitally != null)
				{
					// While jumping, the text takes the "guititle" colour. A manual jump shows the
					// remaining fly time. Otherwise the downward speed is shown as a positive
					// number, because CurrentVelocityUp is negated.
					if (moveCycleDigitally.PowerUpHandler.IsJumping)
					{
						labelStyle.normal.textColor = GUI.skin.FindStyle("guititle").normal.textColor;
						
						if (moveCycleDigitally.PowerUpHandler.IsJumpingManually)
						{
							velContent = new GUIContent(string.Format("Velocity: {0} m/s | Fly-Time: {1}",
							                                                 moveCycleDigitally.CurrentVelocity.ToString("0.0"),
							                                                 RenraVelUnityUtils.FormatFloatTime(moveCycleDigitally.PowerUpHandler.JumpingManuallyRemainingTime, false, false)));
						}
						else
						{
							velContent = new GUIContent(string.Format("Velocity: {0} m/s | Down: {1} m/s", 
							                                                 moveCycleDigitally.CurrentVelocity.ToString("0.0"), 
							                                                 (-moveCycleDigitally.CurrentVelocityUp).ToString("0.0")));
							// Falling faster than 100 m/s switches to the "errormsg" colour; for
							// example, CurrentVelocityUp = -120 shows "Down: 120.0 m/s" in that
							// colour.
							if (moveCycleDigitally.CurrentVelocityUp < -100)
							{
								labelStyle.normal.textColor = GUI.skin.FindStyle("errormsg").normal.textColor;
							}
						}
					}
					else
					{
						velContent = new GUIContent(string.Format("Velocity: {0} m/s", moveCycleDigitally.CurrentVelocity.ToString("0.0")));
					}
				}
				else
				{
					velContent = new GUIContent(string.Format("{0} has no MoveCycleDigitally!", cameraController.target.name));
				}
				// The size is measured with a lower-right aligned copy of the label style. The
				// rect is anchored 10 px from the bottom-right corner, so 200×20 text on a
				// 1920×1080 screen lands at (1710, 1050).
				GUIStyle velLabelStyle = new GUIStyle(GUI.skin.label);
				velLabelStyle.alignment = TextAnchor.LowerRight;
				Vector2 velContentSize = velLabelStyle.CalcSize(velContent);
				float margin = 10;
				GUI.Label(new Rect(Screen.width - margin - velContentSize.x, Screen.height - margin - velContentSize.y, velContentSize.x, velContentSize.y), velContent, labelStyle);
			}
		}
	}
	
	/// <summary>
	/// A text with the real time it was received; Age counts seconds since then, unaffected by
	/// Time.timeScale.
	/// </summary>
	private class SystemMessage
	{
		public string text = string.Empty;
		public float rotation;
		public float rotationSpeed = 40;
		public float scale;
		public float yOffset;
		private float receiveTime;
		
		public SystemMessage(string text)
		{
			this.text = text;
			this.receiveTime = Time.realtimeSinceStartup;
		}
		
		/// <summary>
		/// Seconds elapsed since construction, adjusted by any AgeQuicker calls.
		/// </summary>
		public float Age { get { return Time.realtimeSinceStartup - this.receiveTime; } }
		
		/// <summary>
		/// Moves the receive time back, so Age jumps ahead by ageToAdd seconds immediately.
		/// </summary>
		public void AgeQuicker(float ageToAdd)
		{
			this.receiveTime -= ageToAdd;
		}
	}
	
	/// <summary>
	/// Draws a centred title and optional subtitle, with an optional background box, and returns
	/// the y just below the subtitle slot.
	/// </summary>
	private float RenderMainMessage(string mainMsg, string subtitleText, bool renderBox)
	{
		float topPos = 50;
		// The top edge is fixed at 50 px on screens up to 600 px tall and 20% of the height above
		// that; a 1080 px screen starts at 216.
		if (UnityEngine.Screen.height > 600) topPos = Screen.height * 0.2f;
		GUIStyle levelTitleStyle = GUI.skin.FindStyle("levelmaintitle");
		GUIContent levelTitle = new GUIContent(mainMsg);
		// FindStyle returns the skin's own style, so this alignment change stays on the skin after
		// the call; the same is true for the subtitle style below.
		levelTitleStyle.alignment = TextAnchor.MiddleCenter;
		Vector2 levelTitleSize = levelTitleStyle.CalcSize(levelTitle);
		
		GUIStyle levelSubtitleStyle = GUI.skin.FindStyle("levelsubtitle");
		GUIContent levelSubtitle = new GUIContent(subtitleText);
		levelSubtitleStyle.alignment = TextAnchor.MiddleCenter;
		Vector2 levelSubtitleSize = levelSubtitleStyle.CalcSize(levelSubtitle);
		
		if (renderBox)
		{
			float boxX = 0;
			float boxY = 0;
			float boxW = 0;
			float boxH = 0;
			float boxMargin = 15;

			// The box starts a quarter margin (3.75 px) above the title and is the widest text
			// plus 30 px wide. Its height is the title plus 30 when there is no subtitle,
			// otherwise both lines, the subtitle margins, the 10 px gap and 30.
			boxY = topPos - boxMargin * 0.25f;
			if (string.IsNullOrEmpty(subtitleText))
			{
				boxW = levelTitleSize.x + 2*boxMargin;
				boxH = levelTitleSize.y + 2*boxMargin;
			}
			else
			{
				boxW = Mathf.Max(levelTitleSize.x, levelSubtitleSize.x) + 2*boxMargin;
				boxH = levelTitleSize.y + levelSubtitleSize.y + levelSubtitleStyle.margin.top + levelSubtitleStyle.margin.bottom + 10 
					+ 2*boxMargin;
			}
			boxX = Screen.width * 0.5f - boxW * 0.5f;
			GUI.Box(new Rect(boxX, 
			                 boxY,
			                 boxW,
			                 boxH), string.Empty);
		}
		GUI.Label(new Rect(
		                      Screen.width * 0.5f - levelTitleSize.x * 0.5f, 
		                      topPos, 
		                      levelTitleSize.x, 
		                      levelTitleSize.y), levelTitle, levelTitleStyle);
		// The 10 px gap here is the same 10 that the box height reserves between title and
		// subtitle.
		topPos += levelTitleSize.y + 10;
		
		if (!string.IsNullOrEmpty(subtitleText))
		{
			GUI.Label(new Rect(
			                      Screen.width * 0.5f - levelSubtitleSize.x * 0.5f, 
			                      topPos, 
			                      levelSubtitleSize.x, 
			                      levelSubtitleSize.y), levelSubtitle, levelSubtitleStyle);
		}
		// The subtitle height is added even when no subtitle was drawn. For example, topPos 216
		// with a 40 px title gives 266 plus the measured subtitle height.
		return topPos + levelSubtitleSize.y;
	}
	
	/// <summary>
	/// The states are checked in priority order: losing, level-up, game complete, then the running
	/// HUD. Only the running HUD shows live stats.
	/// </summary>
	private void RenderSinglePlayerLevelGUI()
	{
		if (GameManager.Instance.CurrentGameGroup.Level.IsSpawning) { return; }
		
		if (!SinglePlayerStateManager.Instance.IsWinner) {
			RenderMainMessage("GAME OVER!", "Take it easy - it's just a game ... and try again!", false);
			// The game-over screen pairs the message with an immediate retry button; no hi-score
			// panel is offered here.
			RenderTryAgainButton(); // try again right away button
		} 
		else if (SinglePlayerStateManager.Instance.IsNextLevel)
		{
			// Only level IDs 0 and 1 have level-up texts. Any other ID draws no message, though
			// the hi-score panel below still appears.
			switch (SinglePlayerStateManager.Instance.CurrentLevelID)
			{
			case 0:
				RenderMainMessage(string.Format("Yay - Level UP! You gained a score of {2} in {0}!", RenraVelUnityUtils.FormatFloatTime(SinglePlayerStateManager.Instance.LastLevelTime), RenraVelUnityUtils.FormatFloatTime(SinglePlayerStateManager.Instance.LevelsTime), SinglePlayerStateManager.Instance.LevelScore), 
				                 "Now you're ready to take the challenge of: Level 02 - Plus Ceiling!", true);
				break;
			case 1:
				RenderMainMessage(string.Format("Gratz! Level UP! In Level 02 - Plus Ceiling, you gained {1} in {0}!", RenraVelUnityUtils.FormatFloatTime(SinglePlayerStateManager.Instance.LastLevelTime), SinglePlayerStateManager.Instance.LevelScore), 
				                 string.Format("Your total score so far {1} in {0} - now you're ready for the final level for single players!", RenraVelUnityUtils.FormatFloatTime(SinglePlayerStateManager.Instance.LevelsTime), SinglePlayerStateManager.Instance.SessionScore),
				                 true);
				break;
			}
			// Comparing with >= relies on the numeric order of the SecurityLevel enum, so
			// RegisteredUser and every level above it get the hi-score panel.
			if (GameManager.Instance.PlayerSelfData.SecurityLevel >= PlayerManager.SecurityLevel.RegisteredUser)
			{
				RenderHiScoreGUI();
			}
		}
		else if (SinglePlayerStateManager.Instance.IsGameComplete)
		{
			string infoText = string.Format("Congratulations! You Won! You gained a score of {1} in {0}!", RenraVelUnityUtils.FormatFloatTime(SinglePlayerStateManager.Instance.LevelsTime), SinglePlayerStateManager.Instance.SessionScore);
			
			// On completion, registered users and higher levels see different subtitles; players
			// below RegisteredUser get nothing drawn in this branch.
			if (GameManager.Instance.PlayerSelfData.SecurityLevel == PlayerManager.SecurityLevel.RegisteredUser)
			{
				RenderMainMessage(infoText, 
				                 "... wouldn't you like to try multiplayer? Become a full member! ;-)", true);
				RenderHiScoreGUI();
			}
			else if (GameManager.Instance.PlayerSelfData.SecurityLevel > PlayerManager.SecurityLevel.RegisteredUser)
			{
				RenderMainMessage(infoText, 
				                 "... but hey - aren't there players for multiplayer online? ;-)", true);
				RenderHiScoreGUI();
			}
		}
		else
		{
			RenderSinglePlayerHUD();
		}
	}
	
	public void RenderTryAgainButton()
	{
		SinglePlayerStateManager manager = SinglePlayerStateManager.Instance;
		// The button is centred horizontally. Its top sits half a button height above the screen
		// centre, but it is two button heights tall; a 200×30 button on 1920×1080 becomes (860,
		// 525, 200, 60).
		Rect tryAgainButton = new Rect(UnityEngine.Screen.width * 0.5f - 0.5f * GUIMainConfig.Instance.Layout.buttonWidth,
		                               UnityEngine.Screen.height * 0.5f - 0.5f * GUIMainConfig.Instance.Layout.buttonHeight,
		                               GUIMainConfig.Instance.Layout.buttonWidth,
		                               2 * GUIMainConfig.Instance.Layout.buttonHeight);
		
		GUIContent moreContent = new GUIContent("Try Again", "Try again immediately");
		if (GUI.Button(tryAgainButton, moreContent))
		{
			manager.TryAgain();
		}
	}
	
	/// <summary>
	/// A 450×110 panel whose top edge sits at the vertical screen centre. It shows a prompt, then
	/// either save progress or the action buttons on one row at topPos.
	/// </summary>
	public void RenderHiScoreGUI()
	{
		SinglePlayerStateManager manager = SinglePlayerStateManager.Instance;
		float margin = 15;
		float boxHeight = 110;
		float boxWidth = 450;
		
		float boxX = Screen.width*0.5f - boxWidth*0.5f;
		float boxY = Screen.height*0.5f;
		
		GUIStyle labelStyle = GUI.skin.FindStyle("levelsubtitle");
		GUIContent labelContent = new GUIContent(string.Format("What would you like to do next, {0}?", GameManager.Instance.PlayerSelfData.PlayerName));
		// Changes alignment on the skin's shared "levelsubtitle" style, which RenderMainMessage
		// also sets to centre.
		labelStyle.alignment = TextAnchor.MiddleCenter;
		Vector2 contentSize = labelStyle.CalcSize(labelContent);
		GUI.Box(new Rect(boxX, 
		                 boxY,
		                 boxWidth,
		                 boxHeight), string.Empty);
		GUI.Label(new Rect(
		                      Screen.width * 0.5f - contentSize.x * 0.5f, 
		                      boxY + 5, 
		                      contentSize.x, 
		                      contentSize.y), labelContent, labelStyle);
		
		// The button row starts 25.5 px (1.7 margins) plus the prompt height and its margins below
		// the panel top.
		float topPos = boxY + 1.7f * margin + contentSize.y + labelStyle.margin.bottom + labelStyle.margin.top;
		
		if (manager.IsSavingHiScore)
		{
			GUIStyle progressStyle = GUI.skin.FindStyle("guititle");
			GUIContent progressContent = new GUIContent(this.progressMessage);
			progressStyle.alignment = TextAnchor.MiddleCenter;
			Vector2 progressSize = progressStyle.CalcSize(progressContent);
			GUI.Label(new Rect(
								  Screen.width * 0.5f - progressSize.x * 0.5f, 
								  topPos-2, 
								  progressSize.x, 
								  progressSize.y), progressContent, progressStyle);
			// The rank line is drawn just above the progress line.
			if (!string.IsNullOrEmpty(this.rankMessage))
			{
				progressContent = new GUIContent(this.rankMessage);
				progressStyle.alignment = TextAnchor.MiddleCenter;
				progressSize = progressStyle.CalcSize(progressContent);
				GUI.Label(new Rect(
					Screen.width * 0.5f - progressSize.x * 0.5f, 
					topPos-2-progressSize.y-2, 
					progressSize.x, 
					progressSize.y), progressContent, progressStyle);
			}
		}
		else
		{
			// Before completion, two buttons sit either side of the centre: Save at centre − width
			// − 15 and Continue at centre + 15. After completion, three buttons: Save at centre −
			// 1.5·width − 15, Main Menu at centre − 0.5·width, and Another Round at centre +
			// 0.5·width + 15.
			string continueText = SinglePlayerStateManager.Instance.IsGameComplete ? "Main Menu!" : "Continue!";
			float continueFactor = SinglePlayerStateManager.Instance.IsGameComplete ? 1.5f : 1;
			float continueFactorX = SinglePlayerStateManager.Instance.IsGameComplete ? 0.5f : 0.0f;
			float continueFactorX2 = SinglePlayerStateManager.Instance.IsGameComplete ? 0.0f : 1.0f;
			// Because of the short-circuit, the Save button is not even drawn once a hi-score has
			// been saved.
			if (!manager.HasSavedHiScore && GUI.Button(new Rect(
			               Screen.width * 0.5f - continueFactor * GUIMainConfig.Instance.Layout.buttonWidth - margin,
			               topPos,
			               GUIMainConfig.Instance.Layout.buttonWidth,
			               GUIMainConfig.Instance.Layout.buttonHeight), "Save HiScore!"))
			{
				// Saving runs as a coroutine on this component, which gets progress updates
				// through the ProgressMessage and RankMessage setters.
				StartCoroutine(manager.SaveHiScores(this));
			}
			if (GUI.Button(new Rect(
			               Screen.width * 0.5f - continueFactorX * GUIMainConfig.Instance.Layout.buttonWidth + continueFactorX2 * margin,
			               topPos,
			               GUIMainConfig.Instance.Layout.buttonWidth,
			               GUIMainConfig.Instance.Layout.buttonHeight), continueText))
			{
				manager.UserActionOccured();
			}
			if (SinglePlayerStateManager.Instance.IsGameComplete)
			{
				if (GUI.Button(new Rect(
				               		Screen.width * 0.5f + 0.5f * GUIMainConfig.Instance.Layout.buttonWidth + margin,
				               		topPos,
				               		GUIMainConfig.Instance.Layout.buttonWidth,
				               		GUIMainConfig.Instance.Layout.buttonHeight), "Another Round!"))
				{
					manager.TryAgain();
				}
			}
		}
	}
	
	/// <summary>
	/// Fresh style copies are made on every call, so the flash colours never leak into the skin.
	/// The labels use fixed 70 px name and 50 px number columns.
	/// </summary>
	public void RenderSinglePlayerHUD()
	{
		SinglePlayerStateManager manager = SinglePlayerStateManager.Instance;
		
		Color normalFontColor = Color.white;
		
		GUIStyle labelStyle = GUI.skin.GetStyle("singleplayerhudlevel");
		labelStyle = new GUIStyle(labelStyle);
		labelStyle.alignment = TextAnchor.UpperLeft;
		GUIStyle labelStyleRight = new GUIStyle(labelStyle);
		labelStyleRight.alignment = TextAnchor.UpperRight;
		
		GUIStyle statsStyle = GUI.skin.GetStyle("singleplayerhudstats");
		statsStyle = new GUIStyle(statsStyle);
		statsStyle.alignment = TextAnchor.UpperLeft;
		GUIStyle statsStyleRight = new GUIStyle(statsStyle);
		statsStyleRight.alignment = TextAnchor.UpperRight;
		
		GUILayoutOption nameWidth = GUILayout.Width(70);
		GUILayoutOption numWidth = GUILayout.Width(50);
		
		GUI.Box(this.singlePlayerGUIRect, string.Empty);
		
		GUILayout.BeginArea(this.singlePlayerGUIRectArea);
		GUILayout.BeginVertical();
		GUILayout.Label(manager.CurrentLevelName, labelStyle);
		
		// On a change the time is recorded, and the flash starts only if an earlier value existed.
		// The row then shows previousLevelScore, which equals the manager's score after this
		// update.
		if (previousLevelScore != manager.LevelScore)
		{
			levelScoreChanged = (previousLevelScore != -1);
			previousLevelScore = manager.LevelScore;
			levelScoreChangedTime = Time.realtimeSinceStartup;	
		}
		// Ends the flash once more than hiLightFadeOut seconds have passed since the last change.
		if (Time.realtimeSinceStartup - levelScoreChangedTime > hiLightFadeOut)
		{
			levelScoreChanged = false;
		}
		if (levelScoreChanged)
		{
			normalFontColor = labelStyle.normal.textColor;
			// Fades from hiLightColor back to the style colour over hiLightFadeOut seconds; e.g.
			// with a fade of 1 and 0.25 s elapsed the colour is 25% of the way back. The reset
			// above keeps the factor from exceeding 1 for long.
			labelStyle.normal.textColor = Color.Lerp(hiLightColor, normalFontColor, (Time.realtimeSinceStartup - levelScoreChangedTime) / hiLightFadeOut);
			labelStyleRight.normal.textColor = labelStyle.normal.textColor;
		}
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Score:", labelStyle, nameWidth);
		GUILayout.Label(previousLevelScore.ToString(), labelStyleRight, numWidth);
		GUILayout.EndHorizontal();
		
		if (levelScoreChanged)
		{
			// Restores the colour after the flashing row; labelStyle is not used for any later row
			// in this call.
			labelStyle.normal.textColor = normalFontColor;
			labelStyleRight.normal.textColor = normalFontColor;	
		}
		
		GUILayout.Space(5);
		
		// The AI-bot count gets the same change detection and fade as the score, with its own
		// previous-value and timestamp fields.
		if (previousOpponentsRidingCount != manager.OpponentsRidingCount)
		{
			opponentsRidingCountChanged = (previousOpponentsRidingCount != -1);
			previousOpponentsRidingCount = manager.OpponentsRidingCount;
			opponentsRidingCountChangedTime = Time.realtimeSinceStartup;	
		}
		if (Time.realtimeSinceStartup - opponentsRidingCountChangedTime > hiLightFadeOut)
		{
			opponentsRidingCountChanged = false;
		}
		if (opponentsRidingCountChanged)
		{
			normalFontColor = statsStyle.normal.textColor;
			statsStyle.normal.textColor = Color.Lerp(hiLightColor, normalFontColor, (Time.realtimeSinceStartup - opponentsRidingCountChangedTime) / hiLightFadeOut);
			statsStyleRight.normal.textColor = statsStyle.normal.textColor;
		}
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("AI-Bots:", statsStyle, nameWidth);
		GUILayout.Label(string.Format("{0}/{1}", manager.OpponentsRidingCount, manager.OpponentsCount), statsStyleRight, numWidth);
		GUILayout.EndHorizontal();
		
		// This restore matters: statsStyle and statsStyleRight also draw the remaining rows, which
		// would otherwise inherit the flash colour.
		if (opponentsRidingCountChanged)
		{
			statsStyle.normal.textColor = normalFontColor;
			statsStyleRight.normal.textColor = normalFontColor;
		}
		GUILayout.BeginHorizontal();
		GUILayout.Label("Level Time:", statsStyle, nameWidth);
		GUILayout.Label(RenraVelUnityUtils.FormatFloatTime(manager.LevelTime), statsStyleRight, numWidth);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Session Time:", statsStyle, nameWidth);
		GUILayout.Label(RenraVelUnityUtils.FormatFloatTime(manager.SessionTime), statsStyleRight, numWidth);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Session Score:", statsStyle, nameWidth);
		GUILayout.Label(manager.SessionScore.ToString(), statsStyleRight, numWidth);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Overall Score:", statsStyle, nameWidth);
		GUILayout.Label(manager.OverallScore.ToString(), statsStyleRight, numWidth);
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// Same layout and styles as the single-player HUD, but fed from the local player's stats. It
	/// shares previousLevelScore and the score flash fields with that HUD.
	/// </summary>
	public void RenderGenericHUD()
	{
		Color normalFontColor = Color.white;
		
		GUIStyle labelStyle = GUI.skin.GetStyle("singleplayerhudlevel");
		labelStyle = new GUIStyle(labelStyle);
		labelStyle.alignment = TextAnchor.UpperLeft;
		GUIStyle labelStyleRight = new GUIStyle(labelStyle);
		labelStyleRight.alignment = TextAnchor.UpperRight;
		
		GUIStyle statsStyle = GUI.skin.GetStyle("singleplayerhudstats");
		statsStyle = new GUIStyle(statsStyle);
		statsStyle.alignment = TextAnchor.UpperLeft;
		GUIStyle statsStyleRight = new GUIStyle(statsStyle);
		statsStyleRight.alignment = TextAnchor.UpperRight;
		
		GUILayoutOption nameWidth = GUILayout.Width(70);
		GUILayoutOption numWidth = GUILayout.Width(50);

		GUI.Box(this.genericHUDRect, string.Empty);
		
		GUILayout.BeginArea(this.genericHUDRectArea);
		GUILayout.BeginVertical();
		GUILayout.Label(levelStatus.levelData.shortName, labelStyle);
		
		// The same -1 sentinel rule applies: a player's first score is shown without flashing.
		if (previousLevelScore != GameManager.Instance.PlayerSelfData.Stats.LevelScore)
		{
			levelScoreChanged = (previousLevelScore != -1);
			previousLevelScore = GameManager.Instance.PlayerSelfData.Stats.LevelScore;
			levelScoreChangedTime = Time.realtimeSinceStartup;	
		}
		if (Time.realtimeSinceStartup - levelScoreChangedTime > hiLightFadeOut)
		{
			levelScoreChanged = false;
		}
		if (levelScoreChanged)
		{
			normalFontColor = labelStyle.normal.textColor;
			labelStyle.normal.textColor = Color.Lerp(hiLightColor, normalFontColor, (Time.realtimeSinceStartup - levelScoreChangedTime) / hiLightFadeOut);
			labelStyleRight.normal.textColor = labelStyle.normal.textColor;
		}
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Score:", labelStyle, nameWidth);
		GUILayout.Label(previousLevelScore.ToString(), labelStyleRight, numWidth);
		GUILayout.EndHorizontal();
		
		if (levelScoreChanged)
		{
			labelStyle.normal.textColor = normalFontColor;
			labelStyleRight.normal.textColor = normalFontColor;	
		}
		
		GUILayout.Space(5);
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Overall Score:", statsStyle, nameWidth);
		GUILayout.Label(GameManager.Instance.PlayerSelfData.Stats.OverallScore.ToString(), statsStyleRight, numWidth);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label("Level Time:", statsStyle, nameWidth);
		GUILayout.Label(RenraVelUnityUtils.FormatFloatTime(GameManager.Instance.PlayerSelfData.GameGroup.TimePlayingInGame), statsStyleRight, numWidth);
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
	/// <summary>
	/// GUI.matrix is saved before AnimateBoxEffects and restored at the end even when the box is
	/// not drawn, so whatever matrix is active during the animation does not carry into later GUI
	/// code.
	/// </summary>
	public void RenderTutorialHUD()
	{
		TutorialStateManager manager = TutorialStateManager.Instance;
		
		GUIStyle labelStyle = GUI.skin.GetStyle("levelsubtitle");
		labelStyle = new GUIStyle(labelStyle);
		labelStyle.alignment = TextAnchor.UpperLeft;
		GUIStyle stepLabelStyle = GUI.skin.GetStyle("guititle");
		stepLabelStyle = new GUIStyle(stepLabelStyle);
		stepLabelStyle.alignment = TextAnchor.UpperLeft;

		Rect rect = new Rect(5, 5, 270, 140);
		Matrix4x4 svMat = GUI.matrix;
		if (AnimEffectBox.AEBInstance.AnimateBoxEffects(rect))
		{
			GUI.BeginGroup(rect);
			// Inside BeginGroup, coordinates are relative to the group, so the box and layout area
			// start at 0,0.
			rect = new Rect(0, 0, rect.width, rect.height);
			GUI.Box(rect, string.Empty);

			GUILayout.BeginArea(rect);
			GUILayout.BeginVertical();
			GUILayout.Space(20);
			// buttons
			GUILayout.BeginHorizontal();
			GUILayout.Space(20);
			GUILayoutOption buttonWidth = GUILayout.Width(GUIMainConfig.Instance.Layout.buttonWidth / 2);
			GUILayoutOption buttonWidthLong = GUILayout.Width(GUIMainConfig.Instance.Layout.buttonWidth);
			// "<" is disabled on the first step.
			GUI.enabled = manager.CurrentStep > 0;
			if (GUILayout.Button("<", buttonWidth))
			{
				manager.PreviousStep();
				AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.RotateFadeLeft);
			}
			// ">" is disabled on the last step, and in Pro tutorials also from MaxAllowedProStep
			// onward. With 5 steps, step index 4 disables it.
			GUI.enabled = manager.CurrentStep < manager.CurrentStepCount - 1;
			if (manager.CurrentTutorialLevel == TutorialStateManager.TutorialLevel.Pro)
			{
				GUI.enabled = GUI.enabled && (manager.CurrentStep < manager.MaxAllowedProStep);
			}
			if (GUILayout.Button(">", buttonWidth))
			{
				manager.NextStep();
				AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.RotateFadeRight);
			}
			// Re-enabled before Exit, so leaving the tutorial is always possible.
			GUI.enabled = true;
			GUILayout.Space(20);
			if (GUILayout.Button("Exit Tutorial", buttonWidthLong))
			{
				manager.ExitTutorial();
				AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.FadeOutToOff);
			}
			GUILayout.EndHorizontal();
			// labels
			GUILayout.Label(manager.CurrentTutorialName, labelStyle);
			GUILayout.BeginHorizontal();
			GUILayout.Space(20);
			string labelString = string.Format("{0}/{1}: {2}", manager.CurrentStepHuman, manager.CurrentStepCount, manager.CurrentStepName);
			GUILayout.Label(labelString, stepLabelStyle);
			GUILayout.EndHorizontal();
			GUILayout.Space(5);
			// The sub-step progress is drawn as a scrollbar whose thumb spans 0 to
			// CurrentSubStepHuman out of CurrentSubStepCount; sub-step 2 of 5 fills 40%.
			if (manager.CurrentSubStepCount > 0)
			{
				GUILayout.BeginHorizontal();
				GUILayout.Space(20);
				GUILayout.HorizontalScrollbar(0, manager.CurrentSubStepHuman, 0, manager.CurrentSubStepCount);
				GUILayout.Space(20);
				GUILayout.EndHorizontal();
			}
			GUILayout.EndVertical();
			GUILayout.EndArea();
			
			GUI.EndGroup();
		}
		GUI.matrix = svMat;
	}
	
	/// <summary>
	/// Window function for the stats window. When expanded, it lays out the team and player rows
	/// and recomputes idealWidth and height from scratch; drag and resize handling runs in both
	/// states.
	/// </summary>
	public void RenderPlayerList(int id)
	{
		if (!Minimized)
		{
			Camera mainCamera = levelStatus.CameraManager.CameraMain;
			PlayerData myData = GameManager.Instance.PlayerSelfData;
			
			// Without own team data every team counts once. Otherwise the count is the living
			// members of the other teams, so 0 means no rival is still riding.
			int teamsLeft = 0;
			// add all teamsLeft in that game minus ourselves
			foreach (TeamData team in GameManager.Instance.CurrentGameGroup)
				if (myData == null || myData.Team == null) 
				{ 
					teamsLeft++;
				} 
				else if (!myData.Team.Equals(team))
				{ 
					foreach (PlayerData pd in team.TeamMembers)
						if (pd.IsAlive) teamsLeft++;
				}
			
			GUILayout.BeginVertical();
			
			// These start values are the minimum window size; every row, header and button below
			// only adds to them.
			idealWidth = 80;
			height = 60;
			
			// We won, so leave it as is
			if (GUIMainConfig.Instance.selectedGameType != GUIMainConfig.GameType.Practice && 
				GUIMainConfig.Instance.selectedGameType != GUIMainConfig.GameType.Multiplayer && teamsLeft == 0)
			{
				// The win message appears only outside Practice and Multiplayer, when teamsLeft is
				// zero, and replaces the whole list.
				GUILayout.Label("You WON!!! ", (GUIStyle)"alive");
				
				idealWidth = 100;
				height = 70;
			}
			else
			{
				foreach (TeamData team in GameManager.Instance.CurrentGameGroup)
				{
					GUIStyle textStyle = new GUIStyle(GUI.skin.label);
					textStyle.font = GUI.skin.FindStyle("alive").font;
					
					GUIContent textContent = new GUIContent(string.Format("{0}", team.TeamName, textStyle));
					Vector2 size = textStyle.CalcSize (textContent);
					
					// Each team name widens the estimate by its text width plus margins and 20 px
					// of padding.
					idealWidth = Mathf.Max(idealWidth, size.x + 20 + textStyle.margin.left + textStyle.margin.right);
					
					List<PlayerData> teamMembers = team.TeamMembers;
					
					if (teamMembers.Count > 0)
					{
						bool needHeader = true;
						// During spawning, a team header appears only once at least one member has
						// CycleParameters, meaning it has been spawned.
						if (!GameManager.Instance.CurrentGameGroup.Level.IsSpawningFinished)
						{
							int actualSpawnedInLevel = 0;
							foreach (PlayerData p in teamMembers)
                                if (p.CycleParameters != null) actualSpawnedInLevel++;
							// don't show header if no member has yet been spawned
							needHeader = (actualSpawnedInLevel > 0);
						}
						
						if (needHeader)
						{
							GUILayout.Label(textContent, textStyle); 
							height += size.y + textStyle.margin.top + textStyle.margin.bottom;
						}
					}
					
					foreach (PlayerData player in teamMembers)
					{
						// skip players that have not been spawned yet
						if (!GameManager.Instance.CurrentGameGroup.Level.IsSpawningFinished && player.CycleParameters == null) continue;
						
						// Living players, and everyone while spawning, are drawn in their
						// WallColor with "Spawned in Level" or "Riding"; the rest are "Crashed" in
						// the skin's "dead" style.
						if ((GameManager.Instance.CurrentGameGroup.Level.IsSpawningFinished && player.IsAlive) || player.IsAlive || ! GameManager.Instance.CurrentGameGroup.Level.IsSpawningFinished)
						{
							textStyle = new GUIStyle(GUI.skin.label);
							textStyle.font = GUI.skin.FindStyle("alive").font;
							textStyle.normal.textColor = player.WallColor;
							string riddenCheckpointsText = string.Empty;
							if (!GameManager.Instance.CurrentGameGroup.Level.IsSpawningFinished)
							{
								textContent = new GUIContent(string.Format("{0}: Spawned in Level", 
								                                                  player.PlayerName));
							}
							else
							{
                                textContent = new GUIContent(string.Format("{0}: Riding{1}",
                                                                                  player.PlayerName,
                                                                                  riddenCheckpointsText));
							}
						}
						else
						{
                            textStyle = GUI.skin.FindStyle("dead");
							textContent = new GUIContent(string.Format("{0}: Crashed", 
							                                                  player.PlayerName));
						}

						// this is for the mainCamera spectator-mode
						GUILayout.BeginHorizontal();
						
						GUIStyle buttonStyle = GUI.skin.button;
						
						Vector2 buttonSize = new Vector2();
						size = textStyle.CalcSize (textContent);
						
						// The label takes the widest width seen so far, keeping the name column
						// aligned across players and frames.
						labelWidth = Mathf.Max(labelWidth, size.x);
						
						GUILayout.Label(textContent, textStyle, GUILayout.Width(labelWidth)); 

						bool changedHeight = false;
                        // A "View" button appears when this player is alive and the local player
                        // is not, the mobile camera is off, spawning has finished, and the main
                        // camera is inactive or not already following this player.
                        if (player.IsAlive && !myData.IsAlive)
						{
							if (! levelStatus.CameraManager.UseMobileCam)
							{
								CameraController camCon = levelStatus.CameraManager.CameraMainFollowSide;
								Transform camTarget = player.CycleParameters.cameraReference;
								if (GameManager.Instance.CurrentGameGroup.Level.IsSpawningFinished)
								{
									// there's something to view ...
									if (! mainCamera.gameObject.active || camCon.target != camTarget)
									{
										changedHeight = true;
										
										GUIContent buttonContent = new GUIContent("View");
										buttonSize = buttonStyle.CalcSize (buttonContent);
										if (GUILayout.Button(buttonContent, GUILayout.Width(buttonSize.x + 5)))
										{												 
											levelStatus.CameraManager.StartSpectatorMode(myData, player);
											camCon.NearCameraScale();
											
											log.DebugFormat("Switched to spectator mode, watching {0}", player);
										}
										idealWidth = Mathf.Max(idealWidth, 
										                   buttonSize.x + buttonStyle.margin.left + buttonStyle.margin.right
										                   + labelWidth + textStyle.margin.left + textStyle.margin.right + 20
										                   );
									}
								}
							}
						}
						else
						{
							idealWidth = Mathf.Max(idealWidth, labelWidth + textStyle.margin.left + textStyle.margin.right + 20);
						}
						
						// A row that showed the View button adds button height and no spectator
						// list; other rows add label height and, if anyone spectates, list the
						// spectators on the same line.
						if (!changedHeight) 
						{
							// lets add the spectators in same line if there is not enough space ...
							if (player.SpectatorCount > 0)
							{
								GUIContent specContent = new GUIContent(string.Format("Spectator(s): {0}", player.GetSpectatorList()));
								Vector2 specSize = textStyle.CalcSize (specContent);
								
								GUILayout.Label(specContent, textStyle);
								
								idealWidth = Mathf.Max(idealWidth, 
								                   specSize.x + labelWidth 
								                   + 2*textStyle.margin.left + 2*textStyle.margin.right 
								                   + 20);
							}
							else
							{
								idealWidth = Mathf.Max(idealWidth, labelWidth + textStyle.margin.left + textStyle.margin.right + 20);
							}

							height += size.y + textStyle.margin.top + textStyle.margin.bottom;
						}
						else
						{
							height += buttonSize.y + buttonStyle.margin.top + buttonStyle.margin.bottom;
						}
						GUILayout.EndHorizontal();
					}
				}
				
                // A dead local player gets an Overview button once spawning has finished. The row
                // height is reserved for it even when the "Overview mode active" row is shown
                // instead.
                if (!myData.IsAlive && GameManager.Instance.CurrentGameGroup.Level.IsSpawningFinished)
				{
					GUILayout.Space(10);
					height += 10;
					// Overview Camera
					GUIContent buttonContent = new GUIContent("Overview");
					GUIStyle buttonStyle = GUI.skin.button;
					Vector2 buttonSize = buttonStyle.CalcSize (buttonContent);
					height += buttonSize.y + buttonStyle.margin.top + buttonStyle.margin.bottom;
					// With the main camera active, the button switches the jump and main cameras
					// off and the overview camera on, then enters spectator mode with no target.
					// Otherwise ">" cycles the overview camera.
					if (mainCamera.gameObject.active)
					{
						if (GUILayout.Button(buttonContent))
						{
							// there's something to view ...
							this.levelStatus.CameraManager.CameraJumpActivation(false);
							this.levelStatus.CameraManager.CameraMainActivation(false);
							this.levelStatus.CameraManager.CameraOverviewActivation(true);
							this.levelStatus.CameraManager.StartSpectatorMode(myData, null);
						}
					}
					else
					{
						GUILayout.BeginHorizontal();
						GUIContent content = new GUIContent("Overview mode active");
						GUIContent nextContent = new GUIContent(">");
						Vector2 size = GUI.skin.label.CalcSize(content);
						Vector2 nextSize = GUI.skin.button.CalcSize(nextContent);

						GUILayout.Label(content);
						if (GUILayout.Button(nextContent))
						{
							this.levelStatus.CameraManager.CameraOverviewActivationNext();					
						}
						
						GUILayout.EndHorizontal();
						
						idealWidth = Mathf.Max(idealWidth, size.x + GUI.skin.label.margin.left + GUI.skin.label.margin.right
						                       + nextSize.x + GUI.skin.button.margin.left + GUI.skin.button.margin.right + 20);
					}
				}
				
				// Exit Spectator-Mode
                if (!myData.IsAlive && levelStatus.CameraManager.IsSpectatorMode)
				{
					GUILayout.Space(10);
					height += 10;
					// Shown only while a dead local player is spectating; the button ends
					// spectator mode.
					GUIContent buttonContent = new GUIContent("Leave Spectator Mode");
					GUIStyle buttonStyle = GUI.skin.button;
					Vector2 size = buttonStyle.CalcSize (buttonContent);
					idealWidth = Mathf.Max(idealWidth, size.x + buttonStyle.margin.left + buttonStyle.margin.right + 20);
					height += size.y + buttonStyle.margin.top + buttonStyle.margin.bottom;
					if (GUILayout.Button(buttonContent))
					{
						this.levelStatus.CameraManager.EndSpectatorMode(myData);
					}
				}
			}
			
			GUILayout.EndVertical();
			
			// Frame-rate-scaled easing toward idealWidth; with widthDamping 3 at 60 fps, 100 moves
			// to 99 when the target is 80.
			currentWidth = Mathf.Lerp(currentWidth, idealWidth, Time.deltaTime*widthDamping);
		}
		
		// Called for both minimized and expanded windows, so dragging and resizing work in either
		// state.
		HandleDragOrResize(id);
	}
}
