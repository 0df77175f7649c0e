/*
 * Drives the glow and optional motion blur image effects that play after an explosion.
 * ExplodeSelf, ExplodeOpponent and FadeToWhite set the starting tint and strengths, pick the
 * damping rates and enable the component. Update then eases those values each frame using the
 * game's time manager and copies them onto the effects. When a decaying effect has faded far
 * enough, Update switches both effects and itself off. Zipp additionally shrinks the camera
 * viewport to its centre over real time and then stops the camera.
 */
using UnityEngine;

[RequireComponent(typeof(GlowEffect))]
[RequireComponent(typeof(MotionBlur))]
public class ExplosionCamera : MonoBehaviour
{
	public float ownExplosionDamping;

	public float ownExplosionGlowTintDamping;

	public float opponentExplosionDamping;

	public float opponentExplosionGlowTintDamping;

	public float switchOffThreshold;

	public Color ownExplosionColor;

	public float ownMaxGlowIntensity;

	public float ownMaxBlurSpread;

	public float ownMaxMotionBlurAmount;

	public float opponentExpMinDistFactorForBlur;

	public Color opponentExplosionColor;

	public float opponentMaxGlowIntensity;

	public float opponentMaxBlurSpread;

	public float opponentMaxMotionBlurAmount;

	public float zippTimeY;

	public float zippTimeX;

	/// <summary>
	/// Working values that the trigger methods set and Update eases and copies onto the effects;
	/// currentMotionBlurAmount also decides when to switch off, even without a MotionBlur
	/// component.
	/// </summary>
	private Color currentExplosionColor;

	private float currentGlowIntensity;

	private float currentBlurSpread;

	private float currentMotionBlurAmount;

	private float explosionDamping;

	private float explosionGlowTintDamping;

	private Color finalColor;

	private GlowEffect glowEffect;

	private MotionBlur motionBlur;

	/// <summary>
	/// Set by ExplodeSelf and cleared only when Update switches the effect off, so ExplodeOpponent
	/// is ignored until the own explosion has faded.
	/// </summary>
	private bool isExplodeSelf;

	/// <summary>
	/// While true, Update ramps the effect up instead of decaying it and never switches off; only
	/// ExplodeSelf and ExplodeOpponent clear it.
	/// </summary>
	private bool fadeToWhite;

	private bool zipp;

	private float startedTime;

	private static readonly JCsLogger log = new JCsLogger(typeof(ExplosionCamera));

	private void Awake()
	{
		this.glowEffect = (GlowEffect)base.GetComponent(typeof(GlowEffect));
		this.motionBlur = (MotionBlur)base.GetComponent(typeof(MotionBlur));
		// Both effects start off, and a trigger method turns them on.
		this.glowEffect.enabled = false;
		if (this.motionBlur != null)
		{
			this.motionBlur.enabled = false;
		}
	}

	private void Update()
	{
		// The component only runs while the glow is on.
		if (!this.glowEffect.enabled)
		{
			base.enabled = false;
			return;
		}
		float deltaTime = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
		if (this.fadeToWhite)
		{
			this.currentExplosionColor = Color.Lerp(this.currentExplosionColor, Color.white, this.explosionGlowTintDamping * deltaTime);
			// Per-second rates are 0.4 for glow and 1.5 for blur spread and motion blur, five
			// times faster after Zipp; with zipp and deltaTime 0.1, glow rises by 0.2. All three
			// are capped at 10.
			this.currentGlowIntensity += deltaTime * 0.4f * ((!this.zipp) ? 1f : 5f);
			this.currentBlurSpread += deltaTime * 1.5f * ((!this.zipp) ? 1f : 5f);
			this.currentMotionBlurAmount += deltaTime * 1.5f * ((!this.zipp) ? 1f : 5f);
			this.currentGlowIntensity = Mathf.Clamp(this.currentGlowIntensity, 0f, 10f);
			this.currentBlurSpread = Mathf.Clamp(this.currentBlurSpread, 0f, 10f);
			this.currentMotionBlurAmount = Mathf.Clamp(this.currentMotionBlurAmount, 0f, 10f);
		}
		else
		{
			this.currentExplosionColor = Color.Lerp(this.currentExplosionColor, this.finalColor, this.explosionGlowTintDamping * deltaTime);
			// This gives an exponential decay: with explosionDamping 2 and deltaTime 0.05 the step
			// is 0.1, so a glow of 5 becomes 4.5. Blur spread settles at 0.5 rather than 0.
			this.currentGlowIntensity = Mathf.Lerp(this.currentGlowIntensity, 0f, this.explosionDamping * deltaTime);
			this.currentBlurSpread = Mathf.Lerp(this.currentBlurSpread, 0.5f, this.explosionDamping * deltaTime);
			this.currentMotionBlurAmount = Mathf.Lerp(this.currentMotionBlurAmount, 0f, this.explosionDamping * deltaTime);
		}
		if (this.zipp)
		{
			// Real seconds since Zipp, independent of the game's time manager and of
			// Time.timeScale.
			float time = Time.realtimeSinceStartup - this.startedTime;
			// Width and height shrink from the full viewport to 0.005 over zippTimeX and zippTimeY
			// seconds; the rect stays centred, e.g. a width of 0.5 gives x 0.25.
			float rectangleWidth = Mathfx.Hermite(1f, 0.005f, Mathf.Clamp(time / this.zippTimeX, 0f, 1f));
			float rectangleHeight = Mathfx.Hermite(1f, 0.005f, Mathf.Clamp(time / this.zippTimeY, 0f, 1f));
			base.camera.rect = new Rect(0.5f - rectangleWidth * 0.5f, 0.5f - rectangleHeight * 0.5f, rectangleWidth, rectangleHeight);
			if (time > this.zippTimeX && time > this.zippTimeY)
			{
				// Once both axes have finished shrinking, the camera stops rendering.
				base.camera.enabled = false;
			}
		}
		this.glowEffect.glowTint = this.currentExplosionColor;
		this.glowEffect.glowIntensity = this.currentGlowIntensity;
		this.glowEffect.blurSpread = this.currentBlurSpread;
		if (this.motionBlur != null)
		{
			this.motionBlur.blurAmount = this.currentMotionBlurAmount;
		}
		// Decay ends when motion blur drops under switchOffThreshold. Everything is then turned
		// off and isExplodeSelf is cleared, so opponent explosions show again.
		if (this.currentMotionBlurAmount < this.switchOffThreshold && !this.fadeToWhite)
		{
			this.glowEffect.enabled = false;
			if (this.motionBlur != null)
			{
				this.motionBlur.enabled = false;
			}
			this.isExplodeSelf = false;
			base.enabled = false;
		}
	}

	public void ExplodeSelf(bool activateMotionBlur)
	{
		if (QualityManager.Instance.DisableAllImageEffects)
		{
			return;
		}
		log.Debug("Exploding self");
		this.fadeToWhite = false;
		this.isExplodeSelf = true;
		this.glowEffect.enabled = true;
		// Motion blur also needs the caller's flag and the quality settings; otherwise only the
		// glow plays.
		if (this.motionBlur != null && activateMotionBlur && !QualityManager.Instance.DisableSelfExplosionEffects && QualityManager.QualityLevel >= QualityManager.Instance.SelfExplosionMinBlurQuality)
		{
			this.motionBlur.enabled = true;
		}
		this.currentExplosionColor = this.ownExplosionColor;
		this.currentGlowIntensity = this.ownMaxGlowIntensity;
		this.currentBlurSpread = this.ownMaxBlurSpread;
		this.currentMotionBlurAmount = this.ownMaxMotionBlurAmount;
		this.explosionDamping = this.ownExplosionDamping;
		this.explosionGlowTintDamping = this.ownExplosionGlowTintDamping;
		base.enabled = true;
	}

	/// <summary>
	/// Like ExplodeSelf with the opponent settings, scaled by effectFactor (0.35 far to 1.5 near);
	/// it does not cut into a running self explosion.
	/// </summary>
	public void ExplodeOpponent(float effectFactor)
	{
		if (QualityManager.Instance.DisableAllImageEffects || this.isExplodeSelf || QualityManager.QualityLevel < QualityManager.Instance.OpponentExplosionMinQuality)
		{
			log.DebugFormat("No effect for the opponent's explosion (image effects off: {0}, own explosion: {1}, quality {2})", QualityManager.Instance.DisableAllImageEffects, this.isExplodeSelf, QualityManager.QualityLevel);
			return;
		}
		log.DebugFormat("Exploding opponent, factor {0}", effectFactor);
		this.fadeToWhite = false;
		this.glowEffect.enabled = true;
		// Distant explosions get glow only, because blur is enabled only when effectFactor exceeds
		// opponentExpMinDistFactorForBlur.
		if (this.motionBlur != null && effectFactor > this.opponentExpMinDistFactorForBlur && !QualityManager.Instance.DisableExplosionEffects && QualityManager.QualityLevel >= QualityManager.Instance.OpponentExplosionMinBlurQuality)
		{
			this.motionBlur.enabled = true;
		}
		this.currentExplosionColor = this.opponentExplosionColor;
		// For example, opponentMaxGlowIntensity 4 and effectFactor 0.5 start the glow at 2.
		this.currentGlowIntensity = this.opponentMaxGlowIntensity * effectFactor;
		this.currentBlurSpread = this.opponentMaxBlurSpread * effectFactor;
		this.currentMotionBlurAmount = this.opponentMaxMotionBlurAmount * effectFactor;
		this.explosionDamping = this.opponentExplosionDamping;
		this.explosionGlowTintDamping = this.opponentExplosionGlowTintDamping;
		base.enabled = true;
	}

	public void FadeToWhite()
	{
		this.glowEffect.enabled = true;
		if (this.motionBlur != null)
		{
			this.motionBlur.enabled = !QualityManager.Instance.DisableAllImageEffects;
		}
		// Starts from the resting tint with no glow, and Update ramps it toward white and the
		// caps. Unlike the explosions, it does not check quality before enabling the glow.
		this.currentExplosionColor = this.finalColor;
		this.currentGlowIntensity = 0f;
		this.currentBlurSpread = 0.5f;
		this.currentMotionBlurAmount = 0f;
		this.fadeToWhite = true;
		base.enabled = true;
	}

	/// <summary>
	/// Only starts the viewport shrink; Update applies it, so it shows only while the component is
	/// running, e.g. after FadeToWhite.
	/// </summary>
	public void Zipp()
	{
		this.zipp = true;
		this.startedTime = Time.realtimeSinceStartup;
	}
}
