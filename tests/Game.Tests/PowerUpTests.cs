/*
 * Starts a practice round against one AI and gives the player power-ups with AddPowerUp. Power-ups
 * are triggered by key presses: R, Space, M, X, T, F, W and S for drop wall, jump, map, shot, slow
 * motion, smoke, speed up and slow down. Tests then check the cycle, the HUD text, cameras and the
 * round's TimeManager. StartRound and ToEmptyLane set the scene, RPCHandleTurn places cycles at
 * fixed coordinates, and EndRound crashes the player and waits for the startup level. Settings a
 * test changes on shared objects are put back before EndRound.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Power-ups in a practice round: picked up from the level into the HUD, used with the keys the
/// tutorial names, each with its effect on the cycle or the round.
/// </summary>
public class PowerUpTests
{
	private static GameGroupData Group
	{
		get { return GameManager.Instance.CurrentGameGroup; }
	}

	private static PlayerData Player
	{
		get { return GameManager.Instance.PlayerSelfData; }
	}

	private static MoveCycleDigitally Cycle
	{
		get { return Player.CycleParameters.MoveCycleDigitally; }
	}

	private static CycleParameters Opponent
	{
		// The first member of team 1 is the one AI opponent.
		get { return Group.GetTeamByIndex(1).TeamMembers[0].CycleParameters; }
	}

	/// <summary>
	/// A practice round of the player against one AI, started as the menu's Play starts it;
	/// returns once the cycles run, before the player reaches the first pickup.
	/// </summary>
	private static void StartRound()
	{
		// As in the menu tests, 130 frames let the login load check finish before the round
		// starts.
		TestEngine.Start("frames 130\n");
		TestEngine.StartRound(GUIMainConfig.GameType.Practice);
		// Starts each test with no power-ups held, so the counts checked below come only from the
		// test.
		Player.ClearPowerUps();
	}

	/// <summary>
	/// Puts the player's cycle at the start of a lane without pickups, heading north.
	/// </summary>
	private static void ToEmptyLane()
	{
		// Position (40, 0, -80) with identity rotation faces along +z.
		Cycle.RPCHandleTurn(new Vector3(40f, 0f, -80f), Quaternion.identity, true);
	}

	/// <summary>
	/// Ends the round by driving the player into the north wall and waits for the menu.
	/// </summary>
	private static void EndRound()
	{
		if (Player.IsAlive)
		{
			// Sits 0.3 units inside the north wall's line, so the next frames crash the cycle.
			Cycle.RPCHandleTurn(new Vector3(-20f, 0f, LevelScenes.ArenaSize * 0.5f - 0.3f), Quaternion.identity, true);
		}
		// Waits at most 400 frames (8 s at 50 fps) for the startup level to load.
		for (int i = 0; i < 400 && Application.loadedLevelName != Scenes.StartupLevel; i++)
		{
			EngineHost.Frame();
		}
		Assert.False(Group.IsPlaying);
	}

	[Fact]
	public void PickupsOfEachTypeGoIntoTheHudWithTheirCount()
	{
		StartRound();
		// Pickup 1 is the jump pickup the player drives through.
		PowerUp jump = LevelStatus.GetLevelByData(Group.CurrentLevel).powerUps[1];
		// The AI is given a speed-up only to show it never uses it.
		Opponent.PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
		string output = TestEngine.Run("frames 45\nscreen\nkey UpArrow\nframes 1\n");

		foreach (PowerUp.PowerUpType type in PowerUpScenes.GameTypes)
		{
			// Carriage returns are removed so that each label is followed directly by "\n".
			Assert.Contains("| Label: " + type + "\n", output.Replace("\r", ""));
		}
		Assert.Equal(7, Player.AvailablePowerUps.Count);
		Assert.Equal(1, Player.PowerUpCount(PowerUp.PowerUpType.Jump));
		Assert.Contains("| Label: Number_1", output);
		Assert.Contains(Player.PlayerName + " collected Jump", output);
		Assert.False(jump.collider.enabled);
		Assert.False(Group.IsPowerUpAvailable(jump.gameObject.GetInstanceID()));
		// The round's TimeManager mirrors the player's cycle speed.
		Assert.Equal(7, Group.TimeManager.FragmentsRemaining);
		Assert.Equal(Cycle.CurrentVelocity, Group.TimeManager.CycleSpeed);
		Assert.Equal(48f, Group.TimeManager.CycleSpeed);
		// The AI uses none.
		Assert.Equal(1, Opponent.PlayerData.PowerUpCount(PowerUp.PowerUpType.SpeedUp));
		// The opponent stays at 40, so its speed-up was not used.
		Assert.Equal(40f, Opponent.MoveCycleDigitally.CurrentVelocity);
		Assert.Equal(100f, Group.TimeManager.HitPoints);
		EndRound();
		// The crash in EndRound takes hit points from 100 to 0.
		Assert.Equal(0f, Group.TimeManager.HitPoints);
	}

	[Fact]
	public void AnAreaLendsItsTypeWhileInsideAndAnExplodedPickupLeavesItsEffect()
	{
		StartRound();
		PowerUp[] pickups = LevelStatus.GetLevelByData(Group.CurrentLevel).powerUps;
		// As an area, the first pickup grants DropWall only while the cycle is inside it: 7 frames
		// in, it has 1; 10 frames later, outside, it has 0.
		pickups[0].isPowerUpArea = true;
		TestEngine.Run("frames 7\n");
		Assert.True(Player.PowerUpIsInArea(PowerUp.PowerUpType.DropWall));
		Assert.Equal(1, Player.PowerUpCount(PowerUp.PowerUpType.DropWall));
		TestEngine.Run("frames 10\n");
		Assert.False(Player.PowerUpIsInArea(PowerUp.PowerUpType.DropWall));
		Assert.Equal(0, Player.PowerUpCount(PowerUp.PowerUpType.DropWall));

		PowerUp last = pickups[7];
		Vector3 scale = last.transform.localScale;
		last.BumpOnLand();
		TestEngine.Run("frames 5\n");
		// The bump enlarges the pickup's scale within five frames.
		Assert.True(last.transform.localScale.x > scale.x);
		last.ExplodePowerUp();
		TestEngine.Run("frames 1\n");
		// Unity's equality treats a destroyed object as null; the explosion leaves a clone in the
		// scene.
		Assert.True(last == null);
		Assert.NotNull(GameObject.Find("PowerUpExplosion(Clone)"));
		EndRound();
	}

	[Fact]
	public void DropWallRemovesTheTrail()
	{
		StartRound();
		ToEmptyLane();
		Player.AddPowerUp(PowerUp.PowerUpType.DropWall);
		// The right and then left turns make the cycle start new wall segments, so a previous one
		// exists.
		TestEngine.Run("frames 10\nkey RightArrow\nframes 10\nkey LeftArrow\nframes 10\n");
		WallTimer first = Cycle.PreviousWallTimer;
		Assert.NotNull(first);
		TestEngine.Run("key R\nframes 1\n");
		// The drop-wall key destroys the previous wall segment and uses up the power-up.
		Assert.True(first == null);
		Assert.Null(Cycle.PreviousWallTimer);
		Assert.Equal(0, Player.PowerUpCount(PowerUp.PowerUpType.DropWall));
		EndRound();
	}

	[Fact]
	public void JumpLiftsTheCycleWithItsCameraAndLandsItAtStandardSpeed()
	{
		StartRound();
		ToEmptyLane();
		Player.AddPowerUp(PowerUp.PowerUpType.Jump);
		PowerUpHandler handler = Cycle.PowerUpHandler;
		TestEngine.Run("key Space\nframes 25\n");
		Assert.True(handler.IsJumping);
		Assert.True(Cycle.transform.position.y > 5f);
		// During the jump the speed is halved from 40 to 20 and the jump trail emits.
		Assert.Equal(20f, Cycle.CurrentVelocity);
		Assert.True(handler.jumpTrail.emit);

		// After 120 more frames the cycle is back on the ground at 40, with the trail and jump
		// camera off.
		TestEngine.Run("frames 120\n");
		Assert.False(handler.IsJumping);
		Assert.True(Mathf.Abs(Cycle.transform.position.y) < 0.01f);
		Assert.Equal(40f, Cycle.CurrentVelocity);
		Assert.False(handler.jumpTrail.emit);
		Assert.False(CameraManager.Instance.CameraJump.enabled);
		Assert.True(Player.IsAlive);
		EndRound();
	}

	[Fact]
	public void MapShowsTheMapCameraFollowingTheCycle()
	{
		StartRound();
		ToEmptyLane();
		Player.AddPowerUp(PowerUp.PowerUpType.Map);
		Camera map = CameraManager.Instance.CameraMap;
		// The map camera is inactive until M is pressed.
		Assert.False(map.gameObject.active);
		TestEngine.Run("key M\nframes 40\n");
		Assert.True(map.gameObject.active);
		Assert.Same(Player.CycleParameters.cameraReference, ((MapCamController)map.GetComponent(typeof(MapCamController))).target);
		Vector3 rig = map.transform.parent.parent.position;
		// The map rig, two parents above the camera, follows the cycle along z to within 5 units.
		Assert.True(Mathf.Abs(rig.z - Cycle.transform.position.z) < 5f);
		Assert.Equal(0, Player.PowerUpCount(PowerUp.PowerUpType.Map));
		EndRound();
	}

	[Fact]
	public void ShotRemovesATraceWallAheadAndBouncesOffACycleBackIntoItsOwner()
	{
		StartRound();
		MoveCycleDigitally opponent = Opponent.MoveCycleDigitally;
		// Script control keeps the AI from steering, so the cycle goes only where the test places
		// it.
		Opponent.PlayerData.IsScriptControlled = true;
		// Euler y 90 turns the opponent to face +x, so over 40 frames its wall crosses the
		// player's lane at x 40 near z -40.
		opponent.RPCHandleTurn(new Vector3(20f, 0f, -40f), Quaternion.Euler(0f, 90f, 0f), true);
		ToEmptyLane();
		TestEngine.Run("frames 40\n");
		opponent.CurrentVelocity = 0f;
		WallTimer wall = opponent.CurrentWallTimer;
		// Stopping the opponent keeps that wall in place; the player is set 30 units south of it,
		// facing it.
		Cycle.RPCHandleTurn(new Vector3(40f, 0f, -70f), Quaternion.identity, true);
		Player.AddPowerUp(PowerUp.PowerUpType.ShootWall);
		Player.AddPowerUp(PowerUp.PowerUpType.ShootWall);
		TestEngine.Run("key X\nframes 45\n");
		Assert.True(wall == null);
		Assert.True(Player.IsAlive);
		// One of the two shots is used to remove the wall ahead; the player survives.
		Assert.Equal(1, Player.PowerUpCount(PowerUp.PowerUpType.ShootWall));

		// The opponent's cycle stands in the lane: the shot comes back.
		opponent.RPCHandleTurn(new Vector3(40f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f), true);
		// The shot hits the opponent's cycle and returns, killing the shooter and leaving the
		// opponent alive.
		string output = TestEngine.Run("key X\nframes 40\nscreen\n");
		Assert.False(Player.IsAlive);
		Assert.Contains("instant Karma trying to shoot " + Opponent.PlayerData.PlayerName, output);
		Assert.True(Opponent.PlayerData.IsAlive);
		// Hands the AI back its normal control before the round ends.
		Opponent.PlayerData.IsScriptControlled = false;
		EndRound();
	}

	[Fact]
	public void SloMoRunsTheRoundInBulletTimeAndBack()
	{
		StartRound();
		TimeManager time = Group.TimeManager;
		time.bulletTimeDurationSeconds = 1f;
		ToEmptyLane();
		Player.AddPowerUp(PowerUp.PowerUpType.SloMo);
		TestEngine.Run("key T\nframes 60\n");
		Assert.True(time.IsBulletTime);
		Assert.Equal(time.BulletTimeScale, time.TimeScale);
		float z = Cycle.transform.position.z;
		TestEngine.Run("frames 10\n");
		// Ten frames are 0.2 s at 50 fps; at speed 40 that would be 8 units, scaled here by
		// BulletTimeScale.
		Assert.Equal(40f * 0.2f * time.BulletTimeScale, Cycle.transform.position.z - z, 3);
		Assert.Equal(0, Player.PowerUpCount(PowerUp.PowerUpType.SloMo));

		// After 110 more frames bullet time has ended, and time scale and music pitch are 1 again.
		TestEngine.Run("frames 110\n");
		Assert.False(time.IsBulletTime);
		Assert.Equal(1f, time.TimeScale);
		Assert.Equal(1f, MusicManager.Instance.CurrentTrackAudioSource.pitch);
		time.bulletTimeDurationSeconds = 20f;
		EndRound();
	}

	[Fact]
	public void SmokeEmitsWithItsSoundForItsTime()
	{
		StartRound();
		PowerUpHandler handler = Cycle.PowerUpHandler;
		ToEmptyLane();
		// One second of smoke; the 60 frames run below (1.2 s) outlast it.
		handler.smokeDuration = 1f;
		// The test client's start mutes all sound.
		SoundManager.Instance.CurrentAudioMode = SoundManager.AudioMode.AllSound;
		Player.AddPowerUp(PowerUp.PowerUpType.Smoke);
		TestEngine.Run("key F\nframes 10\n");
		Assert.True(handler.smokeGenerator.emit);
		Assert.True(handler.smokeSound.isPlaying);
		TestEngine.Run("frames 50\n");
		Assert.False(handler.smokeGenerator.emit);
		Assert.False(handler.smokeSound.isPlaying);
		// Puts back the mute the test client's start set.
		SoundManager.Instance.CurrentAudioMode = SoundManager.AudioMode.Mute;
		EndRound();
	}

	[Fact]
	public void SpeedUpAndSlowDownChangeTheSpeedForTheirTime()
	{
		StartRound();
		ToEmptyLane();
		Player.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
		Player.AddPowerUp(PowerUp.PowerUpType.SlowDown);
		TestEngine.Run("key W\nframes 2\nkey S\nframes 2\n");
		// Both effects are active at once: 40 + 8 - 15 = 33, and the pitch is 1 + 0.08 - 0.15 =
		// 0.93.
		Assert.Equal(40f + 8f - 15f, Cycle.CurrentVelocity);
		Assert.Equal(1f + 0.08f - 0.15f, Cycle.audio.pitch, 3);
		TestEngine.Run("frames 150\n");
		// The slow-down ends first, leaving 48; the speed-up ends within 60 more frames.
		Assert.Equal(40f + 8f, Cycle.CurrentVelocity);
		TestEngine.Run("frames 60\n");
		Assert.Equal(40f, Cycle.CurrentVelocity);
		Assert.Equal(1f, Cycle.audio.pitch, 3);
		EndRound();
	}

	[Fact]
	public void PowerUpsAreRefusedPastTheMaximumSpeedAndWhenNoneIsLeft()
	{
		StartRound();
		ToEmptyLane();
		Player.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
		// At 73, the speed-up's 8 would give 81, so it is refused and the power-up is kept.
		Cycle.CurrentVelocity = 73f;
		TestEngine.Run("key W\nframes 1\n");
		Assert.Equal(73f, Cycle.CurrentVelocity);
		Assert.Equal(1, Player.PowerUpCount(PowerUp.PowerUpType.SpeedUp));

		Cycle.CurrentVelocity = 40f;
		Player.ClearPowerUps();
		TestEngine.Run("frames 5\n");
		WallTimer wall = Cycle.CurrentWallTimer;
		Assert.NotNull(wall);
		// With nothing held, none of the eight keys has any effect: the speed, wall, jump, map,
		// projectiles, bullet time and smoke stay as they were.
		TestEngine.Run("key R\nkey Space\nkey M\nkey X\nkey T\nkey F\nkey W\nkey S\nframes 2\n");
		Assert.Equal(40f, Cycle.CurrentVelocity);
		Assert.True(wall != null);
		Assert.False(Cycle.PowerUpHandler.IsJumping);
		Assert.False(CameraManager.Instance.CameraMap.gameObject.active);
		Assert.Empty(Player.Projectiles);
		Assert.False(Group.TimeManager.IsBulletTime);
		Assert.False(Cycle.PowerUpHandler.smokeGenerator.emit);
		EndRound();
	}

	[Fact]
	public void SaviorModeRefillsWhatIsUsedUp()
	{
		StartRound();
		PowerUpHandler handler = Cycle.PowerUpHandler;
		ToEmptyLane();
		// Savior mode gives SpeedUp and SloMo within 15 frames and gives a used one back within 60
		// frames.
		handler.isSaviorMode = true;
		TestEngine.Run("frames 15\n");
		Assert.Equal(1, Player.PowerUpCount(PowerUp.PowerUpType.SpeedUp));
		Assert.Equal(1, Player.PowerUpCount(PowerUp.PowerUpType.SloMo));
		TestEngine.Run("key W\nframes 1\n");
		Assert.Equal(0, Player.PowerUpCount(PowerUp.PowerUpType.SpeedUp));
		TestEngine.Run("frames 60\n");
		Assert.Equal(1, Player.PowerUpCount(PowerUp.PowerUpType.SpeedUp));
		handler.isSaviorMode = false;
		EndRound();
	}
}
