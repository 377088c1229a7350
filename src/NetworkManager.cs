using System.Collections;
using UnityEngine;

/// <summary>
/// The network state of this program (client or standalone server), the game's master server
/// entry (type name and version) and helpers for received network data.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(NetworkManager));

	/// <summary>The game type the master server lists our game servers under.</summary>
	public string mpGameTypeName = "LightCycles";

	/// <summary>The version of this build; a game server's comment must equal it to connect.</summary>
	public string mpGameComment = "0.88";

	/// <summary>True when this program runs as the (dedicated) game server.</summary>
	public bool isStandaloneServer = false;

	/// <summary>A standalone server that still renders (for watching it).</summary>
	public bool isServerWithCamera = false;

	/// <summary>A standalone server that lets single players play (for testing).</summary>
	public bool isServerWithTestMode = false;

	/// <summary>Only hosts using NAT get a connect button.</summary>
	public bool filterNATHosts = false;

	/// <summary>Seconds to wait for the master server's host list.</summary>
	public float hostListTimeoutSeconds = 10f;

	/// <summary>A new game group can be created when every group has more players than this.</summary>
	public int minPlayersPerGameGroup = 4;

	/// <summary>How fast positions received from the network are blended in (per second).</summary>
	public float networkDamping = 5f;

	/// <summary>Received positions further off than this are reported.</summary>
	public float maxPositionDeviation = 10f;

	private static NetworkManager instance = null;

	private bool hasConnected = false;
	private bool isRequestingHostList = false;
	private bool isPollingTimedOut = false;

	public static NetworkManager Instance {
		get { return instance; }
	}

	private void Awake()
	{
		log.TraceFormat("{0}.Awake()", gameObject.name);

		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public bool IsStandaloneServer {
		get { return isStandaloneServer; }
	}

	/// <summary>True while connected to a game server (or running as one).</summary>
	public bool IsNetworkActive {
		get { return Network.isClient || Network.isServer; }
	}

	/// <summary>True once the server has fully registered this player (authenticated).</summary>
	public bool HasConnected {
		get { return hasConnected; }
		set { hasConnected = value; }
	}

	/// <summary>True from the login until a host was connected or the search was given up.</summary>
	public bool IsRequestingHostList {
		get { return isRequestingHostList; }
		set { isRequestingHostList = value; }
	}

	/// <summary>True when the last host list request got no host in time.</summary>
	public bool IsPollingTimedOut {
		get { return isPollingTimedOut; }
	}

	public bool FilterNATHosts {
		get { return filterNATHosts; }
	}

	public bool IsServerWithTestMode {
		get { return isStandaloneServer && isServerWithTestMode; }
	}

	public int MinPlayersPerGameGroup {
		get { return minPlayersPerGameGroup; }
	}

	/// <summary>The version and platform of this client, for the portal.</summary>
	public string ClientVersion {
		get { return string.Format("{0} ({1})", mpGameComment, Application.platform); }
	}

	public float NetworkDamping {
		get { return networkDamping; }
	}

	/// <summary>
	/// Asks the master server for the game servers of mpGameTypeName and polls until at least one
	/// arrives or hostListTimeoutSeconds have passed (then IsPollingTimedOut is true). The list
	/// itself is read with MasterServer.PollHostList().
	/// </summary>
	public IEnumerator GetHostList()
	{
		isRequestingHostList = true;
		isPollingTimedOut = false;

		MasterServer.ClearHostList();
		MasterServer.RequestHostList(mpGameTypeName);
		log.InfoFormat("Requesting host list for {0}", mpGameTypeName);

		float start = Time.realtimeSinceStartup;
		while (MasterServer.PollHostList().Length == 0
			&& Time.realtimeSinceStartup - start < hostListTimeoutSeconds) {
			yield return new WaitForSeconds(0.1f);
		}

		isPollingTimedOut = MasterServer.PollHostList().Length == 0;
		log.InfoFormat("Host list: {0} host(s), timed out: {1}", MasterServer.PollHostList().Length,
			isPollingTimedOut);
	}

	/// <summary>The seconds since the message was sent.</summary>
	public static double TimeDiff(NetworkMessageInfo info, string caller)
	{
		double diff = Network.time - info.timestamp;
		log.TraceFormat("{0}: message sent {1} s ago", caller, diff);
		return diff;
	}

	/// <summary>
	/// Returns the received position; reports when it is further than maxPositionDeviation from
	/// where the object is here.
	/// </summary>
	public static Vector3 CheckVectorDist(Vector3 received, Vector3 current, string caller)
	{
		float distance = Vector3.Distance(received, current);
		if (instance != null && distance > instance.maxPositionDeviation) {
			log.WarnFormat("{0}: received position {1} is {2} away from {3}", caller, received,
				distance, current);
		}
		return received;
	}
}
