/*
 * Runs the tutorial parts through EngineDriver. StartPart loads the menu, types the name Ada,
 * starts a part by its button or by Ctrl plus its number, and waits until TutorialStateManager is
 * active in that part's scene. Tests then follow the steps by the text on screen: WaitFor polls
 * for a text, SkipTo presses Return until the text shows, and Answer waits for a prompt and
 * presses its key. Some tests seed PlayerPrefs before starting and later point
 * PlayerPrefs.FilePath at prefsFile to read back what was stored. One test builds a MusicManager
 * on its own, without any scene.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// The tutorial through the host's scenes: a part started from the desktop menu runs its steps in
/// its scene; then the rules of the step runner and of the Pro part's sections.
public class TutorialTests : PortalGameTest
{
    /// <summary>
    /// A manager left over from an earlier test is removed at once: DestroyImmediate rather than
    /// Destroy, because Destroy only takes effect at the end of the frame.
    /// </summary>
    public TutorialTests()
    {
        if (TutorialStateManager.Instance != null) Object.DestroyImmediate(TutorialStateManager.Instance.gameObject);
    }

    /// <summary>
    /// Read on every use, so each check sees the manager that exists at that moment.
    /// </summary>
    private static TutorialStateManager Tutorial { get { return TutorialStateManager.Instance; } }

    /// The desktop menu with the player's name typed in, then the part's start button (or Ctrl+part).
    private void StartPart(int part, bool byShortcut = false)
    {
        Host.Scenes.Register(portal.Url);
        EngineDriver.LoadScene("AStartup");
        EngineDriver.RunSeconds(1f);
        EngineDriver.Type("Ada");
        EngineDriver.RunFrames(2);
        if (byShortcut) {
            // Enum arithmetic picks the digit key: part 2 gives KeyCode.Alpha2, pressed while
            // LeftControl is held.
            Press(KeyCode.Alpha0 + part, KeyCode.LeftControl);
        } else {
            EngineDriver.Click("Start Tutorial Part [" + part + "]");
        }
        // Activation gets up to 20 seconds; the scene must then be Tutorial_Part followed by the
        // part's number.
        RunUntil(() => Tutorial.IsActive, 20f);
        Assert.Equal("Tutorial_Part" + part, Application.loadedLevelName);
    }

    /// <summary>
    /// Matches anywhere in the screen dump, so a prefix of a longer text is enough.
    /// </summary>
    private static bool Shows(string text) { return EngineDriver.Screen().Contains(text); }

    private static void WaitFor(string text, float maxSeconds = 60f)
    {
        RunUntil(() => Shows(text), maxSeconds);
    }

    /// Return cuts each wait short until the text shows.
    private static void SkipTo(string text)
    {
        // The text is checked before each press, so no Return is pressed once it shows. At most
        // 100 presses, 0.3 seconds apart, give about 30 seconds before the final assert fails the
        // test.
        for (int i = 0; i < 100 && !Shows(text); i++) {
            Press(KeyCode.Return);
            EngineDriver.RunSeconds(0.3f);
        }
        Assert.True(Shows(text));
    }

    private static void Press(KeyCode key, params KeyCode[] modifiers)
    {
        // Two frames after every key let the game register it before the next screen check.
        EngineDriver.PressKey(key, modifiers);
        EngineDriver.RunFrames(2);
    }

    /// Answers a step that asks for a key once its text shows.
    private static void Answer(string text, KeyCode key)
    {
        WaitFor(text);
        Press(key);
        // Half a second lets the step react before the next prompt is awaited.
        EngineDriver.RunSeconds(0.5f);
    }

    [Fact]
    public void PartOneRunsItsTextsInOrderWaitsForTheKeysAndCrashesItAsksForAndEndsInTheMenu()
    {
        StartPart(1);
        WaitFor("Hello Ada! Welcome to");
        Assert.True(Shows("1/3: Intro"));
        Assert.True(Shows("Exit Tutorial"));
        SkipTo("... now!");

        SkipTo("Ada, put your right hand on the arrow key block.");
        WaitFor("hit the left arrow key");
        // Ten seconds without the key must not bring the praise, so this step waits for input
        // rather than timing out; the first left turn leads to the praise, which asks for another.
        EngineDriver.RunSeconds(10f);
        Assert.False(Shows("Well done!!! Try it again!"));
        Press(KeyCode.LeftArrow);
        Answer("Well done!!! Try it again!", KeyCode.LeftArrow);
        Answer("Now try making a right turn", KeyCode.RightArrow);
        Answer("make another right turn!", KeyCode.RightArrow);
        WaitFor("Yeah! Now you know how to control your cycle.");

        SkipTo("Alright, Ada - now it's time to learn about the trace-walls and walls...");
        SkipTo("Do a first left turn!");
        Answer("Do a first left turn!", KeyCode.LeftArrow);
        Answer("And a second one", KeyCode.LeftArrow);
        Answer("do a third left-turn", KeyCode.LeftArrow);
        // Only the crash into the own trace-wall lets the part go on.
        WaitFor("Very well done, Ada!", 20f);
        SkipTo("Look to your right!!!");
        Answer("make a right turn!", KeyCode.RightArrow);
        WaitFor("Again: Very well done, Ada!", 20f);
        SkipTo("You're not a newbie anymore, Ada!");
        // The last text returns to AStartup with the tutorial inactive and part 2 offered.
        RunUntil(() => Application.loadedLevelName == "AStartup", 20f);
        Assert.False(Tutorial.IsActive);
        Assert.True(Shows("Start Tutorial Part [2]"));
    }

    [Fact]
    public void CtrlTwoStartsPartTwoWhoseSectionsTabShiftTabAndTheHudButtonsSwitchAndExitGoesBack()
    {
        StartPart(2, true);
        WaitFor("Welcome back, Ada! Now you’ll learn how to control the camera.");
        Assert.True(Shows("1/6: Check what you've learned..."));
        Assert.True(Shows("Amateur: The Camera"));

        // Section 1 plays Track03. After Tab moves to section 2, Track04 must take over within 9
        // seconds while soundTracks[3] stops.
        Assert.Equal("Track03", MusicManager.Instance.CurrentTrackAudioSource.name);
        Press(KeyCode.Tab);
        WaitFor("There's five different camera distances available in", 20f);
        Assert.True(Shows("2/6: Selecting a Camera Distance"));
        // The section's track takes over at the loop start of the one playing.
        RunUntil(() => MusicManager.Instance.CurrentTrackAudioSource.name == "Track04", 9f);
        Assert.True(MusicManager.Instance.CurrentTrackAudioSource.isPlaying);
        Assert.False(MusicManager.Instance.soundTracks[3].isPlaying);
        // Shift+Tab and the HUD's < button go back one section; the > button goes forward one.
        Press(KeyCode.Tab, KeyCode.LeftShift);
        WaitFor("1/6: Check what you've learned...", 20f);
        EngineDriver.Click(">");
        WaitFor("2/6: Selecting a Camera Distance", 20f);
        EngineDriver.Click("<");
        WaitFor("1/6: Check what you've learned...", 20f);

        EngineDriver.Click("Exit Tutorial");
        RunUntil(() => Application.loadedLevelName == "AStartup", 10f);
        Assert.False(Tutorial.IsActive);
        // Leaving the tutorial keeps Amateur as the chosen level.
        Assert.Equal(TutorialStateManager.TutorialLevel.Amateur, Tutorial.CurrentTutorialLevel);
    }

    /// The fade of a finished section's last step ends its track; the next section's track, queued
    /// during the fade, plays after it at full volume.
    [Fact]
    public void ATrackQueuedWhileAFadeOutRunsPlaysAfterIt()
    {
        var go = new GameObject("MusicManager");
        // The object stays inactive while the component is added and its tracks assigned, because
        // Unity runs Awake only when the object becomes active, so the manager starts with both
        // tracks present.
        go.active = false;
        MusicManager music = go.AddComponent<MusicManager>();
        music.soundTracks = new[] { Host.Scenes.Sound(go, "Track00", 8f, true), Host.Scenes.Sound(go, "Track01", 8f, true) };
        go.active = true;
        music.NextTrack = 0;
        EngineDriver.RunSeconds(1f);
        music.HarshFadeOut(4f);
        EngineDriver.RunSeconds(2f);
        // Queued 2 seconds into the fade; the checks come 2.5 seconds later, 4.5 after the fade of
        // 4 began, when track 0 has stopped and track 1 plays at volume 1.
        music.NextTrack = 1;
        EngineDriver.RunSeconds(2.5f);
        Assert.False(music.soundTracks[0].isPlaying);
        Assert.True(music.soundTracks[1].isPlaying);
        Assert.Equal(1f, music.soundTracks[1].volume);
    }

    [Fact]
    public void APayingCustomersMenuChoosesThePartAndPlaysIt()
    {
        Host.Scenes.Register(portal.Url);
        EngineDriver.LoadScene("AStartup");
        // Three seconds of menu startup pass before the level is raised, and two frames let the
        // menu show the Tutorial button.
        EngineDriver.RunSeconds(3f);
        GameManager.Instance.PlayerSelfData.SecurityLevel = PlayerManager.SecurityLevel.PayingCustomer;
        EngineDriver.RunFrames(2);
        EngineDriver.Click("Tutorial");
        EngineDriver.RunFrames(2);
        EngineDriver.Click("Part 3: Pro (Power-Ups and how to use them most effectively)");
        EngineDriver.RunFrames(2);
        // Choosing the Pro entry sets the level before Play starts it in Tutorial_Part3.
        Assert.Equal(TutorialStateManager.TutorialLevel.Pro, Tutorial.CurrentTutorialLevel);
        EngineDriver.Click("[P]lay Tutorial");
        RunUntil(() => Tutorial.IsActive, 20f);
        Assert.Equal("Tutorial_Part3", Application.loadedLevelName);
        WaitFor("1/9: Look what you've learned so far!");
    }

    [Fact]
    public void ReturnCutsAWaitShortAndBackspaceGoesBackOneStepOrRepeatsTheFirst()
    {
        StartPart(1);
        WaitFor("Hello Ada!");
        // Sub-steps count from 1. Return moves to 2, Backspace returns to 1, and a second
        // Backspace on the first step keeps it at 1.
        Assert.Equal(1, Tutorial.CurrentSubStepHuman);
        Press(KeyCode.Return);
        EngineDriver.RunSeconds(0.3f);
        Assert.Equal(2, Tutorial.CurrentSubStepHuman);
        Assert.True(Shows("... and thank you for doing the tutorial!"));
        Press(KeyCode.Backspace);
        EngineDriver.RunSeconds(0.3f);
        Assert.Equal(1, Tutorial.CurrentSubStepHuman);
        Press(KeyCode.Backspace);
        EngineDriver.RunSeconds(0.3f);
        Assert.Equal(1, Tutorial.CurrentSubStepHuman);
    }

    [Fact]
    public void AKeyStepIgnoresOtherKeysAndEndsOnItsKeyOrItsAlternative()
    {
        StartPart(2);
        WaitFor("Welcome back, Ada!");
        // Four Tabs move from section 1 to section 5 of 6.
        for (int i = 0; i < 4; i++) Press(KeyCode.Tab);
        WaitFor("5/6: Locking the Camera Straight", 20f);
        SkipTo("Make sure you are in the default distance: Press 3!");
        int step = Tutorial.CurrentSubStepHuman;
        Press(KeyCode.LeftArrow);
        // Eight seconds after a wrong key the step has not moved; 3 advances it by one, and Z, the
        // alternative named beside Y, advances it by one more.
        EngineDriver.RunSeconds(8f);
        Assert.Equal(step, Tutorial.CurrentSubStepHuman);
        Press(KeyCode.Alpha3);
        EngineDriver.RunSeconds(0.3f);
        Assert.Equal(step + 1, Tutorial.CurrentSubStepHuman);
        Assert.True(Shows("Now, to lock the camera, press Z or Y!"));
        Press(KeyCode.Z);
        EngineDriver.RunSeconds(0.3f);
        Assert.Equal(step + 2, Tutorial.CurrentSubStepHuman);
        Assert.True(Shows("Make a left turn"));
    }

    [Fact]
    public void ACrashInTheMazeTakesTheFailureBranch()
    {
        StartPart(2);
        WaitFor("Welcome back, Ada!");
        // Five Tabs reach the last section, where pressing A positions the camera before the maze.
        for (int i = 0; i < 5; i++) Press(KeyCode.Tab);
        Answer("make sure the cam is to your right (press A)!", KeyCode.A);
        WaitFor("Look at that!!!");
        // Three left turns 1.5 seconds apart ride the cycle into a crash, after which only the
        // failure texts show.
        for (int i = 0; i < 3; i++) {
            Press(KeyCode.LeftArrow);
            EngineDriver.RunSeconds(1.5f);
        }
        WaitFor("Sorry - you didn't make it!", 10f);
        WaitFor("But you can try again...", 20f);
        Assert.False(Shows("Yeah! You made it, Ada!!!"));
    }

    [Fact]
    public void AWrongKeyWhenTheProPartAsksForCockpitViewEndsTheTutorial()
    {
        StartPart(3);
        WaitFor("Welcome back!");
        Assert.True(Shows("1/9: Look what you've learned so far!"));
        WaitFor("Go to cockpit view ...", 90f);
        // 5 is not the cockpit key (the next test answers this prompt with 1), so the part shows
        // its message and returns to the menu.
        Press(KeyCode.Alpha5);
        WaitFor("-Pro, you would know how to activate cockpit view!", 20f);
        RunUntil(() => Application.loadedLevelName == "AStartup", 20f);
    }

    [Fact]
    public void LeavingWhileTheFirstProSectionsSlowMotionRunsLetsTheGameTimeRunAgain()
    {
        StartPart(3);
        // Each prompt of the first Pro section is answered with its key: 1 for cockpit, and Q and
        // E to look left and right.
        Answer("Go to cockpit view ...", KeyCode.Alpha1);
        Answer("Turn left ...", KeyCode.LeftArrow);
        Answer("Turn right ...", KeyCode.RightArrow);
        Answer("Make another left turn ...", KeyCode.LeftArrow);
        Answer("Now look left!", KeyCode.Q);
        Answer("Look right!", KeyCode.E);
        // From "Huh???" on, a left turn starts the slow motion.
        Answer("Switch back to the default camera distance!", KeyCode.LeftArrow);
        TimeManager time = GameManager.Instance.CurrentGameGroup.TimeManager;
        Assert.True(time.IsBulletTime);
        EngineDriver.Click("Exit Tutorial");
        RunUntil(() => Application.loadedLevelName == "AStartup", 10f);
        // The music has faded out and stopped before the slow motion's end.
        EngineDriver.RunSeconds(16f);
        // Sixteen seconds after leaving, bullet time is off and the time scale is back at 1.
        Assert.False(time.IsBulletTime);
        Assert.Equal(1f, time.TimeScale);
    }

    [Fact]
    public void TheProPartOpensOnlyTheSectionsReachedBeforeWhichCtrlRResets()
    {
        // A stored 8 brings the greeting for a repeat and lets Tab reach past section 8.
        PlayerPrefs.SetInt("MaxAllowedProStep", 8);
        StartPart(3);
        WaitFor("Hey Ada, I really like that you repeat this!!!");
        for (int i = 0; i < 9; i++) Press(KeyCode.Tab);
        WaitFor("9/9: Dream Time", 20f);
        Press(KeyCode.Tab, KeyCode.LeftShift);
        WaitFor("8/9: Shoot Wall", 20f);
        // Leaving the last section does not count as finishing the Pro part.
        Assert.Equal(8, Tutorial.MaxAllowedProStep);

        // After Ctrl+R a Tab stays in section 8, and the screen line for the > button ends with
        // disabled.
        Press(KeyCode.R, KeyCode.LeftControl);
        WaitFor("Tutorial reset to initial state!", 2f);
        Press(KeyCode.Tab);
        EngineDriver.RunSeconds(2f);
        Assert.Equal(8, Tutorial.CurrentStepHuman);
        Assert.EndsWith("disabled", Array.Find(EngineDriver.Screen().Split('\n'), l => l.StartsWith("[Button] \">\"")).TrimEnd());
        // A new start reads the preferences file again.
        PlayerPrefs.FilePath = prefsFile;
        // The -1 defaults tell a missing key from a stored one: the reset wrote MaxAllowedProStep
        // 0 and FirstTime 1.
        Assert.Equal(0, PlayerPrefs.GetInt("MaxAllowedProStep", -1));
        Assert.Equal(1, PlayerPrefs.GetInt("FirstTime", -1));
    }

    [Fact]
    public void InTheMapSectionTheNextStepsKeySkipsToItAndFinishingTheSectionOpensTheNextOne()
    {
        PlayerPrefs.SetInt("MaxAllowedProStep", 1);
        StartPart(3);
        WaitFor("Hey Ada, I really like that you repeat this!!!");
        Press(KeyCode.Tab);
        WaitFor("2/9: Map", 20f);
        // Riding straight on collects the map that falls in front of the cycle.
        WaitFor("That was easy, wasn't it?", 30f);
        Assert.Equal(1, GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.Map));
        // Without a key no step is skipped.
        WaitFor("Now, Ada, how do you activate this?");
        WaitFor("Look at the power-up icon ...");
        // Pressing M at the icon step jumps past the step that asks for M, so its text never
        // appears.
        Press(KeyCode.M);
        WaitFor("Very well done, now do a few turns and look at the map", 20f);
        Assert.False(Shows("Can you see the key M in there?"));

        SkipTo("There's one advanced level where you're really lost without a map ;-)");
        // Finishing the Map section moves on to section 3 and writes MaxAllowedProStep 2 to the
        // preferences file.
        RunUntil(() => Tutorial.CurrentStepHuman == 3, 30f);
        PlayerPrefs.FilePath = prefsFile;
        Assert.Equal(2, PlayerPrefs.GetInt("MaxAllowedProStep", -1));
    }
}
