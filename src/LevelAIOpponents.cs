/*
 * Inspector-editable settings for four AI teams. Each team has a name plus index-aligned arrays of
 * member names, colors, difficulties and proactivity values, five entries each by default. Awake
 * disables the component, so it acts purely as a data holder; LevelStatus keeps a reference to it
 * as aiOpponents.
 */
using UnityEngine;

public class LevelAIOpponents : MonoBehaviour {
	public string team1Name = "PlayersTeam";
	public string[] team1Names = new string [] {"PlayerName", "Player 2", "Player 3", "Player 4", "Player 5"};
	public Color[] team1Colors = new Color[] { 
		new Color(1.0f, 0.0f, 0.0f, 1.0f),
		new Color(0.0f, 1.0f, 0.0f, 1.0f),
		new Color(0.3f, 0.3f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 0.0f, 1.0f),
		new Color(0.0f, 1.0f, 1.0f, 1.0f)
	};
	/// <summary>
	/// Each entry matches the member at the same index, so member 0 defaults to difficulty 10 and
	/// proactivity 1.
	/// </summary>
	public int [] team1Difficulties = new int [] {10,8,8,5,5};
	public int [] team1Proactivity = new int [] {1,3,3,5,5};
	
	public string team2Name = "PlayersTeam";
	public string[] team2Names = new string [] {"Player 1", "Player 2", "Player 3", "Player 4", "Player 5"};
	public Color[] team2Colors = new Color[] { 
		new Color(1.0f, 0.0f, 0.0f, 1.0f),
		new Color(0.0f, 1.0f, 0.0f, 1.0f),
		new Color(0.3f, 0.3f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 0.0f, 1.0f),
		new Color(0.0f, 1.0f, 1.0f, 1.0f)
	};
	public int [] team2Difficulties = new int [] {10,8,8,5,5};
	public int [] team2Proactivity = new int [] {1,3,3,5,5};
	
	public string team3Name = "PlayersTeam";
	public string[] team3Names = new string [] {"Player 1", "Player 2", "Player 3", "Player 4", "Player 5"};
	public Color[] team3Colors = new Color[] { 
		new Color(1.0f, 0.0f, 0.0f, 1.0f),
		new Color(0.0f, 1.0f, 0.0f, 1.0f),
		new Color(0.3f, 0.3f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 0.0f, 1.0f),
		new Color(0.0f, 1.0f, 1.0f, 1.0f)
	};
	public int [] team3Difficulties = new int [] {10,8,8,5,5};
	public int [] team3Proactivity = new int [] {1,3,3,5,5};
	
	
	public string team4Name = "PlayersTeam";
	public string[] team4Names = new string [] {"Player 1", "Player 2", "Player 3", "Player 4", "Player 5"};
	public Color[] team4Colors = new Color[] { 
		new Color(1.0f, 0.0f, 0.0f, 1.0f),
		new Color(0.0f, 1.0f, 0.0f, 1.0f),
		new Color(0.3f, 0.3f, 1.0f, 1.0f),
		new Color(1.0f, 1.0f, 0.0f, 1.0f),
		new Color(0.0f, 1.0f, 1.0f, 1.0f)
	};
	public int [] team4Difficulties = new int [] {10,8,8,5,5};
	public int [] team4Proactivity = new int [] {1,3,3,5,5};
	
	// Use this for initialization
	void Awake () {
		// Disabling stops Update and similar callbacks, but the fields stay readable.
		enabled = false;
	}
}
