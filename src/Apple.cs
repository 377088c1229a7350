/*
 * Drives a collectible apple's visuals, pickup and drop. Awake caches the particle components, and
 * Start picks shared materials from the QualityManager material type. Update then chooses, from
 * the quality level, between the particle emitter, a replacement mesh and a simplest mesh, and
 * plays a bounce-scaling animation while dropping. OnAppleCollected saves the light, emitter,
 * animator and collider settings, zeroes them, plays a random pickup sound, then deactivates the
 * object and shows who collected it. OnAppleDropped reactivates the apple and restores those saved
 * values after a short burst, so a collection must come before a drop.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
public class Apple : MonoBehaviour, ItemWithScore, DelegateVisibilityReceiver {
	
	/// <summary>
	/// Numeric values are fixed explicitly so casts to int stay stable, with None set to -1.
	/// </summary>
	public enum AppleType {
		None		= -1,
		Green		= 0,
		Yellow		= 1,
		Red			= 2
	}
	
	public AppleType appleType;
		
	#region Contents
	public GameObject particles;
	/// <summary>
	/// Filled in Awake only when particles is assigned, yet OnBecameInvisible and Update use it
	/// unchecked, so particles is expected to be set.
	/// </summary>
	private ParticleEmitter particlesEmitter;
	private ParticleRenderer particlesRenderer;
	
	public GameObject particlesReplacement;
	private Transform particlesReplacementTransform;
	private Renderer particlesReplacementRenderer;
	
	public GameObject particlesSimplest;
	private Transform particlesSimplestTransform;
	private Renderer particlesSimplestRenderer;
	
	public Light myLight;
	
	public Material materialParticlesReplaceHiResLit;
	public Material materialParticlesReplaceHiRes;
	public Material materialParticlesReplaceLoRes;
	#endregion
	
	#region Settings
	public int score = 10;
	
	public float particlesReplacementRotationSpeed = 30.0f;
	
	public float particlesSimplestXRotationSpeed = 30.0f;
	public float particlesSimplestYRotationSpeed = 25.0f;
	public float particlesSimplestZRotationSpeed = 22.0f;
	#endregion

	#region Sounds
	public AudioSource[] pickupSounds;

	public AudioSource dropSound;
	#endregion
	
	// Use this for initialization
	public void Awake () {
		// Each component is looked up once here so the per-frame code in Update avoids repeated
		// GetComponent calls.
		if (particles != null) {
			particlesEmitter = particles.particleEmitter;
			particlesRenderer = particles.GetComponent<ParticleRenderer>();
		}
		if (particlesReplacement != null) {
			particlesReplacementRenderer = particlesReplacement.renderer;
			particlesReplacementTransform = particlesReplacement.transform;
		}
		if (particlesSimplest != null) {
			particlesSimplestRenderer = particlesSimplest.renderer;
			particlesSimplestTransform = particlesSimplest.transform;
		}
	}
	
	/// <summary>
	/// Without a QualityManager both meshes fall back to the low-res material. The switch has no
	/// default, so any other material type leaves the materials untouched. Both cached renderers
	/// are used unchecked here.
	/// </summary>
	public void Start() {
		if (QualityManager.Instance == null) {
			particlesReplacementRenderer.sharedMaterial = materialParticlesReplaceLoRes;
			particlesSimplestRenderer.sharedMaterial    = materialParticlesReplaceLoRes;
		} else {
			switch (QualityManager.Instance.UseMaterialType) {
			case QualityManager.MaterialType.HiResLit:
				particlesReplacementRenderer.sharedMaterial = materialParticlesReplaceHiResLit;
				particlesSimplestRenderer.sharedMaterial    = materialParticlesReplaceHiResLit;
				break;
			case QualityManager.MaterialType.HiResUnlit:
				particlesReplacementRenderer.sharedMaterial	= materialParticlesReplaceHiRes;
				particlesSimplestRenderer.sharedMaterial    = materialParticlesReplaceHiRes;
				break;
			case QualityManager.MaterialType.LoResUnlit:
				particlesReplacementRenderer.sharedMaterial	= materialParticlesReplaceLoRes;
				particlesSimplestRenderer.sharedMaterial    = materialParticlesReplaceLoRes;
				break;
			}
		}
	}
	
	public int Score {
		get { return score; }
	}
	
	public AppleType MyType {
		get {
			return appleType;	
		}
	}
	
	/// <summary>
	/// Starts true, so Update runs the idle display until the first invisibility callback.
	/// </summary>
	private bool isVisible = true;
	public void OnBecameVisible() {
		// Re-enabling the component lets Update resume, since OnBecameInvisible disabled it.
		enabled = true;
		isVisible = true;
	}
	
	public void OnBecameInvisible() {
		// Disabling the component stops Update from running while off screen.
		enabled = false;
		isVisible = false;
		if (myLight != null) {
			myLight.enabled = false;
		}
		particlesEmitter.enabled  = false;
		particlesRenderer.enabled = false;
		// Stays on unless the apple is collected and not dropping; for example, collected with
		// dropping false gives false.
		particlesSimplestRenderer.enabled = ! isCollected || dropping;
	}
	
	/// <summary>
	/// Length in seconds used to normalise the drop animation time in Update.
	/// </summary>
	public float dropTime = 1.2f;
	
	private bool dropping;
	private bool dropped;
	private float droppedTime;
	public TextMesh droppedByTextMesh;
	
	private void Update() {
		if (dropping) {
			// Normalised progress, 0 at the drop and 1 after dropTime; 0.6 s into a 1.2 s drop
			// gives 0.5.
			float useTime = (Time.time - droppedTime)/dropTime;
			
			// Each axis is useTime plus Bounce of a clamped input: Y uses 1-useTime, X uses
			// 1-3·useTime+0.33, which is clamped to 0 from about useTime 0.443, and Z uses
			// useTime. At 0.5 the inputs are 0.5, 0 and 0.5.
			float useSizeY = useTime +
				Mathfx.Bounce( Mathf.Max(0.0f, Mathf.Min(1.0f - useTime,1.0f)));
			float useSizeX = useTime +
				Mathfx.Bounce( Mathf.Max(0.0f, Mathf.Min(1.0f - useTime*3.0f + 0.33f,1.0f)));
			float useSizeZ = useTime +
				Mathfx.Bounce( Mathf.Max(0.0f, Mathf.Min(useTime,1.0f)));
			
			
			// At Fastest quality the simplest mesh animates; otherwise the replacement mesh does,
			// and both spin nine times faster than their base speeds.
			if (particlesSimplest != null && QualitySettings.currentLevel == QualityLevel.Fastest) {
				particlesSimplestRenderer.enabled = true;
				particlesSimplestTransform.localScale   = new Vector3(useSizeY, useSizeX, useSizeZ);	
				particlesSimplestTransform.Rotate(new Vector3( Time.deltaTime*particlesSimplestXRotationSpeed*9f,
					Time.deltaTime*particlesSimplestYRotationSpeed*9f, Time.deltaTime*particlesSimplestZRotationSpeed*9f));
			} else if (particlesReplacement != null) {
				particlesReplacementRenderer.enabled = true;
				particlesReplacementTransform.localScale = new Vector3(useSizeY, useSizeX, useSizeZ);	
				particlesReplacementTransform.Rotate(new Vector3( Time.deltaTime*particlesReplacementRotationSpeed*9f,
					Time.deltaTime*particlesSimplestYRotationSpeed*9f, Time.deltaTime*particlesSimplestZRotationSpeed*9f));
			}
		}
		
		// The idle display only runs while on screen and not collected.
		if (isVisible && ! isCollected) {
			// Unity's QualityLevel runs from Fastest = 0 to Fantastic = 5, so the tiers don't
			// overlap: level 0 shows the simplest mesh, 1 to 3 the replacement, and 4 and 5 the
			// particles, with the light only at Fantastic.
			int useQualityLevel = (int) QualitySettings.currentLevel;
			if (myLight != null) {
				myLight.enabled           = QualitySettings.currentLevel == QualityLevel.Fantastic;
			}
			particlesEmitter.enabled  = useQualityLevel >= 4;
			particlesRenderer.enabled = particlesEmitter.enabled;
			if (particlesReplacement != null) {
				particlesReplacementRenderer.enabled = ! particlesEmitter.enabled && useQualityLevel > 0;
				// Fresh random multipliers each frame make the spin speed jitter rather than stay
				// constant.
				particlesReplacementTransform.Rotate(new Vector3( Time.deltaTime*particlesReplacementRotationSpeed*Random.Range(25.0f, 35.0f),
					Time.deltaTime*particlesSimplestYRotationSpeed*Random.Range(20.0f, 50.0f), Time.deltaTime*particlesSimplestZRotationSpeed*Random.Range(20.0f, 50.0f)));
			}
			if (particlesSimplest != null) {
				particlesSimplestRenderer.enabled    = QualitySettings.currentLevel == QualityLevel.Fastest;
				particlesSimplestTransform.Rotate(new Vector3( Time.deltaTime*particlesSimplestXRotationSpeed*Random.Range(25.0f, 35.0f),
					Time.deltaTime*particlesSimplestYRotationSpeed*Random.Range(25.0f, 35.0f), Time.deltaTime*particlesSimplestZRotationSpeed*Random.Range(25.0f, 35.0f)));
				
			}
		}
	}
	
	public void LateUpdate() {
		if (dropped) {
		}
	}
		
	/// <summary>
	/// Set when the collection coroutine starts and cleared at the end of the drop; it gates the
	/// idle display in Update.
	/// </summary>
	private bool isCollected;
	/// <summary>
	/// These originals are captured in AppleCollected and written back by AppleDropped.
	/// </summary>
	private Color originalColor;
	private float originalIntensity;
	private float originalMinEnergy, originalMaxEnergy;
	private Vector3 originalForce;
	private Vector3 originalRndForce;
	private float originalSizeGrow;
	private Vector3 originalCenter;
	private float originalRadius;
	
	/// <summary>
	/// Runs the pickup as a coroutine so the waits below don't block the caller.
	/// </summary>
	public void OnAppleCollected(PlayerData playerData) {
		StartCoroutine( AppleCollected(playerData));
	}
	
	private IEnumerator AppleCollected(PlayerData playerData) {
		
		isCollected = true;

		// myLight, particles and the collider, which is cast to SphereCollider, are all used
		// unchecked from here on.
		ParticleAnimator particleAnimator = particles.GetComponent<ParticleAnimator>();

		// Make colors etc zero:
		originalColor     = myLight.color;
		originalIntensity = myLight.intensity;

		originalMinEnergy = particles.particleEmitter.minEnergy;
		originalMaxEnergy = particles.particleEmitter.maxEnergy;

		originalForce = particleAnimator.force;
		originalRndForce = particleAnimator.rndForce;
		originalSizeGrow = particleAnimator.sizeGrow;

		originalCenter = ((SphereCollider) collider).center;
		originalRadius = ((SphereCollider) collider).radius;

		myLight.color = new Color(0,0,0,0);
		myLight.intensity = 0.0f;

		// Short equal lifetimes with emission off let the remaining particles fade out quickly.
		particles.particleEmitter.minEnergy = 0.5f;
		particles.particleEmitter.maxEnergy = 0.5f;
		particles.particleEmitter.emit      = false;

		particleAnimator.force = new Vector3(0,-20,0);
		particleAnimator.sizeGrow = 0.0f;
		// After this the collider shrinks to radius 0 and moves 5 units down, so it stays out of
		// reach until AppleDropped restores it.
		particleAnimator.doesAnimateColor = false;

		((SphereCollider) collider).center = new Vector3(0,-5,0);
		((SphereCollider) collider).radius = 0.0f;

		if (particlesReplacement != null) {
			particlesReplacement.renderer.enabled = false;
		}
		if (particlesSimplest != null) {
			particlesSimplest.renderer.enabled    = false;
		}
		// Random.Range with ints excludes the upper bound, so any index can be picked, and the
		// array needs at least one entry.
		AudioSource pickupSound = pickupSounds[Random.Range(0, pickupSounds.Length)];
		SoundManager.Instance.PlayEffect( pickupSound);

		// The light goes off after 0.2 s, and the whole object is deactivated 2 s after that.
		yield return new WaitForSeconds(0.2F);

		myLight.enabled = false;
		
		yield return new WaitForSeconds(2.0F);

		gameObject.SetActiveRecursively(false);
		
		droppedByTextMesh.gameObject.active = true;
		// The label names the collecting player.
		droppedByTextMesh.text = string.Format("Collected By: {0}", playerData.PlayerName);
		
		droppedByTextMesh.renderer.enabled = true;
	}
	
	public void OnAppleDropped(PlayerData playerData) {
		// Reactivation has to come before StartCoroutine, which Unity won't run on an inactive
		// object.
		gameObject.SetActiveRecursively(true);
		enabled = true;
		StartCoroutine( AppleDropped(playerData));
	}
	
	private IEnumerator AppleDropped(PlayerData playerData) {
		// The label now names the dropping player.
		droppedByTextMesh.text = string.Format("Dropped By: {0}", playerData.PlayerName);
		
		// Sets the reference time for the bounce scaling in Update, and dropping switches that
		// animation on.
		droppedTime = Time.time;
		dropping = true;
		
		// Sound:
		SoundManager.Instance.PlayEffect( dropSound);
		
		// Bring back the particles.
		particlesEmitter.enabled  = (int) QualitySettings.currentLevel >= 4;
		// Uses the same level-4 threshold as Update.
		particlesRenderer.enabled = particlesEmitter.enabled;
		
		particles.particleEmitter.emit = true;
		ParticleAnimator particleAnimator = particles.GetComponent<ParticleAnimator>();
		
		particleAnimator.doesAnimateColor = true;
		
		myLight.color			 = originalColor;
		myLight.intensity		 = originalIntensity;
		
		// A burst that doubles the minimum lifetime and quadruples the random force; an original
		// minEnergy of 1.0 becomes 2.0.
		particles.particleEmitter.minEnergy = 2.0f * originalMinEnergy;
		particles.particleEmitter.maxEnergy = originalMaxEnergy;
		
		particleAnimator.rndForce        = 4.0f * originalRndForce;
		particleAnimator.force           = originalForce;
		particleAnimator.sizeGrow        = originalSizeGrow;
		
		// Fixed at 1.2 s, independent of the dropTime field.
		yield return new WaitForSeconds(1.2F);
		
		// The apple can be collected again only now, after the burst.
		((SphereCollider) collider).center = originalCenter;
		((SphereCollider) collider).radius = originalRadius;
		
		// Change back the particles again:
		particles.particleEmitter.minEnergy = originalMinEnergy;
		// Returns the emitter and animator to their values from before the pickup.
		particles.particleEmitter.maxEnergy = originalMaxEnergy;
		
		particleAnimator.rndForce        = originalRndForce;
		particleAnimator.force           = originalForce;
		particleAnimator.sizeGrow        = originalSizeGrow;
		
		// Resets the scales left by the drop animation; both cached transforms are used unchecked
		// here.
		particlesSimplestTransform.localScale = Vector3.one;
		particlesReplacementTransform.localScale = Vector3.one;
		
		// Clearing both flags hands control back to the idle display in Update.
		dropping    = false;
		isCollected = false;

		dropped = true;
	}
}
