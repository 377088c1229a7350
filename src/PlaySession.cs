using UnityEngine;

/// <summary>
/// One computer-controlled player of a scripted play session. Initialize creates the player and
/// puts it into the team of its PlaySessionTeam.
/// </summary>
public class PlaySession : MonoBehaviour
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(PlaySession));

	public string playerName = "Tester";
	public Color wallColor = new Color(1, 1, 1, 1);
	public int difficultyLevel = 5;
	public int proactiveLevel = 10;

	public void Initialize(GameGroupData gameGroup, TeamData team)
	{
		PlayerData player = new PlayerData(UniqueIDManager.Instance.NewUniqueID(), playerName, wallColor);
		player.DifficultyLevel = difficultyLevel;
		player.ProactiveLevel = proactiveLevel;
		player.IsUserControlled = false;
		gameGroup.JoinTeam(team, player);
		log.DebugFormat("{0} joined {1} in {2}", player, team, gameGroup.GameGroupName);
	}
}
