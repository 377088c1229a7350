using UnityEngine;
using Xunit;

/// GamePreferences, the logging configuration, ResizableWindow, DisableForQualityLevels and LerpSyncTransforms.
public class CommonTests : EngineTest
{
    [Fact]
    public void ASecondGamePreferencesRemovesItself()
    {
        GamePreferences first = Add<GamePreferences>("Preferences");
        GamePreferences second = Add<GamePreferences>("Preferences again");
        // One frame lets the second instance find the first and remove itself; afterwards the
        // variable still holds it, but it compares equal to null.
        EngineDriver.RunFrame();

        Assert.Same(first, GamePreferences.Instance);
        Assert.True(second == null);
    }

    [Fact]
    public void LoggingConfigurationSetsLevelsFromItsText()
    {
        var go = new GameObject("Logging");
        // The object is inactive while configFile is set; no frame runs after activation, so the
        // levels must already be in place once active is true again. The text mixes CRLF and LF
        // endings and has a line without '=', which must not break the parse.
        go.active = false;
        go.AddComponent<UnityLoggingConfiguration>().configFile =
            new TextAsset("* = ERROR\r\nLerpSyncTransforms = DEBUG\nnot a level line\n");
        go.active = true;

        // The named line overrides the wildcard: LerpSyncTransforms gets DEBUG with trace still
        // off, while GamePreferences falls under "* = ERROR", with warnings off and errors on.
        Assert.True(new LoggingFacade(typeof(LerpSyncTransforms)).IsDebugEnabled);
        Assert.False(new LoggingFacade(typeof(LerpSyncTransforms)).IsTraceEnabled);
        Assert.False(new LoggingFacade(typeof(GamePreferences)).IsWarnEnabled);
        Assert.True(new LoggingFacade(typeof(GamePreferences)).IsErrorEnabled);
        // The levels outlive the test, so the default is put back to INFO for the tests that
        // follow.
        LoggingFacade.SetDefaultLogLevel("INFO");
    }

    [Fact]
    public void ResizableWindowKeepsPositionAndMinimizedStateInThePreferences()
    {
        Add<GamePreferences>("Preferences");
        ResizableWindow window = Add<ResizableWindow>("Chat");
        EngineDriver.RunFrame();
        window.InitLastScreenSize();

        // The first event gives the window its smallest size; a double click on the title bar
        // minimizes, a mouse-up stores the place.
        Event.current = new Event(EventType.Repaint);
        window.HandleDragOrResize(1);
        var down = new Event(EventType.MouseDown) { mousePosition = new Vector2(10, 5), clickCount = 2 };
        Event.current = down;
        window.HandleDragOrResize(1);
        Event.current = new Event(EventType.MouseUp) { mousePosition = new Vector2(10, 5) };
        window.HandleDragOrResize(1);
        // Event.current is cleared so no later code sees the last mouse-up.
        Event.current = null;
        Assert.True(window.Minimized);

        // With PlayerPrefs pointed at prefsFile, the second window with the same object name
        // starts minimized, which it can only get from what the first one stored.
        PlayerPrefs.FilePath = prefsFile;
        ResizableWindow again = Add<ResizableWindow>("Chat");
        EngineDriver.RunFrame();

        Assert.True(again.Minimized);
        // The stored place is at 0,0 with width 200 and height 25, under "window.pos." followed by
        // the window's object name.
        Assert.Equal(new Rect(0, 0, 200, 25), GamePreferences.Instance.GetRect("window.pos.Chat", new Rect()));
    }

    [Fact]
    public void DisableForQualityLevelsSwitchesByQualityLevel()
    {
        var effect = new GameObject("Effect");
        DisableForQualityLevels switcher = Add<DisableForQualityLevels>("Switch");
        switcher.objectToDisable = effect;
        switcher.minQualityLevel = QualityLevel.Good;

        // Fast is below minQualityLevel Good, so the first frame deactivates the effect.
        QualitySettings.currentLevel = QualityLevel.Fast;
        EngineDriver.RunFrame();
        Assert.False(effect.active);

        QualitySettings.currentLevel = QualityLevel.Beautiful;
        // Beautiful is at or above Good; the test runs 0.2 seconds of frames before it expects the
        // effect active again.
        EngineDriver.RunSeconds(0.2f);
        Assert.True(effect.active);

        // With enable false, a direct call leaves the effect inactive even at Beautiful.
        switcher.enable = false;
        switcher.ActivateForCurrentQuality();
        Assert.False(effect.active);
    }

    [Fact]
    public void LerpSyncTransformsFollowsItsSource()
    {
        var source = new GameObject("Cycle").transform;
        var target = new GameObject("Camera").transform;
        target.position = new Vector3(50, 0, 0);
        LerpSyncTransforms sync = Add<LerpSyncTransforms>("Sync");
        sync.source = source;
        sync.target = target;
        EngineDriver.RunFrame();
        // One frame moves the target from x = 50 to below x = 1, onto the source at the origin.
        Assert.True(target.position.x < 1f);

        source.position = new Vector3(0, 0, 10);
        source.rotation = Quaternion.Euler(0, 90, 0);
        EngineDriver.RunFrame();
        // After the source jumps to z = 10, one frame moves the target only part way, strictly
        // between the two. Three seconds later it is within 0.01 in position and 10 degrees in
        // rotation.
        Assert.InRange(target.position.z, 0.1f, 9.9f);
        EngineDriver.RunSeconds(3f);
        Assert.True(Vector3.Distance(target.position, source.position) < 0.01f);
        Assert.True(Quaternion.Angle(target.rotation, source.rotation) < 10f);
    }

    [Fact]
    public void LerpSyncTransformsWithoutSourceSwitchesItselfOff()
    {
        LerpSyncTransforms sync = Add<LerpSyncTransforms>("Sync");
        sync.target = new GameObject("Camera").transform;
        EngineDriver.RunFrame();
        // Without a source, the first frame turns the component's enabled flag off.
        Assert.False(sync.enabled);
    }
}
