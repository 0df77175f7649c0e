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

	/// <summary>
	/// HUD values of the text-design tutorial.
	/// </summary>
	public float HitPoints = 100f;
	public float MaximumHitPoints = 100f;
	public float CycleSpeed = 1f;
	public int FragmentsRemaining = 100;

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
	/// Runs at BulletTimeScale for bulletTimeDurationSeconds of real time, then back at normal
	/// speed.
	/// </summary>
	public IEnumerator RPCServerStartBulletTime()
	{
		log.DebugFormat("Bullet time for {0} seconds", bulletTimeDurationSeconds);
		isBulletTime = true;
		timeScale = BulletTimeScale;
		yield return StartCoroutine(WaitForSecondsRealtime(bulletTimeDurationSeconds));
		RPCClientEndBulletTime();
	}

	[RPC]
	public void RPCClientEndBulletTime()
	{
		timeScale = 1f;
		isBulletTime = false;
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
