using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary> Synchronization and storing of all information of a team </summary>
[AddComponentMenu("TRaceON Cycles/Team")]
[RequireComponent(typeof (NetworkView))]
public class TRaceONTeam : MonoBehaviour
{
    /// <summary> The list of all members of the team </summary>
    public List<CycleParameters> teamMembers = new List<CycleParameters>(5);

    /// <summary> The team's data </summary>
    private TeamData teamData;

    public TeamData TeamData
    {
        get
        {
            if (teamData == null)
            {
                // This is created lazily so that ToString, Equals and GetHashCode work before team
                // information is pulled.
                teamData = new TeamData(string.Empty);
            }
            return teamData;
        }
        set { teamData = value; }
    }

    /// <summary> The prefab for a Cycle that will spawn for a player </summary>
    public Transform cyclePrefab;

    /// <summary> The camera that will show the spawn of this team </summary>
    public Camera[] teamSpawnCameras;

    /// <summary> The camera currently used </summary>
    private Camera teamSpawnCamera;

    /// <summary> Will be true until all cycles have been spawned </summary>
    public bool isSpawning = true;

    /// <summary> The order in which this team spawns 1-5 </summary>
    public int spawnOrder = 1;

    /// <summary> Is the open field (player's) team, needed for the teleport function. </summary>
    public bool isPlayersTeam;

    /// <summary> The list of spawn transforms for each spawning Cycle of the team </summary>
    public Transform[] teamSpawnPoints;

    /// <summary> The GameObject spawned as a Cycle. It gets set from SpawnOneTracerAsync when the instantiation happens. </summary>
    private Transform traceOnCycle;

    /// <summary> The timestamp of the spawn-start. </summary>
    private float timeSpawnStarted;

    private static readonly LoggingFacade log = new LoggingFacade(typeof (TRaceONTeam));

    private void Awake()
    {
        // Make sure that only one spawn camera is active at a time - and at the beginning
        foreach (Camera cam in teamSpawnCameras)
        {
            teamSpawnCamera = cam;
            TeamCameraActivation(false);
        }
    }

    private void Start()
    {
        // No update method needed here
        if (enabled)
        {
            enabled = false;
        }
    }

    /// <summary> Spawn the necessary cycles on all devices. </summary>
    public IEnumerator SpawnCyclesNetwork(LevelStatus levelStatus, int teamID, GameGroupData gameGroup)
    {
        log.InfoFormat("CYCLES Team {1} Position: {0}", transform.localPosition, teamID);

        // This is roughly a 10% chance of picking a new random camera for each cycle instead of
        // one camera per team.
        bool differentAngles = Random.Range(0f, 10f) > 9f;
        int teamSpawnCameraIndex = 0;
        if (!differentAngles)
        {
            teamSpawnCameraIndex = ActivateSomeSpawnCamera(levelStatus, gameGroup);
        }

        log.DebugFormat("Team: {0}, Members: {1}", teamData, teamData.TeamMembers.Count);
        // Spawn Cycles one at a time
        int cycleID = 0;
        // Spawning stops early once the group's idle time is exceeded. The pause after the team is
        // then skipped too.
        while (cycleID < teamData.TeamMembers.Count && !gameGroup.IsIdleTimeExceeded)
        {
            if (differentAngles)
            {
                teamSpawnCameraIndex = ActivateSomeSpawnCamera(levelStatus, gameGroup);
            }

            // The member is read through gameGroup by teamID, while the loop bound uses this
            // team's teamData. Both must describe the same team.
            PlayerData reference = gameGroup.GetTeamByIndex(teamID).TeamMembers[cycleID];

            // Begin spawning process
            traceOnCycle = null;
            timeSpawnStarted = Time.realtimeSinceStartup;

            StartCoroutine(SpawnOneTracerAsync(cycleID, reference));

            // Wait for max 4s, the cycle being spawned (which the coroutine does async (takes a lot of time))
            while (traceOnCycle == null && Time.realtimeSinceStartup - timeSpawnStarted < 4.0f)
            {
                yield return new WaitForFixedUpdate();

                // With SkipSpawning set, the loop breaks right after the cycle exists, giving it
                // one fixed step to initialise.
                if (traceOnCycle != null && gameGroup.Level.SkipSpawning)
                {
                    // Allow a freshly spawned object to initialize
                    break;
                }
            }

            CycleParameters cycleParameters = traceOnCycle.GetComponent<CycleParameters>();

            // When the traceOnCycle is found, pull information from the network
            cycleParameters.RPCPullCycleInformation(gameGroup.UniqueID, teamID, cycleID);

            if (!NetworkManager.Instance.IsStandaloneServer)
            {
                // Cycle has spawned: Camera explodes cycle (just a fancy special effect)
                RPCCameraSpawnEffect(gameGroup.UniqueID);
            }

            gameGroup.ActionOccured(); // Keep game open

            if (!GameManager.Instance.IsTestPlay && !gameGroup.Level.SkipSpawning)
            {
                // Test play and skipped spawning advance without the per-cycle delay.
                yield return new WaitForSeconds(levelStatus.spawnTimeCycle);
            }

            // Eventually new camera angle
            if (differentAngles)
            {
                DeActivateCamera(teamSpawnCameraIndex, gameGroup);
            }

            // Next cycle
            ++cycleID;
        }

        if (!differentAngles)
        {
            DeActivateCamera(teamSpawnCameraIndex, gameGroup);
        }

        if (!NetworkManager.Instance.IsStandaloneServer)
        {
            // Pausing before next team spawns
            levelStatus.CameraManager.CameraBlackActivation(true);
        }
        if (!GameManager.Instance.IsTestPlay && !gameGroup.IsIdleTimeExceeded && !gameGroup.Level.SkipSpawning)
        {
            yield return new WaitForSeconds(levelStatus.pauseAfterTeamSpawn);
        }

        RPCFinishSpawning();
    }

    /// <summary> Asyncly spawn a Cycle </summary>
    private IEnumerator SpawnOneTracerAsync(int cycleID, PlayerData reference)
    {
        // Spawn it at the right position (either for full spawn or quick & silent spawn (test play or tutorial))
        traceOnCycle =
            (Transform)
            Instantiate(reference.VehiclePrefab, teamSpawnPoints[cycleID].position, teamSpawnPoints[cycleID].rotation);

        #region Network instantiate if necessary

        if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive)
        {
            // Set networking group
            traceOnCycle.networkView.group = reference.GameGroup.NetworkGroupInLevel;
        }

        #endregion Network instantiate if necessary

        yield return new WaitForEndOfFrame();
    }

    /// <summary> Synchronize the Cycle for clients </summary>
    [RPC]
    public void RPCSpawnCycle(NetworkViewID viewID, Vector3 position, Quaternion rotation, int gameGroupID, int teamIndex,
                              int cycleIndex)
    {
        GameGroupData gameGroup = GameManager.Instance.GetGameGroup(gameGroupID);
        PlayerData reference = gameGroup.GetTeamByIndex(teamIndex).TeamMembers[cycleIndex];

        Transform cycle = (Transform) Instantiate(reference.VehiclePrefab, position, rotation);
        cycle.networkView.viewID = viewID;
        cycle.networkView.group = gameGroup.NetworkGroupInLevel;
    }

    #region Camera handling

    /// <summary> Activate the team's camera </summary>
    /// <returns> The index of the camera (used as a reference for when to stop) </returns>
    private int ActivateSomeSpawnCamera(LevelStatus levelStatus, GameGroupData gameGroup)
    {
        // The int overload excludes the upper bound, so the index always falls within the array.
        // An empty array gives 0 and fails later on indexing.
        int teamSpawnCameraIndex = Random.Range(0, teamSpawnCameras.Length);

        if (!NetworkManager.Instance.IsStandaloneServer)
        {
            levelStatus.CameraManager.CameraBlackActivation(false);
            // In offline quick spawns the camera is not shown, but networked games always sync it.
            if (!gameGroup.Level.SkipSpawning || NetworkManager.Instance.IsNetworkActive)
            {
                RPCTeamCameraActivation(true, teamSpawnCameraIndex); // Sync for all players
            }
        }

        return teamSpawnCameraIndex;
    }

    /// <summary> Deactivate the team's camera </summary>
    private void DeActivateCamera(int teamSpawnCameraIndex, GameGroupData gameGroup)
    {
        if (!NetworkManager.Instance.IsStandaloneServer)
        {
            RPCTeamCameraActivation(false, teamSpawnCameraIndex); // Sync for all players
        }
    }

    /// <summary> Activate/Deactivate the corresponding camera (locally) </summary>
    [RPC]
    public void RPCTeamCameraActivation(bool doActivate, int cameraIndex)
    {
        log.DebugFormat("RPCTeamCameraActivation({0}, {1})", doActivate, cameraIndex);
        log.DebugFormat("RPC-Call started: RPCTeamCameraActivation(doActivate={0}, cameraIndex={1})", doActivate,
                        cameraIndex);

        teamSpawnCamera = teamSpawnCameras[cameraIndex];
        TeamCameraActivation(doActivate);

        log.DebugFormat("RPC-Call finished: RPCTeamCameraActivation(doActivate={0}, cameraIndex={1})", doActivate,
                        cameraIndex);
    }

    [RPC]
    public void RPCCameraSpawnEffect(int gameGroupID)
    {
        GameGroupData gameGroup = GameManager.Instance.GetGameGroup(gameGroupID);

        log.DebugFormat("RPC-Call started: RPCCameraSpawnEffect()");
        if (!gameGroup.Level.SkipSpawning || NetworkManager.Instance.IsNetworkActive)
        {
            ExplosionCamera explosionCamera = teamSpawnCamera.GetComponent<ExplosionCamera>();
            explosionCamera.ExplodeSelf(false);
        }
        log.DebugFormat("RPC-Call finished: RPCCameraSpawnEffect()");
    }

    #endregion Camera handling

    /// <summary> Activate or deactivate the team's camera </summary>
    /// <param name="doActivate"> true for activate (not deactivate) </param>
    public void TeamCameraActivation(bool doActivate)
    {
        // A standalone server never activates cameras. Deactivation still goes through.
        doActivate &= !NetworkManager.Instance.IsStandaloneServer;

        if (teamSpawnCamera != null && teamSpawnCamera.gameObject != null)
        {
            log.DebugFormat("TeamCameraActivation({0}), {1}", doActivate, teamSpawnCamera.gameObject.name);
            teamSpawnCamera.gameObject.active = doActivate;
            teamSpawnCamera.enabled = doActivate;
            // Each spawn camera must carry an AudioListener, or this line throws.
            teamSpawnCamera.GetComponent<AudioListener>().enabled = doActivate;
        }
    }

    /// <summary> Set the team is not spawning </summary>
    [RPC]
    public void RPCFinishSpawning()
    {
        log.DebugFormat("RPC-Call started: RPCFinishSpawning()");
        isSpawning = false;

        // Destroy all spawn-cameras
        foreach (Camera cam in teamSpawnCameras)
        {
            if (cam != null && cam.gameObject != null)
            {
                Destroy(cam.gameObject);
            }
        }
        log.DebugFormat("RPC-Call finished: RPCFinishSpawning()");
    }

    /// <summary> Team information is synchronized </summary>
    [RPC]
    public void RPCPullTeamInformation(int gameGroupID, int teamIndex)
    {
        log.DebugFormat("RPC-Call started: RPCPullTeamInformation(teamIndex={0})", teamIndex);
        // Get data again
        GameGroupData gameGroup = GameManager.Instance.GetGameGroup(gameGroupID);
        LevelStatus levelStatus = LevelStatus.GetLevelByData(gameGroup.CurrentLevel);

        transform.parent = levelStatus.teamRoot.transform;

        // Setup map outline
        MapCamController mapCamController = levelStatus.CameraManager.CameraMap.GetComponent<MapCamController>();
        mapCamController.target = transform;
        mapCamController.CloseCameraScale();

        TeamData team = gameGroup.GetTeamByIndex(teamIndex);
        team.TRaceONTeam = this;

        // Add a new session
        team.Stats.PlayTimeAdded = false;
        team.Stats.AddSession();
        team.HasAlivePlayers = true;

        // Locally keep object
        teamData = team;

        name = string.Format("Team: {0}", team.TeamName);
        log.DebugFormat("RPC-Call finished: RPCPullTeamInformation(teamIndex={0})", teamIndex);
    }

    #region object methods

    public override string ToString()
    {
        return string.Format("{0} [{1}]", TeamData.TeamName, TeamData.UniqueID);
    }

    /// <summary>
    /// Equality and the hash both use the team's UniqueID, so two teams with no pulled data compare
    /// by the UniqueID of an empty TeamData.
    /// </summary>
    public override bool Equals(object o)
    {
        return o is TRaceONTeam && ((TRaceONTeam)o).TeamData.UniqueID.Equals(TeamData.UniqueID);
    }

    public override int GetHashCode()
    {
        return TeamData.UniqueID.GetHashCode();
    }

    #endregion
}
