using System.Collections;
using UnityEngine;

/// <summary>
/// A scripted test play of one game group: its teams of computer players ride the group's current
/// level until the level's maxTimePerSession has passed or StopPlaying is called; then the game
/// group finishes and the startup level is loaded again.
/// </summary>
public class PlaySessionGameGroup : MonoBehaviour
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(PlaySessionGameGroup));

	public PlaySessionTeam[] playSessionTeams;

	private bool isPlaying;

	public IEnumerator RunPlaySession(GameGroupData gameGroup)
	{
		isPlaying = true;
		log.InfoFormat("Starting play session {0} in {1}", name, gameGroup.GameGroupName);

		// A test play sets up its own teams: the level does not replace them with the game type's.
		GUIMainConfig.GameType previousGameType = GUIMainConfig.Instance.selectedGameType;
		GUIMainConfig.Instance.selectedGameType = GUIMainConfig.GameType.TestPlay;
		gameGroup.ClearTeams();
		foreach (PlaySessionTeam team in playSessionTeams)
		{
			team.Initialize(gameGroup);
		}
		gameGroup.StartGame(true);

		LevelStatus levelStatus = null;
		while (isPlaying && levelStatus == null)
		{
			yield return new WaitForSeconds(0.5f);
			levelStatus = LevelStatus.GetLevelByData(gameGroup.CurrentLevel);
		}
		if (isPlaying)
		{
			yield return gameGroup.Level.StartCoroutine(gameGroup.Level.SpawnTeams(gameGroup));
		}

		float startTime = Time.time;
		while (isPlaying && Time.time - startTime < levelStatus.maxTimePerSession)
		{
			yield return new WaitForSeconds(0.5f);
		}

		log.InfoFormat("Play session {0} finished after {1} s", name, Time.time - startTime);
		isPlaying = false;
		// The level's game-over check has no end for a test play: it would end the group's next game.
		gameGroup.Level.StopAllCoroutines();
		gameGroup.GameFinished();
		GUIMainConfig.Instance.selectedGameType = previousGameType;
		Application.LoadLevel(GameManager.Instance.StartupLevel);
	}

	/// <summary> Ends the running session at its next check. </summary>
	public void StopPlaying()
	{
		isPlaying = false;
	}
}
