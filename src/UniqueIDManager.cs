/// <summary>
/// Hands out IDs for what is created locally (AI players, teams and game groups of local games).
/// They start far above the player IDs that the server and the portal hand out, so a local ID
/// never equals a real player's.
/// </summary>
public class UniqueIDManager
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(UniqueIDManager));

	private const int FirstLocalID = 1000000000;

	private static UniqueIDManager instance = null;

	private int nextID = FirstLocalID;

	public static UniqueIDManager Instance {
		get {
			if (instance == null) {
				instance = new UniqueIDManager();
			}
			return instance;
		}
	}

	/// <summary>Returns an ID not handed out before.</summary>
	public int NewUniqueID()
	{
		int id = nextID++;
		log.TraceFormat("NewUniqueID() = {0}", id);
		return id;
	}
}
