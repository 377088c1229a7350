using UnityEngine;

/// <summary>
/// The counters and scores of one player. In multiplayer the server sends the whole set
/// (PlayerManager.RPCUpdatePlayerStats); in local games the crash and pickup handlers count here.
/// </summary>
public class PlayerStats
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(PlayerStats));

	/// <summary>What a score was given for.</summary>
	public enum ScoreType
	{
		AteApple
	}

	private PlayerData player;

	private int sessionCount;
	private float levelTime;
	private float playTime;
	private int wins;
	private int loses;
	private int wallVictims;
	private int kamikazeCrashs;
	private int suicide;
	private int shotSelf;
	private int noRespectCrashs;
	private int levelScore;
	private int sessionScore;
	private int overallScore;
	private int powerUpsCollected;

	private bool playTimeAdded = false;

	/// <summary>Empty stats of a new player.</summary>
	public PlayerStats(PlayerData player)
	{
		this.player = player;
	}

	/// <summary>Stats as sent by the server.</summary>
	public PlayerStats(PlayerData player, int sessionCount, float levelTime, float playTime, int wins,
		int loses, int wallVictims, int kamikazeCrashs, int suicide, int shotSelf, int noRespectCrashs,
		int levelScore, int sessionScore, int overallScore, int powerUpsCollected)
	{
		this.player = player;
		this.sessionCount = sessionCount;
		this.levelTime = levelTime;
		this.playTime = playTime;
		this.wins = wins;
		this.loses = loses;
		this.wallVictims = wallVictims;
		this.kamikazeCrashs = kamikazeCrashs;
		this.suicide = suicide;
		this.shotSelf = shotSelf;
		this.noRespectCrashs = noRespectCrashs;
		this.levelScore = levelScore;
		this.sessionScore = sessionScore;
		this.overallScore = overallScore;
		this.powerUpsCollected = powerUpsCollected;
	}

	#region read

	public int LevelScore { get { return levelScore; } }
	public int SessionScore { get { return sessionScore; } }
	public int OverallScore { get { return overallScore; } }
	public int SessionCount { get { return sessionCount; } }
	/// <summary>Seconds played in the last level.</summary>
	public float LevelTime { get { return levelTime; } }
	/// <summary>Seconds played in all levels.</summary>
	public float PlayTime { get { return playTime; } }
	public int Wins { get { return wins; } }
	public int WallVictims { get { return wallVictims; } }
	public int KamikazeCrashs { get { return kamikazeCrashs; } }
	public int ShotSelf { get { return shotSelf; } }
	public int SuicideCount { get { return suicide; } }
	public int NoRespectCrashs { get { return noRespectCrashs; } }

	/// <summary>Play time is added once per ride; cleared when the cycle starts.</summary>
	public bool PlayTimeAdded {
		get { return playTimeAdded; }
		set { playTimeAdded = value; }
	}

	#endregion

	#region counting

	/// <summary>A new level starts with a level score of 0.</summary>
	public void StartLevel()
	{
		levelScore = 0;
	}

	/// <summary>A new session (single-player run, practice, match) starts with a session score of 0.</summary>
	public void StartSession()
	{
		sessionScore = 0;
	}

	/// <summary>Counts one more ride (the cycle has spawned).</summary>
	public void AddSession()
	{
		sessionCount++;
	}

	/// <summary>Adds the score to the level, session and overall score.</summary>
	public void AddScore(int score, ScoreType scoreType, int subType)
	{
		levelScore += score;
		sessionScore += score;
		overallScore += score;
		log.DebugFormat("{0} scored {1} ({2}, {3}): level {4}, session {5}, overall {6}", player,
			score, scoreType, subType, levelScore, sessionScore, overallScore);
	}

	public void AddPowerUpCollected(PowerUp.PowerUpType powerUpType)
	{
		powerUpsCollected++;
		log.DebugFormat("{0} collected {1} (power-ups: {2})", player, powerUpType, powerUpsCollected);
	}

	/// <summary>Fell off the level.</summary>
	public void AddSuicideFalling()
	{
		suicide++;
		loses++;
	}

	/// <summary>Crashed into an own wall.</summary>
	public void AddSuicideOwnWall()
	{
		suicide++;
		loses++;
	}

	/// <summary>Another player crashed into a wall of this player.</summary>
	public void AddWallVictim(PlayerData victim)
	{
		wallVictims++;
		log.DebugFormat("{0} has a wall victim: {1} ({2})", player, victim, wallVictims);
	}

	/// <summary>
	/// Crashed into another cycle; only counts as kamikaze when the other one did not crash
	/// kamikaze first.
	/// </summary>
	public void AddKamikazeCrash(bool countsAsKamikaze, PlayerData victim)
	{
		if (countsAsKamikaze) {
			kamikazeCrashs++;
		}
		loses++;
		log.DebugFormat("{0} crashed into {1} (kamikaze: {2})", player, victim, countsAsKamikaze);
	}

	/// <summary>Hit by an own shot wall that bounced off another player.</summary>
	public void AddShotSelf(PlayerData lastBouncedPlayer)
	{
		shotSelf++;
		loses++;
		log.DebugFormat("{0} shot self via {1}", player, lastBouncedPlayer);
	}

	/// <summary>Crashed into anything else (the level, a foreign object).</summary>
	public void AddNoRespectCrash()
	{
		noRespectCrashs++;
		loses++;
	}

	/// <summary>Adds the seconds of this ride, once per ride.</summary>
	public void AddPlayTime(float seconds)
	{
		if (!playTimeAdded) {
			levelTime = seconds;
			playTime += seconds;
			playTimeAdded = true;
		}
	}

	#endregion
}
