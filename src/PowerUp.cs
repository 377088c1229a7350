using System.Collections;
using UnityEngine;

[RequireComponent(typeof (NetworkView))]
public class PowerUp : MonoBehaviour, DelegateVisibilityReceiver
{
    private static readonly LoggingFacade log = new LoggingFacade(typeof(PowerUp));

    public enum PowerUpType
    {
        None = -1,
        DropWall = 0,
        Jump = 1,
        Map = 2,
        ShootWall = 3,
        DreamTime = 4,
        SlowDown = 5,
        DropApples = 6,
        SpeedUp = 7,
        Smoke = 8
    }

    /// <summary> The type of this power-up </summary>
    public PowerUpType powerUpType;

    /// <summary> If this is a power-up area, this is true. If it is anything able to bounce or collect, it is false </summary>
    public bool isPowerUpArea;
    #region Prefab attributes

    /// <summary> This is the icon of the PowerUp (for bouncing) </summary>
    public GameObject icon;

    /// <summary> This is the icon in the map </summary>
    public GameObject mapIcon;

    /// <summary> This is a particle emitter to be used if the hardware allows so. </summary>
    public GameObject particles;

    private ParticleEmitter particlesEmitter;
    private ParticleRenderer particlesRenderer;

    /// <summary> This is a replacement for particles if the hardware does not allow them. </summary>
    public GameObject particlesReplacement;

    private Transform particlesReplacementTransform;
    private Renderer particlesReplacementRenderer;

    /// <summary> This is the rotation speed of the replacement </summary>
    public float particlesReplacementRotationSpeed = 30.0f;

    /// <summary> This is a replacement for particles if the hardware does not allow them. </summary>
    public GameObject particlesSimplest;

    private Transform particlesSimplestTransform;
    private Renderer particlesSimplestRenderer;

    /// <summary> The rotation speed in X direction </summary>
    public float particlesSimplestXRotationSpeed = 30.0f;

    /// <summary> The rotation speed in Y direction </summary>
    public float particlesSimplestYRotationSpeed = 25.0f;

    /// <summary> The rotation speed in Z direction </summary>
    public float particlesSimplestZRotationSpeed = 22.0f;

    /// <summary> Timing of the fade-out of the sound when the power-up is destroyed </summary>
    public float powerUpSoundFadeOutTime = 0.3f;

    /// <summary> The power-up light </summary>
    public Light myLight;

    /// <summary> The power-up explosion (for when a power-up is destroyed) </summary>
    public Transform powerUpExplosion;

    public Material materialParticlesReplaceHiResLit;

    public Material materialParticlesReplaceHiRes;

    public Material materialParticlesReplaceLoRes;

    public Material materialIconHiResLit;

    public Material materialIconHiRes;

    public Material materialIconLoRes;

    public Mesh meshDreamTime;
    public Mesh meshDropWall;
    public Mesh meshJump;
    public Mesh meshMap;
    public Mesh meshShootWall;
    public Mesh meshSlowDown;
    public Mesh meshDropApples;
    public Mesh meshSpeedUp;
    public Mesh meshMapDreamTime;
    public Mesh meshMapDropWall;
    public Mesh meshMapJump;
    public Mesh meshMapMap;
    public Mesh meshMapShootWall;
    public Mesh meshMapSlowDown;
    public Mesh meshMapDropApples;
    public Mesh meshMapSpeedUp;

    public AudioSource powerUpSound;
    public AudioSource powerUpPickUp;
    public AudioSource powerUpBounce;
    public AudioSource powerUpFalling;
    public AudioSource powerUpStop;

    /// <summary> When bumping, how much does it bump afterwards? Will be decreased continuously </summary>
    public float bumpIntensity = 3f;

    /// <summary> How fast is the bumping reduced? </summary>
    public float bumpDamping = 10f;

    /// <summary> This is the initial force set to make it appear from the ground upwards </summary>
    public float initialUpForce = 1f;

    #endregion

    #region internal attributes

    /// <summary> My true position for when I bump </summary>
    private Vector3 myTruePosition;

    /// <summary> The current bump intensity </summary>
    private float currentBumpIntensity;

    /// <summary> Is it bumping on the ground currently? </summary>
    private bool isBumping;

    /// <summary> Was the power-up collected? </summary>
    private bool isCollected;

    /// <summary> The camera that is viewing the map. We need to track it to an extent to always face the icon to it. </summary>
    private Camera mapCamera;

    #endregion

    /// <summary> The power-up area (true for animating the icon) </summary>
    public bool IsPowerUpArea
    {
        get { return isPowerUpArea; }
    }

    /// <summary> Resolve the PowerUp name </summary>
    public string PowerUpName
    {
        get { return ResolvePowerUpName(powerUpType); }
    }

    /// <summary> Resolve the PowerUp name </summary>
    /// <param name="type"> the type of power up </param>
    /// <returns> a string containing the power up name </returns>
    public static string ResolvePowerUpName(PowerUpType type)
    {
        // Unknown types, including None, give "???".
        string ret = "???";
        switch (type)
        {
            case PowerUpType.DropWall:
                ret = "Drop Wall";
                break;
            case PowerUpType.Jump:
                ret = "Jump!";
                break;
            case PowerUpType.Map:
                ret = "Map";
                break;
            case PowerUpType.ShootWall:
                ret = "Shoot Wall";
                break;
            case PowerUpType.DreamTime:
                ret = "Dream Time";
                break;
            case PowerUpType.SlowDown:
                ret = "Slow Down";
                break;
            case PowerUpType.DropApples:
                ret = "Drop Apples";
                break;
            case PowerUpType.SpeedUp:
                ret = "Speed Up";
                break;
            case PowerUpType.Smoke:
                ret = "Smoke";
                break;
        }
        return ret;
    }

    private void Awake()
    {
        if (particles != null)
        {
            particlesEmitter = particles.particleEmitter;
            particlesRenderer = particles.GetComponent<ParticleRenderer>();
        }
        if (particlesReplacement != null)
        {
            particlesReplacementRenderer = particlesReplacement.renderer;
            particlesReplacementTransform = particlesReplacement.transform;
        }
        if (particlesSimplest != null)
        {
            particlesSimplestRenderer = particlesSimplest.renderer;
            particlesSimplestTransform = particlesSimplest.transform;
        }
    }

    /// <summary> Ignore all power up area colliders </summary>
    public void Start()
    {
        // Collides with the powerUp area a few times -> this collision detection will spam
        foreach (DontCheckFallingArea d in FindObjectsOfType(typeof (DontCheckFallingArea)))
        {
            // Only active colliders are paired, because Physics.IgnoreCollision is applied only to
            // enabled colliders.
            if (icon != null && icon.collider != null && icon.gameObject.active && d.collider.gameObject.active)
            {
                Physics.IgnoreCollision(icon.collider, d.collider);
            }
        }

        // Change mesh
        var myFilter = icon.GetComponent<MeshFilter>();
        var mapFilter = mapIcon.GetComponent<MeshFilter>();
        // Types with no case here, such as Smoke or None, keep the meshes from the prefab.
        switch (powerUpType)
        {
            case PowerUpType.DropWall:
                myFilter.mesh = meshDropWall;
                mapFilter.mesh = meshMapDropWall;
                break;
            case PowerUpType.Jump:
                myFilter.mesh = meshJump;
                mapFilter.mesh = meshMapJump;
                break;
            case PowerUpType.Map:
                myFilter.mesh = meshMap;
                mapFilter.mesh = meshMapMap;
                break;
            case PowerUpType.ShootWall:
                myFilter.mesh = meshShootWall;
                mapFilter.mesh = meshMapShootWall;
                break;
            case PowerUpType.DreamTime:
                myFilter.mesh = meshDreamTime;
                mapFilter.mesh = meshMapDreamTime;
                break;
            case PowerUpType.SlowDown:
                myFilter.mesh = meshSlowDown;
                mapFilter.mesh = meshMapSlowDown;
                break;
            case PowerUpType.DropApples:
                myFilter.mesh = meshDropApples;
                mapFilter.mesh = meshMapDropApples;
                break;
            case PowerUpType.SpeedUp:
                myFilter.mesh = meshSpeedUp;
                mapFilter.mesh = meshMapSpeedUp;
                break;
        }

        // Determine material
        if (QualityManager.Instance == null) // Preview of PowerUp e.g. on store page
        {
            icon.renderer.sharedMaterial = materialIconLoRes;
            mapIcon.renderer.sharedMaterial = materialIconLoRes;
            if (particlesReplacementRenderer != null)
            {
                particlesReplacementRenderer.sharedMaterial = materialParticlesReplaceLoRes;
                particlesSimplestRenderer.sharedMaterial = materialParticlesReplaceLoRes;
            }
        }
        else
        {
            // Apply material
            switch (QualityManager.Instance.UseMaterialType)
            {
                case QualityManager.MaterialType.HiResLit:
                    icon.renderer.sharedMaterial = materialIconHiResLit;
                    mapIcon.renderer.sharedMaterial = materialIconHiRes;
                    if (particlesReplacementRenderer != null)
                    {
                        particlesReplacementRenderer.sharedMaterial = materialParticlesReplaceHiResLit;
                        particlesSimplestRenderer.sharedMaterial = materialParticlesReplaceHiResLit;
                    }
                    break;
                case QualityManager.MaterialType.HiResUnlit:
                    icon.renderer.sharedMaterial = materialIconHiRes;
                    mapIcon.renderer.sharedMaterial = materialIconHiRes;
                    if (particlesReplacementRenderer != null)
                    {
                        particlesReplacementRenderer.sharedMaterial = materialParticlesReplaceHiRes;
                        particlesSimplestRenderer.sharedMaterial = materialParticlesReplaceHiRes;
                    }
                    break;
                case QualityManager.MaterialType.LoResUnlit:
                    icon.renderer.sharedMaterial = materialIconLoRes;
                    mapIcon.renderer.sharedMaterial = materialIconLoRes;
                    if (particlesReplacementRenderer != null)
                    {
                        particlesReplacementRenderer.sharedMaterial = materialParticlesReplaceLoRes;
                        particlesSimplestRenderer.sharedMaterial = materialParticlesReplaceLoRes;
                    }
                    break;
            }
        }
    }

    /// <summary> Activate the PowerUp and start sound </summary>
    public void Activate()
    {
        SoundManager.Instance.PlayEffect(powerUpSound);
        SoundManager.Instance.FadeInAudioSource(powerUpSound, 0.5f);
        if (CameraManager.Instance != null)
        {
            mapCamera = CameraManager.Instance.CameraMap;
        }
    }

    public void OnBecameVisible()
    {
        enabled = true;

        isVisible = true;
    }

    public void OnBecameInvisible()
    {
        // Make sure the update method is not used anymore (and it will make Unity throw exceptions, too)
        enabled = false;

        isVisible = false;

        // Make sure effective graphics are deactivated immediately instead of waiting for update
        if (myLight != null)
        {
            myLight.enabled = false;
        }
        // These use the cached emitter and renderer without a null check, so a power-up with no
        // particles object throws here.
        particlesEmitter.enabled = false;
        particlesRenderer.enabled = false;
        // After collection the simplest renderer stays off. Before it, it is switched on even
        // while the object is invisible.
        particlesSimplestRenderer.enabled = !isCollected;
    }

    private void Update()
    {

        #region bumping

        // If bumping, display bump shaking
        if (isBumping)
        {
        	log.Debug("IsBumping");

            // The shake decays with currentBumpIntensity, which also decides when shaking stops.
            transform.position = new Vector3(
                    myTruePosition.x + Random.Range(-currentBumpIntensity, currentBumpIntensity),
                    myTruePosition.y + Random.Range(-currentBumpIntensity, currentBumpIntensity),
                    myTruePosition.z + Random.Range(-currentBumpIntensity, currentBumpIntensity));

            // Lower the bump intensity with time
            currentBumpIntensity = Mathf.Lerp(currentBumpIntensity, 0f, Time.deltaTime * bumpDamping);

            // Remove all position offsets and stop bumping, if below threshold
            if (currentBumpIntensity < 0.001f)
            {
                transform.position = myTruePosition;
                isBumping = false;
            }
        }

        #endregion

        if (isVisible)
        {
            if (mapIcon != null && mapCamera != null)
            {
                // Point map icon towards camera
                mapIcon.transform.LookAt(mapCamera.transform, mapCamera.transform.up);
                // LookAt points the mesh's forward axis at the camera. The extra 90 degree pitch
                // turns the flat icon face toward it instead.
                mapIcon.transform.Rotate(90f, 0f, 0f);
            }
            if (!isCollected)
            {
                int quality = (int) QualitySettings.currentLevel;

                // Enable light only at the highest quality
                if (myLight != null)
                {
                    myLight.enabled = (QualitySettings.currentLevel == QualityLevel.Fantastic);
                }

                // Particle emitters run only at quality level 4 or higher; the replacement is
                // shown below that, except at level 0.
                particlesEmitter.enabled = (quality >= 4);
                particlesRenderer.enabled = particlesEmitter.enabled;

                if (particlesReplacement != null)
                {
                    particlesReplacementRenderer.enabled = (!particlesEmitter.enabled) && (quality > 0);
                    // The Y and Z speeds here use the simplest replacement's fields rather than
                    // the replacement's own speed. Random factors between -10 and 30 let those
                    // axes turn either way.
                    particlesReplacementTransform.Rotate(new Vector3(Time.deltaTime * particlesReplacementRotationSpeed * Random.Range(15f, 35f),
                        Time.deltaTime * particlesSimplestYRotationSpeed * Random.Range(-10f, 30f), Time.deltaTime * particlesSimplestZRotationSpeed * Random.Range(-10f, 30f)));
                }

                if (particlesSimplest != null)
                {
                    // The simplest replacement shows only at the Fastest level. It is not kept in
                    // step with the other two, so a maintainer changing the thresholds must check
                    // all three together.
                    particlesSimplestRenderer.enabled = (QualitySettings.currentLevel == QualityLevel.Fastest);
                    particlesSimplestTransform.Rotate(new Vector3(Time.deltaTime * particlesSimplestXRotationSpeed * Random.Range(25f, 35f),
                        Time.deltaTime * particlesSimplestYRotationSpeed * Random.Range(25f, 35f), Time.deltaTime * particlesSimplestZRotationSpeed * Random.Range(25f, 35f)));
                }
            }
        }

    }

    public void BumpOnLand()
    {
        // The current position is stored as the rest point that the shake centres on and snaps
        // back to. Calling this again mid-shake keeps the rest point.
        if (!isBumping)
        {
            myTruePosition = transform.position;
        }
        isBumping = true;
        currentBumpIntensity = bumpIntensity;
        
    }

    public void OnPowerUpAreaEntered(bool isPlayer)
    {
        SoundManager.Instance.PlayEffect(isPlayer ? powerUpPickUp : powerUpBounce);
    }

    public void OnPowerUpAreaLeft(bool isPlayer)
    {
        (isPlayer ? powerUpPickUp : powerUpBounce).Stop();
    }

    public void OnPowerUpCollected()
    {
        if (!isPowerUpArea)
        {
            StartCoroutine(PowerUpCollected());
        }
    }

    /// <summary>
    /// This starts true, so Update animates until Unity reports the object invisible.
    /// </summary>
    private bool isVisible = true;

    IEnumerator PowerUpCollected()
    {
        // Setting this first stops Update from turning the light and particles back on while the
        // coroutine runs.
        isCollected = true; // Will stop animating

        // - Light fade out
        myLight.color = new Color(0f, 0f, 0f, 0f);
        myLight.intensity = 0f;

        // - Particle stop
        particles.particleEmitter.minEnergy = 0.5f;
        particles.particleEmitter.maxEnergy = 0.5f;
        particles.particleEmitter.emit = false;
        ParticleAnimator partAnim = particles.GetComponent<ParticleAnimator>();
        partAnim.force = new Vector3(0f, -20f, 0f);
        partAnim.sizeGrow = 0f;
        partAnim.doesAnimateColor = false;

        // -- Disable its collider for the area (because it would collide again with the area and show again)
        ((SphereCollider)collider).center = new Vector3(0, -5, 0);
        ((SphereCollider)collider).radius = 0f;

        // Replacement particle disappears
        if (particlesReplacement != null)
        {
            particlesReplacement.renderer.enabled = false;
        }
        if (particlesSimplest != null)
        {
            particlesSimplest.renderer.enabled = false;
        }

		// Collides with the powerUp area a few times -> this collision detection will spam
        foreach (DontCheckFallingArea dcfa in FindObjectsOfType(typeof (DontCheckFallingArea)))
        {
            log.DebugFormat("Awake: Ignoring collisions between {0} and {1}", this.collider.name, dcfa.collider.name);
            if (icon.gameObject.active && dcfa.collider.gameObject.active)
            {
                Physics.IgnoreCollision(icon.collider, dcfa.collider);
            }
        }

        // Make it a physics object and force it upwards. It will be stopped by the power-up area if on the ground.
        icon.rigidbody.isKinematic = false;
        icon.rigidbody.AddForce(0, initialUpForce, 0, ForceMode.VelocityChange);
        icon.rigidbody.WakeUp();

        // - Sounds
        SoundManager.Instance.PlayEffect(powerUpPickUp);
        SoundManager.Instance.FadeOutAudioSource(powerUpSound, powerUpSoundFadeOutTime);

        // The light is switched off after 0.2 s so the fade has a moment to show first.
        yield return new WaitForSeconds(0.2f);
        // Backups was that the power-ups, e.g. jump, lit the floor instead of that power-up
        myLight.enabled = false;

        Destroy(mapIcon.gameObject);

        yield return new WaitForSeconds(1f); // Wait a bit longer than the light/particles are fading

        // Wait until the power-up stopped moving
        while (!icon.rigidbody.IsSleeping())
        {
            yield return new WaitForSeconds(0.3f);
        }

        // Destroy
        ExplodePowerUp();
    }

    public void ExplodePowerUp()
    {
        // The icon is hidden before the explosion spawns at its transform. Its position and
        // rotation are still valid while it is inactive.
        icon.active = false;

        // - Instantiate and play explosion, then destroy this
        Transform exp = (Transform) Instantiate(powerUpExplosion, icon.transform.position, icon.transform.rotation);
        AudioSource audio = exp.GetComponent<AudioSource>();
        SoundManager.Instance.PlayEffect(audio);

        // - Destroy power-up
        Destroy(gameObject);
    }
}
