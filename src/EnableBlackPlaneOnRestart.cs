/*
 * Each frame, shows this object's renderer only during a retry or a play start; the force flags
 * override that, and forceEnabled wins when both are set.
 */
using UnityEngine;

public class EnableBlackPlaneOnRestart : MonoBehaviour {

	public bool forceEnabled    = false;
	public bool forceDisabled   = false;

	public EnableBlackPlaneOnRestart() {
	}

	// Update is called once per frame
	public void Update () {
		if (renderer != null) {
			renderer.enabled = GUIMainConfig.Instance.IsRetry || GUIMainConfig.Instance.IsStartPlay;
			if (forceDisabled) {
				renderer.enabled = false;
			}
			if (forceEnabled) {
				renderer.enabled = true;
			}
		}
	}

}
