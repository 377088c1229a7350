/*
 * Draws the system settings panel as two half-width columns. The left column holds screen
 * resolution, fullscreen or windowed mode and speaker mode. The right column holds auto-adjust,
 * the quality level, the image-effect switches and the audio mode. Each control reads the live
 * value from Screen, AudioSettings, QualitySettings or a manager singleton and applies a change at
 * once. A change also sets visualsHaveChanged, and at the end of the pass that flag triggers one
 * Bump animation. The method is meant to run on every GUI pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIMainConfigSystemSettings {
	
	GUIMainConfigLayout Layout { get { return GUIMainConfig.Instance.Layout; } }
	
	public GUIMainConfigSystemSettings ()
	{
	}
	
	public void DrawSystemSettings (GUIStyle guiTitleStyle) {
		
		bool visualsHaveChanged = false;
		
		GUILayout.BeginHorizontal();
			// Each column is half the configuration box width minus the side margin.
			GUILayout.BeginHorizontal(GUILayout.Width(Layout.ConfigurationBoxWidth*(0.5f) - Layout.sideMargin));
				GUILayout.BeginVertical();
		
					GUILayout.Label("Screen Resolution", guiTitleStyle);
		
					int lastWidth = 0, lastHeight = 0;
					List<Resolution> resolutions = new List<Resolution>();
					// Skips an entry whose width and height equal those of the entry just before
					// it, for example the same size listed at several refresh rates. Only
					// neighbouring duplicates are caught, so this depends on equal sizes being
					// listed next to each other.
					foreach (Resolution res in Screen.resolutions) {
						if (res.width != lastWidth || res.height != lastHeight){
							resolutions.Add(res);
						}
						lastWidth = res.width;
						lastHeight = res.height;
					}

					GUILayout.BeginHorizontal();
					int i = 0, switchAt = 0;
					GUILayout.BeginVertical();
					for (;i < resolutions.Count; i++) {
						Resolution res = resolutions[i];
						string label = string.Format("{2}: {0}x{1}", res.width, res.height, i);
						// The toggle is drawn on for the current screen size. The inner check
						// stops the already-active toggle, which returns true on every pass, from
						// calling SetResolution again.
						if (GUILayout.Toggle(res.width == Screen.width && res.height == Screen.height, label))
						{
							if (res.width != Screen.width || res.height != Screen.height) {
								// Keeps the current fullscreen state while changing only the size.
								Screen.SetResolution(res.width, res.height, Screen.fullScreen);
								visualsHaveChanged = true;
							}
						}
						
						// Starts a second column once i reaches (Count-2)/2. With 10 entries,
						// (10-2)/2 = 4, so entries 0 to 4 go left and 5 to 9 go right. switchAt
						// makes sure the split happens only once.
						if (switchAt == 0 && i >= (resolutions.Count-2)/2){
							switchAt ++;
							GUILayout.EndVertical();
							GUILayout.BeginVertical();
						}
					}
					GUILayout.EndVertical();
					GUILayout.EndHorizontal();					
		
					GUILayout.Label("Screen Type", guiTitleStyle);
					GUILayout.BeginHorizontal();
						// The extra fullscreen check means the mode is only assigned when it
						// actually switches, because the active toggle returns true on every pass.
						if (GUILayout.Toggle(Screen.fullScreen, "Fullscreen") && !Screen.fullScreen){
							Screen.fullScreen = true; visualsHaveChanged = true;
						}
						if (GUILayout.Toggle(!Screen.fullScreen, "Windowed") && Screen.fullScreen){
							Screen.fullScreen = false; visualsHaveChanged = true;
						}
					GUILayout.EndHorizontal();	

					// Both enums are shown as their raw int values.
					GUILayout.Label(string.Format("Speaker Mode: {0} / {1}", (int)AudioSettings.speakerMode, (int)AudioSettings.driverCaps), guiTitleStyle);
					
					GUILayoutOption opMode = GUILayout.Width(70);
					
					// Uses the same local-copy radio pattern as the quality and audio rows: the
					// last toggle returning true wins.
					AudioSpeakerMode currentAudioSpeakerMode = SoundManager.Instance.CurrentAudioSpeakerMode;
					GUILayout.BeginHorizontal();
						if (GUILayout.Toggle(currentAudioSpeakerMode == AudioSpeakerMode.Stereo, "Stereo", opMode)) {
							currentAudioSpeakerMode = AudioSpeakerMode.Stereo;
						}
						if (GUILayout.Toggle(currentAudioSpeakerMode == AudioSpeakerMode.Quad, "Quad", opMode)) {
							currentAudioSpeakerMode = AudioSpeakerMode.Quad;
						}
						if (GUILayout.Toggle(currentAudioSpeakerMode == AudioSpeakerMode.Surround, "Surround", opMode)) {
							currentAudioSpeakerMode = AudioSpeakerMode.Surround;
						}
					GUILayout.EndHorizontal();
					GUILayout.BeginHorizontal();
						if (GUILayout.Toggle(currentAudioSpeakerMode == AudioSpeakerMode.Mode5point1, "5.1", opMode)) {
							currentAudioSpeakerMode = AudioSpeakerMode.Mode5point1;
						}
						if (GUILayout.Toggle(currentAudioSpeakerMode == AudioSpeakerMode.Mode7point1, "7.1", opMode)) {
							currentAudioSpeakerMode = AudioSpeakerMode.Mode7point1;
						}
						if (GUILayout.Toggle(currentAudioSpeakerMode == AudioSpeakerMode.Prologic, "Prologic", opMode)) {
							currentAudioSpeakerMode = AudioSpeakerMode.Prologic;
						}
					GUILayout.EndHorizontal();
					
					// The new mode is stored in SoundManager and also applied to AudioSettings. It
					// sets visualsHaveChanged even though it is an audio setting, so it still
					// bumps.
					if (currentAudioSpeakerMode != SoundManager.Instance.CurrentAudioSpeakerMode){
						SoundManager.Instance.CurrentAudioSpeakerMode = currentAudioSpeakerMode;
						AudioSettings.speakerMode = currentAudioSpeakerMode;
						visualsHaveChanged = true;
					}
		
				GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal(GUILayout.Width(Layout.ConfigurationBoxWidth*(0.5f) - Layout.sideMargin));
				GUILayout.BeginVertical();
				
					GUILayout.Label("Quality Settings", guiTitleStyle);
					
					// Auto-Adjustment System
					GUILayout.BeginHorizontal();
						GUILayoutOption opVeryBigLi = GUILayout.Width(185);
						GUILayout.Label("Auto-Adjust Quality Settings", opVeryBigLi);
						// "Off" is drawn checked when DisableAutoAdaption is true, so Off means
						// auto-adjustment is disabled.
						bool disableAutoAdaption = QualityManager.Instance.DisableAutoAdaption;
						if (GUILayout.Toggle(disableAutoAdaption, "Off"))
							disableAutoAdaption = true;
						if (GUILayout.Toggle(!disableAutoAdaption, "On"))
							disableAutoAdaption = false;
						
						if (disableAutoAdaption != QualityManager.Instance.DisableAutoAdaption) {
							QualityManager.Instance.DisableAutoAdaption = disableAutoAdaption;
							visualsHaveChanged = true;
						}
	
					GUILayout.EndHorizontal();
					
					GUILayout.BeginHorizontal();
						// Offers six QualityLevel values from Fastest to Fantastic. The four
						// middle levels are labelled 2 to 5.
						QualityLevel currentLevel = QualitySettings.currentLevel;
						if (GUILayout.Toggle(currentLevel == QualityLevel.Fastest, "Fastest"))
							currentLevel = QualityLevel.Fastest;
						if (GUILayout.Toggle(currentLevel == QualityLevel.Fast, "2"))
							currentLevel = QualityLevel.Fast;
						if (GUILayout.Toggle(currentLevel == QualityLevel.Simple, "3"))
							currentLevel = QualityLevel.Simple;
						if (GUILayout.Toggle(currentLevel == QualityLevel.Good, "4"))
							currentLevel = QualityLevel.Good;
						if (GUILayout.Toggle(currentLevel == QualityLevel.Beautiful, "5"))
							currentLevel = QualityLevel.Beautiful;
						if (GUILayout.Toggle(currentLevel == QualityLevel.Fantastic, "Best"))
							currentLevel = QualityLevel.Fantastic;
					GUILayout.EndHorizontal();
					
					if (currentLevel != QualitySettings.currentLevel)
					{
						QualitySettings.currentLevel = currentLevel;
						visualsHaveChanged = true;
					}
					
					GUILayout.Space(5);
					
					GUILayout.BeginHorizontal();
						GUI.enabled = true;
						GUILayout.Label("Fancy Image Effects", opVeryBigLi);
						bool disableImageEffects = QualityManager.Instance.DisableAllImageEffects;
						if (GUILayout.Toggle(disableImageEffects, "Off"))
							disableImageEffects = true;
						if (GUILayout.Toggle(!disableImageEffects, "On"))
							disableImageEffects = false;
						
						if (disableImageEffects != QualityManager.Instance.DisableAllImageEffects) {
							QualityManager.Instance.DisableAllImageEffects = disableImageEffects;
							visualsHaveChanged = true;
						}
						GUI.enabled = true;
					GUILayout.EndHorizontal();
					
					GUILayout.BeginHorizontal();
						// The row is enabled only when image effects are on and either auto-adjust
						// is on or the chosen level is at least SelfExplosionMinBlurQuality. It
						// uses the local currentLevel, so a quality click in this same pass
						// already counts.
						GUI.enabled = !QualityManager.Instance.DisableAllImageEffects &&
							(!QualityManager.Instance.DisableAutoAdaption ||
								currentLevel >= QualityManager.Instance.SelfExplosionMinBlurQuality);
						GUILayout.Label("Self Explosion Motion Blur", opVeryBigLi);
						bool disableSelfExplosionEffects = QualityManager.Instance.DisableSelfExplosionEffects;
						if (GUILayout.Toggle(disableSelfExplosionEffects, "Off"))
							disableSelfExplosionEffects = true;
						if (GUILayout.Toggle(!disableSelfExplosionEffects, "On"))
							disableSelfExplosionEffects = false;
						
						if (disableSelfExplosionEffects != QualityManager.Instance.DisableSelfExplosionEffects) {
							QualityManager.Instance.DisableSelfExplosionEffects = disableSelfExplosionEffects;
							visualsHaveChanged = true;
						}
						GUI.enabled = true;
					GUILayout.EndHorizontal();

					GUILayout.BeginHorizontal();
						// Same rule as the self-explosion row, except the level only has to meet
						// either of the two opponent thresholds.
						GUI.enabled = !QualityManager.Instance.DisableAllImageEffects &&
							(!QualityManager.Instance.DisableAutoAdaption ||//The normal tile-mesh explosion effect needs a good
								currentLevel >= QualityManager.Instance.OpponentExplosionMinQuality ||//gpu - if we've got one,
								currentLevel >= QualityManager.Instance.OpponentExplosionMinBlurQuality);//allow motion blur, too
						GUILayout.Label("Opponent Explosion Motion Blur", opVeryBigLi);
						bool disableExplosionEffects = QualityManager.Instance.DisableExplosionEffects;
						if (GUILayout.Toggle(disableExplosionEffects, "Off"))
							disableExplosionEffects = true;
						if (GUILayout.Toggle(!disableExplosionEffects, "On"))
							disableExplosionEffects = false;
						
						if (disableExplosionEffects != QualityManager.Instance.DisableExplosionEffects) {
							QualityManager.Instance.DisableExplosionEffects = disableExplosionEffects;
							visualsHaveChanged = true;
						}
						GUI.enabled = true;
					GUILayout.EndHorizontal();
					
					GUILayout.Label("Audio", guiTitleStyle);
					
					// Audio mode uses the same radio pattern, with three choices.
					SoundManager.AudioMode currentAudioSetting = SoundManager.Instance.CurrentAudioMode;
						
					if (GUILayout.Toggle(currentAudioSetting == SoundManager.AudioMode.AllSound, "Music & Effects"))
						currentAudioSetting = SoundManager.AudioMode.AllSound;
					if (GUILayout.Toggle(currentAudioSetting == SoundManager.AudioMode.OnlyEffects, "No Music - but Effects"))
						currentAudioSetting = SoundManager.AudioMode.OnlyEffects;
					if (GUILayout.Toggle(currentAudioSetting == SoundManager.AudioMode.Mute, "Mute (Total Silence)"))
						currentAudioSetting = SoundManager.AudioMode.Mute;
					
					if (currentAudioSetting != SoundManager.Instance.CurrentAudioMode) {
						SoundManager.Instance.CurrentAudioMode = currentAudioSetting;
						visualsHaveChanged = true;
					}
					
					GUIStyle guiGeneralText = new GUIStyle(GUI.skin.label);
					guiGeneralText.wordWrap = true;
					
					// Switches on the stored mode after the write above, so a click made this pass
					// already picks the message shown.
					switch (SoundManager.Instance.CurrentAudioMode) {
					case SoundManager.AudioMode.AllSound:
						GUILayout.Label("OBVATO whispers: Good choice!!!", guiGeneralText);
						break;
					case SoundManager.AudioMode.OnlyEffects:
						GUILayout.Label("OBVATO says: Are you sure? The music's cool! You really shouldn't switch it off... It's what made the download that big!", guiGeneralText);
						break;
					case SoundManager.AudioMode.Mute:
						GUILayout.Label("OBVATO shouts: WHAT? You can't be serious! DO NOT DO THAT! C'mon, put on a headphone, turn it up real loud and switch to Music & Effects. That's the way it was designed. You won't regret it!", guiGeneralText);
						break;
					}
		
				GUILayout.EndVertical();
			GUILayout.EndHorizontal();	
		GUILayout.EndHorizontal();
		
		// However many settings changed in this pass, only one animation plays.
		if (visualsHaveChanged) {
			AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
		}
	}
}
