using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial-wide cycle settings and queries.
/// </summary>
public static class Cycle
{
	/// <summary>Whether cycles are pulled along automatically.</summary>
	public static bool autoPull;

	/// <summary>
	/// The cycles in the scene that have a SpeedUp running.
	/// </summary>
	public static List<CycleParameters> FindSpeedUpEffects()
	{
		List<CycleParameters> cycles = new List<CycleParameters>();
		foreach (CycleParameters cycle in Object.FindObjectsOfType(typeof(CycleParameters)))
		{
			if (cycle.PlayerData.PowerUpActiveCount(PowerUp.PowerUpType.SpeedUp) > 0)
			{
				cycles.Add(cycle);
			}
		}
		return cycles;
	}

	public static int SpeedUpCount()
	{
		return FindSpeedUpEffects().Count;
	}
}
