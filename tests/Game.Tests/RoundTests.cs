/*
 * Starts rounds through TestEngine, drives them with scripted key and frame commands, and checks
 * the results in the screen text, player and team stats, cameras and loaded levels. Cycles are
 * crashed on purpose by placing them with RPCHandleTurn, as a turn message would. Every test ends
 * its round this way and waits for the startup level, so the next test starts from the menu. The
 * GameManager singleton and its stats persist from test to test, so counters are compared before
 * and after rather than as absolute values.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Rounds in a level: started as the menu's Play button starts them, played with keys and the AI,
/// ended by crashes.
/// </summary>
public class RoundTests
{
	/// <summary>
	/// Read from the singleton on every access, so after a level load it returns whatever group is
	/// current.
	/// </summary>
	private static GameGroupData Group
	{
		get { return GameManager.Instance.CurrentGameGroup; }
	}

	private static PlayerData Player
	{
		get { return GameManager.Instance.PlayerSelfData; }
	}

	/// <summary>
	/// Reloads the startup scene and runs 130 frames before starting the round; singlePlayer
	/// chooses SinglePlayer, which also starts a session, and false chooses Practice.
	/// </summary>
	private static void StartRound(bool singlePlayer)
	{
		TestEngine.Start("frames 130\n");
		TestEngine.StartRound(singlePlayer ? GUIMainConfig.GameType.SinglePlayer : GUIMainConfig.GameType.Practice);
	}

	private static CycleParameters Opponent
	{
		// Team index 1 is the second team; with TestEngine.StartRound setting TeamSize to 1, its
		// first member is the only other cycle.
		get { return Group.GetTeamByIndex(1).TeamMembers[0].CycleParameters; }
	}

	/// <summary>
	/// Puts the cycle half into the arena's north wall, heading north, as a turn message would.
	/// </summary>
	private static void IntoNorthWall(CycleParameters cycle, float x)
	{
		// z = ArenaSize * 0.5 - 0.3 places the cycle 0.3 units inside the north edge, and the
		// identity rotation faces +z, so it reaches the wall within a few frames; x keeps two
		// crashing cycles apart, e.g. -20 and 20.
		cycle.MoveCycleDigitally.RPCHandleTurn(new Vector3(x, 0f, LevelScenes.ArenaSize * 0.5f - 0.3f), Quaternion.identity, true);
	}

	private static void FinishAtStartupLevel()
	{
		// Waits up to 400 frames for the round to end and the startup level to load, then checks
		// that no round is still playing.
		TestEngine.RunUntil(delegate { return Application.loadedLevelName == Scenes.StartupLevel; }, 400);
		Assert.False(Group.IsPlaying);
	}

	[Fact]
	public void PracticeRoundPlaysToItsEndAndCountsTheRound()
	{
		StartRound(false);
		// Captured before the crash so the assertions below check increases of exactly one.
		int rounds = Group.RoundCount;
		int playerRounds = Player.Stats.Wins + Player.Stats.Loses;
		int noRespect = Player.Stats.NoRespectCrashs;
		CycleParameters cycle = Player.CycleParameters;
		Assert.Equal("Level_01", Application.loadedLevelName);
		Assert.NotEqual(Player.WallColor, Opponent.PlayerData.WallColor);
		Assert.Same(cycle.cameraReference, CameraManager.Instance.CameraMainFollowSide.target);

		string output = TestEngine.Run("frames 20\nkey RightArrow\nframes 20\n");
		// RightArrow turns the cycle from north to east, the +x direction.
		Assert.True(Vector3.Distance(cycle.transform.forward, new Vector3(1f, 0f, 0f)) < 0.01f);
		Assert.NotNull(cycle.MoveCycleDigitally.PreviousWallTimer);
		Assert.True(Vector3.Distance(CameraManager.Instance.CameraMain.transform.position, cycle.transform.position) < 20f);
		// The map, once shown, looks down on the cycle from above.
		CameraManager.Instance.CameraMap.gameObject.active = true;
		TestEngine.Run("frames 20\n");
		Vector3 map = CameraManager.Instance.CameraMap.transform.position - cycle.transform.position;
		Assert.True(map.y > 100f && Mathf.Abs(map.x) < 10f && Mathf.Abs(map.z) < 10f, "map camera not above the cycle");

		// With turns after the turn delay, the indicator shows until the turn is taken.
		PowerUpHandler handler = cycle.GetComponent<PowerUpHandler>();
		// With immediateTurns false a turn waits turnDelaySeconds, converted here to frames at 50
		// per second, e.g. 0.2 s gives 10 frames; one frame before that the cycle must still face
		// east.
		handler.immediateTurns = false;
		TestEngine.Run("key LeftArrow\nframes 2\n");
		Assert.True(cycle.MoveCycleDigitally.turnIndicator.active);
		Assert.True(Vector3.Distance(cycle.transform.forward, new Vector3(1f, 0f, 0f)) < 0.01f);
		TestEngine.Run("frames " + Mathf.RoundToInt(handler.turnDelaySeconds * 50f) + "\n");
		Assert.False(cycle.MoveCycleDigitally.turnIndicator.active);
		// A left turn from east leaves the cycle facing north again.
		Assert.True(Vector3.Distance(cycle.transform.forward, Vector3.forward) < 0.01f);

		IntoNorthWall(cycle, 0f);
		output = TestEngine.Run("frames 3\nscreen\n");
		Assert.Contains("did not respect the arena walls", output);
		Assert.Contains("Team 2 wins the round!", output);
		Assert.Equal(noRespect + 1, Player.Stats.NoRespectCrashs);
		Assert.Equal(rounds + 1, Group.RoundCount);
		Assert.Equal(playerRounds + 1, Player.Stats.Wins + Player.Stats.Loses);
		// Team index 1 is the "Team 2" named in the round message.
		Assert.True(Group.GetTeamByIndex(1).Stats.Wins > 0);

		FinishAtStartupLevel();
		Assert.Contains("[F]ullscreen", TestEngine.Run("frames 1\nscreen\n"));

		// Offline, a player changing teams or leaving to the spectators leaves the old team.
		TeamData first = Group.GetTeamByIndex(0);
		TeamData second = Group.GetTeamByIndex(1);
		// Group.JoinTeam(null, ...) moves the player to the spectators, leaving Player.Team null.
		Group.JoinTeam(second, Player);
		Assert.DoesNotContain(Player, first.TeamMembers);
		Group.JoinTeam(null, Player);
		Assert.DoesNotContain(Player, second.TeamMembers);
		Assert.Null(Player.Team);
	}

	[Fact]
	public void CrashIntoOwnWallIsSuicideAndIntoAnothersWallCreditsItsOwner()
	{
		StartRound(false);
		int suicides = Player.Stats.SuicideCount;
		// North, east, south and west: the fourth segment runs into the first.
		string output = TestEngine.Run("frames 30\nkey RightArrow\nframes 10\nkey RightArrow\nframes 10\nkey RightArrow\nframes 20\nscreen\n");
		Assert.Contains("crashed into his own trace-wall", output);
		Assert.Equal(suicides + 1, Player.Stats.SuicideCount);
		Assert.False(Player.IsAlive);
		FinishAtStartupLevel();

		StartRound(false);
		TestEngine.Run("frames 30\n");
		PlayerData opponent = Opponent.PlayerData;
		// The opponent's current wall segment; the player is placed 3 units west of it, and
		// Euler(0, 90, 0) turns it to face +x, straight into that wall.
		Vector3 wall = Opponent.MoveCycleDigitally.CurrentWallTimer.transform.position;
		Player.CycleParameters.MoveCycleDigitally.RPCHandleTurn(new Vector3(wall.x - 3f, 0f, wall.z), Quaternion.Euler(0f, 90f, 0f), true);
		output = TestEngine.Run("frames 10\nscreen\n");
		Assert.Contains("crashed into trace-wall of " + opponent.PlayerName, output);
		Assert.Equal(1, opponent.Stats.WallVictims);
		FinishAtStartupLevel();
	}

	[Fact]
	public void AiCycleTurnsAwayFromAWallAhead()
	{
		StartRound(false);
		CycleParameters ai = Opponent;
		// Places the AI 30 units short of the north wall, heading north; after 40 frames it must
		// be alive with a forward z near 0, meaning it turned east or west.
		ai.MoveCycleDigitally.RPCHandleTurn(new Vector3(0f, 0f, LevelScenes.ArenaSize * 0.5f - 30f), Quaternion.identity, true);
		TestEngine.Run("frames 40\n");
		Assert.True(ai.PlayerData.IsAlive);
		Assert.True(Mathf.Abs(ai.transform.forward.z) < 0.01f, "still heading for the wall");

		IntoNorthWall(Player.CycleParameters, -20f);
		FinishAtStartupLevel();
	}

	[Fact]
	public void SinglePlayerSessionMovesToTheNextLevelAfterAWin()
	{
		StartRound(true);
		// The opponent crashes, so team 1 wins and the session advances to Level 02.
		IntoNorthWall(Opponent, 20f);
		string output = TestEngine.Run("frames 3\nscreen\n");
		Assert.Contains("Team 1 wins the round!", output);
		Assert.Contains("next level: Level 02", output);
		Assert.True(SinglePlayerStateManager.Instance.IsNextLevel);

		// Waits for Level_02 to finish spawning; two frames later IsNextLevel has been cleared.
		TestEngine.RunUntil(delegate { return Group.IsSpawningFinished; }, 400);
		Assert.Equal("Level_02", Application.loadedLevelName);
		Assert.Equal("Level_02", Group.CurrentLevel.fileName);
		TestEngine.Run("frames 2\n");
		Assert.False(SinglePlayerStateManager.Instance.IsNextLevel);

		// Losing the second level ends the session.
		IntoNorthWall(Player.CycleParameters, -20f);
		Assert.Contains("Game over in Level 02", TestEngine.Run("frames 3\nscreen\n"));
		Assert.False(SinglePlayerStateManager.Instance.IsSessionRunning);
		FinishAtStartupLevel();
		// Once the session has ended, the group's level is back at Level_01.
		Assert.Equal("Level_01", Group.CurrentLevel.fileName);
	}

	[Fact]
	public void PlaneTransitionTurnsTheCycleUpOntoThePlaneAhead()
	{
		StartRound(false);
		CycleParameters cycle = Player.CycleParameters;
		Vector3 start = cycle.transform.position;
		GameObject plane = LevelScenes.AddWall(null, "Plane", new Vector3(start.x, 25f, start.z + 21f), new Vector3(10f, 50f, 2f));
		plane.layer = LayerMask.NameToLayer("Default");
		GameObject edge = LevelScenes.AddWall(null, "PlaneEdge", new Vector3(start.x, 1f, start.z + 19f), new Vector3(10f, 2f, 2f));
		edge.layer = LayerMask.NameToLayer("PlaneTransitions");
		// A trigger on the PlaneTransitions layer lets the cycle pass through the edge and have
		// PlaneTransition turn it, where a solid wall would crash it.
		edge.collider.isTrigger = true;
		edge.AddComponent<PlaneTransition>();

		TestEngine.Run("frames 60\n");
		Assert.True(Player.IsAlive);
		Assert.True(Vector3.Distance(cycle.transform.forward, Vector3.up) < 0.01f);
		Assert.True(Mathf.Abs(cycle.transform.position.z - (start.z + 20f)) < 0.01f, "not on the plane");
		Assert.True(cycle.transform.position.y > 5f);

		IntoNorthWall(Opponent, 20f);
		FinishAtStartupLevel();
	}
}
