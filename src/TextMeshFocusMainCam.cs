/*
 * Copies the main camera's rotation onto this object each frame, after other updates.
 */
using UnityEngine;

public class TextMeshFocusMainCam : MonoBehaviour {
	
	private Transform myTransform;
	
	public void Awake() {
		myTransform = transform;
	}
	
	public void LateUpdate() {
			// Skips frames when no enabled camera is tagged MainCamera.
			if (Camera.main != null)
				myTransform.rotation = Camera.main.transform.rotation;
	}
}
