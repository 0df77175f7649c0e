using UnityEngine;

/// <summary>
/// Counts the ammunition the player holds in slots four, five and six.
/// </summary>
public class AmmunitionManager : MonoBehaviour
{
	public static AmmunitionManager Instance { get; private set; }

	public int numFour;
	public int numFive;
	public int numSix;

	void Awake()
	{
		Instance = this;
	}

	public void clearAll()
	{
		numFour = 0;
		numFive = 0;
		numSix = 0;
	}

	public int numFourCount()
	{
		return numFour;
	}

	public int numFiveCount()
	{
		return numFive;
	}

	public int numSixCount()
	{
		return numSix;
	}
}
