using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game once per test run as the start does, with its preferences in a file of its own.
/// </summary>
public static class TestEngine
{
	public static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".txt");
	private static bool started;

	/// <summary>
	/// Loads the startup scene afresh and returns what the commands printed.
	/// </summary>
	public static string Start(string commands)
	{
		if (!started)
		{
			started = true;
			Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", PrefsFile);
			Program.ConfigureLog("WARN");
			Scenes.Register();
		}
		EngineHost.LoadScene(Scenes.StartupLevel);
		return Run(commands);
	}

	public static string Run(string commands)
	{
		StringWriter output = new StringWriter();
		Program.Run(new StringReader(commands), output);
		return output.ToString();
	}
}
