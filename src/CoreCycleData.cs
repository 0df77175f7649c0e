using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data shared by all cycles in the level.
/// </summary>
public class CoreCycleData : MonoBehaviour
{
	public static CoreCycleData Instance { get; private set; }

	/// <summary>Players whose cycle is out of the game.</summary>
	public List<PlayerData> GameOverCycles = new List<PlayerData>();

	void Awake()
	{
		Instance = this;
	}
}
