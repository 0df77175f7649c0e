using System;

/// <summary>
/// Runs calls whose failure must not stop the caller.
/// </summary>
public static class EffectMonitor
{
	private static readonly JCsLogger log = new JCsLogger(typeof(EffectMonitor));

	/// <summary>
	/// Runs the call; an exception it throws is logged and not passed on.
	/// </summary>
	public static void CallMonitored(Action call)
	{
		try
		{
			call();
		}
		catch (Exception e)
		{
			log.Error("Monitored call failed", e);
		}
	}
}
