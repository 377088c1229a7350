using System;
using System.IO;
using Portal;

/// Base of the tests that start the desktop menu: the menu checks its web session at its start and the
/// code locks the game when no portal answers, so the portal stand-in runs in-process on a free port.
public abstract class PortalGameTest : GameTest, IDisposable
{
    private readonly string portalData = Path.Combine(Path.GetTempPath(), "portal-" + Guid.NewGuid().ToString("N") + ".json");
    protected readonly PortalServer portal;

    protected PortalGameTest()
    {
        portal = new PortalServer(portalData) { VersionFile = "none" };
        portal.Start(0);
    }

    /// The desktop menu, then "[P]lay Single Player" until the teams have spawned and the round runs.
    protected GameGroupData PlayUntilRiding()
    {
        Host.Scenes.Register(portal.Url);
        UnityEngine.EngineDriver.LoadScene("AStartup");
        UnityEngine.EngineDriver.RunSeconds(1f);
        UnityEngine.EngineDriver.Click("[P]lay Single Player");
        GameGroupData group = GameManager.Instance.CurrentGameGroup;
        RunUntil(() => group.Level.IsSpawningFinished, 30f);
        return group;
    }

    public new void Dispose()
    {
        portal.Stop();
        base.Dispose();
        File.Delete(portalData);
    }
}
