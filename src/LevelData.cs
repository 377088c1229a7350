using System;

/// <summary>
/// The description of one level (set in the inspector). Two level data objects are equal when
/// their levelIDs are, so copies made at run time find the same LevelStatus.
/// </summary>
[Serializable]
public class LevelData
{
	/// <summary>Short name, e.g. for the HUD and the lobby table.</summary>
	public string shortName;
	/// <summary>Full name, e.g. for the level list.</summary>
	public string fullName;
	/// <summary>The scene name of the level.</summary>
	public string fileName;
	/// <summary>Shown under the full name while spawning.</summary>
	public string subtitle;
	/// <summary>Shown when the player has not qualified for this level.</summary>
	public string notQualifiedMsg;
	/// <summary>Shown when the level is not ready to be played.</summary>
	public string notAvailableMsg;
	public int levelID;

	public override bool Equals(object o)
	{
		return o is LevelData && ((LevelData)o).levelID == levelID;
	}

	public override int GetHashCode()
	{
		return levelID.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("{0} [{1}]", fullName, levelID);
	}
}
