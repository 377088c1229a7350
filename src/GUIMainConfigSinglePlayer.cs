/*
 * Draws three immediate-mode GUI panels for solo play: a tutorial picker, the practice-session
 * sliders and a single-player description. Each Draw method reads its values from the GameManager
 * or TutorialStateManager singletons and writes any change back in the same call, so it is meant
 * to run on every GUI pass. The tutorial panel indexes tutorialLevels 0 to 2 of the current game
 * group, so that group needs at least three entries.
 */
using UnityEngine;

public class GUIMainConfigSinglePlayer {
	
	GUIMainConfigLayout Layout { get { return GUIMainConfig.Instance.Layout; } }
	
	public GUIMainConfigSinglePlayer ()
	{
	}
	
	public void DrawConfigurationTutorial (GUIStyle guiTitleStyle) {
		GameGroupData gameGroup = GameManager.Instance.CurrentGameGroup;
		
		GUILayout.Label("The Illumination Tutorial", guiTitleStyle);
		
		GUIStyle guiGeneralText = new GUIStyle(GUI.skin.label);
		guiGeneralText.wordWrap = true;
		
		GUILayout.Label ("The tutorials are meant to get you started with Traces of Illumination as quickly as possible. There are three tutorials for different skill levels. While Newbie is for people who have never played a game like this before, Amateur and Pro are for experienced Snake(et al.)-pilots. Select your tutorial and click the Play button or press ctrl + p on your keyboard to start playing.", guiGeneralText);
		// Works on a local copy and compares each toggle against it. A toggle returns true if it
		// is drawn on and not clicked, or drawn off and clicked. Later toggles overwrite earlier
		// ones. Example: with Newbie set, clicking Amateur gives true from the Newbie toggle, then
		// true from the Amateur toggle, so the result is Amateur and the options act as radio
		// buttons.
		TutorialStateManager.TutorialLevel newTutorialLevel = TutorialStateManager.Instance.CurrentTutorialLevel;

		// An option is greyed out while its level's scene cannot be loaded yet. Indexes 0, 1 and 2
		// pair with Newbie, Amateur and Pro.
		GUI.enabled = Application.CanStreamedLevelBeLoaded(gameGroup.tutorialLevels[0].fileName);
		if (GUILayout.Toggle(newTutorialLevel == TutorialStateManager.TutorialLevel.Newbie, "Part 1: Newbie (Turning left and right, the impact of walls)")) {
			newTutorialLevel = TutorialStateManager.TutorialLevel.Newbie;
		}
		
		GUI.enabled = Application.CanStreamedLevelBeLoaded(gameGroup.tutorialLevels[1].fileName);
		if (GUILayout.Toggle(newTutorialLevel == TutorialStateManager.TutorialLevel.Amateur, "Part 2: Amateur (How to use the camera professionally ;-) )")) {
			newTutorialLevel = TutorialStateManager.TutorialLevel.Amateur;
		}
		
		GUI.enabled = Application.CanStreamedLevelBeLoaded(gameGroup.tutorialLevels[2].fileName);
		if (GUILayout.Toggle(newTutorialLevel == TutorialStateManager.TutorialLevel.Pro, "Part 3: Pro (Power-Ups and how to use them most effectively)")) {
			newTutorialLevel = TutorialStateManager.TutorialLevel.Pro;
		}
		
		// Re-enables the GUI so controls drawn after this panel are not left disabled.
		GUI.enabled = true;
		
		// Writing back and bumping only on a real change keeps the animation from replaying on
		// every GUI pass.
		if (newTutorialLevel != TutorialStateManager.Instance.CurrentTutorialLevel) {
			TutorialStateManager.Instance.CurrentTutorialLevel = newTutorialLevel;
			AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
		}
	}
	
	public void DrawConfigurationPractice (GUIStyle guiTitleStyle) {
		GUILayout.Label("Configuration for Practice Session", guiTitleStyle);
		
		GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			GUIContent labelTeamCount = new GUIContent("Team Count: ");
			GUIContent labelTeamSize = new GUIContent("Team Size: ");
			GUIContent labelDiffLevel = new GUIContent("Opponents Difficulty: ");
			GUIContent labelProactive = new GUIContent("Opponents Proactivity: ");
			
			// The width is measured from the longest of the four labels plus 10 pixels, so all
			// slider rows line up.
			Vector2 vLabelArea = GUI.skin.label.CalcSize(labelProactive);
			vLabelArea = new Vector2(vLabelArea.x + 10f, vLabelArea.y);
			
			//Calculate the width of the sliders
			GUILayoutOption opLabelWidth = GUILayout.Width(vLabelArea.x);
			GUILayoutOption opSliderWidth = GUILayout.Width(120);
			GUILayoutOption opValueLabelWidth = GUILayout.Width(15);
			
			GUIStyle guiValueLabel = new GUIStyle(GUI.skin.label);
			guiValueLabel.alignment = TextAnchor.UpperRight;
			
			//Team count
			GUILayout.BeginHorizontal();
				GUILayout.Label(labelTeamCount, opLabelWidth);
				// The slider returns a float, and RoundToInt snaps it to whole numbers: dragging
				// to 2.6 stores 3. The range is 1 to 4 teams.
				GameManager.Instance.TeamCount = Mathf.RoundToInt(GUILayout.HorizontalSlider(
					GameManager.Instance.TeamCount, 1, 4, opSliderWidth));
				GUILayout.Label(GameManager.Instance.TeamCount.ToString(), guiValueLabel, opValueLabelWidth);
			GUILayout.EndHorizontal();
			//Team Size
			GUILayout.BeginHorizontal();
				GUILayout.Label(labelTeamSize, opLabelWidth);
				GameManager.Instance.TeamSize = Mathf.RoundToInt(GUILayout.HorizontalSlider(
					GameManager.Instance.TeamSize, 1, 5, opSliderWidth));
				GUILayout.Label(GameManager.Instance.TeamSize.ToString(), guiValueLabel, opValueLabelWidth);
			GUILayout.EndHorizontal();
			//Difficulty
			GUILayout.BeginHorizontal();
				GUILayout.Label(labelDiffLevel, opLabelWidth);
				GameManager.Instance.DifficultyLevel = Mathf.RoundToInt(GUILayout.HorizontalSlider(
					GameManager.Instance.DifficultyLevel, 1, 10, opSliderWidth));
				GUILayout.Label(GameManager.Instance.DifficultyLevel.ToString(), guiValueLabel, opValueLabelWidth);
			GUILayout.EndHorizontal();
			//Proactivity
			GUILayout.BeginHorizontal();
				GUILayout.Label(labelProactive, opLabelWidth);
				// Proactivity spans 0 to 40, so it is the only one of these settings that can be
				// zero.
				GameManager.Instance.ProactiveLevel = Mathf.RoundToInt(GUILayout.HorizontalSlider(
					GameManager.Instance.ProactiveLevel, 0, 40, opSliderWidth));
				GUILayout.Label(GameManager.Instance.ProactiveLevel.ToString(), guiValueLabel, opValueLabelWidth);
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			
			// One team of one player means there are no opponents or teammates, so a warning is
			// drawn next to the sliders.
			if (GameManager.Instance.TeamCount == 1 && GameManager.Instance.TeamSize == 1){
				GUIMainConfig.Instance.Layout.DrawErrorLabel("You'll be playing alone!");
			}

			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}
	
	public void DrawConfigurationSinglePlayer (GUIStyle guiTitleStyle) {
		GUILayout.Label("Single-Player Game", guiTitleStyle);
		
		
		GUIStyle guiGeneralText = new GUIStyle(GUI.skin.label);
		guiGeneralText.wordWrap = true;
		
		// {0} is filled with WebAccess.Instance.LinkBaseURL, the site where the high-score lists
		// are shown.
		GUILayout.Label(string.Format("Traces of Illumination is mainly designed to be played with other people. However, you can also play the first three levels alone with the single-player mode. To practice for multiplayer - or, much more fun: For a good ranking in the high-score lists that the world can see on {0}. The faster you win, the better your score - be famous, be a hero, be the best TraceOn player in the single-player realm!\n\nThe time for each level is saved, as well as the overall time (if you make it to the end).\n\nA little tip from the pros: You can farm power-ups and then use them in one very intense session (power-ups are kept between sessions).", WebAccess.Instance.LinkBaseURL), guiGeneralText);
	}
	
}
