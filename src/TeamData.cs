using System.Collections.Generic;

/// <summary>
/// A team of a game group: its name, members, stats and, while a level runs, its spawned
/// TRaceONTeam. Two teams are equal when their UniqueIDs are.
/// </summary>
public class TeamData
{
	private int uniqueID;
	private string teamName;
	private List<PlayerData> teamMembers = new List<PlayerData>(5);
	private TeamStats stats = new TeamStats();
	private TRaceONTeam tRaceONTeam;
	private bool hasAlivePlayers = false;

	public TeamData(string name)
	{
		this.teamName = name;
	}

	public int UniqueID {
		get { return uniqueID; }
		set { uniqueID = value; }
	}

	public string TeamName {
		get { return teamName; }
		set { teamName = value; }
	}

	/// <summary>The members; join and leave through PlayerData.Team or GameGroupData.JoinTeam.</summary>
	public List<PlayerData> TeamMembers {
		get { return teamMembers; }
	}

	public TeamStats Stats {
		get { return stats; }
	}

	/// <summary>The spawned team in the level, or null.</summary>
	public TRaceONTeam TRaceONTeam {
		get { return tRaceONTeam; }
		set { tRaceONTeam = value; }
	}

	/// <summary>Set when the team spawns; true while at least one member is still alive.</summary>
	public bool HasAlivePlayers {
		get { return hasAlivePlayers && teamMembers.Exists(delegate(PlayerData p) { return p.IsAlive; }); }
		set { hasAlivePlayers = value; }
	}

	public override bool Equals(object o)
	{
		return o is TeamData && ((TeamData)o).uniqueID == uniqueID;
	}

	public override int GetHashCode()
	{
		return uniqueID.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("{0} [{1}]", teamName, uniqueID);
	}
}
