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

    public new void Dispose()
    {
        portal.Stop();
        base.Dispose();
        File.Delete(portalData);
    }
}
