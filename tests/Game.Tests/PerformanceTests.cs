using System;
using UnityEngine;
using Xunit;

/// The performance job on the menu scene: GUIPerformance's stats line and window over the
/// QualityManager's frame rate, the auto quality adaption, and what follows the quality level.
public class PerformanceTests : PortalGameTest
{
    public PerformanceTests()
    {
        QualitySettings.currentLevel = QualityLevel.Good;
    }

    /// The desktop menu as the host starts it, at the given frame rate.
    private void StartMenu(int fps)
    {
        Time.FrameStep = 1f / fps;
        Host.Scenes.Register(portal.Url);
        EngineDriver.LoadScene("AStartup");
        EngineDriver.RunFrame();
    }

    /// The figure the window shows next to its name.
    private static string Figure(string name)
    {
        string[] lines = EngineDriver.Screen().Split('\n');
        int i = Array.FindIndex(lines, l => l.Contains("\"" + name + "\""));
        string line = lines[i + 1];
        int start = line.IndexOf('"') + 1;
        return line.Substring(start, line.IndexOf('"', start) - start);
    }

    [Fact]
    public void StatsLineAndWindowShowTheRunAndResetClearsMaxMin()
    {
        StartMenu(50);
        EngineDriver.RunSeconds(1.5f);
        Time.FrameStep = 1f / 25;
        EngineDriver.RunSeconds(1.2f);

        string screen = EngineDriver.Screen();
        Assert.Contains("[OFFLINE (Unregistered)]   1024x768 | Quality: Good | 025 FPS", screen);
        Assert.Contains("\"Performance\"", screen);
        Assert.Equal("025", Figure("Local FPS:"));
        Assert.Equal("025", Figure("Local Min-FPS:"));
        Assert.Equal("050", Figure("Local Max-FPS:"));
        Assert.InRange(int.Parse(Figure("Local Avg FPS:")), 26, 49);

        EngineDriver.Click("Reset max/min");
        EngineDriver.RunFrames(3);
        Assert.Equal("000", Figure("Local Min-FPS:"));
        Assert.Equal("000", Figure("Local Max-FPS:"));
        Assert.Equal("000", Figure("Local Avg FPS:"));

        EngineDriver.RunSeconds(0.6f);
        Assert.Equal("025", Figure("Local Min-FPS:"));
        Assert.Equal("025", Figure("Local Max-FPS:"));

        // Ctrl+0 in the menu hides the window; the stats line stays.
        EngineDriver.PressKey(KeyCode.Alpha0, KeyCode.LeftControl);
        EngineDriver.RunFrames(2);
        Assert.DoesNotContain("\"Performance\"", EngineDriver.Screen());
        Assert.Contains("| Quality: Good | 025 FPS", EngineDriver.Screen());
    }

    [Fact]
    public void LowFrameRateStepsQualityDownWithObjectsAndParticlesUntilAutoAdjustIsOff()
    {
        StartMenu(10);
        // As the scene would hold them: an effect shown from Good up and a particle effect.
        var effect = new GameObject("Effect");
        Add<DisableForQualityLevels>("EffectSwitch").objectToDisable = effect;
        ParticleQualitySettings particles = Add<ParticleQualitySettings>("Particles");
        ParticleEmitter emitter = particles.particleEmitter;
        float emission = emitter.maxEmission / particles.goodFactorEmission;

        EngineDriver.RunSeconds(5.5f);
        Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);
        Assert.Contains("| Quality: Simple | 010 FPS", EngineDriver.Screen());
        Assert.False(effect.active);
        Assert.Equal(emission * particles.simpleFactorEmission, emitter.maxEmission, 3);
        Assert.False(particles.GetComponent<ParticleRenderer>().castShadows);

        EngineDriver.Click("System");
        EngineDriver.RunFrames(2);
        EngineDriver.Click("Off");
        EngineDriver.RunFrames(2);
        Assert.True(QualityManager.Instance.DisableAutoAdaption);
        EngineDriver.RunSeconds(6f);
        Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);

        // The level the user picks then holds, and the particles return to their own values.
        EngineDriver.Click("Best");
        EngineDriver.RunSeconds(6f);
        Assert.Equal(QualityLevel.Fantastic, QualitySettings.currentLevel);
        Assert.True(effect.active);
        Assert.Equal(emission, emitter.maxEmission, 3);
        Assert.Equal(ParticleRenderMode.SortedBillboard, particles.GetComponent<ParticleRenderer>().particleRenderMode);
    }

    [Fact]
    public void AdaptionCountsRealFramesAndStaysWithinItsRange()
    {
        QualityManager quality = Add<QualityManager>("QualityManager");
        quality.adaptionInterval = 1f;
        quality.minAutoQuality = QualityLevel.Simple;
        quality.maxAutoQuality = QualityLevel.Beautiful;

        // Slow motion does not lower the measured rate.
        Time.FrameStep = 0.01f;
        Time.timeScale = 0.1f;
        EngineDriver.RunSeconds(3.1f);
        Assert.Equal(100f, quality.CurrentFPS, 0);
        Assert.Equal(QualityLevel.Beautiful, QualitySettings.currentLevel);

        // Between the acceptable rates the level holds.
        Time.FrameStep = 0.025f;
        EngineDriver.RunSeconds(2.1f);
        Assert.Equal(QualityLevel.Beautiful, QualitySettings.currentLevel);

        Time.FrameStep = 0.1f;
        EngineDriver.RunSeconds(4.1f);
        Assert.Equal(10f, quality.CurrentFPS, 0);
        Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);
    }
}
