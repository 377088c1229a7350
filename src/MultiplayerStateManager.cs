/*
 * Keeps one persistent component that times the current level, reads scores from the local
 * player's stats and runs the end-of-level sequence for a multiplayer game group. StartSession
 * stamps the level start, and LevelTime measures from that stamp. CompleteLevel fades the music
 * through SoundManager and starts the LostGame coroutine. LostGame enters bullet time and waits up
 * to waitTimeGameOver real seconds, which Space cuts short. It then finishes the group, leaves
 * bullet time, loads the startup level and points the group back at its first level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiplayerStateManager : MonoBehaviour
{
    private static readonly LoggingFacade log = new LoggingFacade(typeof(MultiplayerStateManager));
    /// <summary>
    /// Set by the first Awake; any later copy destroys itself, so Instance is null until some Awake
    /// has run.
    /// </summary>
    private static MultiplayerStateManager instance = null;
    public GameGroupData gameGroup;
    /// <summary>
    /// Starts at zero, so before StartSession is called LevelTime counts from application startup.
    /// </summary>
    private float startTimeCurrentLevel;
    /// <summary>
    /// Real seconds that LostGame stays in bullet time before leaving the level.
    /// </summary>
    public float waitTimeGameOver = 5;
    /// <summary>
    /// Passed to SoundManager.FadeOutFull as the music fade duration in seconds.
    /// </summary>
    public float fadeOutMusic = 5;

    public GameGroupData GameGroup {
        set {
            gameGroup = value;
        }
    }

    public float LevelTime
    {
        get
        {
            // Real time is used, so bullet time does not stretch it; with StartSession at 40 s, a
            // read at 100 s gives 60.
            return (Time.realtimeSinceStartup - startTimeCurrentLevel);
        }
    }
    public int LevelScore
    {
        get
        {
            return GameManager.Instance.PlayerSelfData.Stats.LevelScore;
        }
    }
    public int SessionScore
    {
        get
        {
            return GameManager.Instance.PlayerSelfData.Stats.SessionScore;
        }
    }
    public int OverallScore
    {
        get
        {
            return GameManager.Instance.PlayerSelfData.Stats.OverallScore;
        }
    }
    public static MultiplayerStateManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        log.TraceFormat("{0}.Awake()", gameObject.name);

        // If an instance of this object already exists,
        // destroy ourselves and leave
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        // Make sure resources from this object are
        // not destroyed when reloading a level
        DontDestroyOnLoad(gameObject);
    }

    public void StartSession () {
        startTimeCurrentLevel = Time.realtimeSinceStartup;

        GameManager.Instance.PlayerSelfData.Stats.StartLevel();
        GameManager.Instance.PlayerSelfData.Stats.StartSession();
    }

    public bool CheckStillPlayingClient (LevelStatus levelStatus, GameGroupData gameGroup) {
        // The group's playing flag is the default, and a finished spectator mode forces false even
        // while the level still plays; levelStatus must carry a CameraManager.
        bool stillPlaying = gameGroup.Level.IsPlaying;
        if (levelStatus.CameraManager.IsSpectatorModeFinished) {
            stillPlaying = false;
        }
        return stillPlaying;
    }

    public void CompleteLevel (LevelStatus levelStatus, GameGroupData gameGroup) {
        // Needs SoundManager.Instance to exist; the fade runs in SoundManager's Update while the
        // coroutine below waits.
        SoundManager.Instance.FadeOutFull(fadeOutMusic);
        StartCoroutine(LostGame(levelStatus, gameGroup));
    }

    public IEnumerator LostGame(LevelStatus levelStatus, GameGroupData gameGroup) {
        gameGroup.TimeManager.RPCClientStartBulletTime();
        // The time manager's wait enumerator is stepped by hand so the Space key can be checked
        // between steps; each value it yields is passed on to Unity.
        var wait = gameGroup.TimeManager.WaitForSecondsRealtime(waitTimeGameOver);
        while (wait.MoveNext()) {
            // Holding Space only ends the wait early; the rest of the sequence still runs.
            if (Input.GetKey(KeyCode.Space)) {
                break;
            }
            yield return wait.Current;
        }

        gameGroup.GameFinished();

        gameGroup.TimeManager.RPCClientEndBulletTime();

        // DontDestroyOnLoad in Awake keeps this object across the scene change, so the line below
        // still runs after the load call.
        Application.LoadLevel(GameManager.Instance.StartupLevel);
        // Resets the group to the first entry of LevelDataInstances; an empty list throws here.
        gameGroup.CurrentLevel = gameGroup.LevelDataInstances [0].MetaData;
    }
}
