/*
 * Creates a team on the game group by ID and name, reads it back with GetTeam, then initializes
 * every play session with it.
 */
using UnityEngine;

public class PlaySessionTeam : MonoBehaviour
{
	public int teamID;
	public string teamName = string.Empty;
	public PlaySession[] playSessions;

	private TeamData team;
	
	public TeamData Team { get { return team; } }
	
	public void Initialize(GameGroupData gameGroup)
	{
		gameGroup.RPCCreateTeam(teamID, teamName);
		team = gameGroup.GetTeam(teamID);
		
		foreach (PlaySession session in playSessions)
		{
			session.Initialize(gameGroup, team);
		}
	}
	
	
}
