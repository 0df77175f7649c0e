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

	/// <summary>
	/// Runs frames until the condition holds; fails after maxFrames.
	/// </summary>
	public static void RunUntil(Func<bool> condition, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !condition(); i++)
		{
			EngineHost.Frame();
		}
		Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
	}

	/// <summary>
	/// The menu's Play for a round of two teams of one, the player at the keys, once the game has
	/// started (the test client's start has run before, so it changes nothing after); returns once
	/// the cycles run.
	/// </summary>
	public static void StartRound(GUIMainConfig.GameType gameType)
	{
		GameGroupData group = GameManager.Instance.CurrentGameGroup;
		if (group.IsPlaying)
		{
			// A round a failed test left running.
			group.GameFinished();
		}
		GUIMainConfig.Instance.selectedGameType = gameType;
		GameManager.Instance.PlayerSelfData.IsUserControlled = true;
		GameManager.Instance.PlayerSelfData.IsPlayerAI = false;
		GameManager.Instance.TeamCount = 2;
		GameManager.Instance.TeamSize = 1;
		GameManager.Instance.DifficultyLevel = 10;
		GameManager.Instance.ProactiveLevel = 0;
		group.CurrentLevelIndex = 0;
		group.StartGame(true);
		if (gameType == GUIMainConfig.GameType.SinglePlayer)
		{
			SinglePlayerStateManager.Instance.StartSession();
		}
		RunUntil(delegate { return group.IsSpawningFinished; }, 200);
	}
}
