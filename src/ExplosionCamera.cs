/*
 * Drives this camera's glow and optional motion blur to flash and then fade after explosions.
 * ExplodeSelf, ExplodeOpponent and FadeToWhite each set starting effect values and damping rates,
 * then enable the component. Update then eases those values each frame using the game's scaled
 * delta time and writes them into the effects. Once the motion blur amount drops below
 * switchOffThreshold outside a fade to white, both effects and the component switch off. Zipp
 * separately shrinks the viewport to a centred sliver and then disables the camera, but it only
 * advances while Update runs.
 */
using UnityEngine;

[RequireComponent (typeof(MotionBlur))]
[RequireComponent (typeof(GlowEffect))]
public class ExplosionCamera : MonoBehaviour 
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(ExplosionCamera));
	
	public float ownExplosionDamping = 0.3f;
	public float ownExplosionGlowTintDamping = 0.1f;
	public float opponentExplosionDamping = 0.5f;
	public float opponentExplosionGlowTintDamping = 0.3f;
	
	public float switchOffThreshold = 0.1f;
	
	public Color ownExplosionColor = new Color(0.3f, 0.0f, 0.1f, 0.0f);
	public float ownMaxGlowIntensity = 4.0f;
	public float ownMaxBlurSpread = 1.0f;
	public float ownMaxMotionBlurAmount = 1.0f;
	
	public float opponentExpMinDistFactorForBlur = 0.5f;
	public Color opponentExplosionColor = new Color(0.1f, 0.2f, 0.2f, 0.0f);
	public float opponentMaxGlowIntensity = 3.0f;
	public float opponentMaxBlurSpread = 0.8f;
	public float opponentMaxMotionBlurAmount = 0.5f;

	private Color finalColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
	
	public float zippTimeY = 0.5f;
	public float zippTimeX = 1.5f;
	
	private Color currentExplosionColor;
	private float currentGlowIntensity;
	private float currentBlurSpread;
	private float currentMotionBlurAmount;
	
	private float explosionDamping;
	private float explosionGlowTintDamping;

	private GlowEffect glowEffect;
	private MotionBlur motionBlur;
	
	private bool isExplodeSelf;
	private bool fadeToWhite; // Transsitions from exploding into and switching off even while explode self
	
	private bool zipp;
	private float startedTime;

	void Awake () 
	{
		glowEffect = GetComponent<GlowEffect>();
		motionBlur = GetComponent<MotionBlur>();
		
		glowEffect.enabled = false;
		if (motionBlur != null) 
		{
			motionBlur.enabled = false;
		}
	}

	void Update () 
	{
		// The component's own enabled flag follows glowEffect: whenever glow is off, Update stops
		// itself. For that reason the explode and fade methods switch glow on before enabling the
		// component.
		if (!glowEffect.enabled) 
		{
			enabled = false;
			return;
		}

		// Damping uses the game's scaled time step, so it follows slowdown or speedup, while the
		// zipp shrink below uses real time.
		float dt = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;

		if (fadeToWhite) 
		{
			// In a fade to white the values grow instead of decaying. At dt 0.02, glow intensity
			// rises 0.008 per frame, or 0.04 once zipp is set, and is capped at 10.
			currentExplosionColor = Color.Lerp(currentExplosionColor, Color.white, explosionGlowTintDamping * dt);
			
			currentGlowIntensity += dt * 0.4f * (zipp ? 5.0f : 1.0f);
			currentBlurSpread += dt * 1.5f * (zipp ? 5.0f : 1.0f);
			currentMotionBlurAmount += dt * 1.5f * (zipp ? 5.0f : 1.0f);
			
			currentGlowIntensity = Mathf.Clamp(currentGlowIntensity, 0.0f, 10.0f);
			currentBlurSpread = Mathf.Clamp(currentBlurSpread, 0.0f, 10.0f);
			currentMotionBlurAmount = Mathf.Clamp(currentMotionBlurAmount, 0.0f, 10.0f);
		} 
		else 
		{
			// Lerp with a factor of damping*dt acts as an exponential decay. With damping 0.3 and
			// dt 0.02, each frame removes 0.6% of the remaining gap. Blur spread settles at 0.5,
			// not 0.
			currentExplosionColor = Color.Lerp(currentExplosionColor, finalColor, explosionGlowTintDamping * dt);
			
			currentGlowIntensity = Mathf.Lerp(currentGlowIntensity, 0, explosionDamping * dt);
			currentBlurSpread = Mathf.Lerp(currentBlurSpread, 0.5f, explosionDamping * dt);
			currentMotionBlurAmount = Mathf.Lerp(currentMotionBlurAmount, 0, explosionDamping * dt);
		}
		
		if (zipp) 
		{
			float time = Time.realtimeSinceStartup - startedTime;
			
			// x and y run from 1 down to 0.005 over zippTimeX and zippTimeY seconds, 1.5 and 0.5
			// by default, so the height collapses before the width. The clamp holds the Hermite
			// input within 0..1.
			float x = Mathfx.Hermite(1.0f, 0.005f, Mathf.Clamp(time / zippTimeX, 0, 1));
			float y = Mathfx.Hermite(1.0f, 0.005f, Mathf.Clamp(time / zippTimeY, 0, 1));
			
			// The rect stays centred as it shrinks: at x = 0.5 it spans 0.25 to 0.75 horizontally.
			camera.rect = new Rect(
				0.5f - x * 0.5f,
				0.5f - y * 0.5f,
				x,
				y
				);
			
			// The camera is turned off only after both durations have passed; zipp itself is never
			// cleared here.
			if (time > zippTimeX && time > zippTimeY) 
			{
				camera.enabled = false;
			}
		}
		
		glowEffect.glowTint = currentExplosionColor;
		glowEffect.glowIntensity = currentGlowIntensity;
		glowEffect.blurSpread = currentBlurSpread;
		
		if (motionBlur != null) 
		{
			motionBlur.blurAmount = currentMotionBlurAmount;
		}
		
		// Switch off glow and motion blur effects entirely if the intensity of motion blur gets too small
		if (currentMotionBlurAmount < switchOffThreshold && !fadeToWhite) 
		{
			glowEffect.enabled = false;
			
			if (motionBlur != null) 
			{
				motionBlur.enabled = false;
			}
			
			// Clearing isExplodeSelf here is what lets ExplodeOpponent take effect again.
			isExplodeSelf = false;
			enabled = false;
		}
	}

	public void ExplodeSelf (bool activateMotionBlur)
	{
		// When all image effects are disabled, the call returns before changing any state.
		if (QualityManager.Instance.DisableAllImageEffects) 
		{
			return;
		}

		log.Debug("Exploding self");

		// A self explosion replaces any running fade to white.
		fadeToWhite = false;

		isExplodeSelf = true;

		glowEffect.enabled = true;

		// Motion blur is switched on only if the caller asks for it and the quality conditions
		// allow; otherwise its enabled state is left as it was.
		if (motionBlur != null 
		    && activateMotionBlur 
		    && !QualityManager.Instance.DisableSelfExplosionEffects
		    && QualitySettings.currentLevel >= QualityManager.Instance.SelfExplosionMinBlurQuality) 
		{
			motionBlur.enabled = true;
		}

		currentExplosionColor = ownExplosionColor;

		currentGlowIntensity = ownMaxGlowIntensity;
		currentBlurSpread = ownMaxBlurSpread;
		currentMotionBlurAmount = ownMaxMotionBlurAmount;
		
		explosionDamping = ownExplosionDamping;
		explosionGlowTintDamping = ownExplosionGlowTintDamping;
		
		enabled = true;
	}

	public void ExplodeOpponent (float distanceFactor)
	{
		if (QualityManager.Instance.DisableAllImageEffects) 
		{
			return;
		}

		log.DebugFormat("Exploding opponent {0}", distanceFactor);

		// While the player's own explosion is showing, opponent explosions are ignored, and a
		// running fade to white goes on.
		if (isExplodeSelf || QualitySettings.currentLevel < QualityManager.Instance.OpponentExplosionMinQuality) 
		{
			return;
		}

		fadeToWhite = false;

		glowEffect.enabled = true;

		if (motionBlur != null && !QualityManager.Instance.DisableExplosionEffects && QualitySettings.currentLevel >= QualityManager.Instance.OpponentExplosionMinBlurQuality && distanceFactor > opponentExpMinDistFactorForBlur) 
		{
			motionBlur.enabled = true;
		}

		// All four channels scale linearly with distanceFactor. With the default colour, a factor
		// of 0.5 gives (0.05, 0.1, 0.1, 0).
		currentExplosionColor = new Color(opponentExplosionColor.r * distanceFactor, opponentExplosionColor.g * distanceFactor, opponentExplosionColor.b * distanceFactor, opponentExplosionColor.a * distanceFactor);

		currentGlowIntensity = opponentMaxGlowIntensity * distanceFactor;
		// Blur spread moves from the resting 0.5 toward opponentMaxBlurSpread. A factor of 0.5
		// with the default 0.8 gives 0.65.
		currentBlurSpread = (opponentMaxBlurSpread - 0.5f) * distanceFactor + 0.5f;
		currentMotionBlurAmount = opponentMaxMotionBlurAmount * distanceFactor;
		
		// Factors above 1 add extra damping so the flash fades faster. For example, 1.5 adds 2,
		// making damping 2.5 and tint damping 2.3. At or below 1, nothing is added.
		float damp = distanceFactor <= 1.0f ? 0.0f : distanceFactor * 4.0f - 4.0f;
		explosionDamping = opponentExplosionDamping + damp;
		explosionGlowTintDamping = opponentExplosionGlowTintDamping + damp;
		
		enabled = true;
	}

	public void FadeToWhite ()
	{
		// Unlike the explode methods, this ignores isExplodeSelf and the global disable for glow.
		// It starts from zero intensity and finalColor, and Update then ramps the values toward
		// white.
		glowEffect.enabled = true;

		if (motionBlur != null) 
		{
			motionBlur.enabled = QualityManager.Instance.DisableAllImageEffects ? false : true;
		}
		
		currentExplosionColor = finalColor;
		
		currentGlowIntensity = 0.0f;
		currentBlurSpread = 0.5f;
		currentMotionBlurAmount = 0.0f;
		
		fadeToWhite = true;
		
		enabled = true;
	}

	public void Zipp ()
	{
		zipp = true;
		// The start time is taken in real time, and the shrink only progresses while Update is
		// running.
		startedTime = Time.realtimeSinceStartup;
	}
}
