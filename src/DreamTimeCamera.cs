using UnityEngine;

[AddComponentMenu ("Camera-Control/Dream Time Camera")]
public class DreamTimeCamera : MonoBehaviour 
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(DreamTimeCamera));
	
	public Transform target; // The target being focused on

	public float bulletSwitchFarPosFactor = 1.5f; // Distance of the camera in far position will be multiplied by this factor

	public float bulletSwitchClosePos = 2.0f; // Dreamtime particle will be this far away in close position
	private float bulletSwitchFarPos = 40.0f; // Dreamtime particle will be this far away in far position (calculated from the actual distance to the target and bulletSwitchFarPosFactor)

	public MoveCycleDigitally moveCycleDigitally;

	public Transform heatWave; // Reference to the heatwave quad
	public DepthOfFieldJC depthOfField; // The depth of field we use
	public VortexEffectInverse vortexEffect; // The vortex effect we use

	public ParticleEmitter bulletTimeParticles; // The particles that are behind the heatwave, we will switch them on/off and change the max energy here

	private bool switchingBulletTime = false; // Are we currently bullet timing?
	private bool isSwitchingOn = false; // Are we switching on or off?
	private bool bulletTimeActive = false; // Is the bullet time effect active?
	private float bulletTimeStartTime; // The start time of the switch/bullet time

	private float switchStartTime; // The time the switch was started
	private float switchDuration; // The time for complete switch

	private Transform myTransform; // Cached transform

	private void Awake () 
	{
		if (NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer) 
		{
			enabled = false;
			gameObject.active = false;
			return;
		}

		myTransform = transform;
	}

	private void Update () 
	{
		if (switchingBulletTime) 
		{
			UpdateBulletSwitch();
		}
	}

	/// <summary>
	/// Drives one frame of the switch. It is only called while switchingBulletTime is set, and the
	/// shader parameters are rewritten every frame from the blend factor f.
	/// </summary>
	public void UpdateBulletSwitch () 
	{
		float f = 0.0f;
		// Real time is used, so the wobble keeps running while game time is slowed. t counts from
		// the last switch-on, f from the last switch of either kind.
		float t = Time.realtimeSinceStartup - bulletTimeStartTime;

		// If we're already in bullet time and we're switching on, then
		// we have finished
		if (bulletTimeActive && isSwitchingOn) 
		{
			f = 1.0f;
		} 
		else 
		{
			// switchDuration is fadeTime from SwitchHeatWave. A fade time of zero makes f infinite
			// (or NaN), which ends the switch on the first frame.
			f = (Time.realtimeSinceStartup - switchStartTime) / switchDuration;

			if (isSwitchingOn) 
			{
				// The frame that finishes switching on returns early, so the effects are not
				// updated on that frame.
				if (f > 1.0f) 
				{
					bulletTimeActive = true;
					log.DebugFormat("Switching on finished {0}", f);
					return;
				} 
				else 
				{
					// Smoothly interpolate f between 0 and 1
					f = Mathfx.Hermite(0.0f, 1.0f, f);
				}
			} 
			else 
			{
				// Switching off fades f from 1 down to 0. When it finishes, every effect is
				// disabled and Update stops calling this method.
				if (f > 1.0f) 
				{
					// Done
					switchingBulletTime = false;
					bulletTimeActive = false;

					if (heatWave != null) 
					{
						heatWave.gameObject.SetActiveRecursively(false);
					}

					if (depthOfField != null) 
					{
						depthOfField.enabled = false;
					}

					if (vortexEffect != null) 
					{
						vortexEffect.enabled = false;
					}

					log.DebugFormat("Shrinking finished {0}", f);
					return;
				} 
				else 
				{
					f = Mathfx.Hermite(1.0f, 0.0f, f);
				}
			}
		}

		// At this point, f is a value between 0 and 1

		if (IsHeatWaveAvailable) 
		{
			Vector3 p = heatWave.transform.localPosition;

			// The heat wave moves from the far position (f = 0) to the close one (f = 1).
			p.z = Mathf.Lerp(bulletSwitchFarPos, bulletSwitchClosePos, f);
			heatWave.transform.localPosition = p;
		} 
		else if (heatWave != null) 
		{
			heatWave.gameObject.SetActiveRecursively(false);
		}

		// Change the focus distance for the depth of field filter
		if (IsDepthOfFieldEffectAvailable)
		{
			depthOfField.enabled = true;
			// The focus is kept on the cycle even though the switch is measured against target.
			// moveCycleDigitally must be assigned, or this line throws.
			depthOfField.focalDistance = Vector3.Distance(myTransform.position, moveCycleDigitally.transform.position);			
			// The range is clamped to 20..50 and then adds up to 10 at f=1, since (sin+1)*5 lies
			// in 0..10. For example, a distance of 35 at f=1 gives a range between 35 and 45.
			depthOfField.focalRange = Mathf.Clamp(depthOfField.focalDistance, 20.0f, 50.0f) + f * (Mathf.Sin(Mathf.PI * t * 0.64f) + 1.0f) * 5.0f;
			depthOfField.dofIntensity = f * (Mathf.Sin(Mathf.PI * t * 0.23f) + 1.0f) + f * 0.15f;
			depthOfField.blurSpread = (f * (Mathf.Sin(Mathf.PI * t * 0.30f) + 1.0f) + f * 0.1f) * 2.0f;
			// The lerp factor f*(sin+1)*0.5 stays within 0..1, so the tint never goes past the A/B
			// colours.
			depthOfField.tintColor1 = Color.Lerp(depthOfField.tintColor1A, depthOfField.tintColor1B, f * (Mathf.Sin(Mathf.PI * t * 0.18f) + 1.0f) * 0.5f);
			depthOfField.tintColor2 = Color.Lerp(depthOfField.tintColor2A, depthOfField.tintColor2B, f * (Mathf.Sin(Mathf.PI * t * 0.28f) + 1.0f) * 0.5f);
		}
		else if (depthOfField != null)
		{
			depthOfField.enabled = false;
		}
		
		if (IsVortexEffectAvailable)
		{
			vortexEffect.enabled = true;
			vortexEffect.angle = f * 2.0f + f * Mathf.Sin(Mathf.PI * t * 0.33f);
			vortexEffect.ripples = f * 2.5f + f * Mathf.Sin(Mathf.PI * t * 0.4f);

			Vector2 radius = vortexEffect.radius;
			// The radius shrinks from 1.05 at f=0 to 0.05 at f=1.
			radius.x = 0.05f + (1.0f - f);
			radius.y = 0.05f + (1.0f - f);
			vortexEffect.radius = radius;
		} 
		else if (vortexEffect != null) 
		{
			vortexEffect.enabled = false;
		}

	}

	public bool IsHeatWaveAvailable 
	{
		get {
			// These checks read QualityManager.Instance without a null test, so the manager must
			// exist before a switch is made.
			return !QualityManager.Instance.DisableAllImageEffects
				&& QualitySettings.currentLevel > QualityLevel.Fast
				&& heatWave != null
				&& SystemInfo.supportsRenderTextures;
		}
	}
	
	public bool IsDepthOfFieldEffectAvailable 
	{
		get {
			return !QualityManager.Instance.DisableAllImageEffects
				&& QualitySettings.currentLevel > QualityLevel.Simple
				&& depthOfField != null 
				&& SystemInfo.supportsImageEffects;
		}
	}
	
	public bool IsVortexEffectAvailable 
	{
		get {
			return !QualityManager.Instance.DisableAllImageEffects
				&& QualitySettings.currentLevel > QualityLevel.Fast
				&& vortexEffect != null 
				&& SystemInfo.supportsImageEffects;
		}
	}

	/// <summary>
	/// Starts a fade on or off that lasts fadeTime seconds of real time. If target is unset it does
	/// nothing, and the particles are left unchanged too.
	/// </summary>
	public void SwitchHeatWave (bool isHeatWaveOn, float fadeTime)
	{
		if (target == null) 
		{
			log.WarnFormat("target not set for {0}", name);
			return;
		}

		if (SystemInfo.supportsRenderTextures && bulletTimeParticles != null) 
		{
			bulletTimeParticles.emit = isHeatWaveOn;
		}

		switchingBulletTime = true;

		isSwitchingOn = isHeatWaveOn;

		switchStartTime = Time.realtimeSinceStartup;

		switchDuration = fadeTime;

		// The far position is the camera-to-target distance times the factor, with a floor of 3.
		// For example, 20 * 1.5 = 30, while 1 * 1.5 is raised to 3.
		bulletSwitchFarPos = Vector3.Distance(target.position, myTransform.position) * bulletSwitchFarPosFactor;
		
		if (bulletSwitchFarPos < 3) 
		{
			bulletSwitchFarPos = 3;
		}

		if (isSwitchingOn) 
		{
			// The wobble clock restarts only on switch-on, so a switch-off keeps the phase going
			// without a jump.
			bulletTimeStartTime = Time.realtimeSinceStartup;

			if (IsHeatWaveAvailable) 
			{
				// Set far heat wave position to make sure the camera is within the heat wave in the beginning
				Vector3 p = heatWave.transform.localPosition;

				p.z = bulletSwitchFarPos;

				heatWave.transform.localPosition = p;
				heatWave.gameObject.SetActiveRecursively(true);
			}

			if (IsDepthOfFieldEffectAvailable) 
			{
				depthOfField.enabled = true;
			}

			if (IsVortexEffectAvailable) 
			{
				vortexEffect.enabled = true;
			}
		}
	}
}
