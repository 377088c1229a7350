using UnityEngine;

/// <summary>
/// GUI main configuration handles all GUI-layout related issues.
/// </summary>
/// Do not add new GUIMainConfig####.cs files unless they are very essential.
public class GUIMainConfigLoadTester : GUIMainConfigHelper
{

    /// <summary>
    /// Empty Unity message methods; this panel draws nothing and holds no state.
    /// </summary>
    public void Awake () {
    }

    public void Start () {
    }



    private void SetPlayerAI() {
    }

    public void Update () {

    }

    public void OnGUI() {
    }
}
