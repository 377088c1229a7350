/*
 * Exercises WebAccess's portal requests against an in-process PortalServer. The server listens on
 * a free port and is seeded from a temporary JSON file that the constructor writes and Dispose
 * deletes once the server has stopped. StartMenu loads the startup scene pointed at the portal.
 * HTTP answers arrive in real time, so RunUntil steps frames with a short sleep until a condition
 * holds. Each test then checks the client's state or screen on one side and, through
 * portal.Snapshot(), what the portal has recorded on the other.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Portal;
using UnityEngine;
using Xunit;

/// The web portal jobs through WebAccess against the portal stand-in, started in-process on a free port.
public class PortalTests : GameTest, IDisposable
{
    /// <summary>
    /// The seed holds two registered players, one award worth 5 points that needs a single web
    /// session, and three high-score rows (two score rows and one time row) for the same player,
    /// with a one-second ping.
    /// </summary>
    private const string Seed = @"{ ""pingSeconds"": 1,
      ""players"": [ { ""id"": 2, ""name"": ""Ann"", ""r"": 1, ""g"": 0.5, ""b"": 0, ""registered"": true },
                   { ""id"": 3, ""name"": ""Ben"", ""r"": 0, ""g"": 1, ""b"": 0.5, ""registered"": true } ],
      ""awards"": [ { ""name"": ""Regular"", ""description"": ""Came back."", ""title"": """", ""points"": 5, ""counts"": ""webSessions"", ""required"": 1 } ],
      ""hiScores"": [ { ""playerId"": 3, ""code"": ""Score_Level_01"", ""value"": 500 },
                    { ""playerId"": 3, ""code"": ""Score_Level_01"", ""value"": 100 },
                    { ""playerId"": 3, ""code"": ""Time_Level_01"", ""value"": 80 } ] }";

    /// <summary>
    /// A new GUID name for each test instance, so runs never share portal data.
    /// </summary>
    private readonly string dataFile = Path.Combine(Path.GetTempPath(), "portal-" + Guid.NewGuid().ToString("N") + ".json");
    private readonly PortalServer portal;

    public PortalTests()
    {
        File.WriteAllText(dataFile, Seed);
        portal = new PortalServer(dataFile);
        // Port 0 lets the server choose a free port; portal.Url carries the port it chose.
        portal.Start(0);
    }

    /// <summary>
    /// The data file is deleted last, after the server that uses it has stopped.
    /// </summary>
    public new void Dispose()
    {
        portal.Stop();
        base.Dispose();
        File.Delete(dataFile);
    }

    /// The desktop menu as the host starts it with `--portal URL`, for a player whose name the preferences hold.
    private static void StartMenu(string portalUrl, string playerName)
    {
        PlayerPrefs.SetString("PlayerName", playerName);
        Host.Scenes.Register(portalUrl);
        EngineDriver.LoadScene("AStartup");
        EngineDriver.RunFrame();
    }

    /// Runs frames until done (HTTP answers come in real time), at most maxFrames.
    private static bool RunUntil(Func<bool> done, int maxFrames = 4000)
    {
        // done is checked before every frame and once more on return, so a condition met on the
        // last frame still counts. 4000 frames with a 1 ms sleep each give at least about four
        // seconds of real time.
        for (int i = 0; i < maxFrames && !done(); i++) {
            EngineDriver.RunFrame();
            Thread.Sleep(1);
        }
        return done();
    }

    [Fact]
    public void ClientGameSessionAndPlaySessionIdsComeBack()
    {
        StartMenu(portal.Url, "Ann");
        // The game session is registered as the menu starts; the first client ID the portal hands
        // out is 1.
        Assert.True(RunUntil(() => portal.Snapshot().GameSessions.Count == 1));
        Assert.Equal(1, WebAccess.Instance.ClientID);
        Assert.Equal("1", portal.Snapshot().GameSessions[0].Fields["clientID"]);

        // Registering starts an asynchronous request; the private playSessionID field is read by
        // reflection to wait until the portal's ID has come back.
        WebAccess.Instance.RegisterPlaySession(GUIMainConfig.GameType.SinglePlayer, null);
        // The status names the play session whose ID has come back.
        FieldInfo playSessionID = typeof(WebAccess).GetField("playSessionID", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.True(RunUntil(() => (int)playSessionID.GetValue(WebAccess.Instance) == 1));
        WebAccess.Instance.RegisterPlaySessionStatus(1, 42);
        Assert.True(RunUntil(() => portal.Snapshot().PlaySessionStatus.Count == 1));

        PortalData data = portal.Snapshot();
        Assert.Equal("1", data.PlaySessions[0].Fields["clientGameSession_id"]);
        Assert.Equal("2", data.PlaySessions[0].Fields["gameType_id"]);
        Assert.Equal("1", data.PlaySessionStatus[0].Fields["clientPlaySession_id"]);
        Assert.Equal("42", data.PlaySessionStatus[0].Fields["secondsInPlaySession"]);

        // The first play date, kept when the client ID came, is read back in any culture.
        CultureInfo culture = CultureInfo.CurrentCulture;
        try {
            // German culture writes dates day first, while the stored value is in invariant
            // month-first form, so reading it with culture-dependent parsing would swap day and
            // month.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            DateTime first = DateTime.Now.AddDays(-2);
            // When day equals month, for example the 5th of May, both orders read the same; moving
            // back one day makes a swapped reading show up as a large error.
            if (first.Day == first.Month) first = first.AddDays(-1);
            GamePreferences.Instance.SetString("FirstPlayDate", first.ToString(CultureInfo.InvariantCulture));
            long seconds = (long)(DateTime.Now - first).TotalSeconds;
            // The five-second window absorbs the time between computing the expected value here
            // and the property reading its own clock.
            Assert.InRange(WebAccess.Instance.SecondsSinceFirstPlay, seconds - 5, seconds + 5);
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ANewerVersionFileOpensTheUpdateWindowWithItsChanges()
    {
        string versionFile = dataFile + ".txt";
        // The version file holds the version, its release date, then the change lines, one of them
        // empty.
        File.WriteAllText(versionFile, "0.90\n2026-11-30\nFaster menus\n\nFixed: lost walls\n");
        portal.VersionFile = versionFile;
        StartMenu(portal.Url, "Ann");
        // Cleared so the later checks can tell whether a button opened a URL.
        Application.lastOpenedURL = null;

        Assert.True(RunUntil(() => EngineDriver.Screen().Contains("New Version Available!")));
        string screen = EngineDriver.Screen();
        Assert.Contains("Current version: 0.90", screen);
        Assert.Contains("Your version: 0.88", screen);
        Assert.Contains("Faster menus", screen);
        Assert.Contains("Fixed: lost walls", screen);
        // The date is compared in the current culture's short date form, as the window shows it.
        Assert.Contains("Available Since: " + new DateTime(2026, 11, 30).ToString("d"), screen);

        // Ignoring closes the window and leaves the URL unset.
        EngineDriver.Click("Ignore Update");
        EngineDriver.RunFrames(2);
        Assert.Null(GUIUpdateGame.Instance.Version);
        Assert.Null(Application.lastOpenedURL);

        // The version check is started again by hand to reopen the window, this time for the
        // download button.
        WebAccess.Instance.StartCoroutine(WebAccess.Instance.CheckCurrentVersion());
        Assert.True(RunUntil(() => EngineDriver.Screen().Contains("New Version Available!")));
        EngineDriver.Click("Download Update");
        EngineDriver.RunFrames(2);
        Assert.Null(GUIUpdateGame.Instance.Version);
        Assert.EndsWith("/Download/tabid/178/Default.aspx", Application.lastOpenedURL);

        // An older version than the build's opens nothing.
        File.WriteAllText(versionFile, "0.87\n2026-11-30\n");
        // With an older version in the file, six seconds of frames pass without the window
        // opening.
        WebAccess.Instance.StartCoroutine(WebAccess.Instance.CheckCurrentVersion());
        EngineDriver.RunSeconds(6f);
        Assert.Null(GUIUpdateGame.Instance.Version);
        File.Delete(versionFile);
    }

    [Fact]
    public void TheWebSessionGivesTheLevelAndThePingAnAward()
    {
        StartMenu(portal.Url, "Ann");
        PlayerData player = GameManager.Instance.PlayerSelfData;
        // LoggingID above zero marks the web session's answer; the level and name then match the
        // seeded player with ID 2, whom the portal's logging names.
        Assert.True(RunUntil(() => player.LoggingID > 0));
        Assert.Equal(PlayerManager.SecurityLevel.RegisteredUser, player.SecurityLevel);
        Assert.Equal("Ann", player.PlayerName);
        Assert.Equal(2, portal.Snapshot().Loggings[0].PlayerId);

        // The seeded award needs only one web session, so this first session earns it.
        Assert.True(RunUntil(() => EngineDriver.Screen().Contains("Award Earned!")));
        Assert.Contains("Regular", EngineDriver.Screen());
        Assert.Contains("+5 points", EngineDriver.Screen());
        Assert.Equal(player.LoggingID, WebAccess.Instance.LoggingID);
    }

    [Fact]
    public void AnUnlistedNameIsUnregisteredAndAWebPlayerTakesItsIdFromTheSession()
    {
        // A name missing from the seed gets an unregistered session and a UniqueID of -1.
        StartMenu(portal.Url, "Cid");
        Assert.True(RunUntil(() => GameManager.Instance.PlayerSelfData.LoggingID > 0));
        Assert.Equal(PlayerManager.SecurityLevel.Unregistered, GameManager.Instance.PlayerSelfData.SecurityLevel);
        Assert.Equal(-1, GameManager.Instance.PlayerSelfData.UniqueID);

        // The first scene is torn down and the engine reset, then the preferences are pointed back
        // at the test's file before a second start as a web player.
        DestroyAll();
        EngineDriver.Reset(true);
        PlayerPrefs.FilePath = prefsFile;
        RuntimePlatform platform = Application.platform;
        try {
            Application.platform = RuntimePlatform.WindowsWebPlayer;
            // The two auth IDs in the query string reach the portal's logging record as the
            // numbers 17 and 5, without their leading zeros.
            Application.srcValue = "http://127.0.0.1/game.unity3d?authID01=00017&authID02=00005&lang=en";
            StartMenu(portal.Url, "Ben");
            PlayerData player = GameManager.Instance.PlayerSelfData;
            Assert.True(RunUntil(() => player.LoggingID > 0));
            Assert.Equal(3, player.UniqueID);
            Assert.Equal(17, portal.Snapshot().Loggings[1].AuthID01);
            Assert.Equal(5, portal.Snapshot().Loggings[1].AuthID02);
            Assert.Equal(PlayerManager.SecurityLevel.RegisteredUser, player.SecurityLevel);
        } finally {
            // Restored in finally, so a failed assertion does not leave later tests running as a
            // web player.
            Application.platform = platform;
            Application.srcValue = "";
        }
    }

    [Fact]
    public void AnOfflineNameChangeIsRefusedForANameInUseAndAcceptedOtherwise()
    {
        StartMenu(portal.Url, "Ann");
        PlayerData player = GameManager.Instance.PlayerSelfData;
        Assert.True(RunUntil(() => player.SecurityLevel == PlayerManager.SecurityLevel.RegisteredUser));
        EngineDriver.RunFrames(60);

        EngineDriver.Click("Change");
        EngineDriver.RunFrames(2);
        // Types into the field that Change opened; Store sends it to the portal, which refuses the
        // other seeded player's name.
        EngineDriver.Type("Ben");
        EngineDriver.RunFrames(2);
        EngineDriver.Click("Store");
        Assert.True(RunUntil(() => EngineDriver.Screen().Contains("Please use another name - this one is in use!")));
        // A refused name leaves the editing state on, so the next typed name goes into the same
        // field.
        Assert.True(GUIMainConfig.Instance.Persistence.UpdatePlayerData);

        EngineDriver.Type("Zed");
        EngineDriver.RunFrames(2);
        EngineDriver.Click("Store");
        // Success shows as the editing state ending; the portal's player record with the same ID
        // then holds the new name too.
        Assert.True(RunUntil(() => !GUIMainConfig.Instance.Persistence.UpdatePlayerData));
        Assert.Equal("Zed", player.PlayerName);
        Assert.Equal("Zed", portal.Snapshot().Players.Find(p => p.Id == player.UniqueID).Name);
        EngineDriver.RunFrames(2);
        Assert.DoesNotContain("this one is in use", EngineDriver.Screen());
    }

    /// Draws the level status's high-score panel, as after a won level.
    private class HiScorePanel : MonoBehaviour
    {
        public GUILevelStatus status;

        /// <summary>
        /// Draws the panel on each GUI pass so its button can be clicked by its label.
        /// </summary>
        private void OnGUI()
        {
            status.RenderHiScoreGUI();
        }
    }

    [Fact]
    public void SavingTheHiScoreShowsTheRanks()
    {
        StartMenu(portal.Url, "Ann");
        Assert.True(RunUntil(() => GameManager.Instance.PlayerSelfData.SecurityLevel == PlayerManager.SecurityLevel.RegisteredUser));
        SinglePlayerStateManager.Instance.GameGroup = GameManager.Instance.CurrentGameGroup;
        // Against the seeded scores of 500 and 100, these 200 points rank second, which the
        // message below expects.
        GameManager.Instance.PlayerSelfData.Stats.AddScore(200, PlayerStats.ScoreType.AteApple, 0);
        Add<HiScorePanel>("HiScorePanel").status = (GUILevelStatus)UnityEngine.Object.FindObjectOfType(typeof(GUILevelStatus));
        EngineDriver.RunFrames(2);

        EngineDriver.Click("Save HiScore!");
        string level = SinglePlayerStateManager.Instance.CurrentLevelFullName;
        Assert.True(RunUntil(() => EngineDriver.Screen().Contains("Top 3! You're score put you to 2 for " + level + "!")));
        Assert.Contains("Congratulations - you have the best time for " + level + "!", EngineDriver.Screen());
        Assert.True(RunUntil(() => SinglePlayerStateManager.Instance.HasSavedHiScore));
        // Five rows: the three from the seed plus two added by the save.
        Assert.Equal(5, portal.Snapshot().HiScores.Count);
    }

    [Fact]
    public void PerformanceSamplesArriveAtThePortal()
    {
        StartMenu(portal.Url, "Ann");
        // A two-second upload interval lets a sample arrive within RunUntil's wait.
        GUIPerformance.Instance.updateServerInterval = 2;
        Assert.True(RunUntil(() => portal.Snapshot().Performance.Count > 0));
        PortalData data = portal.Snapshot();
        Assert.Equal("1", data.Performance[0].Fields["clientGameSession_id"]);
        Assert.Equal("AStartup", data.Performance[0].Fields["levelName"]);
        Assert.True(data.Performance[0].Fields.ContainsKey("currentFPS"));
    }

    [Fact]
    public void WithThePortalDownTheSessionLocksTheGame()
    {
        // With the server stopped before the menu starts, every request the menu makes fails.
        portal.Stop();
        StartMenu(portal.Url, "Ann");
        Assert.True(RunUntil(() => GameManager.Instance.PlayerSelfData.SecurityLevel == PlayerManager.SecurityLevel.Illegal));
        // 400 more frames give the lock message time to be drawn.
        EngineDriver.RunFrames(400);
        Assert.Contains("Your session could not be verified", EngineDriver.Screen());
        // These -1 values and the null version show that no client ID, version answer or logging
        // ID ever arrived.
        Assert.Equal(-1, WebAccess.Instance.ClientID);
        Assert.Null(GUIUpdateGame.Instance.Version);
        Assert.Equal(-1, GameManager.Instance.PlayerSelfData.LoggingID);
    }
}
