using UnityEngine;

/// <summary>
/// Creates explosion effects from prefabs, one prefab per ExpName (in enum order).
/// </summary>
public class ExplosionManager : MonoBehaviour
{
	public enum ExpName
	{
		BassCube
	}

	public static ExplosionManager Instance { get; private set; }

	/// <summary>Indexed by ExpName.</summary>
	public GameObject[] explosionPrefabs;
	/// <summary>Seconds before a created explosion is removed.</summary>
	public float lifetime = 3f;

	void Awake()
	{
		Instance = this;
	}

	public void CreateExplosion(ExpName expName, Vector3 position)
	{
		Object explosion = Instantiate(explosionPrefabs[(int)expName], position, Quaternion.identity);
		Destroy(explosion, lifetime);
	}
}
