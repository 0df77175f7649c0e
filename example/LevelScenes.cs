using UnityEngine;

/// <summary>
/// Builds the level scenes and the cycle prefabs as the engine would load them from the scene and
/// prefab files: each level is an arena with a floor, boundary walls, the team spawn points, the
/// LevelStatus and its camera rig. Other scene builders can add to an arena through BuildArena and
/// AddWall, and to a cycle through CyclePrefab.
/// </summary>
public class LevelScenes
{
	/// <summary>
	/// Side length of an arena's floor.
	/// </summary>
	public const float ArenaSize = 200f;
	public const float ArenaWallHeight = 4f;
	public const float ArenaWallThickness = 2f;

	private static Transform[] cyclePrefabs;
	private static Transform[] specialCyclePrefabs;
	private static Transform explosionPrefab;

	/// <summary>
	/// Registers a scene for every level and tutorial level of the game group, under the LevelData's
	/// file name.
	/// </summary>
	public static void Register()
	{
		GameGroupData group = EngineHost.BuildAsset(Scenes.GameGroupPrefab).GetComponent<GameGroupData>();
		foreach (LevelData level in group.levels)
		{
			RegisterLevel(level);
		}
		foreach (LevelData level in group.tutorialLevels)
		{
			RegisterLevel(level);
		}
	}

	private static void RegisterLevel(LevelData level)
	{
		EngineHost.RegisterScene(level.fileName, delegate
		{
			LevelStatus status = BuildArena(level, ArenaSize);
			if (level.fileName == "Level_02")
			{
				AddCrossCorners(ArenaSize);
			}
			PowerUpScenes.Hud();
			if (level.fileName.StartsWith("Level_"))
			{
				PowerUpScenes.PlacePickups(status);
			}
		});
	}

	/// <summary>
	/// The prefabs of GUIMainConfig.playerPrefabs, one per PlayerData.VehicleType from 0 up; built
	/// once.
	/// </summary>
	public static Transform[] CyclePrefabs
	{
		get
		{
			if (cyclePrefabs == null)
			{
				cyclePrefabs = new Transform[12];
				for (int i = 0; i < cyclePrefabs.Length; i++)
				{
					string name = ((PlayerData.VehicleType)i).ToString();
					cyclePrefabs[i] = EngineHost.BuildAsset(delegate { return CyclePrefab(name); }).transform;
				}
			}
			return cyclePrefabs;
		}
	}

	/// <summary>
	/// The prefabs of GUIMainConfig.playerPrefabsSpecial: index -1 - VehicleType.
	/// </summary>
	public static Transform[] SpecialCyclePrefabs
	{
		get
		{
			if (specialCyclePrefabs == null)
			{
				string name = PlayerData.VehicleType.TRaceONCycleScott.ToString();
				specialCyclePrefabs = new Transform[] { EngineHost.BuildAsset(delegate { return CyclePrefab(name); }).transform };
			}
			return specialCyclePrefabs;
		}
	}

	/// <summary>
	/// A level scene: LevelStatus for the level with its CameraManager, a floor on the Default layer
	/// whose top is at y = 0, four boundary walls on the VehicleWalls layer around a square of the
	/// given size, and four TRaceONTeam spawn points (team 1 south heading north, team 2 north
	/// heading south, team 3 west heading east, team 4 east heading west).
	/// </summary>
	public static LevelStatus BuildArena(LevelData level, float size)
	{
		float half = size * 0.5f;
		GameObject floor = AddBox(null, "AFloor", new Vector3(0f, -0.5f, 0f), new Vector3(size, 1f, size));
		floor.layer = LayerMask.NameToLayer("Default");

		float wallOffset = half + ArenaWallThickness * 0.5f;
		float wallLength = size + 2f * ArenaWallThickness;
		AddWall(null, "ArenaWall_North", new Vector3(0f, ArenaWallHeight * 0.5f, wallOffset), new Vector3(wallLength, ArenaWallHeight, ArenaWallThickness));
		AddWall(null, "ArenaWall_South", new Vector3(0f, ArenaWallHeight * 0.5f, -wallOffset), new Vector3(wallLength, ArenaWallHeight, ArenaWallThickness));
		AddWall(null, "ArenaWall_East", new Vector3(wallOffset, ArenaWallHeight * 0.5f, 0f), new Vector3(ArenaWallThickness, ArenaWallHeight, wallLength));
		AddWall(null, "ArenaWall_West", new Vector3(-wallOffset, ArenaWallHeight * 0.5f, 0f), new Vector3(ArenaWallThickness, ArenaWallHeight, wallLength));

		float spawn = half * 0.8f;
		AddTeam("Team_1", new Vector3(-half * 0.2f, 0f, -spawn), 0f);
		AddTeam("Team_2", new Vector3(half * 0.2f, 0f, spawn), 180f);
		AddTeam("Team_3", new Vector3(-spawn, 0f, half * 0.2f), 90f);
		AddTeam("Team_4", new Vector3(spawn, 0f, -half * 0.2f), 270f);

		GameObject lights = new GameObject("ArenaLights");
		lights.AddComponent<Light>();
		lights.AddComponent<DisableOnServer>();
		new GameObject("ArenaLightsQuality").AddComponent<DisableForQualityLevels>().objectToDisable = lights;

		GameObject statusObject = new GameObject("LevelStatus");
		statusObject.AddComponent<NetworkView>();
		LevelStatus status = statusObject.AddComponent<LevelStatus>();
		status.levelData = level;
		status.cameraManager = BuildCameras();
		return status;
	}

	/// <summary>
	/// A solid wall of the arena on the VehicleWalls layer; a cycle running into it crashes.
	/// </summary>
	public static GameObject AddWall(Transform parent, string name, Vector3 center, Vector3 size)
	{
		GameObject wall = AddBox(parent, name, center, size);
		wall.layer = LayerMask.NameToLayer("VehicleWalls");
		return wall;
	}

	/// <summary>
	/// Four solid blocks in the corners leave a cross of four squares joined at the centre.
	/// </summary>
	private static void AddCrossCorners(float size)
	{
		float block = size * 0.3f;
		float center = size * 0.5f - block * 0.5f;
		Vector3 blockSize = new Vector3(block, ArenaWallHeight, block);
		AddWall(null, "CrossCorner_NE", new Vector3(center, ArenaWallHeight * 0.5f, center), blockSize);
		AddWall(null, "CrossCorner_NW", new Vector3(-center, ArenaWallHeight * 0.5f, center), blockSize);
		AddWall(null, "CrossCorner_SE", new Vector3(center, ArenaWallHeight * 0.5f, -center), blockSize);
		AddWall(null, "CrossCorner_SW", new Vector3(-center, ArenaWallHeight * 0.5f, -center), blockSize);
	}

	private static GameObject AddBox(Transform parent, string name, Vector3 center, Vector3 size)
	{
		GameObject box = new GameObject(name);
		box.transform.parent = parent;
		box.transform.localPosition = center;
		box.transform.localScale = size;
		box.AddComponent<BoxCollider>();
		box.AddComponent<MeshRenderer>();
		return box;
	}

	private static void AddTeam(string name, Vector3 position, float heading)
	{
		GameObject team = new GameObject(name);
		team.transform.position = position;
		team.transform.rotation = Quaternion.Euler(0f, heading, 0f);
		team.AddComponent<TRaceONTeam>();
	}

	/// <summary>
	/// The level's camera rig: CameraMain (the follow camera with its explosion effects, also
	/// CameraMainFollowSide; switched on when play starts), CameraMap under a rig that follows the
	/// cycle with the map looking down (off until the map is shown) and CameraJump.
	/// </summary>
	private static CameraManager BuildCameras()
	{
		GameObject managerObject = new GameObject("CameraManager");
		managerObject.AddComponent<NetworkView>();
		CameraManager manager = managerObject.AddComponent<CameraManager>();

		GameObject main = new GameObject("CameraMain");
		main.transform.parent = managerObject.transform;
		main.transform.position = new Vector3(0f, 60f, -120f);
		manager.CameraMain = main.AddComponent<Camera>();
		main.AddComponent<GlowEffect>();
		main.AddComponent<MotionBlur>();
		ExplosionCamera explosion = main.AddComponent<ExplosionCamera>();
		explosion.ownExplosionDamping = 1.5f;
		explosion.ownExplosionGlowTintDamping = 2f;
		explosion.opponentExplosionDamping = 3f;
		explosion.opponentExplosionGlowTintDamping = 3f;
		explosion.switchOffThreshold = 0.01f;
		explosion.ownExplosionColor = new Color(1f, 0.6f, 0.2f, 1f);
		explosion.ownMaxGlowIntensity = 3f;
		explosion.ownMaxBlurSpread = 3f;
		explosion.ownMaxMotionBlurAmount = 0.9f;
		explosion.opponentExpMinDistFactorForBlur = 0.9f;
		explosion.opponentExplosionColor = new Color(1f, 0.8f, 0.5f, 1f);
		explosion.opponentMaxGlowIntensity = 1.5f;
		explosion.opponentMaxBlurSpread = 1.5f;
		explosion.opponentMaxMotionBlurAmount = 0.5f;
		explosion.zippTimeX = 0.5f;
		explosion.zippTimeY = 0.3f;
		CameraController follow = main.AddComponent<CameraController>();
		follow.enabled = false;
		manager.CameraMainFollowSide = follow;

		GameObject mapRig = new GameObject("CameraMapRig");
		mapRig.transform.parent = managerObject.transform;
		GameObject mapPitch = new GameObject("CameraMapPitch");
		mapPitch.transform.parent = mapRig.transform;
		mapPitch.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		GameObject map = new GameObject("CameraMap");
		map.transform.parent = mapPitch.transform;
		manager.CameraMap = map.AddComponent<Camera>();
		manager.CameraMap.rect = new Rect(0.7f, 0.7f, 0.3f, 0.3f);
		LerpSyncTransforms mapSync = map.AddComponent<LerpSyncTransforms>();
		mapSync.target = mapRig.transform;
		map.AddComponent<MapCamController>().lerpSyncTransforms = mapSync;
		map.active = false;

		GameObject jump = new GameObject("CameraJump");
		jump.transform.parent = managerObject.transform;
		manager.CameraJump = jump.AddComponent<Camera>();
		manager.CameraJump.enabled = false;
		jump.AddComponent<SmoothJumpCam>();
		return manager;
	}

	/// <summary>
	/// A cycle as GUIMainConfig.playerPrefabs hold them: on the Vehicles layer with a Rigidbody and a
	/// trigger box whose bottom clears the floor, its engine sound, CycleParameters,
	/// MoveCycleDigitally, CycleCollisions, CycleAI with its reference points, PowerUpHandler and
	/// NetworkView; children for the camera reference, the hi and lo models, the wall transition
	/// with its light, the turn indicator, particles and sounds. Call it inside EngineHost.BuildAsset.
	/// </summary>
	public static GameObject CyclePrefab(string name)
	{
		GameObject cycle = new GameObject(name);
		cycle.layer = LayerMask.NameToLayer("Vehicles");
		cycle.AddComponent<Rigidbody>();
		BoxCollider box = cycle.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0f, 0.8f, 0f);
		box.size = new Vector3(1f, 1.4f, 1.6f);
		cycle.AddComponent<NetworkView>();
		AudioSource engine = cycle.AddComponent<AudioSource>();
		engine.clip = new AudioClip("CycleEngine", 4f);
		engine.loop = true;
		engine.playOnAwake = true;

		CycleParameters parameters = cycle.AddComponent<CycleParameters>();
		MoveCycleDigitally move = cycle.AddComponent<MoveCycleDigitally>();
		CycleCollisions collisions = cycle.AddComponent<CycleCollisions>();
		CycleAI ai = cycle.AddComponent<CycleAI>();
		PowerUpHandler handler = cycle.AddComponent<PowerUpHandler>();

		parameters.moveCycleDigitally = move;
		parameters.cameraReference = Child(cycle.transform, "CameraReference", new Vector3(0f, 1f, 0f)).transform;
		parameters.cycleModelHi = Child(cycle.transform, "CycleModelHi", Vector3.zero);
		parameters.cycleModelLo = Child(cycle.transform, "CycleModelLo", Vector3.zero);
		GameObject bodyHi = Child(parameters.cycleModelHi.transform, "BodyHi", new Vector3(0f, 0.8f, 0f));
		bodyHi.AddComponent<MeshRenderer>();
		GameObject bodyLo = Child(parameters.cycleModelLo.transform, "BodyLo", new Vector3(0f, 0.8f, 0f));
		bodyLo.AddComponent<MeshRenderer>();
		parameters.cycleMeshesColorHi = new GameObject[] { bodyHi };
		parameters.cycleMeshesColorLo = new GameObject[] { bodyLo };
		parameters.cycleColorIndexes = new int[] { 0 };
		parameters.cycleSaviorColorIndexes = new int[] { 0 };

		parameters.wallTransition = Child(cycle.transform, "WallTransition", new Vector3(0f, move.wallHeight * 0.5f, -move.wallGap * 0.5f));
		parameters.wallTransition.transform.localScale = new Vector3(move.wallWidth, move.wallHeight, move.wallGap);
		parameters.wallTransition.AddComponent<MeshRenderer>();
		parameters.wallTransitionLight = Child(parameters.wallTransition.transform, "WallTransitionLight", Vector3.zero).AddComponent<Light>();
		parameters.saviorParticles = Emitter(cycle.transform, "SaviorParticles");

		move.turnIndicator = Child(cycle.transform, "TurnIndicator", new Vector3(0f, 2f, 1f));
		move.turnIndicator.AddComponent<MeshRenderer>();
		move.turnIndicator.active = false;

		ai.refPointCenter = Child(cycle.transform, "RefPointCenter", new Vector3(0f, 0.8f, 0f)).transform;
		ai.refPointFront1VeryCloseLeft = Child(cycle.transform, "RefPointFront1VeryCloseLeft", new Vector3(-0.4f, 0.8f, 6f)).transform;
		ai.refPointFront1VeryCloseRight = Child(cycle.transform, "RefPointFront1VeryCloseRight", new Vector3(0.4f, 0.8f, 6f)).transform;
		ai.refPointFront2Medium = Child(cycle.transform, "RefPointFront2Medium", new Vector3(0f, 0.8f, 16f)).transform;
		ai.refPointFront3Far = Child(cycle.transform, "RefPointFront3Far", new Vector3(0f, 0.8f, 40f)).transform;
		ai.refPointLeft1Close = Child(cycle.transform, "RefPointLeft1Close", new Vector3(-4f, 0.8f, 0f)).transform;
		ai.refPointLeft2Medium = Child(cycle.transform, "RefPointLeft2Medium", new Vector3(-12f, 0.8f, 0f)).transform;
		ai.refPointLeft3Far = Child(cycle.transform, "RefPointLeft3Far", new Vector3(-30f, 0.8f, 0f)).transform;
		ai.refPointRight1Close = Child(cycle.transform, "RefPointRight1Close", new Vector3(4f, 0.8f, 0f)).transform;
		ai.refPointRight2Medium = Child(cycle.transform, "RefPointRight2Medium", new Vector3(12f, 0.8f, 0f)).transform;
		ai.refPointRight3Far = Child(cycle.transform, "RefPointRight3Far", new Vector3(30f, 0.8f, 0f)).transform;

		handler.moveCycleDigitally = move;
		handler.cycleParameters = parameters;
		handler.jumpTrail = Emitter(cycle.transform, "JumpTrail");
		handler.smokeGenerator = Emitter(cycle.transform, "SmokeGenerator");
		handler.jumpSound = Scenes.Sound(cycle.transform, "JumpSound", 1f);
		handler.smokeSound = Scenes.Sound(cycle.transform, "SmokeSound", 2f);
		PowerUpScenes.EquipCycle(handler);

		GameObject nameLabel = Child(cycle.transform, "PlayerName", new Vector3(0f, 3f, 0f));
		nameLabel.AddComponent<MeshRenderer>();
		nameLabel.AddComponent<TextMesh>();
		nameLabel.AddComponent<PlayerNameUpdate>().cycleParameters = parameters;

		if (explosionPrefab == null)
		{
			explosionPrefab = EngineHost.BuildAsset(ExplosionPrefab).transform;
		}
		collisions.explosion = explosionPrefab;
		return cycle;
	}

	/// <summary>
	/// The explosion a crash leaves: its sound plays on awake.
	/// </summary>
	public static GameObject ExplosionPrefab()
	{
		GameObject explosion = SoundScenes.PlayOnAwakeSound(null, "Explosion", 2f).gameObject;
		explosion.AddComponent<ParticleEmitter>();
		explosion.AddComponent<ParticleQualitySettings>();
		return explosion;
	}

	private static GameObject Child(Transform parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		child.transform.localPosition = localPosition;
		return child;
	}

	private static ParticleEmitter Emitter(Transform parent, string name)
	{
		ParticleEmitter emitter = Child(parent, name, Vector3.zero).AddComponent<ParticleEmitter>();
		emitter.emit = false;
		emitter.gameObject.AddComponent<ParticleQualitySettings>();
		return emitter;
	}
}
