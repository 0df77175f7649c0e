using UnityEngine;

/// <summary>
/// Effect switches, the quality thresholds for explosion effects and the measured frame rate;
/// survives level loads.
/// </summary>
public class QualityManager : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(QualityManager));

	private static QualityManager instance;

	public static QualityManager Instance
	{
		get { return instance; }
	}

	public bool DisableAllImageEffects;
	public bool DisableAutoAdaption;
	/// <summary>
	/// Effects of opponents' explosions.
	/// </summary>
	public bool DisableExplosionEffects;
	public bool DisableSelfExplosionEffects;

	public UnityEngine.QualityLevel SelfExplosionMinBlurQuality = UnityEngine.QualityLevel.Good;
	public UnityEngine.QualityLevel OpponentExplosionMinQuality = UnityEngine.QualityLevel.Good;
	public UnityEngine.QualityLevel OpponentExplosionMinBlurQuality = UnityEngine.QualityLevel.Beautiful;

	private float currentFPS;
	private float minFPS;
	private float maxFPS;
	private int frameCount;
	private float sampleStartTime;
	private float lastFrameTime;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		lastFrameTime = Time.realtimeSinceStartup;
		ResetMinMax();
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		float frameTime = now - lastFrameTime;
		lastFrameTime = now;
		if (frameTime <= 0f)
		{
			return;
		}

		currentFPS = 1f / frameTime;
		// The first frame after a reset starts the minimum and maximum.
		if (frameCount == 0 || currentFPS < minFPS)
		{
			minFPS = currentFPS;
		}
		if (frameCount == 0 || currentFPS > maxFPS)
		{
			maxFPS = currentFPS;
		}
		frameCount++;
	}

	public static bool IsWebPlayer
	{
		get
		{
			return Application.platform == RuntimePlatform.WindowsWebPlayer
				|| Application.platform == RuntimePlatform.OSXWebPlayer;
		}
	}

	public static UnityEngine.QualityLevel QualityLevel
	{
		get { return QualitySettings.currentLevel; }
	}

	public float CurrentFPS
	{
		get { return currentFPS; }
	}

	/// <summary>
	/// Frames per second since the last ResetMinMax.
	/// </summary>
	public float AvgFPS
	{
		get
		{
			float elapsed = Time.realtimeSinceStartup - sampleStartTime;
			return elapsed > 0f ? frameCount / elapsed : currentFPS;
		}
	}

	public float MinFPS
	{
		get { return minFPS; }
	}

	public float MaxFPS
	{
		get { return maxFPS; }
	}

	/// <summary>
	/// Starts a new sample for AvgFPS, MinFPS and MaxFPS.
	/// </summary>
	public void ResetMinMax()
	{
		log.Debug("Resetting frame rate sample");
		frameCount = 0;
		sampleStartTime = Time.realtimeSinceStartup;
	}
}
