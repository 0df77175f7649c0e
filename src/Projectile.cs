using UnityEngine;

/// <summary>
/// The shot of a ShootWall power-up: it flies straight on in its game group's time. A trace-wall
/// it hits disappears a moment later, and the shot with it. From another player's cycle it
/// bounces back; only its owner can crash into it, and only after it has bounced.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(Projectile));

	public float lifeTime = 5.0f;
	/// <summary>
	/// Seconds a shot trace-wall still stands.
	/// </summary>
	public float wallRemoveDelay = 0.25f;
	private PlayerData owner;
	private PlayerData lastBouncedPlayer;
	private float speed;

	public PlayerData Owner
	{
		get { return owner; }
	}

	/// <summary>
	/// The player whose cycle the projectile last bounced from; null until the first bounce.
	/// </summary>
	public PlayerData LastBouncedPlayer
	{
		get { return lastBouncedPlayer; }
	}

	/// <summary>
	/// Starts the flight; catchUpSecs moves it on by the time it was under way elsewhere.
	/// </summary>
	public void ShootProjectile(PlayerData owner, float speed, float catchUpSecs)
	{
		this.owner = owner;
		this.speed = speed;
		owner.AddProjectile(this);
		transform.Translate(0f, 0f, speed * catchUpSecs);
		Destroy(gameObject, lifeTime);
	}

	void Update()
	{
		transform.Translate(0f, 0f, speed * owner.GameGroup.TimeManager.DeltaTime);
	}

	void OnTriggerEnter(Collider other)
	{
		WallTimer wall = (WallTimer)other.GetComponent(typeof(WallTimer));
		MoveCycleDigitally cycle = (MoveCycleDigitally)other.GetComponent(typeof(MoveCycleDigitally));
		if (wall != null)
		{
			log.InfoFormat("{0} shot a trace-wall of {1}", owner.PlayerName, wall.OwnerPlayer.PlayerName);
			wall.owner.RemoveWall(wall, wallRemoveDelay);
			Destroy(gameObject);
		}
		else if (cycle != null)
		{
			PlayerData player = ((CycleParameters)cycle.GetComponent(typeof(CycleParameters))).PlayerData;
			if (!player.Equals(owner))
			{
				log.InfoFormat("Shot of {0} bounces back from {1}", owner.PlayerName, player.PlayerName);
				lastBouncedPlayer = player;
				transform.Rotate(0f, 180f, 0f);
			}
		}
	}

	void OnDestroy()
	{
		owner.RemoveProjectile(this);
	}
}
