/// <summary>
/// The counters of one team: rides (sessions), time played, wins and ties.
/// </summary>
public class TeamStats
{
	private int sessionCount;
	private float levelTime;
	private float playTime;
	private int wins;
	private int tieCount;
	private bool playTimeAdded = false;

	public int SessionCount { get { return sessionCount; } }
	/// <summary>Seconds played in the last level.</summary>
	public float LevelTime { get { return levelTime; } }
	/// <summary>Seconds played in all levels.</summary>
	public float PlayTime { get { return playTime; } }
	public int Wins { get { return wins; } }
	/// <summary>Games that ended with more than one team still riding.</summary>
	public int TieCount { get { return tieCount; } }

	/// <summary>Play time is added once per ride; cleared when the team spawns.</summary>
	public bool PlayTimeAdded {
		get { return playTimeAdded; }
		set { playTimeAdded = value; }
	}

	/// <summary>Counts one more ride (the team has spawned).</summary>
	public void AddSession()
	{
		sessionCount++;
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

	public void AddWin()
	{
		wins++;
	}

	public void AddTie()
	{
		tieCount++;
	}
}
