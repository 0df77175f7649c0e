using UnityEngine;

/// <summary>
/// Builds the scenes as the engine would load them from the scene files: one GameObject per
/// component, inspector fields set.
/// </summary>
public class Scenes
{
	public const string StartupLevel = "MainMenu";

	public static void Register()
	{
		EngineHost.RegisterScene(StartupLevel, BuildStartup);
	}

	/// <summary>
	/// The menu scene the player starts in.
	/// </summary>
	public static void BuildStartup()
	{
		new GameObject("DontDestroyMe").AddComponent<DontDestroyMe>();
		new GameObject("JCsInputManager").AddComponent<JCsInputManager>();
		new GameObject("GamePreferences").AddComponent<GamePreferences>();
		new GameObject("JCsProfiler").AddComponent<JCsProfiler>();
	}
}
