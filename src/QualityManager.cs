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
	/// Motion blur of opponents' explosions; off by default, as the menu's tooltip says.
	/// </summary>
	public bool DisableExplosionEffects = true;
	/// <summary>
	/// Motion blur of the own explosion; off by default, as the menu's tooltip says.
	/// </summary>
	public bool DisableSelfExplosionEffects = true;

	public UnityEngine.QualityLevel SelfExplosionMinBlurQuality = UnityEngine.QualityLevel.Good;
	public UnityEngine.QualityLevel OpponentExplosionMinQuality = UnityEngine.QualityLevel.Good;
	public UnityEngine.QualityLevel OpponentExplosionMinBlurQuality = UnityEngine.QualityLevel.Beautiful;

	/// <summary>
	/// Seconds of frames that each automatic adjustment averages.
	/// </summary>
	public float AutoAdaptionInterval = 3f;
	/// <summary>
	/// Below this average frame rate the automatic adjustment lowers the quality level one step.
	/// </summary>
	public float AutoAdaptionMinFPS = 25f;
	/// <summary>
	/// Above this average frame rate the automatic adjustment raises the quality level one step.
	/// </summary>
	public float AutoAdaptionMaxFPS = 60f;

	private float currentFPS;
	private float minFPS;
	private float maxFPS;
	private int frameCount;
	private float sampleStartTime;
	private float lastFrameTime;
	private int adaptionFrameCount;
	private float adaptionStartTime;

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
		adaptionStartTime = lastFrameTime;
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

		if (DisableAutoAdaption)
		{
			adaptionFrameCount = 0;
			adaptionStartTime = now;
			return;
		}
		adaptionFrameCount++;
		float adaptionTime = now - adaptionStartTime;
		if (adaptionTime >= AutoAdaptionInterval)
		{
			AdaptQuality(adaptionFrameCount / adaptionTime);
			adaptionFrameCount = 0;
			adaptionStartTime = now;
		}
	}

	/// <summary>
	/// One step down below AutoAdaptionMinFPS, one step up above AutoAdaptionMaxFPS.
	/// </summary>
	private void AdaptQuality(float fps)
	{
		UnityEngine.QualityLevel level = QualitySettings.currentLevel;
		if (fps < AutoAdaptionMinFPS && level > UnityEngine.QualityLevel.Fastest)
		{
			QualitySettings.currentLevel = level - 1;
		}
		else if (fps > AutoAdaptionMaxFPS && level < UnityEngine.QualityLevel.Fantastic)
		{
			QualitySettings.currentLevel = level + 1;
		}
		else
		{
			return;
		}
		log.InfoFormat("Quality level {0} at {1:0} fps: now {2}", level, fps, QualitySettings.currentLevel);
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
