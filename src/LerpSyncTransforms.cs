/*
 * Makes target follow source. Start snaps target onto source, then each LateUpdate eases the
 * position per axis with SmoothDamp and, unless disabled, the rotation with Lerp.
 */
using UnityEngine;

[AddComponentMenu("ValnoLor/Common/Sync Transform Positions")]
public class LerpSyncTransforms : MonoBehaviour {
	private static readonly LoggingFacade log = new LoggingFacade (typeof(LerpSyncTransforms));
	public Transform source;
	public Transform target;
	
	public bool disableRotation = false;
	/// <summary>
	/// These hold the current per-axis speeds, which SmoothDamp updates through ref every frame;
	/// the values set here act only as the starting speed.
	/// </summary>
	public float positionVelocityX = 40f;
	public float positionVelocityY = 40f;
	public float positionVelocityZ = 40f;
	public float positionSmoothTime = 0.12f;
	public float rotationDamping = 1.0f;

	public void Start() {
		if(target == null || source == null) {
			log.FatalFormat("Both source and target must be set: source == {0}, target == {1}", source, target);
			// If either transform is missing, the component disables itself, so LateUpdate never
			// runs.
			this.enabled=false;
			return;
		}

		target.position = source.position;
		if(!disableRotation) {
			target.rotation = source.rotation;
		}
	}

	public void LateUpdate() {
		MyUpdate ();
	}

	public void MyUpdate() {
		if(source != null) {
			Vector3 goalPos = source.position;
			Quaternion goalRot = source.rotation;
			
			Vector3 calcPos = target.position;
			Quaternion calcRot = target.rotation;
			
			float dTime = Time.deltaTime;

            calcPos.x = Mathf.SmoothDamp (calcPos.x, goalPos.x, ref positionVelocityX, positionSmoothTime);
            calcPos.y = Mathf.SmoothDamp (calcPos.y, goalPos.y, ref positionVelocityY, positionSmoothTime);
            calcPos.z = Mathf.SmoothDamp (calcPos.z, goalPos.z, ref positionVelocityZ, positionSmoothTime);
			target.position = calcPos;

			if(!disableRotation) {
				// Lerp clamps t to the range 0 to 1. At rotationDamping 1 and 60 frames per
				// second, each frame closes about 1/60 of the remaining angle.
				calcRot = Quaternion.Lerp (calcRot, goalRot, dTime*rotationDamping);
				target.rotation = calcRot;
			}
		}
	}
}
