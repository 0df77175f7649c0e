using System;

/// <summary>
/// The Glitter effect: how long it still runs, and an event raised when that changes.
/// </summary>
public static class GlitterExit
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
