/*
 * Each test builds only what it needs on the engine that GameTest resets: the first two start the
 * GameManager and a cycle through StartCycle, the third wires an Animation and a
 * TimeTriggeredAnimationController by hand. Results are read from the smoke emitter's emit flag,
 * PlayerData's power-up count and the models' active flags, with EngineDriver.RunSeconds moving
 * game time on between steps.
 */
using UnityEngine;
using Xunit;

/// Power-ups through PowerUpHandler and PlayerData; a new cycle's model; a level's timed animation.
public class GameplayRulesTests : GameTest
{
    [Fact]
    public void APowerUpIsUsedFromStockOrFreeInsideItsArea()
    {
        GameManager manager = StartGameManager();
        // The smoke's start and stop tell the performance samples.
        Add<GUIPerformance>("GUIPerformance");
        // The cycle gets this same PlayerData, so the power-ups added to self below are the ones
        // the handler spends.
        PlayerData self = manager.PlayerSelfData;
        PowerUpHandler handler = StartCycle(self);
        ParticleEmitter smoke = handler.smokeParticles;

        // Nothing is held and no area is entered yet, so F leaves the smoke off.
        Press(handler, KeyCode.F);
        Assert.False(smoke.emit);

        // Collected as CycleCollisions does it: counted in the stats and held.
        self.Stats.AddPowerUpCollected(PowerUp.PowerUpType.Smoke);
        // Two are held and one press spends one, so the count goes from 2 to 1.
        self.AddPowerUp(PowerUp.PowerUpType.Smoke);
        self.AddPowerUp(PowerUp.PowerUpType.Smoke);
        Press(handler, KeyCode.F);
        Assert.True(smoke.emit);
        Assert.Equal(1, self.PowerUpCount(PowerUp.PowerUpType.Smoke));
        // One tenth of a second past smokeSeconds, the smoke has stopped by itself.
        EngineDriver.RunSeconds(handler.smokeSeconds + 0.1f);
        Assert.False(smoke.emit);

        // Inside a smoke area smoking is free; an area of another type gives nothing.
        self.PowerUpAreaEntered(PowerUp.PowerUpType.Smoke);
        // Inside the area the count stays at 1, so this smoke cost nothing.
        Press(handler, KeyCode.F);
        Assert.True(smoke.emit);
        Assert.Equal(1, self.PowerUpCount(PowerUp.PowerUpType.Smoke));
        self.PowerUpAreaLeft(PowerUp.PowerUpType.Smoke);
        self.PowerUpAreaEntered(PowerUp.PowerUpType.Jump);
        self.ClearPowerUps();
        // Waiting out the free smoke first means emit being false below shows that F started
        // nothing, rather than smoke still running.
        EngineDriver.RunSeconds(handler.smokeSeconds + 0.1f);
        Press(handler, KeyCode.F);
        Assert.False(smoke.emit);
        Assert.Equal(0, self.PowerUpCount(PowerUp.PowerUpType.Smoke));
    }

    [Fact]
    public void ANewCycleShowsTheModelOfTheQualityLevelAtOnce()
    {
        StartGameManager();
        // No frame runs between StartCycle and the checks, so the low model must already be shown
        // when the cycle's components start.
        QualitySettings.currentLevel = QualityLevel.Fastest;
        PowerUpHandler handler = StartCycle(new PlayerData(7, "Bot", Color.red));
        CycleParameters parameters = handler.GetComponent<CycleParameters>();
        Assert.False(parameters.cycleModelHi.active);
        Assert.True(parameters.cycleModelLo.active);
    }

    [Fact]
    public void ATimedAnimationOfALevelPlaysAfterItsDelay()
    {
        var animated = new GameObject("Gate");
        Animation gate = animated.AddComponent<Animation>();
        gate.clip = new AnimationClip("Open", 2f);
        gate.playAutomatically = false;
        var trigger = new GameObject("GateTimer");
        // As in StartCycle, the object stays inactive until its component's fields are set.
        trigger.active = false;
        TimeTriggeredAnimationController timer = trigger.AddComponent<TimeTriggeredAnimationController>();
        timer.triggeredAnimation = gate;
        timer.delayAfterStart = 1f;
        trigger.active = true;
        // At 0.5 s of the 1 s delay the clip is still idle; at 1.5 s it plays. With
        // playAutomatically off, only the controller can have started it.
        EngineDriver.RunSeconds(0.5f);
        Assert.False(gate.isPlaying);
        EngineDriver.RunSeconds(1f);
        Assert.True(gate.isPlaying);
    }
}
