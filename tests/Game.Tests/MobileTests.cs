/*
 * Each test starts the mobile scenes through StartMobile, which sets the screen size, registers
 * the scenes without a portal URL and loads AStartup__Mobile. The tests then click, type or tap
 * and read the rendered screen text, the EZScreenPlacement positions of named objects and the
 * stored preferences. The constructor starts each test at quality Good, and Dispose puts the
 * resolution and dpi back to 1024x768 and 96 after the base cleanup, because the tests change
 * both.
 */
using System;
using UnityEngine;
using Xunit;

/// The mobile start and its sprite-UI menu as the host builds them, and the performance test overlay.
public class MobileTests : GameTest, IDisposable
{
    public MobileTests()
    {
        // The quality tests step from this level: Tutorials moves it to Beautiful, and Faster
        // moves it to Simple.
        QualitySettings.currentLevel = QualityLevel.Good;
    }

    public new void Dispose()
    {
        base.Dispose();
        Screen.SetResolution(1024, 768, false);
        Screen.dpi = 96f;
    }

    /// A phone start: the mobile start scene on a screen of that size.
    private static void StartMobile(int width, int height)
    {
        Screen.SetResolution(width, height, false);
        // The mobile scenes are registered with no portal URL.
        Host.Scenes.Register(null);
        EngineDriver.LoadScene("AStartup__Mobile");
        // After one frame, the welcome screen shows with its progress bar still at 0.00.
        EngineDriver.RunFrame();
    }

    private static string Shown(string text)
    {
        // Quoting the text makes Contains match the whole label, so "Play" is not found inside a
        // longer text.
        return "\"" + text + "\"";
    }

    private static EZScreenPlacement Placement(string name)
    {
        return GameObject.Find(name).GetComponent<EZScreenPlacement>();
    }

    [Fact]
    public void MobileStartWelcomesLoadsTheMenuAndItsButtonsEditTheNameAndStartAGame()
    {
        StartMobile(800, 480);
        string screen = EngineDriver.Screen();
        Assert.Contains(Shown("Welcome!"), screen);
        // The welcome screen shows today's date as dd.MM.yyyy.
        Assert.Contains(DateTime.Now.ToString("dd.MM.yyyy"), screen);
        Assert.Contains("[UIProgressBar] 0.00", screen);
        EngineDriver.RunFrames(5);
        Assert.DoesNotContain("[UIProgressBar] 0.00", EngineDriver.Screen());

        EngineDriver.RunSeconds(1);
        Assert.Equal("AMainMenu_Mobile", Application.loadedLevelName);
        // After the menu loads, TracerManager sits under SceneLoadingManager.
        Assert.Equal(SceneLoadingManager.Instance.transform, TracerManager.Instance.transform.parent);
        screen = EngineDriver.Screen();
        foreach (string text in new[] { "Light Cycles", NetworkManager.Instance.mpGameComment, "Press Return to chat",
                                        "Play", "Tutorials", "Practice", "Multiplayer", "Configuration" }) {
            Assert.Contains(Shown(text), screen);
        }
        Assert.DoesNotContain("Pick your nickname", screen);

        // The menu slides out, the nickname panel in.
        float menuX = Placement("Play").screenPos.x;
        EngineDriver.Click("Configuration");
        EngineDriver.RunSeconds(1.1f);
        Assert.True(Placement("Play").screenPos.x < 0);
        EngineDriver.RunSeconds(2.1f);
        screen = EngineDriver.Screen();
        Assert.Contains(Shown("Pick your nickname"), screen);
        Assert.DoesNotContain(Shown("Play"), screen);
        Assert.Equal(0f, Placement("TextFieldNickname").screenPos.x);

        EngineDriver.Type("Ann");
        EngineDriver.Click("Next");
        // After Next and 3.2 s, the name is taken and Play is back at exactly its recorded x.
        EngineDriver.RunSeconds(3.2f);
        Assert.Equal("Ann", GameManager.Instance.PlayerSelfData.PlayerName);
        Assert.Contains(Shown("Play"), EngineDriver.Screen());
        Assert.Equal(menuX, Placement("Play").screenPos.x);

        EngineDriver.Click("Play");
        EngineDriver.RunSeconds(0.2f);
        Assert.Equal(GUIMainConfig.GameType.SinglePlayer, GUIMainConfig.Instance.SelectedGameType);
        // Play chooses single player and loads the first registered level.
        Assert.Equal(Host.Scenes.Levels[0].fileName, Application.loadedLevelName);
    }

    [Fact]
    public void LaterStartsShowTheFirstAndLastStartAndTheCountKeptInThePreferences()
    {
        StartMobile(800, 480);
        EngineDriver.RunSeconds(0.5f);
        // The first start records its date and a start count of 1.
        DateTime first = GamePreferences.Instance.GetDateTime(GUIManagerStartup.PREF_FIRST_START_DATE, DateTime.MinValue);
        Assert.Equal(1, GamePreferences.Instance.GetInt(GUIManagerStartup.PREF_START_COUNT, 0));

        DestroyAll();
        StartMobile(800, 480);
        // The second start shows the first date to the minute and "Start Count: 1", while the
        // stored count then reads 2.
        Assert.Contains(string.Format("First date: {0:dd.MM.yyyy HH:mm}, Last date: ", first), EngineDriver.Screen());
        Assert.Contains("Start Count: 1\"", EngineDriver.Screen());
        Assert.Equal(2, GamePreferences.Instance.GetInt(GUIManagerStartup.PREF_START_COUNT, 0));
    }

    [Fact]
    public void PracticeStartsAPracticeGameAndTutorialsAndMultiplayerStepTheQuality()
    {
        StartMobile(800, 480);
        EngineDriver.RunSeconds(1);
        EngineDriver.Click("Tutorials");
        EngineDriver.RunSeconds(0.5f);
        // Tutorials raises Good to Beautiful and shows the name in parentheses. The two
        // Multiplayer clicks bring Beautiful down to Simple, two levels lower in Unity's
        // QualityLevel order.
        Assert.Equal(QualityLevel.Beautiful, QualitySettings.currentLevel);
        Assert.Contains("(Beautiful)", EngineDriver.Screen());
        EngineDriver.Click("Multiplayer");
        EngineDriver.Click("Multiplayer");
        EngineDriver.RunFrames(2);
        Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);

        EngineDriver.Click("Practice");
        EngineDriver.RunSeconds(0.2f);
        Assert.Equal(GUIMainConfig.GameType.Practice, GUIMainConfig.Instance.SelectedGameType);
        // Practice loads the file of the current game group's current level.
        Assert.Equal(GameManager.Instance.CurrentGameGroup.CurrentLevel.fileName, Application.loadedLevelName);
    }

    [Fact]
    public void AfterAGameTheMenuComesBackAndPlayStartsAnother()
    {
        StartMobile(800, 480);
        EngineDriver.RunSeconds(1);
        float menuX = Placement("Play").screenPos.x;
        EngineDriver.Click("Practice");
        EngineDriver.RunSeconds(0.2f);
        // The practice game may run up to 60 s before the mobile menu is back. Its slide-in takes
        // 3.1 s, after which Play stands at the x it had before.
        RunUntil(() => Application.loadedLevelName == "AMainMenu_Mobile", 60f);
        EngineDriver.RunSeconds(3.1f);
        Assert.Contains(Shown("Play"), EngineDriver.Screen());
        Assert.Equal(menuX, Placement("Play").screenPos.x);

        EngineDriver.Click("Play");
        EngineDriver.RunSeconds(0.2f);
        Assert.Equal(Host.Scenes.Levels[0].fileName, Application.loadedLevelName);
    }

    [Fact]
    public void TheScreenDensityPicksTheMenuSceneAndTurningTheScreenPlacesTheMenuAgain()
    {
        // A dpi of 0 on 800x480 gives the same medium state as 160 dpi on 800x480, while 96 dpi on
        // 1024x768 counts as a large screen.
        var cases = new[] {
            new { dpi = 0f, width = 800, height = 480, state = PositionManager.State.MediumDensityLandscape },
            new { dpi = 96f, width = 480, height = 320, state = PositionManager.State.LowDensityLandscape },
            new { dpi = 160f, width = 800, height = 480, state = PositionManager.State.MediumDensityLandscape },
            new { dpi = 160f, width = 960, height = 640, state = PositionManager.State.HighDensityLandscape },
            new { dpi = 96f, width = 1024, height = 768, state = PositionManager.State.LargeScreenLandscape },
        };
        foreach (var c in cases) {
            // Each case starts from nothing, with its own density and size.
            DestroyAll();
            Screen.dpi = c.dpi;
            StartMobile(c.width, c.height);
            EngineDriver.RunSeconds(0.5f);
            Assert.Equal(c.state, GUIManager.Instance.CurrentPositionState);
            // Only the scene made for the density has places for its states: the menu is on screen.
            Vector3 play = Placement("Play").screenPos;
            // Play must lie in the left half: on 800 pixels, x must be from 1 to 400.
            Assert.InRange(play.x, 1f, c.width / 2);
        }

        // The large screen is turned upright, and back.
        Vector3 landscape = Placement("Play").screenPos;
        Screen.SetResolution(768, 1024, false);
        EngineDriver.RunFrame();
        Assert.Equal(PositionManager.State.LargeScreenPortrait, GUIManager.Instance.CurrentPositionState);
        // Upright, Play moves to a smaller y; turned back, it returns to exactly the landscape
        // position.
        Assert.True(Placement("Play").screenPos.y < landscape.y);
        Screen.SetResolution(1024, 768, false);
        EngineDriver.RunFrame();
        Assert.Equal(landscape, Placement("Play").screenPos);
    }

    /// A tap at a point of the GUI (origin top left), as the overlay reads its zones.
    private static void Tap(float x, float y)
    {
        // The GUI's top-left y is turned into the bottom-based tap y: on 480 pixels, y 50 becomes
        // 430.
        Input.QueueTap(x, Screen.height - y);
        EngineDriver.RunFrames(3);
    }

    [Fact]
    public void PerformanceOverlayAnswersItsTapZonesAndQualityButtons()
    {
        Screen.SetResolution(800, 480, false);
        Host.Scenes.Register(null);
        EngineDriver.LoadScene("PerformanceTest");
        EngineDriver.RunSeconds(1);
        Assert.Contains("800x480 | 050 FPS", EngineDriver.Screen());
        // Faster takes Good down to Simple, and Better takes Simple back up to Good.
        EngineDriver.Click("Faster");
        EngineDriver.RunFrames(2);
        Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);
        EngineDriver.Click("Better");
        EngineDriver.RunFrames(2);
        Assert.Equal(QualityLevel.Good, QualitySettings.currentLevel);

        // The tap at (50, 50) hides the FPS line, and the tap at (150, 50) hides the quality
        // buttons.
        Tap(50, 50);
        Assert.DoesNotContain("FPS", EngineDriver.Screen());
        Tap(150, 50);
        Assert.DoesNotContain("Faster", EngineDriver.Screen());

        // The first tap in the zone switches the scenery off, the second on again.
        GameObject scenery = GameObject.Find("Scenery");
        Tap(50, 150);
        Assert.False(scenery.active);
        Tap(50, 150);
        Assert.True(scenery.active);

        // The zone at (250, 50) leaves the overlay for the mobile start scene.
        Tap(250, 50);
        EngineDriver.RunSeconds(0.2f);
        Assert.Equal("AStartup__Mobile", Application.loadedLevelName);
    }
}
