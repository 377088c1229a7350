/*
 * Provides a side camera for jumps: Initialize places it ahead of the target on the side opposite
 * the main camera's current angle offset and swaps it in, LateUpdate eases its rotation toward a
 * point ahead of and below the target, and Done swaps the main camera back.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Jump Cam")]
public class SmoothJumpCam : MonoBehaviour {	
	
	private static readonly LoggingFacade log = new LoggingFacade(typeof(SmoothJumpCam));
 
	public Transform target;
	public float damping = 6.0f;
	public float distance = 30f;
	public float angleVariation = 30f;
	public float spaceBefore = 15f;
	public float lookBelow = 5f;
	
	// Use this for initialization
	void Start () {
		// Make the rigid body not change rotation
		if (rigidbody) {
			rigidbody.freezeRotation = true;
		}
	}
	
	void LateUpdate () {
		float deltaTime = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
		transform.rotation = Quaternion.Slerp(transform.rotation, GetRotation(), damping * deltaTime);
	}
	
	public void Initialize(MoveCycleDigitally target) {
		log.DebugFormat("Initializing jump cam for {0}", target.gameObject.name);
		this.target = target.transform;		
		
		CameraController camera = CameraManager.Instance.CameraMainFollowSide;
		float against = camera.CurrentLeftRightRotation;
		// Mathf.Sign returns 1 for zero, so with no side offset the camera goes to the negative
		// angleVariation side.
		float angleY = Mathf.Sign(against) * (-1) * angleVariation;
		Quaternion cameraRotation = Quaternion.Euler(0, 
			target.transform.rotation.eulerAngles.y + angleY, 0);
		
		transform.position = this.target.position;		
		// Offset is added, so the camera starts distance units in front of the target and 10 units
		// up.
		transform.position += cameraRotation * Vector3.forward * distance;
		transform.Translate(0, 10, 0);
		transform.rotation = GetRotation();
		
		gameObject.active = true;
		
		CameraManager.Instance.CameraMainActivation(false);
		CameraManager.Instance.CameraJumpActivation(true);
	}
	
	private Quaternion GetRotation() {
		if (target != null) {
			Vector3 lookPoint = target.position;
			Quaternion targetRotation = Quaternion.Euler(0, target.transform.rotation.eulerAngles.y, 0);
			lookPoint += targetRotation * Vector3.forward * spaceBefore;
			lookPoint.y -= lookBelow;
			// Aims at a point spaceBefore ahead along the target's yaw and lookBelow under it.
			return Quaternion.LookRotation(lookPoint - transform.position);
		} else {
			return transform.rotation;	
		}
	}
	
	public void Done() {
		CameraManager.Instance.CameraJumpActivation(false);
		CameraManager.Instance.CameraMainActivation(true);
		gameObject.active = false;
	}
}
