/// <summary>
/// A level as offered in one game group: its description, whether it can be played and how many
/// players of the group voted for it.
/// </summary>
public class LevelDataInstance
{
	private LevelData metaData;
	private bool isReady;
	private int voteCount = 0;

	/// <summary>A level is ready when it names a scene to load.</summary>
	public LevelDataInstance(LevelData metaData)
	{
		this.metaData = metaData;
		this.isReady = !string.IsNullOrEmpty(metaData.fileName);
	}

	public LevelData MetaData {
		get { return metaData; }
	}

	public bool IsReady {
		get { return isReady; }
		set { isReady = value; }
	}

	public int VoteCount {
		get { return voteCount; }
		set { voteCount = value; }
	}

	public override string ToString()
	{
		return string.Format("{0} ({1} votes)", metaData, voteCount);
	}
}
