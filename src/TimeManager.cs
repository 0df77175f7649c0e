using System.Collections;
using UnityEngine;

/// <summary>
/// The time scale of one game group: slow motion and bullet time, and waits in real or scaled
/// time.
/// </summary>
public class TimeManager : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(TimeManager));

	public float BulletTimeScale = 0.3f;
	public float bulletTimeDurationSeconds = 20f;
	public float bulletTimeFadeSeconds = 1f;

	/// <summary>
	/// HUD values of the text-design tutorial.
	/// </summary>
	public float MaximumHitPoints = 100f;

	/// <summary>
	/// All hit points while the local player's cycle is alive, none once it has crashed.
	/// </summary>
	public float HitPoints
	{
		get { return GameManager.Instance.PlayerSelfData.IsAlive ? MaximumHitPoints : 0f; }
	}

	/// <summary>
	/// The forward speed of the local player's cycle; 0 without one.
	/// </summary>
	public float CycleSpeed
	{
		get
		{
			CycleParameters cycle = GameManager.Instance.PlayerSelfData.CycleParameters;
			return cycle == null ? 0f : cycle.MoveCycleDigitally.CurrentVelocity;
		}
	}

	/// <summary>
	/// The power-ups the local player holds, all types together.
	/// </summary>
	public int FragmentsRemaining
	{
		get
		{
			PlayerData player = GameManager.Instance.PlayerSelfData;
			int count = 0;
			foreach (PowerUp.PowerUpType type in System.Enum.GetValues(typeof(PowerUp.PowerUpType)))
			{
				count += player.PowerUpCount(type);
			}
			return count;
		}
	}

	private float timeScale = 1f;
	private bool isBulletTime;

	public float TimeScale
	{
		get { return timeScale; }
		set { timeScale = value; }
	}

	public bool IsBulletTime
	{
		get { return isBulletTime; }
		set { isBulletTime = value; }
	}

	/// <summary>
	/// The frame's delta in this group's time.
	/// </summary>
	public float DeltaTime
	{
		get { return Time.deltaTime * timeScale; }
	}

	/// <summary>
	/// Slows time down by the given percentage: 70 runs at 0.3.
	/// </summary>
	public void setSloMo(float percent)
	{
		timeScale = 1f - percent / 100f;
	}

	public void setNormalTime()
	{
		timeScale = 1f;
		isBulletTime = false;
	}

	/// <summary>
	/// Eases into BulletTimeScale, runs there for bulletTimeDurationSeconds of real time and eases
	/// back to normal speed. The music's pitch follows the scale (MusicManager). The easing runs on
	/// this group's object, so it ends even when the cycle that started it is gone.
	/// </summary>
	public IEnumerator RPCServerStartBulletTime()
	{
		yield return StartCoroutine(BulletTime());
	}

	private IEnumerator BulletTime()
	{
		log.InfoFormat("Bullet time for {0} seconds", bulletTimeDurationSeconds);
		isBulletTime = true;
		yield return StartCoroutine(FadeTimeScale(1f, BulletTimeScale));
		yield return StartCoroutine(WaitForSecondsRealtime(bulletTimeDurationSeconds));
		yield return StartCoroutine(FadeTimeScale(BulletTimeScale, 1f));
		RPCClientEndBulletTime();
	}

	/// <summary>
	/// Eases the scale over bulletTimeFadeSeconds of real time, ending on the target.
	/// </summary>
	private IEnumerator FadeTimeScale(float from, float to)
	{
		float startTime = Time.realtimeSinceStartup;
		while (isBulletTime && Time.realtimeSinceStartup - startTime < bulletTimeFadeSeconds)
		{
			timeScale = Mathfx.Hermite(from, to, (Time.realtimeSinceStartup - startTime) / bulletTimeFadeSeconds);
			yield return null;
		}
		if (isBulletTime)
		{
			timeScale = to;
		}
	}

	[RPC]
	public void RPCClientEndBulletTime()
	{
		log.Info("Bullet time ends");
		timeScale = 1f;
		isBulletTime = false;
		MusicManager.Instance.CurrentTrackAudioSource.pitch = 1f;
	}

	/// <summary>
	/// Waits the given real seconds, whatever the time scale.
	/// </summary>
	public IEnumerator WaitForSecondsRealtime(float seconds)
	{
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Waits the given seconds of this group's scaled time, so slow motion lengthens the wait.
	/// </summary>
	public IEnumerator WaitForSecondsSessionTime(float seconds)
	{
		float elapsed = 0f;
		while (elapsed < seconds)
		{
			yield return null;
			elapsed += DeltaTime;
		}
	}
}
