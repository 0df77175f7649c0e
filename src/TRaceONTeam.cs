using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A team in a level scene: its transform parents the team's cycles.
/// </summary>
public class TRaceONTeam : MonoBehaviour
{
	public List<CycleParameters> teamMembers = new List<CycleParameters>();
}
