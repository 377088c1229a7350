using UnityEngine;
using ValnoLor.Unity.Collections;
using Xunit;

/// Power-ups through PowerUpHandler and PlayerData, bullet time through TimeManager, the turn queue.
public class GameplayRulesTests : GameTest
{
    [Fact]
    public void APowerUpIsUsedFromStockOrFreeInsideItsArea()
    {
        GameManager manager = StartGameManager();
        // The smoke's start and stop tell the performance samples.
        Add<GUIPerformance>("GUIPerformance");
        PlayerData self = manager.PlayerSelfData;
        PowerUpHandler handler = StartCycle(self);
        ParticleEmitter smoke = handler.smokeParticles;

        Press(handler, KeyCode.F);
        Assert.False(smoke.emit);

        // Collected as CycleCollisions does it: counted in the stats and held.
        self.Stats.AddPowerUpCollected(PowerUp.PowerUpType.Smoke);
        self.AddPowerUp(PowerUp.PowerUpType.Smoke);
        self.AddPowerUp(PowerUp.PowerUpType.Smoke);
        Press(handler, KeyCode.F);
        Assert.True(smoke.emit);
        Assert.Equal(1, self.PowerUpCount(PowerUp.PowerUpType.Smoke));
        EngineDriver.RunSeconds(handler.smokeSeconds + 0.1f);
        Assert.False(smoke.emit);

        // Inside a smoke area smoking is free; an area of another type gives nothing.
        self.PowerUpAreaEntered(PowerUp.PowerUpType.Smoke);
        Press(handler, KeyCode.F);
        Assert.True(smoke.emit);
        Assert.Equal(1, self.PowerUpCount(PowerUp.PowerUpType.Smoke));
        self.PowerUpAreaLeft(PowerUp.PowerUpType.Smoke);
        self.PowerUpAreaEntered(PowerUp.PowerUpType.Jump);
        self.ClearPowerUps();
        EngineDriver.RunSeconds(handler.smokeSeconds + 0.1f);
        Press(handler, KeyCode.F);
        Assert.False(smoke.emit);
        Assert.Equal(0, self.PowerUpCount(PowerUp.PowerUpType.Smoke));
    }

    [Fact]
    public void DreamTimeSlowsTheGameGroupForItsBulletTimeAndCannotBeStackedOrOutliveTheRound()
    {
        GameManager manager = StartGameManager();
        Add<CameraManager>("Cameras").useMobileCam = true;
        PlayerData self = manager.PlayerSelfData;
        GameGroupData group = manager.CurrentGameGroup;
        TimeManager time = group.TimeManager;
        PowerUpHandler handler = StartCycle(self);
        self.AddPowerUp(PowerUp.PowerUpType.DreamTime);
        self.AddPowerUp(PowerUp.PowerUpType.DreamTime);
        group.StartPlayingInLevel();

        Press(handler, KeyCode.T);
        Assert.True(time.IsBulletTime);
        EngineDriver.RunSeconds(1f);
        Assert.Equal(time.BulletTimeScale, time.TimeScale, 3);
        Assert.Equal(Time.deltaTime * time.BulletTimeScale, time.DeltaTime, 5);
        float gameTime = group.TimePlayingInGame;
        EngineDriver.RunSeconds(1f);
        Assert.InRange(group.TimePlayingInGame - gameTime, 0.19f, 0.21f);

        // A second dream time while one runs keeps the power-up.
        Press(handler, KeyCode.T);
        Assert.Equal(1, self.PowerUpCount(PowerUp.PowerUpType.DreamTime));
        EngineDriver.RunSeconds(time.bulletTimeDurationSeconds);
        Assert.False(time.IsBulletTime);
        Assert.Equal(1f, time.TimeScale);

        // The end of the round ends a running bullet time at once.
        Press(handler, KeyCode.T);
        Assert.Equal(0, self.PowerUpCount(PowerUp.PowerUpType.DreamTime));
        EngineDriver.RunSeconds(1f);
        group.GameFinished();
        Assert.False(time.IsBulletTime);
        EngineDriver.RunSeconds(1f);
        Assert.Equal(1f, time.TimeScale);
    }

    [Fact]
    public void PendingTurnsLeaveTheQueueInTheOrderTheyWereScheduled()
    {
        var queue = new RenraVelQueue<TracerTurnCommand>();
        var left = new TracerTurnCommand(Vector3.zero, Vector3.forward, 1f, 1.1f, 0.1f, MoveCycleDigitally.Direction.Left);
        var up = new TracerTurnCommand(Vector3.forward, Vector3.up, 1.05f, 1.15f, 0.1f, MoveCycleDigitally.Direction.Up);
        var received = new TracerTurnCommand(3, Vector3.up, Vector3.right, 1.1f, 1.2f, 0.1f, MoveCycleDigitally.Direction.Right);
        queue.Enqueue(left);
        queue.Enqueue(up);
        queue.Enqueue(received);

        // MoveCycleDigitally carries out the head, chains a new turn from the tail, replays all in order.
        Assert.True(up.SequenceNumber > left.SequenceNumber);
        Assert.Equal(3, received.SequenceNumber);
        Assert.Same(left, queue.Peek());
        Assert.Same(received, queue.PeekLastInLine());
        Assert.Equal(new[] { left, up, received }, queue.QueueOrderedList);
        Assert.Same(left, queue.Dequeue());
        Assert.Same(up, queue.Dequeue());
        Assert.Equal(1, queue.Count);
        Assert.Same(received, queue.Peek());
        Assert.Same(received, queue.PeekLastInLine());
    }
}
