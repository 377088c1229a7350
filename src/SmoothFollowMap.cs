/*
 * Places the camera at the target, offset along world -z by an eased distance, with its y eased
 * toward the target's y plus a height. The scale methods set the wanted distance, the height and
 * the culling mask. A distance of 0 means none has been chosen, so the first frame with a target
 * applies the far scale.
 */
using UnityEngine;

[AddComponentMenu ("Camera-Control/Smooth Follow Map")]
public class SmoothFollowMap : MonoBehaviour 
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(SmoothFollowMap));
	
	public Transform target;
	
	private float distance;
	private float height;
	private float currentDistance;
	
	public float farDistance = 1.0f;
	public float farHeight = 250.0f;
	
	public float distanceDamping = 2.0f;
	public float heightDamping = 2.0f;
	
	public float closeDistance = 10;
	public float closeHeight = 100.0f;

	public float veryFarDistance = 10;
	public float veryFarHeight = 1000.0f;

	private void Awake () 
	{
	}

	private void LateUpdate () 
	{
		if (target == null) 
		{
			return;
		}
		
		// Handle the initial position
		if (distance == 0) 
		{
			FarCameraScale();
			// Snapping currentDistance on the first frame avoids easing in from zero.
			currentDistance = distance;
		}
			
		// Compute the new positions
		float wantedHeight = target.position.y + height;
		// The height eases from the camera's actual y, so any y set elsewhere, for example by
		// VeryFarCameraScale, becomes the new starting point.
		float currentHeight = transform.position.y;
			
		// Get the deltatime. We've to compensate time slowdown or speedup 
		float dt = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
		
		// Lerp towards the new position
		currentDistance = Mathf.Lerp(currentDistance, distance, distanceDamping * dt);
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * dt);
		
		// With the identity rotation, the offset always runs along world -z. For example, a target
		// at the origin with a distance of 10 puts the camera at z = -10.
		Quaternion currentRotation = Quaternion.Euler(0, 0, 0);
		transform.position = target.position;
		transform.position -= currentRotation * Vector3.forward * currentDistance;
		
		Vector3 pos = transform.position;
		pos.y = currentHeight;
		transform.position = pos;
	}

	public void FarCameraScale () 
	{
		log.Debug("Initializing far camera scale");
		
		distance = farDistance;
		height = farHeight;
		camera.cullingMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("MapOnly");
	}

	public void CloseCameraScale () 
	{
		log.Debug("Initializing close camera scale");

		distance = closeDistance;
		height = closeHeight;
		camera.cullingMask = ~(1 << LayerMask.NameToLayer("MapOnly"));
	}

	public void VeryFarCameraScale () 
	{
		log.Debug("Initializing very far camera scale");
		
		distance = veryFarDistance;
		height = veryFarHeight;
		currentDistance = distance;
		
		// The very far scale sets y directly in local space. LateUpdate then eases from that value
		// toward the target's y plus veryFarHeight.
		Vector3 p = transform.localPosition;
		p.y = height;
		transform.localPosition = p;
		
		camera.cullingMask = ~(1 << LayerMask.NameToLayer("MapOnly"));
	}
}
