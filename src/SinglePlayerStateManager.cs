/*
 * Runs a single-player session over the `levels` array and keeps one persistent instance across
 * scene loads. A session runs in this order: `StartSession` once, then `StartLevel` and
 * `CreateGameGroupTeamsAndPlayers` for each level, with `CheckStillPlaying` polled during play. At
 * the end of a level, `CompleteLevel` starts one of three coroutines: advance to the next level,
 * finish the game, or report a loss. The finish and loss coroutines then reload the startup scene.
 * `SaveHiScores` sends up to four results to `WebAccess` one after another, and `WebAccess`
 * reports back through the public callback methods at the bottom. Those callbacks share the
 * `callback` status object and the in-progress and failure flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SinglePlayerStateManager : MonoBehaviour {
    private static readonly LoggingFacade log = new LoggingFacade(typeof(SinglePlayerStateManager));

    /// <summary>
    /// Set by the first `Awake`. Any later copy destroys its own GameObject, so every caller of
    /// `Instance` sees the same session state.
    /// </summary>
    private static SinglePlayerStateManager instance = null;

    public GameGroupData gameGroup;

    public GameGroupData GameGroup {
        set { gameGroup = value; }
    }
    
    /// <summary>
    /// Indexed by `currentLevelID`. `CompleteLevel` treats the last entry as the final level.
    /// </summary>
    public LevelData[] levels;

    private int currentLevelID;

    /// <summary>
    /// `currentLevelID` must stay below `levels.Length`. It runs from 0 up to `Length - 1`, and
    /// `GameWon` and `LostGame` reset it to 0.
    /// </summary>
    public string CurrentLevelName {
        get { return levels[ currentLevelID ].shortName; }
    }

    public string CurrentLevelFullName {
        get { return levels[ currentLevelID ].fullName; }
    }

    public int CurrentLevelID {
        get { return currentLevelID; }
    }

    private float startTimeCurrentLevel;

    /// <summary>
    /// `timeLastLevel` is the duration of the most recently won level. `timeLastLevels` is the sum
    /// of all won levels in this session. Both are updated only on a win, in `CompleteLevel`.
    /// </summary>
    private float timeLastLevel;
    private float timeLastLevels;

    /// <summary>
    /// Adds the running level to the finished ones. For example, 120 s already banked, a level
    /// started at realtime 300, and the clock now at 345 gives 120 + 45 = 165.
    /// </summary>
    public float SessionTime {
        get { return timeLastLevels + Time.realtimeSinceStartup - startTimeCurrentLevel; }
    }

    public float LevelTime {
        get { return Time.realtimeSinceStartup - startTimeCurrentLevel; }
    }

    public float LastLevelTime {
        get { return timeLastLevel; }
    }

    public float LevelsTime {
        get { return timeLastLevels; }
    }

    private int opponents;
    private int opponentsRiding;

    public int OpponentsCount {
        get { return opponents; }
    }

    public int OpponentsRidingCount {
        get { return opponentsRiding; }
    }

    public int LevelScore {
        get { return GameManager.Instance.PlayerSelfData.Stats.LevelScore; }
    }

    public int SessionScore {
        get { return GameManager.Instance.PlayerSelfData.Stats.SessionScore; }
    }

    public int OverallScore {
        get { return GameManager.Instance.PlayerSelfData.Stats.OverallScore; }
    }

    /// <summary>
    /// Starts as true, and `CheckStillPlaying` overwrites it on every call. `CompleteLevel` reads
    /// it to choose between the win path and the loss path.
    /// </summary>
    private bool isWinner        = true;
    private bool isNextLevel     = false;
    private bool isGameComplete  = false;

    private bool tryAgain        = false;

    /// <summary>
    /// These are real-time seconds. They are waited out through
    /// `TimeManager.WaitForSecondsRealtime`, so they still elapse after game time is stopped or
    /// slowed.
    /// </summary>
    public float waitTimeGameOver = 5.0f;
    public float waitTimeNextLevel = 3.0f;
    public float waitTimeWon = 3.0f;

    public float fadeOutMusic = 5.0f;

    public bool IsWinner {
        get { return isWinner; }
    }

    public bool IsNextLevel {
        get { return isNextLevel; }
    }

    public bool IsGameComplete {
        get { return isGameComplete; }
    }

    private bool hasSavedHiScore;
    private bool isSavingHiScore;
    /// <summary>
    /// Raised by `SaveHiScoresWorkWWW` and cleared only by `SavingHighScoreCompleted`. Each web
    /// save waits on it.
    /// </summary>
    private bool isSavingHiScoreInProgress;
    /// <summary>
    /// The status object passed to the latest `SaveHiScores` call. The `WebAccess` callbacks write
    /// their messages into it, so it must be set before any of them run.
    /// </summary>
    private GUILevelStatus callback;
    private bool savingHiScoreFailed;

    public bool HasSavedHiScore {
        get { return hasSavedHiScore; }
    }

    public bool IsSavingHiScore {
        get { return isSavingHiScore; }
    }

	/// <summary>
	/// Cleared by `UserActionOccured`. `GameWon` and `NextLevel` hold the session open while it is
	/// true.
	/// </summary>
	private bool isWaitingForUserAction;

    public static SinglePlayerStateManager Instance {
        get {
            return instance;
        }
    }

    /// <summary>
    /// `DontDestroyOnLoad` keeps this object, and its level index and times, alive through the
    /// `Application.LoadLevel` calls below.
    /// </summary>
    private void Awake() {
        log.TraceFormat( "{0}.Awake()", gameObject.name );

        if ( instance != null && instance != this ) {
            Destroy( gameObject );
            return;
        }

        instance = this;
        DontDestroyOnLoad( gameObject );
	}

    private void Start() {
    }

    /// <summary>
    /// Resets the level index, the times and the outcome flags for a fresh run. It also clears
    /// `tryAgain`, which the end-of-game coroutines never reset themselves.
    /// </summary>
    public void StartSession() {
        timeLastLevel = 0.0f;
        timeLastLevels = 0.0f;

        currentLevelID = 0;

        isWinner       = true;
		isNextLevel    = false;
        isGameComplete = false;
        tryAgain       = false;

        GameManager.Instance.PlayerSelfData.CurrentVehicleType = PlayerData.VehicleType.TRaceONCycleV10;

        GameManager.Instance.PlayerSelfData.Stats.StartSession();
    }

    public void StartLevel() {
        // Uses real time, so the level duration ignores the time-scale changes made by
        // `TimeManager`.
        startTimeCurrentLevel = Time.realtimeSinceStartup;

        GameManager.Instance.PlayerSelfData.Stats.StartLevel();
    }

    public void CreateGameGroupTeamsAndPlayers( LevelStatus levelStatus, LevelAIOpponents aiOpponents, GameGroupData gameGroup ) {
        // Must be assigned first, because `BuildTeam` joins opponents through this field, not
        // through the parameter.
        this.gameGroup = gameGroup;

        PlayerData playerSelf = GameManager.Instance.PlayerSelfData;

        // Teams are created in the order 1 to 4, so `GetTeamByIndex` 0 to 3 finds them. The player
        // joins team index 0.
        gameGroup.CreateTeam( aiOpponents.team1Name );
        gameGroup.JoinTeam( gameGroup.GetTeamByIndex( 0 ), playerSelf );

        // Starts at 1 because entry 0 of the team-1 arrays is the player's slot. For example, four
        // team-1 names give the player plus three AI riders.
        BuildTeam( 0, 1, aiOpponents.team1Names, aiOpponents.team1Colors, aiOpponents.team1Difficulties, aiOpponents.team1Proactivity );

        gameGroup.CreateTeam( aiOpponents.team2Name );
        BuildTeam( 1, 0, aiOpponents.team2Names, aiOpponents.team2Colors, aiOpponents.team2Difficulties, aiOpponents.team2Proactivity );

        gameGroup.CreateTeam( aiOpponents.team3Name );
        BuildTeam( 2, 0, aiOpponents.team3Names, aiOpponents.team3Colors, aiOpponents.team3Difficulties, aiOpponents.team3Proactivity );

        gameGroup.CreateTeam( aiOpponents.team4Name );
        BuildTeam( 3, 0, aiOpponents.team4Names, aiOpponents.team4Colors, aiOpponents.team4Difficulties, aiOpponents.team4Proactivity );

        CheckStillPlaying( levelStatus, gameGroup );
    }

    /// <summary>
    /// The colour, difficulty and proactivity arrays must be at least as long as `teamNames`. Each
    /// entry from `startIndex` on becomes a new AI player with a fresh unique ID.
    /// </summary>
    private void BuildTeam( int teamIndex, int startIndex, string[] teamNames, Color[] teamColors, int[] teamDifficulties, int[] teamProactivity ) {
        PlayerData opponent = null;

        for ( int i = startIndex; i < teamNames.Length; i++ ) {
            opponent = new PlayerData( UniqueIDManager.Instance.NewUniqueID(), teamNames[ i ], teamColors[ i ] );
            opponent.DifficultyLevel = teamDifficulties[ i ];
            opponent.ProactiveLevel = teamProactivity[ i ];
            opponent.IsUserControlled = false;
            gameGroup.JoinTeam( gameGroup.GetTeamByIndex( teamIndex ), opponent );
        }
    }

    /// <summary>
    /// Returns true only while the player is alive and at least one opponent is alive. When the
    /// player is alive, `isWinner` is set to true even if the return is false, so a level that ends
    /// with every opponent out counts as a win. The opponent counts are refreshed only while the
    /// player lives.
    /// </summary>
    public bool CheckStillPlaying( LevelStatus levelStatus, GameGroupData gameGroup ) {
        if ( GameManager.Instance.PlayerSelfData.IsAlive ) {
            int count = 0;
            int countRiding = 0;

            foreach ( TeamData team in gameGroup ) {
                foreach ( PlayerData player in team.TeamMembers ) {
                    if ( !player.Equals( GameManager.Instance.PlayerSelfData ) ) {
                        count++;
                        if ( player.IsAlive ) {
                            countRiding++;
                        }
                    }
                }            
            }

            opponents = count;
            opponentsRiding = countRiding;

            isWinner = true;
            return countRiding > 0;
        }

        isWinner = false;
        return false;
    }

    public void CompleteLevel( LevelStatus levelStatus, GameGroupData gameGroup ) {
        log.Debug( "CompleteLevel called" );

        // Reports +1 for a win or -1 for a loss, with the level time truncated to whole seconds
        // (45.9 becomes 45).
        WebAccess.Instance.RegisterPlaySessionStatus( isWinner ? 1 : -1, ( int ) LevelTime );

        SoundManager.Instance.FadeOutFull( fadeOutMusic );

        if ( isWinner ) {
            if ( currentLevelID == levels.Length - 1 ) {
                // The time is banked before the coroutine starts, because `LevelTime` keeps
                // growing during the wait. A loss banks nothing.
                timeLastLevel=LevelTime;
                timeLastLevels+=timeLastLevel;
                StartCoroutine( GameWon( levelStatus, gameGroup ) );
            }
            else {
                timeLastLevel=LevelTime;
                timeLastLevels+=timeLastLevel;
                StartCoroutine( NextLevel( levelStatus, gameGroup ) );
            }
        }
        else {
            StartCoroutine( LostGame( levelStatus, gameGroup ) );
        }
    }

    /// <summary>
    /// Fades the main camera to white on non-mobile cameras and stops game time. It then waits up
    /// to `waitTimeWon` real seconds, which a user action can cut short, and after that it waits
    /// indefinitely for a user action or `TryAgain`.
    /// </summary>
    public IEnumerator GameWon( LevelStatus levelStatus, GameGroupData gameGroup ) {
        isGameComplete = true;

        if ( !CameraManager.Instance.UseMobileCam ) {
            ExplosionCamera exploCam = CameraManager.Instance.CameraMainFollowSide.GetComponent<ExplosionCamera>();
            exploCam.FadeToWhite();
        }

        gameGroup.TimeManager.StopTime();

        isWaitingForUserAction = true;

        isSavingHiScore = false;
        hasSavedHiScore = false;        
        IEnumerator wait = gameGroup.TimeManager.WaitForSecondsRealtime( waitTimeWon );
        while ( wait.MoveNext() && isWaitingForUserAction ) {
            yield return wait.Current;
        }

        // unless we called TryAgain();....       
        while ( isWaitingForUserAction && !tryAgain ) {
            yield return new WaitForEndOfFrame();
        }
        
        // Game time is restarted before the startup scene loads. The level index and the group's
        // current level are then reset to the first level.
        gameGroup.GameFinished();
         
        gameGroup.TimeManager.StartTime();

        Application.LoadLevel( GameManager.Instance.StartupLevel );

        currentLevelID = 0;
        gameGroup.CurrentLevel=gameGroup.LevelDataInstances[ 0 ].MetaData;
        
        isGameComplete = false;
        
        if ( tryAgain ) {
            // Waits one frame after `LoadLevel` before starting a new single-player game on the
            // same group.
            yield return new WaitForEndOfFrame();
            GUIMainConfig.Instance.StartSinglePlayerGame( gameGroup ); 
        } 
    }

    /// <summary>
    /// Only players at `RegisteredUser` security level or higher are held until
    /// `UserActionOccured`. Everyone else goes straight on to the next level.
    /// </summary>
    public IEnumerator NextLevel( LevelStatus levelStatus, GameGroupData gameGroup ) {
        isNextLevel = true;

        if ( !CameraManager.Instance.UseMobileCam ) {
            ExplosionCamera exploCam = CameraManager.Instance.CameraMainFollowSide.GetComponent<ExplosionCamera>();
            exploCam.FadeToWhite();
        }

        gameGroup.TimeManager.StopTime();

        isWaitingForUserAction = false;

        isSavingHiScore = false;
        hasSavedHiScore = false;        
        
        if ( ( int ) GameManager.Instance.PlayerSelfData.SecurityLevel >= ( int ) PlayerManager.SecurityLevel.RegisteredUser ) {
            isWaitingForUserAction = true;
        }

        while ( isWaitingForUserAction ) {
            yield return new WaitForEndOfFrame();
        }

        gameGroup.TimeManager.StartTime();

        // Is only reached when `CompleteLevel` saw a level that was not the last one, so the new
        // index stays inside `levels`.
        currentLevelID++;

        gameGroup.CurrentLevel=gameGroup.LevelDataInstances[currentLevelID].MetaData;

        // Starts the next level in the same scene, so `StartLevel` and team setup are expected to
        // run again from there.
        gameGroup.StartGame( false );

        isNextLevel = false;

        WebAccess.Instance.RegisterPlaySession( GUIMainConfig.Instance.selectedGameType, null );
    }

    /// <summary>
    /// Releases the waits in `GameWon` and `NextLevel`. In `GameWon`, it also cuts short the
    /// initial timed wait.
    /// </summary>
    public void UserActionOccured() {
        isWaitingForUserAction = false;
    }

    public void TryAgain() {
        tryAgain = true;
    }

    /// <summary>
    /// Switches on bullet time for `waitTimeGameOver` real seconds. Holding Space or calling
    /// `TryAgain` ends the wait early. A progress line is logged every 10 iterations.
    /// </summary>
    public IEnumerator LostGame( LevelStatus levelStatus, GameGroupData gameGroup ) {
        log.Debug( "LostGame() called" );

        gameGroup.TimeManager.RPCClientStartBulletTime();
        
        int count = 0;
        IEnumerator wait = gameGroup.TimeManager.WaitForSecondsRealtime( waitTimeGameOver );
        while ( wait.MoveNext() && !Input.GetKey( KeyCode.Space ) && !tryAgain ) {
            count++;
            if ( ( count % 10 ) == 0 )
                log.DebugFormat( "Waiting for {0} frames", count );
            
            yield return wait.Current;
        }
		
		// With a retry, `DoRetry` runs before the group is finished and the startup scene loads.
		// `StartSinglePlayerGame` is still called one frame after that load.
		if ( tryAgain ) {
			GUIMainConfig.Instance.DoRetry();
		}
		
        log.Debug( "Now calling GameFinished()" );
        gameGroup.GameFinished();

        log.DebugFormat("Loading startup level: {0}", GameManager.Instance.StartupLevel );
        Application.LoadLevel( GameManager.Instance.StartupLevel );
        log.Debug( "Startup level loaded" );

        currentLevelID = 0;
        gameGroup.CurrentLevel=gameGroup.LevelDataInstances[ 0 ].MetaData;

        if ( tryAgain ) {
            yield return new WaitForEndOfFrame();
            GUIMainConfig.Instance.StartSinglePlayerGame( gameGroup ); 
        }
    }

	/// <summary>
	/// Level indexes 0 to 2 get their own score codes. Any other index leaves both codes empty.
	/// </summary>
	public IEnumerator SaveHiScores( GUILevelStatus callback ) {
        this.callback = callback;

        hasSavedHiScore = false;
        isSavingHiScore = true;
        
        savingHiScoreFailed = false;

        string scoreTypeCodeTime = string.Empty;
        string scoreTypeCodeScore = string.Empty;
        
  		switch ( currentLevelID ) {
    		case 0:
				scoreTypeCodeTime = "Time_Level_01";
				scoreTypeCodeScore = "Score_Level_01";
    			break;
    		case 1:
				scoreTypeCodeTime = "Time_Level_02";
				scoreTypeCodeScore = "Score_Level_02";
    			break;
    		case 2:
				scoreTypeCodeTime = "Time_Level_03";
				scoreTypeCodeScore = "Score_Level_03";
    			break;
        }

        callback.ProgressMessage = string.Empty;
        callback.RankMessage = string.Empty;
        // Each save runs to completion before the next one starts. This keeps one request in
        // flight, and the shared flag and callback messages belong to that request alone.
        IEnumerator wait = SaveHiScoresWorkWWW( scoreTypeCodeTime, CurrentLevelFullName, "Now saving your level time to database...", LastLevelTime );
        while ( wait.MoveNext() ) {
        	yield return wait.Current;
        }

        // `LevelScore` is passed through the float `time` parameter of `SaveHiScoresWorkWWW`.
        wait = SaveHiScoresWorkWWW( scoreTypeCodeScore, CurrentLevelFullName, "Now saving your level score to database...", LevelScore );
        while ( wait.MoveNext() ) {
        	yield return wait.Current;
        }

        // Only level index 2 also saves session totals: the banked time of the won levels and the
        // session score.
        if ( currentLevelID == 2 ) {
		    callback.ProgressMessage = string.Empty;
            callback.RankMessage = string.Empty;
            wait = SaveHiScoresWorkWWW( "Time_Level_123", "single-player overall", "Now saving your session time to database...", LevelsTime );
            while ( wait.MoveNext() ) {
            	yield return wait.Current;
            }

            wait = SaveHiScoresWorkWWW( "Score_Level_123", "single-player overall", "Now saving your session score to database...", SessionScore );
            while ( wait.MoveNext() ) {
            	yield return wait.Current;
            }
        }

        // Holds `isSavingHiScore` true for a further 4 real seconds after the last save.
        wait = gameGroup.TimeManager.WaitForSecondsRealtime( 4.0f );
        while ( wait.MoveNext() ) {
            yield return wait.Current;
        }

        isSavingHiScore = false;
        // A failure in any of the saves marks the whole batch as not saved.
        hasSavedHiScore = !savingHiScoreFailed;
        
        // A failed save keeps its message.
        if ( hasSavedHiScore ) {
            callback.ProgressMessage = "High-Score successfully saved - get ready and hit continue!";
        }
    }

    private IEnumerator SaveHiScoresWorkWWW( string scoreTypeCode, string levelName, string msg, float time ) {
        callback.ProgressMessage = msg;
        
        // The flag is raised before `StartCoroutine`, because that call runs `SaveHiScore` up to
        // its first yield. If it completed at once, its clearing of the flag would otherwise be
        // overwritten. The loop ends only when `SavingHighScoreCompleted` runs.
        isSavingHiScoreInProgress = true;
		StartCoroutine( WebAccess.Instance.SaveHiScore( this, scoreTypeCode, levelName, time ) );
        while ( isSavingHiScoreInProgress ) {
            yield return new WaitForEndOfFrame();
        }
    }

	/// <summary>
	/// Records the failure for the end of `SaveHiScores`. It does not clear the in-progress flag,
	/// so the current save still waits for `SavingHighScoreCompleted`.
	/// </summary>
	public void SavingHiScoreFailed( string errorMsg ) {
		callback.ProgressMessage = string.Format( "Problem saving hi-score: {0}", errorMsg );
        
        log.ErrorFormat( "Problem saving hi-score: {0}", errorMsg );
        
        savingHiScoreFailed = true;
	}

	/// <summary>
	/// Position 1 (or anything below 2) is a best time, 2 to 3 is top 3, 4 to 10 is top 10, and
	/// everything else gets the plain message. The progress text is cleared so only the rank shows.
	/// </summary>
	public void SetHiScorePositionTime( string level, int position ) {
		callback.ProgressMessage = string.Empty;
        if ( position < 2 ) {
		    callback.RankMessage = string.Format( "Congratulations - you have the best time for {1}!", position, level );
        }
        else
        if ( position < 4 ) {
		    callback.RankMessage = string.Format( "Top 3! You're time put you to {0} for {1}!", position, level );
        }
        else
        if ( position < 11 ) {
		    callback.RankMessage = string.Format( "Top 10! You're time put you to {0} for {1}!", position, level );
        }
        else {
		    callback.RankMessage = string.Format( "You're time put you to {0} for {1}!", position, level );
        }
	}

	/// <summary>
	/// Uses the same thresholds as the time ranking. A best score overwrites the rank text left by
	/// the time save, and this method leaves the progress text in place unless it writes one.
	/// </summary>
	public void SetHiScorePositionScore( string level, int position ) {
        // The best-score message goes to RankMessage and the others to ProgressMessage, so a
        // score message can appear next to the time message.
        if ( position < 2 ) {
		    callback.RankMessage = string.Format( "Congratulations - you have the best score for {1}!", position, level );
        }
        else
        if ( position < 4 ) {
		    callback.ProgressMessage = string.Format( "Top 3! You're score put you to {0} for {1}!", position, level );
        }
        else
        if ( position < 11 ) {
		    callback.ProgressMessage = string.Format( "Top 10! You're score put you to {0} for {1}!", position, level );
        }
        else {
		    callback.ProgressMessage = string.Format( "You're score put you to {0} for {1}!", position, level );
        }
	}

	/// <summary>
	/// Ends the wait loop in `SaveHiScoresWorkWWW` for the current request.
	/// </summary>
	public void SavingHighScoreCompleted() {
		isSavingHiScoreInProgress=false;
	}
}
