using UnityEngine;

/// <summary>
/// Builds the three tutorial levels as the engine would load them from their scene files: a large
/// arena (LevelScenes.BuildArena) with the objects the tutorial steps find by name, and sets the
/// inspector fields of the startup scene's TutorialStateManager that the steps read. Art and sound
/// are blank placeholders.
/// </summary>
public class TutorialScenes
{
	/// <summary>
	/// A tutorial part runs for minutes, so its arena gives the cycle room to ride on between turns.
	/// </summary>
	public const float TutorialArenaSize = 100000f;

	/// <summary>
	/// Registers Tutorial_01 to Tutorial_03; called after LevelScenes.Register, so these builders
	/// replace the plain arenas registered there under the same names.
	/// </summary>
	public static void Register()
	{
		GameGroupData group = EngineHost.BuildAsset(Scenes.GameGroupPrefab).GetComponent<GameGroupData>();
		foreach (LevelData level in group.tutorialLevels)
		{
			RegisterLevel(level);
		}
	}

	private static void RegisterLevel(LevelData level)
	{
		EngineHost.RegisterScene(level.fileName, delegate { BuildTutorialLevel(level); });
	}

	/// <summary>
	/// The arena, the tutorial host's objects and the structures the steps raise out of the ground
	/// (they wait far below it until then).
	/// </summary>
	public static void BuildTutorialLevel(LevelData level)
	{
		LevelStatus status = LevelScenes.BuildArena(level, TutorialArenaSize);
		// The level's own music and its ambient sound, which the Pro lessons' fade-outs stop.
		SoundScenes.LevelMusic(status.gameObject, "TutorialMusic", 10f, false);
		SoundScenes.Ambient("TutorialAmbience", 10f, 1f);
		// Some Pro pickups appear at fixed places around the level's centre (see Configure). The
		// start lies out on the z axis, so that a Pro player, riding back after the Pro test's
		// turns, comes by the centre for the bullet-time lesson.
		GameObject.Find("Team_1").transform.position = new Vector3(0f, 0f, 18000f);

		new GameObject("GUITutorialMain").AddComponent<GUITutorialMain>();
		new GameObject("TraceLogo").AddComponent<TraceLogo>();
		new GameObject("LeftRightCycle").AddComponent<LeftRightCycle>();
		new GameObject("AiManager").AddComponent<AiManager>();

		GameObject explosions = new GameObject("ExplosionManager");
		explosions.AddComponent<ExplosionManager>().explosionPrefabs = new GameObject[] { EngineHost.BuildAsset(BassCubePrefab) };

		GameObject navigation = new GameObject("NavigationManager");
		NavigationManager navigationManager = navigation.AddComponent<NavigationManager>();
		navigationManager.arrow = Hidden(navigation.transform, "Arrow");
		navigationManager.screenArrow = Hidden(navigation.transform, "ScreenArrow");
		navigationManager.arrowTutorialPage = Hidden(navigation.transform, "ArrowTutorialPage");
		navigationManager.InfoSound = Scenes.Sound(navigation.transform, "InfoSound", 1f);

		GameObject follow = new GameObject("CameraPlayerFollow");
		follow.AddComponent<Skybox>().enabled = false;

		GameObject water = new GameObject("JCsNighttimeWater");
		water.transform.position = new Vector3(0f, -100f, 0f);
		water.transform.localScale = new Vector3(TutorialArenaSize, 1f, TutorialArenaSize);
		water.AddComponent<MeshRenderer>();

		float below = -200f;
		GameObject cameraDemo = Structure("Tutorial_CameraDemo", below, "CameraDemoSound");
		// A maze of three gates across the way ahead.
		LevelScenes.AddWall(cameraDemo.transform, "MazeWall_1", new Vector3(-30f, 2f, 0f), new Vector3(50f, 4f, 2f));
		LevelScenes.AddWall(cameraDemo.transform, "MazeWall_2", new Vector3(30f, 2f, 40f), new Vector3(50f, 4f, 2f));
		LevelScenes.AddWall(cameraDemo.transform, "MazeWall_3", new Vector3(-30f, 2f, 80f), new Vector3(50f, 4f, 2f));

		GameObject crashWall = Structure("Tutorial_CrashWall", below, null);
		// Runs along the cycle's way, so a turn towards it runs into it.
		LevelScenes.AddWall(crashWall.transform, "CrashWall", new Vector3(0f, 2f, 0f), new Vector3(2f, 4f, 400f));

		GameObject slowDownMaze = Structure("Tutorial_SlowDownMaze", below, "SlowDownMazeSound");
		LevelScenes.AddWall(slowDownMaze.transform, "MazeWall_Left", new Vector3(-6f, 2f, 20f), new Vector3(2f, 4f, 40f));
		LevelScenes.AddWall(slowDownMaze.transform, "MazeWall_Right", new Vector3(6f, 2f, 20f), new Vector3(2f, 4f, 40f));

		GameObject jumpFloor1 = Structure("Tutorial_JumpFloor_01", below, null);
		Floor(jumpFloor1.transform, new Vector3(40f, 1f, 80f));
		GameObject jumpFloor2 = Structure("Tutorial_JumpFloor_02", below, null);
		Floor(jumpFloor2.transform, new Vector3(40f, 1f, 80f));

		SoundScenes.VoiceFiles("VoiceFiles_08", 2, 5f);
		SoundScenes.VoiceFiles("VoiceFiles_09", 17, 5f);
	}

	/// <summary>
	/// The inspector fields of the tutorial host that the steps read: the waits (three different
	/// values, as the steps compare them), the places of pickups, cycles and structures in the
	/// player's frame (x right, y up, z ahead), the demo cycles' turn timings and courses, the
	/// pickup prefab and the floor materials. The drop-wall and slow-down places, and the map's
	/// place where the smoke, speed-up and bullet-time shoot-wall pickups use it, are places in
	/// the level: the TraceOFF remedy, the slow-down pickups and the bullet-time SloMos lie on
	/// the x axis at the centre, the others hang in the air above it.
	/// </summary>
	public static TutorialStateManager Configure(TutorialStateManager tutorial)
	{
		tutorial.waitTimeUsual = 4f;
		tutorial.waitTimeQuick = 2f;
		tutorial.waitTimeLong = 8f;
		tutorial.leftRightDistance = 10f;
		tutorial.structureDistance = new Vector3(0f, -60f, 120f);
		tutorial.structureDamping = 2f;
		tutorial.crashWallDistance = new Vector3(80f, -40f, 100f);
		tutorial.powerUpPositionMap = new Vector3(0f, 30f, 120f);
		tutorial.powerUpPositionsJump = new Vector3[] { new Vector3(0f, 0f, 60f), new Vector3(0f, 0f, 80f), new Vector3(0f, 0f, 100f) };
		tutorial.powerUpInitVelocityJump = new Vector3[] { new Vector3(0f, 10f, 0f), new Vector3(0f, 10f, 0f), new Vector3(0f, 10f, 0f) };
		tutorial.powerUpJumpCycles = new Vector3[] { new Vector3(-15f, 0f, 60f), new Vector3(15f, 0f, 70f) };
		tutorial.gravityPowerUpSpawnJump = 20f;
		tutorial.powerUpSmokeCycle = new Vector3(10f, 0f, 40f);
		tutorial.powerUpPositionDropWall = new Vector3(0f, 0f, 0f);
		tutorial.crashWallDropWallDistance = new Vector3(30f, -40f, 150f);
		tutorial.powerUpDropWallCycle = new Vector3[] { new Vector3(-20f, 0f, 30f), new Vector3(20f, 0f, 30f) };
		tutorial.powerUpDrowWallTurnTimesLeft = new float[] { 1f, 1f, 1f, 1f, 1f, 2f };
		tutorial.powerUpDrowWallTurnTimesRight = new float[] { 1f, 1f, 1f, 1f, 2f };
		tutorial.powerUpPositionSlowDown = new Vector3[] { new Vector3(-20f, 0f, 0f), new Vector3(20f, 0f, 0f) };
		tutorial.slowDownMazeDistance = new Vector3(0f, -40f, 150f);
		tutorial.powerUpSpeedUpCycle = new Vector3[] { new Vector3(-20f, 0f, -30f), new Vector3(20f, 0f, -30f) };
		tutorial.powerUpPositionsShootWall = new Vector3[] { new Vector3(0f, 0f, 160f), new Vector3(0f, 0f, 180f), new Vector3(0f, 0f, 200f), new Vector3(0f, 0f, 220f) };
		tutorial.powerUpInitVelocityShootWall = new Vector3[] { new Vector3(0f, 8f, 0f), new Vector3(0f, 8f, 0f), new Vector3(0f, 8f, 0f), new Vector3(0f, 8f, 0f) };
		tutorial.powerUpPositionsBTSpeedUps = new Vector3[] { new Vector3(0f, 0f, 40f), new Vector3(0f, 0f, 60f), new Vector3(0f, 0f, 80f), new Vector3(0f, 0f, 100f), new Vector3(0f, 0f, 120f) };
		tutorial.powerUpInitVelocityBTSpeedUps = new Vector3[] { new Vector3(0f, 5f, 0f), new Vector3(0f, 5f, 0f), new Vector3(0f, 5f, 0f), new Vector3(0f, 5f, 0f), new Vector3(0f, 5f, 0f) };
		tutorial.powerUpBulletTimeCycle = new Vector3[] { new Vector3(60f, 0f, 300f), new Vector3(-60f, 0f, 300f), new Vector3(20f, 0f, 340f), new Vector3(-20f, 0f, 340f) };
		tutorial.jumpPlatformDistance = new Vector3(0f, -30f, 100f);
		MoveCycleDigitally.Direction left = MoveCycleDigitally.Direction.Left;
		MoveCycleDigitally.Direction right = MoveCycleDigitally.Direction.Right;
		tutorial.distancesLeftA = new float[] { 60f, 40f, 40f };
		tutorial.directionsLeftA = new MoveCycleDigitally.Direction[] { right, right, left };
		tutorial.distancesRightA = new float[] { 60f, 40f, 40f };
		tutorial.directionsRightA = new MoveCycleDigitally.Direction[] { left, left, right };
		tutorial.distancesLeftB = new float[] { 80f, 40f };
		tutorial.directionsLeftB = new MoveCycleDigitally.Direction[] { right, left };
		tutorial.distancesRightB = new float[] { 80f, 40f };
		tutorial.directionsRightB = new MoveCycleDigitally.Direction[] { left, right };
		tutorial.powerUpPrefab = EngineHost.BuildAsset(delegate { return PowerUpScenes.Pickup(PowerUp.PowerUpType.Map, Vector3.zero).gameObject; }).transform;
		tutorial.powerUpFallSpeed = -30f;
		tutorial.finalPowerUpHeight = 0f;
		tutorial.codeTexture = Scenes.Texture("ComputerCode");
		tutorial.codeAcceleration = new Vector2(0f, -40f);
		tutorial.codeRotationAcceleration = 30f;
		tutorial.codeStretchAcceleration = new Vector2(0.3f, 0.3f);
		tutorial.usualMaterial = new Material();
		tutorial.materialForEnd = new Material();
		tutorial.materialForEnd.color = new Color(0.2f, 0.2f, 0.6f, 1f);
		return tutorial;
	}

	/// <summary>
	/// The bass cube the tutorial fires ahead of the camera while the level fades in.
	/// </summary>
	public static GameObject BassCubePrefab()
	{
		GameObject cube = SoundScenes.PlayOnAwakeSound(null, "BassCube", 1f).gameObject;
		cube.AddComponent<MeshRenderer>();
		return cube;
	}

	/// <summary>
	/// A structure the steps place in the player's frame and lift to the player's height; it waits
	/// at y below, with its sound if it has one.
	/// </summary>
	private static GameObject Structure(string name, float y, string soundName)
	{
		GameObject structure = new GameObject(name);
		structure.transform.position = new Vector3(0f, y, 0f);
		if (soundName != null)
		{
			AudioSource sound = structure.AddComponent<AudioSource>();
			sound.clip = new AudioClip(soundName, 2f);
		}
		return structure;
	}

	/// <summary>
	/// A floor part whose top is at the structure's height.
	/// </summary>
	private static void Floor(Transform parent, Vector3 size)
	{
		GameObject floor = new GameObject("Floor");
		floor.transform.parent = parent;
		floor.transform.localPosition = new Vector3(0f, -size.y * 0.5f, size.z * 0.5f);
		floor.transform.localScale = size;
		floor.layer = LayerMask.NameToLayer("Default");
		floor.AddComponent<BoxCollider>();
		floor.AddComponent<MeshRenderer>();
	}

	private static GameObject Hidden(Transform parent, string name)
	{
		GameObject hidden = new GameObject(name);
		hidden.transform.parent = parent;
		hidden.AddComponent<MeshRenderer>();
		hidden.active = false;
		return hidden;
	}
}
