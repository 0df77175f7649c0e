using UnityEngine;

/// <summary>
/// Spawns computer-driven cycles at this object's position and heading.
/// </summary>
public class Spawner : MonoBehaviour
{
	public static Spawner Instance { get; private set; }

	public string cycleName = "Opponent";
	public Color cycleColor = Color.red;

	void Awake()
	{
		Instance = this;
	}

	public void SpawnNewLevelCycle()
	{
		TutorialStateManager.SpawnCycle(cycleName, cycleColor, transform.position, transform.rotation, true);
	}
}
