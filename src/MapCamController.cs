/*
 * Positions a map camera by pulling it back along its local z axis by an eased height. Meanwhile a
 * LerpSyncTransforms component, which this script disables and then drives itself each LateUpdate,
 * follows the target. The far, close and very far scale methods pick the height, the culling mask
 * and whether rotation is followed. The far scale and the number keys read and write the height
 * and rotation choices through GamePreferences. On a standalone server the whole object is
 * deactivated.
 */
using UnityEngine;

[AddComponentMenu ("Camera-Control/Smooth Follow Map")]
public class MapCamController : MonoBehaviour 
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(MapCamController));
	
	public Transform target;
	
	private float height;	
	
	public float fartherHeight = 350.0f;
	public float farHeight = 250.0f;
	public float mediumHeight = 150.0f;
	public float heightDamping = 4.0f;
	public float closeHeight = 100.0f;
	public float veryFarHeight = 600.0f;
	private float currentHeight;
	
	public LerpSyncTransforms lerpSyncTransforms;

	private void Awake () 
	{
		// The follower is disabled so that it updates only when LateUpdate calls Start and
		// MyUpdate on it.
		lerpSyncTransforms.enabled = false;

		if (NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer) 
		{
			enabled = false;
			gameObject.active = false;
			return;
		}
	}

	private void Start () 
	{
	}

	private void LateUpdate () 
	{
		if (target == null || lerpSyncTransforms == null) 
		{
			return;
		}

		lerpSyncTransforms.source = target;

		// Handle the initial position
		if (height == 0) 
		{
			// A height of 0 means no scale has been chosen yet. The first frame that has a target
			// applies the far scale and snaps currentHeight to it, so the camera does not ease in
			// from zero.
			FarCameraScale();
			currentHeight = height;
			
			lerpSyncTransforms.Start();
		}

		lerpSyncTransforms.MyUpdate();
		
		// Get the deltatime. We've to compensate time slowdown or speedup 
		float dt = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
		
		// Lerp towards the new position
		currentHeight = Mathf.Lerp(currentHeight, height, heightDamping * dt);
		
		Vector3 p = transform.localPosition;

		// The height is applied as a negative local z offset, so a larger height moves the camera
		// further back along its parent's z axis.
		p.z = -currentHeight;

		transform.localPosition = p;
		
		CheckCameraKeys();
	}

	private void CheckCameraKeys ()
	{
		// Key 6 toggles rotation following, and keys 7 to 9 pick the medium, far or farther
		// height. A new height is eased toward, and each choice is saved.
		if (Input.GetKeyDown ("6")) 
		{
			PreferredRotation = !PreferredRotation;
		} 
		
		if (Input.GetKeyDown ("7")) 
		{
			PreferredHeight = mediumHeight;
		}
		
		if (Input.GetKeyDown ("8")) 
		{
			PreferredHeight = farHeight;
		}

		if (Input.GetKeyDown ("9")) 
		{
			PreferredHeight = fartherHeight;
		}
	}

	public void FarCameraScale ()
	{
		log.Debug("Initializing far camera scale");
		
		height = PreferredHeight;
		
		// This mask renders only the Default and MapOnly layers, whereas the close and very far
		// scales render every layer except MapOnly.
		camera.cullingMask = 1 << LayerMask.NameToLayer("Default") | 1 << LayerMask.NameToLayer("MapOnly");

		lerpSyncTransforms.disableRotation = PreferredRotation;
	}

	public float PreferredHeight 
	{
		get 
		{
			// farHeight is the fallback when no height has been stored.
			return GamePreferences.Instance.GetFloat("preferredMapCamHeight", farHeight);
		}
		set {
			height = value;

			GamePreferences.Instance.SetFloat("preferredMapCamHeight", height);
		}
	}

	public bool PreferredRotation
	{
		get
		{
			return GamePreferences.Instance.GetBool("preferredRotation", false);
		}
		set
		{
			// The setter applies the value to the follower first, then stores that same flag.
			lerpSyncTransforms.disableRotation = value;

			GamePreferences.Instance.SetBool("preferredRotation", lerpSyncTransforms.disableRotation);
		}
	}
	
	public void CloseCameraScale ()
	{
		log.Debug("Initializing close camera scale");
		
		height = closeHeight;
		
		camera.cullingMask = ~(1 << LayerMask.NameToLayer("MapOnly"));
		
		lerpSyncTransforms.disableRotation = true;
	}

	public void VeryFarCameraScale ()
	{
		log.Debug("Initializing very far camera scale");

		height = veryFarHeight;
		// Snapping currentHeight makes the very far view appear at once, with no easing.
		currentHeight = height;
		
		camera.cullingMask = ~(1 << LayerMask.NameToLayer("MapOnly"));
		
		lerpSyncTransforms.disableRotation = true;
	}
}
