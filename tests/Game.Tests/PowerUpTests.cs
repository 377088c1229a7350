/*
 * Plays the single-player level from the menu against the portal that PortalGameTest runs.
 * RideInTheArena starts the round and keeps one other living bot in place with its movement
 * disabled. It crashes every other living bot into the north wall, so the player's cycle rides on
 * alone. The tests wait for pickups to be collected along the way, press the power-up keys with
 * two frames after each press, and check the cycle, time manager, cameras, performance samples and
 * pickup objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Power-ups and apples in the host's single-player level: riding over them collects them, and the
/// power-up keys use what the player holds.
public class PowerUpTests : PortalGameTest
{
    /// Plays the arena until the round runs, with one bot left standing still so nobody is in the way.
    private PlayerData RideInTheArena()
    {
        Host.Scenes.Register(portal.Url);
        EngineDriver.LoadScene("AStartup");
        EngineDriver.RunSeconds(1f);
        EngineDriver.Click("[P]lay Single Player");
        GameGroupData group = GameManager.Instance.CurrentGameGroup;
        RunUntil(() => group.Level.IsSpawningFinished, 30f);
        PlayerData self = GameManager.Instance.PlayerSelfData;
        // A copy, so removing the player and the dead bots leaves the group's own list untouched.
        var bots = new List<PlayerData>(group.PlayersInTeams);
        bots.Remove(self);
        bots.RemoveAll(b => !b.IsAlive);
        // Indexing bots[0] needs at least one living bot besides the player.
        bots[0].CycleParameters.MoveCycleDigitally.enabled = false;
        Collider levelWall = GameObject.Find("WallNorth").GetComponent<Collider>();
        // Each crash is triggered by calling CycleCrashed with the level wall's collider, starting
        // at index 1 so the first bot is spared.
        for (int i = 1; i < bots.Count; i++) bots[i].CycleParameters.GetComponent<CycleCollisions>().CycleCrashed(levelWall, null);
        return self;
    }

    private static void Press(KeyCode key)
    {
        EngineDriver.PressKey(key);
        EngineDriver.RunFrames(2);
    }

    [Fact]
    public void RidingOverEachPowerUpAndAppleCollectsItAndItsKeyDoesWhatItsNameSays()
    {
        PlayerData self = RideInTheArena();
        MoveCycleDigitally cycle = self.CycleParameters.MoveCycleDigitally;
        TimeManager time = self.GameGroup.TimeManager;
        int score = self.Stats.LevelScore;
        Apple red = GameObject.Find("Apple Red").GetComponent<Apple>();
        // Waits up to five seconds for the score to rise by 85, the 10, 25 and 50 expected from
        // the apples on the path.
        RunUntil(() => self.Stats.LevelScore == score + 10 + 25 + 50, 5f);
        foreach (PowerUp.PowerUpType type in new[] { PowerUp.PowerUpType.DropWall, PowerUp.PowerUpType.Jump, PowerUp.PowerUpType.Map,
                PowerUp.PowerUpType.ShootWall, PowerUp.PowerUpType.DreamTime, PowerUp.PowerUpType.SlowDown,
                PowerUp.PowerUpType.DropApples, PowerUp.PowerUpType.SpeedUp, PowerUp.PowerUpType.Smoke }) {
            Assert.Equal(1, self.PowerUpCount(type));
        }
        Assert.Contains("Velocity: 40.0 m/s", EngineDriver.Screen());

        // Dream time first: the rest happens in slow motion.
        Press(KeyCode.T);
        // One second of frames gives the dream time time to start; the time scale must then equal
        // the configured bullet-time scale.
        EngineDriver.RunSeconds(1f);
        Assert.True(time.IsBulletTime);
        Assert.Equal(time.BulletTimeScale, time.TimeScale, 3);
        Assert.True(CameraManager.Instance.CameraMain.GetComponent<DreamTimeCamera>().heatWave.gameObject.active);
        // A second dream time while one runs keeps its power-up.
        self.AddPowerUp(PowerUp.PowerUpType.DreamTime);
        // The extra dream time was added first, so the refused second use shows up as a count
        // still at 1.
        Press(KeyCode.T);
        Assert.Equal(1, self.PowerUpCount(PowerUp.PowerUpType.DreamTime));

        // SpeedUp raises 40 to 60 m/s and SlowDown brings it back to 40; a second UpArrow, with no
        // SpeedUp left, changes nothing.
        Press(KeyCode.UpArrow);
        Assert.Contains("Velocity: 60.0 m/s", EngineDriver.Screen());
        Press(KeyCode.DownArrow);
        Assert.Contains("Velocity: 40.0 m/s", EngineDriver.Screen());
        Press(KeyCode.UpArrow);
        Assert.Contains("Velocity: 40.0 m/s", EngineDriver.Screen());

        Press(KeyCode.R);
        Assert.Empty(cycle.ActiveWalls);
        Press(KeyCode.X);
        Transform shot = GameObject.Find("ShotWall(Clone)").transform;
        // Over one second the shot's lead over the cycle along z must grow by more than 10 m.
        float ahead = shot.position.z - cycle.transform.position.z;
        EngineDriver.RunSeconds(1f);
        Assert.True(shot.position.z - cycle.transform.position.z > ahead + 10f);
        Press(KeyCode.M);
        Assert.True(CameraManager.Instance.CameraMap.gameObject.active);
        Press(KeyCode.F);
        Assert.True(cycle.PowerUpHandler.smokeParticles.emit);

        Press(KeyCode.Space);
        EngineDriver.RunSeconds(0.5f);
        Assert.True(cycle.PowerUpHandler.IsJumping);
        Assert.True(cycle.transform.position.y > 1f);
        // Waits up to eight seconds for the landing; the cycle is then back at height 0.
        RunUntil(() => !cycle.PowerUpHandler.IsJumping, 8f);
        Assert.Equal(0f, cycle.transform.position.y, 2);

        // A power-up area gives its power-up while the cycle rides inside.
        Transform area = GameObject.Find("PowerUpArea Jump!").transform;
        // The cycle is placed 20 m before the area and ridden until it is within 10 m. Inside, the
        // count reads 0, yet using a jump still succeeds.
        cycle.transform.position = area.position + new Vector3(0f, 0f, -20f);
        RunUntil(() => cycle.transform.position.z > area.position.z - 10f, 2f);
        Assert.Equal(0, self.PowerUpCount(PowerUp.PowerUpType.Jump));
        Assert.True(self.UsePowerUp(PowerUp.PowerUpType.Jump));

        // Waits past the configured dream-time duration plus two seconds; the scale is then back
        // to 1.
        RunUntil(() => !time.IsBulletTime, time.bulletTimeDurationSeconds + 2f);
        Assert.Equal(1f, time.TimeScale);
        // The performance sample taken while the smoke ran says so.
        Assert.False(cycle.PowerUpHandler.smokeParticles.emit);
        Assert.Contains(portal.Snapshot().Performance, p => p.Fields["hasSmokeActivated"] == "1");

        // Collected power-ups are gone from the level; an eaten apple shows who ate it until dropped.
        Assert.Null(GameObject.Find("PowerUp Smoke"));
        // The eaten red apple is inactive and names the player as collector; G drops it again, and
        // the label changes to name the player as the one who dropped it.
        Assert.False(red.gameObject.active);
        Assert.Equal("Collected By: " + self.PlayerName, red.droppedByTextMesh.text);
        Press(KeyCode.G);
        Assert.True(red.gameObject.active);
        Assert.Equal("Dropped By: " + self.PlayerName, red.droppedByTextMesh.text);
    }

    [Fact]
    public void ACrashInDreamTimeEndsTheDreamTimeEffectsAndTheGameGoesOnToGameOver()
    {
        PlayerData self = RideInTheArena();
        RunUntil(() => self.PowerUpCount(PowerUp.PowerUpType.DreamTime) == 1, 5f);
        Press(KeyCode.T);
        EngineDriver.RunSeconds(1f);
        GameObject heatWave = CameraManager.Instance.CameraMain.GetComponent<DreamTimeCamera>().heatWave.gameObject;
        Assert.True(heatWave.active);
        // The player's cycle crashes while its dream time runs; its heat-wave effect must end
        // while the time manager stays in slow motion up to the game-over screen.
        self.CycleParameters.GetComponent<CycleCollisions>().CycleCrashed(GameObject.Find("WallNorth").GetComponent<Collider>(), null);
        // The game-over slow motion runs on without the crashed cycle's dream time.
        RunUntil(() => !heatWave.active, 2f);
        Assert.True(self.GameGroup.TimeManager.IsBulletTime);
        RunUntil(() => EngineDriver.Screen().Contains("GAME OVER!"), 10f);
    }

    [Fact]
    public void InvisiblePickupsSwitchTheirEffectsOff()
    {
        RideInTheArena();
        GameObject icon = GameObject.Find("PowerUp Smoke").transform.Find("Icon").gameObject;
        PowerUp powerUp = GameObject.Find("PowerUp Smoke").GetComponent<PowerUp>();
        // The visibility messages go to the Icon child, and they switch the parent's PowerUp
        // component and its particle renderer.
        icon.SendMessage("OnBecameInvisible");
        Assert.False(powerUp.enabled);
        Assert.False(powerUp.particles.GetComponent<ParticleRenderer>().enabled);
        icon.SendMessage("OnBecameVisible");
        Assert.True(powerUp.enabled);
    }
}
