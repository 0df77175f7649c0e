using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps track of the cycles not driven by the local player and, while a rematch is allowed,
/// spawns new ones until CyclesInGame are in the level.
/// </summary>
public class AiManager : MonoBehaviour
{
	public static AiManager Instance { get; private set; }

	private int cyclesInGame;
	private bool allowAiRematch;

	public int CyclesInGame
	{
		set { cyclesInGame = value; }
	}

	public bool AllowAiRematch
	{
		get { return allowAiRematch; }
		set { allowAiRematch = value; }
	}

	/// <summary>
	/// The Brain of every cycle in the scene except the local player's; a cycle without one gets it
	/// here.
	/// </summary>
	public List<Brain> AllCycles
	{
		get
		{
			List<Brain> cycles = new List<Brain>();
			foreach (CycleParameters cycle in FindObjectsOfType(typeof(CycleParameters)))
			{
				if (cycle.PlayerData != GameManager.Instance.PlayerSelfData)
				{
					Brain brain = cycle.GetComponent<Brain>();
					if (brain == null)
					{
						brain = cycle.gameObject.AddComponent<Brain>();
					}
					cycles.Add(brain);
				}
			}
			return cycles;
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (allowAiRematch && AllCycles.Count < cyclesInGame)
		{
			Spawner.Instance.SpawnNewLevelCycle();
		}
	}

	public void DestroyAllAiCycles()
	{
		foreach (Brain cycle in AllCycles)
		{
			Destroy(cycle.gameObject);
		}
	}
}
