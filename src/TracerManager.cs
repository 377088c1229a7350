using UnityEngine;

/// <summary>
/// Holds the tracer models of the menu, one for each PlayerData.VehicleType (the index is the
/// enum's value), and the sound played when the player switches tracers. The menu shows only the
/// model of the current vehicle; before a level is loaded, ActivateCycles makes all models active
/// again.
/// </summary>
public class TracerManager : MonoBehaviour {

    private static readonly LoggingFacade log = new LoggingFacade(typeof(TracerManager));

    private static TracerManager instance = null;

    public AudioSource tracerSpawnSound;
    public Transform[] playerModels = new Transform[0];

    /// <summary>
    /// Null while no menu with tracers is loaded.
    /// </summary>
    public static TracerManager Instance {
        get { return instance; }
    }

    public AudioSource TracerSpawnSound {
        get { return tracerSpawnSound; }
    }

    public Transform[] PlayerModels {
        get { return playerModels; }
    }

    private void Awake() {
        log.TraceFormat("{0}.Awake()", gameObject.name);

        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    private void Start() {
        ShowCurrentVehicle();
        // On the mobile start the tracers scene ends the loading chain.
        if (SceneLoadingManager.Instance != null) {
            SceneLoadingManager.Instance.OnTracersLoaded(transform);
        }
    }

    /// <summary>
    /// Activates every tracer model.
    /// </summary>
    public void ActivateCycles() {
        log.Debug("Activating all tracer models");
        foreach (Transform model in playerModels) {
            model.gameObject.SetActiveRecursively(true);
        }
    }

    private void ShowCurrentVehicle() {
        int current = (int)GameManager.Instance.PlayerSelfData.CurrentVehicleType;
        for (int i = 0; i < playerModels.Length; i++) {
            playerModels[i].gameObject.SetActiveRecursively(i == current);
        }
    }
}
