using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// The version check's update window and the menu's preferences across a restart.
public class MenuRulesTests : GameTest
{
    [Fact]
    public void ANewerVersionFileOpensTheUpdateWindowAndNothingElseDoes()
    {
        Add<GamePreferences>("Preferences");
        NetworkManager network = Add<NetworkManager>("NetworkManager");
        GUIUpdateGame window = Add<GUIUpdateGame>("UpdateGame");
        window.skin = new GUISkin();
        EngineDriver.RunFrame();

        // As WebAccess.CheckCurrentVersion hands the portal's answer on.
        var version = new VersionForUpdate("0.89\r\n2026-11-30\r\nFaster walls\r\n\r\nA new level\r\n");
        version.InstalledVersion = network.mpGameComment;
        Assert.True(version.NeedsUpdate);
        Assert.Equal(new DateTime(2026, 11, 30), version.AvailableSince);
        Assert.Equal(new[] { "Faster walls", "", "A new level" }, version.Changes);
        window.Version = version;
        EngineDriver.RunFrame();
        string screen = EngineDriver.Screen();
        Assert.Contains("Current version: 0.89", screen);
        Assert.Contains("Your version: 0.88", screen);
        Assert.Contains("A new level", screen);

        EngineDriver.Click("Ignore Update");
        EngineDriver.RunFrames(2);
        Assert.Null(window.Version);
        Assert.DoesNotContain("New Version Available", EngineDriver.Screen());

        foreach (string answer in new[] { "0.88\n2026-11-30\nFaster walls\n", "", "<HTML><body>404</body></HTML>", "ERROR: no file" }) {
            var other = new VersionForUpdate(answer);
            other.InstalledVersion = network.mpGameComment;
            Assert.False(other.NeedsUpdate, answer);
        }
    }

    [Fact]
    public void NameColourGameTypeAndLoginAreLoadedAgainAtTheNextStart()
    {
        GUIMainConfig menu = StartMenu();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        self.UniqueID = 4711;
        self.PlayerName = "Ann";
        self.WallColor = new Color(0.2f, 0.4f, 0.6f, 1f);
        menu.HelperMultiplayer.UserName = "ann";
        menu.HelperMultiplayer.UserDataTM = "pä;ss\tw=rd\n";
        menu.Persistence.StorePlayerID();
        menu.Persistence.StorePlayerName();
        menu.Persistence.StoreWallColor();
        menu.Persistence.StoreCredentials();
        menu.SelectedGameType = GUIMainConfig.GameType.Practice;
        Assert.DoesNotContain("pä;ss", GamePreferences.Instance.GetString("UserData", ""));

        // After the preferences were deleted nothing is stored again.
        menu.Persistence.DeletedPreferences();
        self.PlayerName = "Bob";
        menu.Persistence.StorePlayerName();

        // The program ends and starts again.
        DestroyAll();
        EngineDriver.Reset(true);
        PlayerPrefs.FilePath = prefsFile;
        menu = StartMenu();
        self = GameManager.Instance.PlayerSelfData;

        Assert.Equal(4711, self.UniqueID);
        Assert.Equal("Ann", self.PlayerName);
        Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1f), self.WallColor);
        Assert.Equal(GUIMainConfig.GameType.Practice, menu.SelectedGameType);
        Assert.Equal("ann", menu.HelperMultiplayer.UserName);
        Assert.Equal("pä;ss\tw=rd\n", menu.HelperMultiplayer.UserDataTM);
        Assert.True(GUIMainConfigPersistence.PreferencesLoaded);
        Assert.Equal(PlayerManager.SecurityLevel.Unregistered, self.SecurityLevel);
    }

    /// A fresh start of the program with the desktop menu; the loaded-preferences flag lives as long as the program.
    private static GUIMainConfig StartMenu()
    {
        typeof(GUIMainConfigPersistence).GetField("hasLoadedPreferences", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, false);
        Add<GamePreferences>("Preferences");
        Add<QualityManager>("QualityManager");
        var sound = new GameObject("SoundManager");
        sound.active = false;
        sound.AddComponent<SoundManager>().audioSources = new AudioSource[0];
        sound.active = true;
        StartGameManager();
        var go = new GameObject("MainConfig");
        go.active = false;
        GUIMainConfig menu = go.AddComponent<GUIMainConfig>();
        go.AddComponent<GUIMainConfigLayout>();
        go.AddComponent<GUIMainConfigIndividualization>();
        go.AddComponent<GUIMainConfigMultiplayer>();
        go.AddComponent<GUIMainConfigEvaluation>();
        go.AddComponent<GUIMainConfigLevels>();
        go.AddComponent<GUIMainConfigTracers>();
        go.active = true;
        EngineDriver.RunFrame();
        return menu;
    }
}
