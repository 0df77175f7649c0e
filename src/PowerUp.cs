using System.Collections;
using UnityEngine;

/// <summary>
/// A pickup that a cycle collects by driving through its trigger, or a power-up area that lends
/// its type while a cycle is inside. A collected pickup stays hidden until its game group makes
/// it available again.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class PowerUp : MonoBehaviour
{
	/// <summary>
	/// The first eight are the game's power-ups, in the order of the tutorial's powerUpPositions.
	/// </summary>
	public enum PowerUpType
	{
		DropWall,
		Jump,
		Map,
		ShootWall,
		SloMo,
		Smoke,
		SlowDown,
		SpeedUp,
		GlitterExtra,
		GlitterI,
		StranglerExtra,
		StranglerI,
		MapExtra,
		SmokeOne,
		Other,
		Slomo
	}

	private static readonly JCsLogger log = new JCsLogger(typeof(PowerUp));

	public PowerUpType powerUpType;
	public bool isPowerUpArea = false;
	/// <summary>
	/// The visible model, hidden while the pickup is collected.
	/// </summary>
	public GameObject model;
	public float bumpSeconds = 0.4f;
	public float availabilityCheckSeconds = 1.0f;
	public AudioSource powerUpFalling;
	public AudioSource powerUpStop;
	public AudioSource powerUpSound;
	/// <summary>
	/// The effect ExplodePowerUp leaves where the pickup was, removed after explosionSeconds.
	/// </summary>
	public Transform explosion;
	public float explosionSeconds = 2.0f;

	public bool IsPowerUpArea
	{
		get { return isPowerUpArea; }
	}

	public string PowerUpName
	{
		get { return powerUpType.ToString(); }
	}

	/// <summary>
	/// Makes the pickup visible and collectable.
	/// </summary>
	public void Activate()
	{
		SetAvailable(true);
	}

	public void OnPowerUpCollected()
	{
		log.DebugFormat("{0} collected", PowerUpName);
		SoundManager.Instance.PlayEffect(powerUpSound);
		SetAvailable(false);
		StartCoroutine(WaitUntilAvailable());
	}

	/// <summary>
	/// Polls the local game group until it has reset its collected power-ups.
	/// </summary>
	private IEnumerator WaitUntilAvailable()
	{
		GameGroupData gameGroup = GameManager.Instance.CurrentGameGroup;
		if (gameGroup == null)
		{
			yield break;
		}
		while (!gameGroup.IsPowerUpAvailable(gameObject.GetInstanceID()))
		{
			yield return new WaitForSeconds(availabilityCheckSeconds);
		}
		SetAvailable(true);
	}

	private void SetAvailable(bool available)
	{
		collider.enabled = available;
		model.SetActiveRecursively(available);
	}

	public void OnPowerUpAreaEntered(bool isUser)
	{
		if (isUser)
		{
			SoundManager.Instance.PlayEffect(powerUpSound);
		}
	}

	public void OnPowerUpAreaLeft(bool isUser)
	{
		if (isUser)
		{
			SoundManager.Instance.Stop(powerUpSound);
		}
	}

	public void BumpOnLand()
	{
		StartCoroutine(Bump());
	}

	/// <summary>
	/// Swells the pickup and lets it bounce back to its size over bumpSeconds.
	/// </summary>
	private IEnumerator Bump()
	{
		Vector3 scale = transform.localScale;
		for (float t = 0f; t < bumpSeconds; t += Time.deltaTime)
		{
			transform.localScale = scale * Mathfx.Berp(1.3f, 1f, t / bumpSeconds);
			yield return null;
		}
		transform.localScale = scale;
	}

	public void ExplodePowerUp()
	{
		log.DebugFormat("{0} explodes", PowerUpName);
		Transform effect = (Transform)Instantiate(explosion, transform.position, transform.rotation);
		Destroy(effect.gameObject, explosionSeconds);
		Destroy(gameObject);
	}
}
