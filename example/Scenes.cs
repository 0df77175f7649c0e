/*
 * Builds the startup menu scene and the shared assets that other scene builders use. Program.Main
 * calls Register before loading StartupLevel: Register maps that name to BuildStartup and hands
 * the level and tutorial scenes to LevelScenes and TutorialScenes. BuildStartup creates the
 * managers and wires them to each other. GameManager receives a game group built through
 * EngineHost.BuildAsset, and GUIMainConfig receives the cycle prefabs from LevelScenes. Sound,
 * Texture and Skin make blank, named assets, so code that looks an asset up by name still finds
 * it.
 */
using UnityEngine;

/// <summary>
/// Builds the scenes as the engine would load them from the scene files: one GameObject per
/// component, inspector fields set. Skins, textures and sounds are blank placeholders.
/// </summary>
public class Scenes
{
	/// <summary>
	/// The scene name that Register maps to BuildStartup and that Program.Main loads first.
	/// </summary>
	public const string StartupLevel = "MainMenu";
	/// <summary>
	/// These names are built twice, as scene children and in CyclePreviewsPrefab, in the same
	/// order, so both copies have matching children.
	/// </summary>
	public static readonly string[] PreviewModels = { "SimpleCycle_02", "SimpleCycle_03", "SimpleCycle_01", "Tracer_04_Airborne", "SimpleCycle_Scott" };
	/// <summary>
	/// Skin creates one custom style per name here, in this order.
	/// </summary>
	public static readonly string[] SkinStyles = { "mainmenutitle", "guititle", "buttonPlayNow", "bgtextfield", "errormsg", "toggleNextLevel", "toggleDisabled" };

	/// <summary>
	/// Where the web back end answers; the scene points WebAccess at this machine.
	/// </summary>
	public static string WebServerBase = "http://127.0.0.1:8085/";

	/// <summary>
	/// Register must run before any scene is loaded. LevelScenes.Register builds its own
	/// GameGroupPrefab asset only to list the levels.
	/// </summary>
	public static void Register()
	{
		EngineHost.RegisterScene(StartupLevel, BuildStartup);
		LevelScenes.Register();
		TutorialScenes.Register();
	}

	/// <summary>
	/// The menu scene the player starts in, with the managers that persist across levels.
	/// </summary>
	public static void BuildStartup()
	{
		// One skin instance is shared by GUIMainConfig, GUIChatManager and GUIPerformance.
		GUISkin skin = Skin();

		new GameObject("DontDestroyMe").AddComponent<DontDestroyMe>();
		new GameObject("JCsInputManager").AddComponent<JCsInputManager>();
		new GameObject("GamePreferences").AddComponent<GamePreferences>();
		new GameObject("JCsProfiler").AddComponent<JCsProfiler>();
		new GameObject("QualityManager").AddComponent<QualityManager>();
		new GameObject("SinglePlayerStateManager").AddComponent<SinglePlayerStateManager>();

		GameObject network = new GameObject("NetworkManager");
		network.AddComponent<NetworkView>();
		network.AddComponent<NetworkManager>();

		GameObject game = new GameObject("GameManager");
		game.AddComponent<NetworkView>();
		GameManager gameManager = game.AddComponent<GameManager>();
		// This game group asset is separate from the one LevelScenes.Register builds. GameManager
		// keeps only its GameGroupData component.
		gameManager.gameGroupPrefab = EngineHost.BuildAsset(GameGroupPrefab).GetComponent<GameGroupData>();

		SoundManager sound = new GameObject("SoundManager").AddComponent<SoundManager>();
		sound.chatGameGroupMsgArrived = Sound(sound.transform, "ChatGameGroupMsg", 0.5f);
		sound.chatTeamMsgArrived = Sound(sound.transform, "ChatTeamMsg", 0.5f);
		sound.chatGlobalMsgArrived = Sound(sound.transform, "ChatGlobalMsg", 0.5f);
		sound.chatPrivateMsgArrived = Sound(sound.transform, "ChatPrivateMsg", 0.5f);
		sound.chatSystemMsgArrived = Sound(sound.transform, "ChatSystemMsg", 0.5f);
		sound.resources = new AudioSource[] { Sound(sound.transform, "Under_Attack", 2f) };
		sound.ingameBonuses = new AudioSource[] { Sound(sound.transform, "Bonus_BulletTime", 1f) };

		GameObject musicObject = new GameObject("MusicManager");
		musicObject.AddComponent<DontDestroyMe>();
		MusicManager music = musicObject.AddComponent<MusicManager>();
		// The tutorial's tracks: 3 Newbie, 6 Amateur, 3 more and 9 Pro steps (GetCurrentSoundTrackID).
		music.soundTracks = new AudioSource[21];
		// This array is sized like soundTracks so each track index has a tempo. Every track is set
		// to 120.
		music.beatsPerMinutePerTrack = new int[21];
		for (int i = 0; i < music.soundTracks.Length; i++)
		{
			music.soundTracks[i] = Sound(musicObject.transform, "SoundTrack_" + i, 8f);
			music.soundTracks[i].loop = true;
			music.beatsPerMinutePerTrack[i] = 120;
		}
		// The menu's music: track 0 loops from the start.
		music.soundTracks[0].playOnAwake = true;
		music.soundTrackTransitions = new AudioSource[] { Sound(musicObject.transform, "Transition_0", 2f), Sound(musicObject.transform, "Transition_1", 2f) };

		GameObject config = new GameObject("GUIMainConfig");
		config.AddComponent<NetworkView>();
		GUIMainConfig mainConfig = config.AddComponent<GUIMainConfig>();
		mainConfig.mySkin = skin;
		mainConfig.cycleSpawnSound = Sound(null, "CycleSpawnSound", 1f);
		// Reading CyclePrefabs builds all twelve cycle prefabs on first access. Later reads return
		// the same cached array.
		mainConfig.playerPrefabs = LevelScenes.CyclePrefabs;
		mainConfig.playerPrefabsSpecial = LevelScenes.SpecialCyclePrefabs;
		mainConfig.soundFadeOut = Sound(config.transform, "BoxFadeSound", 0.5f);
		mainConfig.soundBump = Sound(config.transform, "BoxBumpSound", 0.25f);
		mainConfig.soundRotateLeft = Sound(config.transform, "BoxRotateSound", 0.5f);

		// The menu's camera flashes when another cycle is chosen.
		GameObject menuCamera = new GameObject("MainCamera");
		menuCamera.AddComponent<Camera>();
		ExplosionCamera flash = menuCamera.AddComponent<ExplosionCamera>();
		flash.ownExplosionColor = new Color(1f, 1f, 1f, 1f);
		flash.ownMaxGlowIntensity = 1.5f;
		flash.ownMaxBlurSpread = 2f;
		flash.ownMaxMotionBlurAmount = 0.8f;
		flash.ownExplosionDamping = 2f;
		flash.ownExplosionGlowTintDamping = 2f;
		flash.switchOffThreshold = 0.05f;

		// These previews exist in the scene itself. The asset built a few lines below is a
		// separate copy for GUIMainConfig to recreate them later.
		GameObject previews = new GameObject("CyclePreviews");
		foreach (string model in PreviewModels)
			PreviewModel(previews.transform, model);
		mainConfig.cyclePreviewsPrefab = EngineHost.BuildAsset(CyclePreviewsPrefab).transform;

		GUIChatManager chat = new GameObject("GUIChatManager").AddComponent<GUIChatManager>();
		chat.GUIMainConfiguration = config.transform;
		chat.skin = skin;
		// Places the chat window at x 10, y 520, sized 400 by 200.
		chat.windowRect = new Rect(10, 520, 400, 200);
		mainConfig.GUIChatManager = chat;

		GameObject performance = new GameObject("GUIPerformance");
		performance.AddComponent<NetworkView>();
		performance.AddComponent<GUIPerformance>().skin = skin;
		// WebServerBase is read here, when the scene is built. Program.Main applies --webport
		// before it calls LoadScene, so the chosen port reaches WebAccess.
		performance.AddComponent<WebAccess>().serverBase = WebServerBase;

		GUISystemMessages systemMessages = new GameObject("GUISystemMessages").AddComponent<GUISystemMessages>();
		systemMessages.screenEffectTexture = Texture("ScreenEffect");
		systemMessages.hudIcons = new Texture2D[] { Texture("ExtraInfo") };

		// The menu scene gets the same power-up HUD that each level scene adds.
		PowerUpScenes.Hud();

		TutorialScenes.Configure(new GameObject("TutorialStateManager").AddComponent<TutorialStateManager>());
	}

	/// <summary>
	/// The game group that GameManager creates for a session, with its levels.
	/// </summary>
	public static GameObject GameGroupPrefab()
	{
		GameObject group = new GameObject("GameGroup");
		group.AddComponent<NetworkView>();
		GameGroupData data = group.AddComponent<GameGroupData>();
		data.networkAccess = group.AddComponent<JCsNetwork>();
		data.timeManager = group.AddComponent<TimeManager>();
		data.levels = new LevelData[] {
			new LevelData(0, "Level_01", "Level 01", "Level 01: The Square", "The first level - just a simple square.", true),
			new LevelData(1, "Level_02", "Level 02", "Level 02: The Cross", "Four squares joined at the centre.", true)
		};
		data.tutorialLevels = new LevelData[] {
			new LevelData(0, "Tutorial_01", "Tutorial 01", "Tutorial 01: Newbie", "Driving, turning and walls.", true),
			new LevelData(1, "Tutorial_02", "Tutorial 02", "Tutorial 02: Amateur", "The cameras.", true),
			new LevelData(2, "Tutorial_03", "Tutorial 03", "Tutorial 03: Pro", "The power-ups.", true)
		};
		// A new group starts on its first level, Level_01.
		data.currentLevel = data.levels[0];
		return group;
	}

	/// <summary>
	/// The menu's preview models; GUIMainConfig recreates them from this after a level change.
	/// </summary>
	public static GameObject CyclePreviewsPrefab()
	{
		GameObject previews = new GameObject("CyclePreviews");
		foreach (string model in PreviewModels)
			PreviewModel(previews.transform, model);
		return previews;
	}

	private static void PreviewModel(Transform parent, string name)
	{
		GameObject model = new GameObject(name);
		model.transform.parent = parent;
		Renderer renderer = model.AddComponent<MeshRenderer>();
		// The model's only renderer is the one PlayerMaterialColor colors.
		model.AddComponent<PlayerMaterialColor>().coloredRenderers = new Renderer[] { renderer };
	}

	/// <summary>
	/// Holds a clip under a child object named like the clip. Passing a null parent leaves the
	/// holder at the scene root.
	/// </summary>
	public static AudioSource Sound(Transform parent, string name, float length)
	{
		GameObject holder = new GameObject(name);
		holder.transform.parent = parent;
		AudioSource source = holder.AddComponent<AudioSource>();
		source.clip = new AudioClip(name, length);
		return source;
	}

	public static Texture2D Texture(string name)
	{
		// Every texture is a blank 64 by 64 image. Only its name tells one from another.
		Texture2D texture = new Texture2D(64, 64);
		texture.name = name;
		return texture;
	}

	/// <summary>
	/// A blank skin with the custom styles the GUI looks up by name.
	/// </summary>
	public static GUISkin Skin()
	{
		// The styles carry nothing but their names from SkinStyles, enough for lookups by name to
		// succeed.
		GUISkin skin = new GUISkin();
		skin.customStyles = new GUIStyle[SkinStyles.Length];
		for (int i = 0; i < SkinStyles.Length; i++)
		{
			skin.customStyles[i] = new GUIStyle();
			skin.customStyles[i].name = SkinStyles[i];
		}
		return skin;
	}
}
