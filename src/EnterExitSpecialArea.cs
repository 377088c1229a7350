/*
 * When a cycle's collider enters this box, the cycle is moved under newTracersParent, takes the
 * area's wall setting and re-sends its turn; the follow camera root is moved too if that cycle is
 * the camera's target. Colliders without MoveCycleDigitally are only logged.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class EnterExitSpecialArea : MonoBehaviour {
	
	private static readonly LoggingFacade log = new LoggingFacade(typeof(EnterExitSpecialArea));
	
	/// <summary>
	/// Left null, entering cycles are moved to the scene root.
	/// </summary>
	public Transform newTracersParent;
	public bool disableWalls;
	
	public Transform newCameraParent;
	public Transform playerFollowCamRoot;
	public CameraController playerFollowController;
	
	private void Start() {
		log.DebugFormat("{0}.EnterExitSpecialArea.Start() called", gameObject.name);
	}
	
	private void OnTriggerEnter(Collider tracer) {

		if (tracer.GetComponent<MoveCycleDigitally>() == null) {
			log.WarnFormat("WTF!?!?!? Man, {0} really shouldn't trigger {1} - I will ignore this, but fix that level!!!", tracer.name, name);
			return;
		}
		
		// playerFollowController must be assigned, since its target is read below for every cycle.
		tracer.transform.parent = newTracersParent;
		
		MoveCycleDigitally cycle = tracer.GetComponent<MoveCycleDigitally>();
		
		cycle.DisableWalls = disableWalls;
		// Re-sends a turn at the cycle's current pose right after DisableWalls changes.
		cycle.RPCHandleTurn(cycle.ReferenceTransform.position, cycle.ReferenceTransform.rotation, true);	
				
		// Only the cycle the follow camera targets moves the camera root.
		if (cycle.CycleParameters.cameraReference == playerFollowController.target) {
			playerFollowCamRoot.parent = newCameraParent;
		}
	}
}
