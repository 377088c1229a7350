/*
 * Keeps one persistent component that times the current practice level, reads scores from the
 * local player's stats and runs the end-of-level sequence. It has the same lifecycle as the
 * multiplayer manager. StartSession stamps the start time and starts the player's level and
 * session stats. CompleteLevel fades the music and starts the LostGame coroutine, which holds
 * bullet time for a while and then returns to the startup level. Whether play continues depends
 * only on whether the local player is alive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PracticeStateManager : MonoBehaviour
{
    private static readonly LoggingFacade log = new LoggingFacade(typeof(PracticeStateManager));
    /// <summary>
    /// Filled by the first Awake; duplicates destroy their own GameObject, so this stays the first
    /// surviving component.
    /// </summary>
    private static PracticeStateManager instance = null;
    public GameGroupData gameGroup;
    /// <summary>
    /// Zero until StartSession runs, so LevelTime before that is time since startup.
    /// </summary>
    private float startTimeCurrentLevel;
    public float waitTimeGameOver = 5;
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
            // Measured in real time: a stamp of 12 s read at 30 s gives 18, whatever the time
            // scale.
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
    public static PracticeStateManager Instance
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

        // StartLevel is called before StartSession on the same stats object.
        GameManager.Instance.PlayerSelfData.Stats.StartLevel();
        GameManager.Instance.PlayerSelfData.Stats.StartSession();
    }

    public bool CheckStillPlaying (LevelStatus levelStatus, GameGroupData gameGroup) {
        // Both arguments are ignored; only the local player's alive flag decides.
        return GameManager.Instance.PlayerSelfData.IsAlive;
    }

    public void CompleteLevel (LevelStatus levelStatus, GameGroupData gameGroup) {
        // Music fading is driven by SoundManager's Update, so SoundManager.Instance must exist.
        SoundManager.Instance.FadeOutFull(fadeOutMusic);
        StartCoroutine(LostGame(levelStatus, gameGroup));
    }

    public IEnumerator LostGame(LevelStatus levelStatus, GameGroupData gameGroup) {
        gameGroup.TimeManager.RPCClientStartBulletTime();
        // The wait enumerator is advanced manually, which lets the Space check below run between
        // its steps.
        var wait = gameGroup.TimeManager.WaitForSecondsRealtime(waitTimeGameOver);
        while (wait.MoveNext()) {
            // Space cuts the wait short, but finishing, ending bullet time and loading still
            // happen.
            if (Input.GetKey(KeyCode.Space)) {
                break;
            }
            yield return wait.Current;
        }

        // The game is finished before bullet time ends and before the scene load is requested.
        gameGroup.GameFinished();
        gameGroup.TimeManager.RPCClientEndBulletTime();

        Application.LoadLevel(GameManager.Instance.StartupLevel);
        // Runs after the load call because this object survives scene loads; it assumes
        // LevelDataInstances is not empty.
        gameGroup.CurrentLevel = gameGroup.LevelDataInstances [0].MetaData;
    }
}
