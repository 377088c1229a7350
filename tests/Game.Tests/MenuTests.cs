/*
 * The tests start the game's scenes through Host.Scenes, registered with the inherited portal's
 * Url, then drive them with clicks, typing, key presses and slider values. They check what
 * EngineDriver.Screen renders and the game objects' state. Restart imitates a new run of the
 * program on the same preferences file: it clears the menu's static loaded flag, destroys every
 * object, resets the engine and loads AStartup directly, skipping Boot. The streaming test sets
 * Application.streamSeconds and puts it back to 0 in a finally block.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// The start: the boot scene, then the desktop menu of AStartup as the host builds them, with the
/// web portal stand-in answering the menu's web session.
public class MenuTests : PortalGameTest
{
    public MenuTests()
    {
        // The scenes are registered before any test loads one.
        Host.Scenes.Register(portal.Url);
    }

    private static string Screen() { return EngineDriver.Screen(); }

    /// <summary>
    /// Two frames after the click let the GUI answer before the screen is read.
    /// </summary>
    private static void Click(string text, int nth = -1)
    {
        EngineDriver.Click(text, nth);
        EngineDriver.RunFrames(2);
    }

    /// A new start of the program on the same preferences file (the menu loads them once a run).
    private void Restart()
    {
        typeof(GUIMainConfigPersistence).GetField("hasLoadedPreferences", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, false);
        DestroyAll();
        // After the reset, the preferences path and the scene registration are set again before
        // the scene loads.
        EngineDriver.Reset();
        PlayerPrefs.FilePath = prefsFile;
        Host.Scenes.Register(portal.Url);
        EngineDriver.LoadScene("AStartup");
        EngineDriver.RunSeconds(1f);
    }

    [Fact]
    public void BootShowsItsPartsThenTheMenuWithItsButtonsSwitchesAndTooltips()
    {
        EngineDriver.LoadScene("Boot");
        EngineDriver.RunSeconds(0.5f);
        string boot = Screen();
        Assert.Contains("Booting", boot);
        foreach (string part in new[] { "Materializing Basic Models", "Materializing First Tracers", "Filling Arena with Water",
                                        "Materializing Purple Sunshine", "Initializing Audio" }) {
            Assert.Contains(part, boot);
        }
        // Splitting on the marker gives one more piece than there are matches: five scrollbars,
        // one for each part listed above, give six pieces.
        Assert.Equal(5, boot.Split("HorizontalScrollbar").Length - 1);

        // At 4.5 s in total, the boot scene has handed over to AStartup.
        EngineDriver.RunSeconds(4f);
        Assert.Equal("AStartup", Application.loadedLevelName);
        string menu = Screen();
        foreach (string text in new[] { "[P]lay Single Player", "Start Tutorial Part [1]", "Start Tutorial Part [2]",
                                        "Start Tutorial Part [3]", "[F]ullscreen", "Fancy Effects", "Music & Effects" }) {
            Assert.Contains(text, menu);
        }
        // No one has logged in, so the menu shows itself offline.
        Assert.Contains("[OFFLINE (Unregistered)]", menu);
        // The logging settings file of the scene sets the levels.
        Assert.False(new LoggingFacade(typeof(GUIMainConfig)).IsInfoEnabled);

        Click("[F]ullscreen");
        Assert.True(UnityEngine.Screen.fullScreen);
        Assert.Contains("Man, it looks so much better!", GUI.tooltip);

        // The System tab needs 1.5 s to appear, and it replaces the tab that holds the name field.
        Click("System");
        EngineDriver.RunSeconds(1.5f);
        Assert.Contains("Screen Resolution", Screen());
        Assert.DoesNotContain("Your name in the game", Screen());
    }

    [Fact]
    public void NameAndColourAreFilteredCheckedAndComeBackAtTheNextStart()
    {
        Restart();
        // "Ann Lee." becomes "AnnLee": the space and the period are dropped.
        EngineDriver.Type("Ann Lee.");
        EngineDriver.RunFrames(2);
        Assert.Equal("AnnLee", GameManager.Instance.PlayerSelfData.PlayerName);

        Click(" ");
        Color swatch = GameManager.Instance.PlayerSelfData.WallColor;
        // All three sliders at 0.1 give a colour the menu calls too dark. Raising slider 1 to 0.9
        // clears the warning, and after the restart the colour is (0.1, 0.9, 0.1), so sliders 0 to
        // 2 set red, green and blue, and alpha keeps the swatch's value.
        for (int i = 0; i < 3; i++) EngineDriver.SetSlider(i, 0.1f);
        EngineDriver.RunFrames(2);
        Assert.Contains("Trace-Wall color is too dark!", Screen());
        EngineDriver.SetSlider(1, 0.9f);
        EngineDriver.RunFrames(2);
        Assert.DoesNotContain("too dark", Screen());

        Restart();
        Assert.Equal("AnnLee", GameManager.Instance.PlayerSelfData.PlayerName);
        Assert.Equal(new Color(0.1f, 0.9f, 0.1f, swatch.a), GameManager.Instance.PlayerSelfData.WallColor);
        Assert.Contains("\"AnnLee\"", Screen());
    }

    [Fact]
    public void ANewPlayerRidesTheFirstOrTheHiddenTracerAndSettingsAreKept()
    {
        Restart();
        Click("Tracer");
        EngineDriver.RunSeconds(1.5f);
        // Ctrl+2 selects TRaceONCycleV10 as the current vehicle.
        Assert.Contains("-Cycle V0.88", Screen());
        EngineDriver.PressKey(KeyCode.Alpha2, KeyCode.LeftControl);
        EngineDriver.RunFrames(3);
        Assert.Equal(PlayerData.VehicleType.TRaceONCycleV10, GameManager.Instance.PlayerSelfData.CurrentVehicleType);
        // The hidden cycle after Ctrl+S, then Ctrl+1 back: the camera's explosion blows each in.
        EngineDriver.PressKey(KeyCode.S, KeyCode.LeftControl);
        EngineDriver.RunFrames(3);
        // Choosing the hidden cycle shows its model and turns on the main camera's GlowEffect.
        // Ctrl+1 then shows the V10 model and hides the hidden one.
        Click("Fenmenix's Tron Cycle");
        Transform[] models = TracerManager.Instance.PlayerModels;
        Assert.True(models[(int)PlayerData.VehicleType.TRaceONCycleFenmenix].gameObject.active);
        Assert.True(Camera.main.GetComponent<GlowEffect>().enabled);
        EngineDriver.PressKey(KeyCode.Alpha1, KeyCode.LeftControl);
        EngineDriver.RunFrames(3);
        Assert.True(models[(int)PlayerData.VehicleType.TRaceONCycleV10].gameObject.active);
        Assert.False(models[(int)PlayerData.VehicleType.TRaceONCycleFenmenix].gameObject.active);

        Click("Game");
        EngineDriver.RunSeconds(1.5f);
        // The second argument picks one of several buttons labelled "On".
        Click("On", 1);
        Click("System");
        EngineDriver.RunSeconds(1.5f);
        Click("1: 800x600");
        Click("Quad");
        Click("Best");
        Click("No Music - but Effects");

        Restart();
        // The saved screen and quality settings are loaded explicitly before they are checked.
        UnityEngine.Screen.LoadSaved();
        QualitySettings.LoadSaved();
        // "1: 800x600" gives a width of 800, "Best" gives QualityLevel.Fantastic, and "No Music -
        // but Effects" gives OnlyEffects.
        Assert.Equal(800, UnityEngine.Screen.width);
        Assert.Equal(AudioSpeakerMode.Quad, SoundManager.Instance.CurrentAudioSpeakerMode);
        Assert.Equal(QualityLevel.Fantastic, QualitySettings.currentLevel);
        Assert.Equal(SoundManager.AudioMode.OnlyEffects, SoundManager.Instance.CurrentAudioMode);
        Assert.False(QualityManager.Instance.DisableSelfExplosionEffects);
        Assert.Equal(PlayerManager.SecurityLevel.Unregistered, GameManager.Instance.PlayerSelfData.SecurityLevel);
    }

    [Fact]
    public void WhileTheLevelsStreamInTheMenuShowsTheDownloadAndStartsATutorialOnceItIsLoaded()
    {
        // Streaming the levels takes 10 s, and finally puts it back to 0 for the other tests.
        Application.streamSeconds = 10f;
        try {
            Restart();
            Assert.Contains("Downloading Newbie", Screen());
            Click("Start Tutorial Part [1]");
            // While the download runs, the tutorial button is disabled.
            Assert.StartsWith("disabled", GUIRecorder.LastClickResult);
            // After the restart's 1 s and 9 s more, the download is over and the same button loads
            // Tutorial_Part1 within one second.
            EngineDriver.RunSeconds(9f);
            Assert.DoesNotContain("Downloading Newbie", Screen());
            Click("Start Tutorial Part [1]");
            EngineDriver.RunSeconds(1f);
            Assert.Equal("Tutorial_Part1", Application.loadedLevelName);
        } finally {
            Application.streamSeconds = 0f;
        }
    }
}
