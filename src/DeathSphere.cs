using System;

/// <summary>
/// The death sphere effect: how long it still runs, and an event raised when that changes.
/// </summary>
public static class DeathSphere
{
	public static event Action OnChange;

	private static float time;

	/// <summary>Seconds the effect still runs; setting it raises OnChange.</summary>
	public static float Time
	{
		get { return time; }
		set
		{
			time = value;
			if (OnChange != null)
			{
				OnChange();
			}
		}
	}
}
