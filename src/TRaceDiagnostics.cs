/// <summary>
/// Records diagnostic events in the log.
/// </summary>
public static class TRaceDiagnostics
{
	private static readonly JCsLogger log = new JCsLogger(typeof(TRaceDiagnostics));

	public static void LogEvent(string eventName)
	{
		log.Info(eventName);
	}
}
