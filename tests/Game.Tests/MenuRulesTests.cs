/*
 * The test stores a player ID, credentials and a game type through the menu, then imitates a
 * restart: it destroys every object, resets the engine, points PlayerPrefs at the same file and
 * starts the menu again. StartMenu clears the static loaded flag through reflection on each start,
 * so both starts read the preferences file.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// The menu's preferences across a restart.
public class MenuRulesTests : GameTest
{
    [Fact]
    public void PlayerIdGameTypeAndLoginAreLoadedAgainAtTheNextStart()
    {
        GUIMainConfig menu = StartMenu();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        self.UniqueID = 4711;
        menu.HelperMultiplayer.UserName = "ann";
        // The password mixes a non-ASCII letter, a semicolon, a tab, an equals sign and a newline.
        // It must come back exactly as typed, yet must not appear as plain text in the stored
        // UserData.
        menu.HelperMultiplayer.UserDataTM = "pä;ss\tw=rd\n";
        menu.Persistence.StorePlayerID();
        menu.Persistence.StoreCredentials();
        menu.SelectedGameType = GUIMainConfig.GameType.Practice;
        Assert.DoesNotContain("pä;ss", GamePreferences.Instance.GetString("UserData", ""));

        // The program ends and starts again.
        DestroyAll();
        EngineDriver.Reset(true);
        // After the reset the file path is set again to the same file, so the second start reads
        // what the first one wrote.
        PlayerPrefs.FilePath = prefsFile;
        menu = StartMenu();
        self = GameManager.Instance.PlayerSelfData;

        Assert.Equal(4711, self.UniqueID);
        Assert.Equal(GUIMainConfig.GameType.Practice, menu.SelectedGameType);
        Assert.Equal("ann", menu.HelperMultiplayer.UserName);
        Assert.Equal("pä;ss\tw=rd\n", menu.HelperMultiplayer.UserDataTM);
        Assert.True(GUIMainConfigPersistence.PreferencesLoaded);
        // The login name and data come back, but the security level is Unregistered after the
        // restart.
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
        // The SoundManager is given an empty audioSources array while it is inactive.
        sound.active = false;
        sound.AddComponent<SoundManager>().audioSources = new AudioSource[0];
        sound.active = true;
        StartGameManager();
        var go = new GameObject("MainConfig");
        // The menu object stays inactive until all its parts are attached, so none of them starts
        // before the others exist.
        go.active = false;
        GUIMainConfig menu = go.AddComponent<GUIMainConfig>();
        go.AddComponent<GUIMainConfigLayout>();
        go.AddComponent<GUIMainConfigIndividualization>();
        go.AddComponent<GUIMainConfigMultiplayer>();
        go.AddComponent<GUIMainConfigEvaluation>();
        go.AddComponent<GUIMainConfigLevels>();
        go.AddComponent<GUIMainConfigTracers>();
        go.active = true;
        // One frame lets the parts start and load the preferences.
        EngineDriver.RunFrame();
        return menu;
    }
}
