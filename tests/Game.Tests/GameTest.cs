using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// Base of the tests that need the game's core objects: a NetworkManager and a GameManager whose
/// game groups copy two levels (the second not yet downloadable) from a template.
/// Each test destroys its own objects at the end.
public abstract class GameTest : EngineTest, IDisposable
{
    public new void Dispose()
    {
        DestroyAll();
        base.Dispose();
    }

    /// Runs the game in steps of 0.1 s until done, at most maxSeconds.
    protected static void RunUntil(Func<bool> done, float maxSeconds)
    {
        for (float t = 0; t < maxSeconds && !done(); t += 0.1f) EngineDriver.RunSeconds(0.1f);
        Xunit.Assert.True(done());
    }

    protected static void DestroyAll()
    {
        foreach (GameObject go in new List<GameObject>(EngineDriver.SceneObjects)) Object.DestroyImmediate(go);
    }

    protected static readonly LevelData[] levels = {
        new LevelData { levelID = 1, shortName = "L1", fullName = "Level One", fileName = "Level_01" },
        new LevelData { levelID = 2, shortName = "L2", fullName = "Level Two", fileName = "" },
    };

    /// Starts the GameManager as the startup scene holds it; its Start makes the local game group.
    protected static GameManager StartGameManager()
    {
        Add<NetworkManager>("NetworkManager");
        var template = new GameObject("GameGroupTemplate");
        GameGroupData data = template.AddComponent<GameGroupData>();
        data.levels = levels;
        data.tutorialLevels = new[] {
            new LevelData { levelID = 11, fileName = "Tutorial_01" },
            new LevelData { levelID = 12, fileName = "Tutorial_02" },
            new LevelData { levelID = 13, fileName = "Tutorial_03" },
        };
        EngineDriver.MakePrefab(template);

        var go = new GameObject("GameManager");
        go.active = false;
        GameManager manager = go.AddComponent<GameManager>();
        manager.gameGroupTemplate = data;
        go.active = true;
        EngineDriver.RunFrame();
        return manager;
    }

    /// A cycle as far as its power-ups need it: rider data and power-up handler; its motion stays off.
    protected static PowerUpHandler StartCycle(PlayerData rider)
    {
        var go = new GameObject("Cycle");
        go.active = false;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>();
        go.AddComponent<AudioSource>();
        MoveCycleDigitally move = go.AddComponent<MoveCycleDigitally>();
        move.referenceObject = Child(go, "Reference").transform;
        move.enabled = false;
        CycleParameters parameters = go.GetComponent<CycleParameters>();
        parameters.wallTransition = Child(go, "WallTransition");
        parameters.wallTransitionLight = Child(go, "WallTransitionLight").AddComponent<Light>();
        parameters.cycleModelHi = Child(go, "ModelHi");
        parameters.cycleModelLo = Child(go, "ModelLo");
        PowerUpHandler handler = go.AddComponent<PowerUpHandler>();
        handler.smokeParticles = go.AddComponent<ParticleEmitter>();
        handler.smokeParticles.emit = false;
        go.active = true;
        parameters.PlayerData = rider;
        return handler;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// The user presses a key while riding: MoveCycleDigitally.Update hands it to CheckPowerUpKeys.
    protected static void Press(PowerUpHandler handler, KeyCode key)
    {
        EngineDriver.PressKey(key);
        EngineDriver.RunFrame();
        // A key pressed in the frame before is released first.
        for (int i = 0; i < 3 && !Input.GetKeyDown(key); i++) EngineDriver.RunFrame();
        handler.CheckPowerUpKeys();
    }
}
