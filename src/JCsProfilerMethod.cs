/*
 * Times one call: the stopwatch starts when the object is built, and CallIsFinished stops it and
 * logs the duration at debug level.
 */
using System.Diagnostics;

/// <summary>
/// One timed call of a method.
/// </summary>
public class JCsProfilerMethod
{
	private static readonly JCsLogger log = new JCsLogger(typeof(JCsProfilerMethod));

	private readonly string className;
	private readonly string objectName;
	private readonly string methodName;
	private readonly Stopwatch stopwatch = Stopwatch.StartNew();

	public JCsProfilerMethod(string className, string objectName, string methodName)
	{
		this.className = className;
		this.objectName = objectName;
		this.methodName = methodName;
	}

	public void CallIsFinished()
	{
		stopwatch.Stop();
		// Elapsed shows three decimals, e.g. 1.23456 ms is logged as 1.235 ms.
		log.DebugFormat("{0}.{1} on {2} took {3:0.000} ms", className, methodName, objectName, stopwatch.Elapsed.TotalMilliseconds);
	}
}
