/*
 * Keeps a floating text label over a player's cycle turned toward the camera. Once per second it
 * refreshes the text from that cycle's player data, showing the player name or, when isTeamName is
 * set, the team name. Start finds the camera and starts the refresh coroutine, and LateUpdate
 * copies the camera's rotation every frame.
 */
using UnityEngine;
using System.Collections;
public class PlayerNameUpdate : MonoBehaviour {
    private static readonly LoggingFacade log = new LoggingFacade(typeof(PlayerNameUpdate));

    public Camera cameraMain;
    public CycleParameters cycleParameters;

    public Camera CameraMain
    {
        set { cameraMain = value; }
    }

    private MeshRenderer meshRenderer;
    private TextMesh textMesh;

    public bool isTeamName = false;
    
    void Start() {
        // On a standalone server the component disables itself before it fetches components or
        // starts the coroutine.
        if( NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer ) 
        {
            enabled = false;    
            return;
        }

        meshRenderer = GetComponent<MeshRenderer>();
        // Visibility follows moveCycleDigitally.enabled, and the coroutine reapplies it on every
        // tick.
        meshRenderer.enabled = cycleParameters.moveCycleDigitally.enabled;
        textMesh = GetComponent<TextMesh>();

        if (CameraManager.Instance != null)
        {
            cameraMain = CameraManager.Instance.CameraMain;
        }
        else
        {
            cameraMain = Camera.main;
        }

        StartCoroutine(DoUpdatePlayerName());

    }

    void LateUpdate () 
    {
        if( cameraMain == null || (NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer) )
            return;
        
        // Copying the rotation in LateUpdate picks up any camera movement made during Update this
        // frame.
        transform.rotation = cameraMain.transform.rotation;
    }

    public IEnumerator DoUpdatePlayerName()
    {
        while (true)
        {
            meshRenderer.enabled = cycleParameters.moveCycleDigitally.enabled;

            if (GameManager.Instance != null && cycleParameters.PlayerData.Equals(GameManager.Instance.PlayerSelfData))
            {
                // since you are self you don't need to see your own name or team name... you already know it. 
                // plus the name and score is harder to read when it is on through the ship. 
                // and you need to see where you are going.
                gameObject.active = false;
                this.enabled = false;
                log.DebugFormat("Ignoring PlayerNameUpdate for {0}",gameObject.name);
                // Breaking out of the loop ends the coroutine for good, so the label for your own
                // cycle is never refreshed again.
                break;
            }

            if (isTeamName)
            {
                if (cycleParameters.PlayerData.Team != null)
                {
                    textMesh.text = cycleParameters.PlayerData.Team.TeamName;
                    log.DebugFormat("Updating team-name for {0} to {1}", gameObject.name, textMesh.text);
                }
                else
                {
                    // Clearing the text removes a stale team name once the player has no team.
                    textMesh.text = string.Empty;
                }
            }
            else
            {
                textMesh.text = cycleParameters.PlayerData.PlayerName;
                log.DebugFormat("Updating player-name for {0} to {1}",gameObject.name, textMesh.text);
            }

            // With a one-second wait, name and team changes show up within about a second.
            yield return new WaitForSeconds(1);
        }
    }
}
