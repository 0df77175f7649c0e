using UnityEngine;

/// <summary>
/// Times method calls: each call gets a stopwatch that logs its duration when the call is finished.
/// </summary>
public class JCsProfiler : MonoBehaviour
{
	private static JCsProfiler instance;

	public static JCsProfiler Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public JCsProfilerMethod StartCallStopWatch(string className, string objectName, string methodName)
	{
		return new JCsProfilerMethod(className, objectName, methodName);
	}
}
