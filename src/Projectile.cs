using UnityEngine;

/// <summary>
/// The shot of a ShootWall power-up: it flies straight on and bounces back from trail walls.
/// Only its owner can crash into it, and only after it has bounced.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour
{
	public float lifeTime = 5.0f;
	private PlayerData owner;
	private PlayerData lastBouncedPlayer;
	private float speed;

	public PlayerData Owner
	{
		get { return owner; }
	}

	/// <summary>
	/// Owner of the wall the projectile last bounced from; null until the first bounce.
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
		transform.Translate(0f, 0f, speed * Time.deltaTime);
	}

	void OnTriggerEnter(Collider other)
	{
		WallTimer wall = (WallTimer)other.GetComponent(typeof(WallTimer));
		if (wall != null)
		{
			lastBouncedPlayer = wall.OwnerPlayer;
			transform.Rotate(0f, 180f, 0f);
		}
	}

	void OnDestroy()
	{
		owner.RemoveProjectile(this);
	}
}
