/*
 * Draws the game's start-menu and configuration GUI in Unity and saves player choices through
 * GamePreferences. Awake sets a singleton that survives level loads. Start loads preferences once
 * per process and runs a timed coroutine that turns the client into a low-quality AI test client
 * and requests the host list. Update keeps the cycle preview models in the startup level in step
 * with the chosen vehicle and wall colour. OnGUI draws either an evaluation panel or the configure
 * and play buttons, plus a configuration box whose page comes from currentConfigType and
 * selectedGameType. Fields such as updatePlayerData, isValid and blink carry state between frames
 * and between the draw methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * This class supports configuration on the start menu and can draw the start menu screen.
 * 
 * Files:
 * @file GUIMainConfig.cs
 * This file!
 */[RequireComponent(typeof(NetworkView))]
public class GUIMainConfig : AnimEffectBox
{
	/// <summary>
	/// One static logger shared by every instance; Awake logs through it before it knows whether
	/// this instance is a duplicate that will be destroyed.
	/// </summary>
	private static JCsLogger log = new JCsLogger(typeof(GUIMainConfig));

    /// <summary>
    /// OnGUI assigns this to GUI.skin on every call; if it is unassigned, OnGUI logs an error and
    /// returns before drawing anything, including chat.
    /// </summary>
    public GUISkin mySkin;
    /// <summary>
    /// Written to GUI.depth at the start of each OnGUI, which sets the draw order against other
    /// OnGUI scripts.
    /// </summary>
    public int myDepth;

    /// <summary>
    /// Played in DrawSelectCycle when the vehicle changes; if the reference is null it is looked up
    /// once with FindObjectOfType and then kept.
    /// </summary>
    public ExplosionCamera cycleSwitchCamEffect;
    /// <summary>
    /// Passed to SoundManager.PlayEffect on a vehicle switch; if it becomes null, DrawSelectCycle
    /// finds it again through cycleSpawnSoundName.
    /// </summary>
    public AudioSource cycleSpawnSound;
    /// <summary>
    /// Filled in Start from the assigned AudioSource's object name, except on a standalone server,
    /// so the sound can later be found again with GameObject.Find.
    /// </summary>
    private string cycleSpawnSoundName;

    /// <summary>
    /// Colour blend rate per second for the preview models: each frame Update moves the colour
    /// deltaTime * 0.3 of the remaining way, e.g. 0.006 at 50 frames per second.
    /// </summary>
    public float cycleColorDamping = 0.3f;
    /// <summary>
    /// The live preview root in the startup level; Update recreates it from cyclePreviewsPrefab
    /// whenever this reference reads as null.
    /// </summary>
    public GameObject cyclePreviews = null;
    public Transform cyclePreviewsPrefab;
    /// <summary>
    /// Pose of the preview root, copied each frame while it exists, so that a recreated instance
    /// spawns where the old one stood.
    /// </summary>
    private Vector3 cyclePreviewsPos;
    private Quaternion cyclePreviewsRot;

    /// <summary>
    /// Indexed by (int)CurrentVehicleType in Update and DrawSelectCycle, so entry i must be the
    /// model for vehicle type i; the PlayerModels getter can rebuild it from the scene.
    /// </summary>
    public PlayerMaterialColor[] playerModels;
    /// <summary>
    /// Models for negative vehicle type values: type -1 maps to entry 0, -2 to entry 1, via the -1
    /// - i test in Update.
    /// </summary>
    public PlayerMaterialColor[] playerModelsSpecial;
    public Transform[] playerPrefabs;
    public Transform[] playerPrefabsSpecial;
    public Transform[] PlayerPrefabs { get { return playerPrefabs; } }
    public Transform[] PlayerPrefabsSpecial { get { return playerPrefabsSpecial; } }
    /// <summary>
    /// When set, the HUD is meant to be hidden; OnGUI sets it on a standalone server while the
    /// configuration screen is open and clears it when the screen closes.
    /// </summary>
    public bool disableHUD;
    public bool DisableHUD { get { return disableHUD; } set { disableHUD = value; } }

    public bool hasDebugMode;

    public GUIChatManager GUIChatManager;

    /// <summary>
    /// Chooses which game-type page DrawGameConfiguration shows and what the Play button starts;
    /// LoadPreferences restores it and StoreSelectedGameType saves it as its int value.
    /// </summary>
    public GameType selectedGameType = GameType.Tutorial;

    /// <summary>
    /// DoBlink keeps blink true for blinkIntervalUp seconds, then false for blinkIntervalDown, so
    /// with the defaults a flashing control is on for 2 s out of each 2.5 s.
    /// </summary>
    public float blinkIntervalUp = 2f;
    public float blinkIntervalDown = .5f;

    /// <summary>
    /// When true, both progress displays draw the progress field rather than the real stream
    /// progress; the bars draw progress * 10 on a 0 to 10 scale.
    /// </summary>
    public bool showProgress;
    public float progress = 5;

    /// <summary>
    /// Static so it outlives destroyed duplicates and scene reloads; it limits LoadPreferences to
    /// one call from Start per process.
    /// </summary>
    private static bool hasLoadedPreferences = false;
    /// <summary>
    /// Pool for PickRandomDefaultName and PullName; both index it directly, so an empty array makes
    /// them throw IndexOutOfRangeException.
    /// </summary>
    public string[] defaultNames = new string[] { "Kevin", "TraceOn", "BadProgram", "TraceOff", "Unity", "Cheetah3d", "Nova", "David", "Bash", "Tux", "Notepad", "Dillinger", "Flynn" };
    /// <summary>
    /// Cursor for PullName; -1 means no name has been pulled yet, so the first pull starts at a
    /// random index.
    /// </summary>
    public int namePointer = -1;

    /// <summary>
    /// Shown as clickable swatches in DrawIndividualization; PickRandomDefaultColor draws from it
    /// when no WallColor preference exists.
    /// </summary>
    public Color[] defaultColors = new Color[] { 
        new Color(1,1,0,1),
        new Color(1,0,1,1),
        new Color(0,1,1,1),
        new Color(1,0,0,1),
        new Color(0.5f,1f,1f,1f)
    };

	/// <summary>
	/// Pixel distance from the screen edges used to right-align the title, buttons, hints and
	/// download bar.
	/// </summary>
	public float sideMargin = 20;
	public float buttonWidth = 100;
	/// <summary>
	/// Width of the "+" and "-" team buttons; DrawTeamConfiguration also subtracts four of them
	/// when it sizes the team name columns.
	/// </summary>
	public float addTeamButtonWidth = 20;
	public float buttonHeight = 20;
	public float sidePadding = 20;
	/// <summary>
	/// Upper limit on the team name column width computed in DrawTeamConfiguration.
	/// </summary>
	public float maxTeamNameWidth = 150;

    /// <summary>
    /// Switches OnGUI between the compact button view and the configuration box; the Configure
    /// button toggles it and LoginLoadTester turns it on.
    /// </summary>
    public bool isConfigurationScreen = false;
    /// <summary>
    /// Recomputed on every OnGUI before anything reads it; DrawConfigurationScreen reads
    /// XPosButtons to line the configuration box up left of the buttons on wide screens.
    /// </summary>
    private float xPosButtons;
    public float XPosButtons { get { return xPosButtons; } }

    /// <summary>
    /// Vertical start of the button column; it grows with screen height in OnGUI and also becomes
    /// the top of the configuration box.
    /// </summary>
    private float yPosButtons;
    public float YPosButtons { get { return yPosButtons; } }

    /// <summary>
    /// Box width rules in DrawConfigurationScreen: 1024 px wide gives 630 (not below 799, not above
    /// 1300) and stays left aligned at sideMargin; 1280 gives 630 placed left of the buttons (above
    /// 1030); 1400 gives 800.
    /// </summary>
    public float smallConfigBoxWidth = 480;
    public float smallToMediumThreshold = 799;
    public float mediumConfigBoxWidth = 630;
    public float leftToRightAlignThreshold = 1030;
    public float mediumToLargeThreshold = 1300;
    public float largeConfigBoxWidth = 800;
    /// <summary>
    /// Height of the evaluation panel drawn for web-player users at or below RegisteredUser; the
    /// buttons below it are shifted down by this height plus 20.
    /// </summary>
    public float evalBoxHeight = 100;
    public float evalBoxHeightChange = 120;
    public float evalBoxHeightDisplay = 80;
    /// <summary>
    /// Current configuration box width, written by DrawConfigurationScreen and read by the level
    /// list, session table and stats tables to decide which columns fit.
    /// </summary>
    private float configurationBoxWidth = 480;
    /// <summary>
    /// A single scroll offset shared by the level list, session list and both stats tables, so
    /// switching between them keeps the last offset.
    /// </summary>
    private Vector2 scrollPositionStats = Vector2.zero;

    /// <summary>
    /// Login name and secret data loaded in LoadPreferences and passed to
    /// NetworkManager.GetHostList; StoreCredentials writes the secret part encrypted under
    /// "UserData".
    /// </summary>
    private String userName = "";
    private String userDataTM = "";
    private bool storeLoginData;
    /// <summary>
    /// DebugView has no branch in DrawConfigurationScreen's switch, so choosing it hides the name
    /// editor and shows an empty box.
    /// </summary>
    public enum ConfigurationType { Game, Level, Cycle, System, DebugView }
    /// <summary>
    /// The int values 0 to 3 match the cases in LoadPreferences, which leaves the type unchanged
    /// for any other stored value such as TestPlay's 4.
    /// </summary>
    public enum GameType { Tutorial, Practice, SinglePlayer, Multiplayer, TestPlay }
    private ConfigurationType currentConfigType;
    /// <summary>
    /// Declaration order matters: DrawConfigurationMultiPlayer fades left when moving to a later
    /// view and right when moving to an earlier one.
    /// </summary>
    private enum MultiplayerView { GameGroups, Teams, TeamStats, PlayerStats }
    private MultiplayerView currentView = MultiplayerView.Teams;

    /// <summary>
    /// Set by AuthenticationFailed, cleared when StartTestClient retries, and shown under the
    /// test-client button while it is not null.
    /// </summary>
    private string authenticationErrorMsg = null;
    /// <summary>
    /// Makes the "server not found" and "select server" notices fire once; ShowHostList resets it
    /// while polling is still running.
    /// </summary>
    private bool serverNotFoundShown = false;
	/// <summary>
	/// Set to true by OnGUI just before DrawConfigurationScreen each frame; the draw methods may
	/// clear it (colour too dark, no team yet), which hides the Play button.
	/// </summary>
	private bool isValid;
    /// <summary>
    /// True while the player edits name and colour: it hides the configuration pages,
    /// Quit/Disconnect and Play, and shows Store/Cancel; UpdatePlayerDataSucceeded clears it.
    /// </summary>
    private bool updatePlayerData;
    /// <summary>
    /// Makes DrawIndividualization show the name-in-use error; a new Store or Cancel clears it
    /// before the next request is sent.
    /// </summary>
    private bool updatePlayerDataFailed;

    /// <summary>
    /// Toggled by DoBlink; the Play and Configure buttons switch to the "buttonPlayNow" style and
    /// status lines show only while it is true.
    /// </summary>
    private bool blink;
    /// <summary>
    /// Each hint in ShowHints stays on screen until its key is pressed once, after which these
    /// flags keep it hidden for the rest of the session.
    /// </summary>
    private bool hasUsedCtrlKey;
    private bool hasUsedEnterKey;
    /// <summary>
    /// Set after the Ctrl+X wipe in ShowFooter; every Store method then skips writing, so the
    /// cleared preferences stay empty for this session.
    /// </summary>
    private bool deletedPreferences;
    /// <summary>
    /// Set one frame after Ctrl+S in DrawSelectCycle; it adds the toggle for the extra vehicle type
    /// that maps to playerModelsSpecial.
    /// </summary>
    private bool isScottsCycleAvailable;

    private float randomValue = 100f;

    /// <summary>
    /// Cached styles and layout widths; textWidth and progressWidth are computed on the first
    /// DrawSelectLevel call and then kept.
    /// </summary>
    private GUIStyle centerAlignedLabel = null;
    private GUIStyle rightAlignedLabel = null;
    private GUILayoutOption textWidth = null;
    private GUILayoutOption progressWidth = null;

    /// <summary>
    /// Reading PlayerModels first may rebuild both arrays from the scene, so playerModelsSpecial is
    /// already filled when the second loop reads it.
    /// </summary>
    public void ActivateCycles()
    {
        if (PlayerModels != null)
        {
            foreach (PlayerMaterialColor model in PlayerModels)
            {
                model.gameObject.active = true;
            }
        }
        if (playerModelsSpecial != null)
        {
            foreach (PlayerMaterialColor model in playerModelsSpecial)
            {
                model.gameObject.active = true;
            }
        }

    }

    /// <summary>
    /// Returns the regular preview models, first rebuilding them from named scene objects when the
    /// array is missing, shorter than 3, or its first entry is null or destroyed.
    /// </summary>
    public PlayerMaterialColor[] PlayerModels
    {
        get
        {
            // A destroyed Unity object compares equal to null, so this also catches a first model
            // whose scene object was unloaded.
            if (playerModels == null || (playerModels.Length > 0 && playerModels[0] == null) || (playerModels.Length > 0 && playerModels[0] == null) || playerModels.Length < 3 ||
                (playerModels[0] != null && playerModels[0].gameObject == null) || (playerModels[0] != null && playerModels[0].gameObject == null))
            {
                GameObject simpleCycle02 = GameObject.Find("SimpleCycle_02");
                GameObject simpleCycle03 = GameObject.Find("SimpleCycle_03");
                GameObject simpleCycle01 = GameObject.Find("SimpleCycle_01");
                GameObject tracer04Airborne = GameObject.Find("Tracer_04_Airborne");
                GameObject simpleCycleScott = GameObject.Find("SimpleCycle_Scott");
                // Only the presence of SimpleCycle_01 decides whether to rebuild; when it is
                // missing, the old array is returned unchanged, which may be null.
                if (simpleCycle01 != null)
                {
                    PlayerMaterialColor model0 = (PlayerMaterialColor)simpleCycle02.GetComponent(typeof(PlayerMaterialColor));
                    PlayerMaterialColor model1 = (PlayerMaterialColor)simpleCycle03.GetComponent(typeof(PlayerMaterialColor));
                    PlayerMaterialColor model2 = (PlayerMaterialColor)simpleCycle01.GetComponent(typeof(PlayerMaterialColor));
                    PlayerMaterialColor model3 = (PlayerMaterialColor)tracer04Airborne.GetComponent(typeof(PlayerMaterialColor));
                    PlayerMaterialColor model4 = (PlayerMaterialColor)simpleCycleScott.GetComponent(typeof(PlayerMaterialColor));
                    // Entries 0 to 2 are the simple cycles in the order 02, 03, 01, and entries 3
                    // to 11 all reuse the airborne model, giving 12 slots indexed by vehicle type.
                    playerModels = new PlayerMaterialColor[] { model0, model1, model2, model3, model3, model3, model3, model3, model3, model3, model3, model3 };
                    playerModelsSpecial = new PlayerMaterialColor[] { model4 };
                }
            }

            return playerModels;
        }
    }

    /// <summary>
    /// The int overload of Random.Range excludes its upper bound, so the index falls in 0 to
    /// Length-1.
    /// </summary>
    public string PickRandomDefaultName()
    {
        return defaultNames[UnityEngine.Random.Range(0, defaultNames.Length)];
    }
    /// <summary>
    /// Hands out names in a circle from a random starting point: with 13 names and a start of 11,
    /// the calls return names 11, 12, 0, 1 and so on.
    /// </summary>
    public string PullName()
    {
        if (namePointer < 0)
        {
            namePointer = UnityEngine.Random.Range(0, defaultNames.Length);
        }
        string result = defaultNames[namePointer++];
        // Wraps the cursor right after the increment, so it always stays a valid index for the
        // next call.
        if (namePointer >= defaultNames.Length)
        {
            namePointer = 0;
        }
        return result;
    }
    public Color PickRandomDefaultColor()
    {
        return defaultColors[UnityEngine.Random.Range(0, defaultColors.Length)];
    }
    /// <summary>
    /// Closes the name/colour editor and clears the error after a successful update.
    /// </summary>
    public void UpdatePlayerDataSucceeded()
    {
        updatePlayerData = false;
        updatePlayerDataFailed = false;
    }
    /// <summary>
    /// Keeps the editor open and turns on the name-in-use error, then plays RotateFadeLeft on the
    /// shared effect box as feedback.
    /// </summary>
    public void UpdatePlayerDataFailed()
    {
        updatePlayerDataFailed = true;
        AEBInstance.StartAnimation(AnimType.RotateFadeLeft);
    }

    /// <summary>
    /// Built lazily because GUI.skin can only be used from OnGUI; the copy is taken from the skin
    /// active at first use, which is normally mySkin.
    /// </summary>
    private GUIStyle CenterAlignedLabel
    {
        get
        {
            if (centerAlignedLabel == null)
            {
                centerAlignedLabel = new GUIStyle(GUI.skin.label);
                centerAlignedLabel.alignment = TextAnchor.UpperCenter;
            }
            return centerAlignedLabel;
        }
    }
    private GUIStyle RightAlignedLabel
    {
        get
        {
            if (rightAlignedLabel == null)
            {
                rightAlignedLabel = new GUIStyle(GUI.skin.label);
                rightAlignedLabel.alignment = TextAnchor.UpperRight;
            }
            return rightAlignedLabel;
        }
    }

	// Singleton Pattern
	#region Singleton
	private static GUIMainConfig instance = null;
	/// <summary>
	/// The surviving instance; it is null until the first Awake runs.
	/// </summary>
	public static GUIMainConfig Instance { get { return instance; } }
	#endregion

	/// <summary>
	/// Keeps one instance across scenes: a later copy destroys its whole GameObject and returns
	/// before it can overwrite instance or AEBInstance.
	/// </summary>
	void Awake ()
    {
		log.DebugFormat("{0}.Awake()", this.gameObject.name);

        // Singleton Pattern
        if (instance != null && instance != this) 
        {
			Destroy(this.gameObject);
			return;
		}
		instance = this;
        // AEBInstance is the shared effect box of the base class; every StartAnimation call in
        // this class goes through it.
        AEBInstance = this;

		// Keeps this object alive across level loads, which is why OnLevelWasLoaded and Update
		// check the current level name themselves.
		DontDestroyOnLoad(this.gameObject);

		log.DebugFormat("{0}.Awake() finished", this.gameObject.name);
	} 

	// Use this for initialization
	void Start () 
    {
        // A standalone server skips the sound name and the blink coroutine, so blink stays false
        // there and blinking controls stay still.
        if (!NetworkManager.Instance.IsStandaloneServer)
        {
            cycleSpawnSoundName = cycleSpawnSound.name;
            StartCoroutine(DoBlink());
        }

		// Puts this object's RPCs in the current lobby group.
		networkView.group = NetworkManager.Instance.CurrentLobbyGroup;

		// Preferences load only for non-server clients, only once per process, and only when
		// GameManager allows preferences.
		if (!NetworkManager.Instance.IsStandaloneServer && !hasLoadedPreferences && GameManager.Instance.UsePreferences)
        {
			LoadPreferences();
		}

        if (!NetworkManager.Instance.IsStandaloneServer)
        {
            StartCoroutine(LoginLoadTester());
        }
	}

    /// <summary>
    /// Timed start-up sequence: after 0.5 s it opens the multiplayer configuration; 1 s later it
    /// sets a 640x480 window, the lowest quality and all effects off, with vehicle V08; 1 s after
    /// that it starts the test client.
    /// </summary>
    public IEnumerator LoginLoadTester()
    {
        yield return new WaitForSeconds(0.5f);
        selectedGameType = GameType.Multiplayer;
        isConfigurationScreen = true;
        AEBInstance.StartAnimation(AnimType.FadeIn);

        yield return new WaitForSeconds(1f);
        Screen.SetResolution(640, 480, false);
        QualityManager.Instance.DisableAllImageEffects = true;
        QualityManager.Instance.DisableAutoAdaption = true;
        QualityManager.Instance.DisableExplosionEffects = true;
        QualityManager.Instance.DisableSelfExplosionEffects = true;
        QualitySettings.currentLevel = QualityLevel.Fastest;
        GameManager.Instance.PlayerSelfData.CurrentVehicleType = PlayerData.VehicleType.TRaceONCycleV08;

        yield return new WaitForSeconds(1f);
        StartTestClient();
    }
	
    /// <summary>
    /// Does nothing while a host list request is already running; otherwise it makes the local
    /// player an AI, clears the last login error, starts the host list request with the stored
    /// credentials and fades the box out.
    /// </summary>
    public void StartTestClient()
    {
        if (!NetworkManager.Instance.IsRequestingHostList)
        {
            SetPlayerAI();
            GUISystemMessages.Instance.ShowGameMessage("Trying to login to game server as Test client");
            authenticationErrorMsg = null;
            StartCoroutine(NetworkManager.Instance.GetHostList(userName, userDataTM));
            AEBInstance.StartAnimation(AnimType.FadeOut);
        }
    }

    public void OnLevelWasLoaded(int level)
    {
        // Fades the effect box back in only when the startup level has just loaded and the box is
        // off or hidden; the null checks cover loads before the managers exist.
        if (Application.loadedLevelName != null && GameManager.Instance != null && AnimEffectBox.AEBInstance != null && Application.loadedLevelName.Equals(GameManager.Instance.StartupLevel) && AnimEffectBox.AEBInstance.IsOffOrInvisible) {
            AEBInstance.StartAnimation(AnimType.FadeIn);
        }
    }

    public void Update()
    {
        randomValue = UnityEngine.Random.Range(10f, 20f);
        
		// Previews are shown only in the startup level; any other level hides them through the
		// else branch.
		if (Application.loadedLevelName.Equals(GameManager.Instance.StartupLevel))
        {
            // A destroyed preview root reads as null, so a scene object named CyclePreviews is
            // destroyed and a fresh prefab instance is placed at the last recorded pose.
            if (cyclePreviews == null)
            {
                Destroy(GameObject.Find("CyclePreviews").gameObject);
                cyclePreviews = ((Transform)Instantiate(
                    cyclePreviewsPrefab, cyclePreviewsPos, cyclePreviewsRot
                )).gameObject;
                cyclePreviews.name = "CyclePreviews";
            }
            else
            {
                // Records the pose every frame so that a later recreation does not jump.
                cyclePreviewsPos = cyclePreviews.transform.position;
                cyclePreviewsRot = cyclePreviews.transform.rotation;
            }

            cyclePreviews.SetActiveRecursively(true);

            PlayerData playerData = GameManager.Instance.PlayerSelfData;
            // Non-negative values select a regular model by index; negative values select a
            // special model, e.g. -1 selects playerModelsSpecial[0].
            int cycleType = (int)playerData.CurrentVehicleType;

		            // adapt colors
            for (int i = 0; i < PlayerModels.Length; i++)
            {
                // Only the selected model is shown and its colour eased toward the wall colour;
                // all others are switched off each frame.
                if (cycleType >= 0 && cycleType == i)
                {
                    // Lerp with a small factor moves the current colour a fraction of the way each
                    // frame, so a colour change fades in over several seconds rather than
                    // snapping.
                    Color lerpedColor = Color.Lerp(PlayerModels[i].PlayerColor, playerData.WallColor, Time.deltaTime * cycleColorDamping);
                    PlayerModels[i].SetPlayerColor(lerpedColor);

                    PlayerModels[i].gameObject.SetActiveRecursively(true);
                }
                else
                {
                    PlayerModels[i].gameObject.SetActiveRecursively(false);
                }
            }
            for (int i = 0; i < playerModelsSpecial.Length; i++)
            {
                // The cycleType < 0 test keeps types 0 and up away from the special list, since -1
                // - i is always negative.
                if (cycleType < 0 && cycleType == -1 - i)
                {
                    Color lerpedColor = Color.Lerp(playerModelsSpecial[i].PlayerColor, playerData.WallColor, Time.deltaTime * cycleColorDamping);
                    playerModelsSpecial[i].SetPlayerColor(lerpedColor);

                    playerModelsSpecial[i].gameObject.SetActiveRecursively(true);
                }
                else
                {
                    playerModelsSpecial[i].gameObject.SetActiveRecursively(false);
                }
            }
        }
        else if (cyclePreviews != null)
        {
            // Outside the startup level the preview stays in place but is switched off, ready to
            // be shown again when the level returns.
            cyclePreviews.SetActiveRecursively(false);
        }
    }

    public IEnumerator DoBlink()
    {
        // Runs for the life of the coroutine; it is started only in Start on non-server clients.
        while (true)
        {
            blink = true;
            yield return new WaitForSeconds(blinkIntervalUp);
            blink = false;
            yield return new WaitForSeconds(blinkIntervalDown);
        }
    }

    public void LoadPreferences()
    {
        GamePreferences prefs = GamePreferences.Instance;
        PlayerData playerData = GameManager.Instance.PlayerSelfData;

        // Each value falls back when the key is missing: a random default colour, an empty user
        // name, and the current UniqueID for PlayerID.
        playerData.WallColor = prefs.GetColor("WallColor", PickRandomDefaultColor());
        userName = prefs.GetString("UserName", "");
        playerData.UniqueID = prefs.GetInt("PlayerID", playerData.UniqueID);
        try {
            // Broken stored data must not stop start-up, so a decrypt exception falls back to
            // empty credentials.
            userDataTM = JCsUnityUtils.Decrypt(prefs.GetString("UserData", ""));
        } catch (Exception ex) {
            log.Debug("Exception with broken UserData, simply using empty UserData instead", ex);
            userDataTM = "";
        }

        // Maps the stored int back to a game type; SinglePlayer also sets difficulty 10, as the
        // single-player buttons do.
        int gameTypeInt = prefs.GetInt("SelectedGameType", 0);
		switch (gameTypeInt) {
            case 0: this.selectedGameType = GameType.Tutorial; break;
            case 1: this.selectedGameType = GameType.Practice; break;
            case 2: this.selectedGameType = GameType.SinglePlayer; GameManager.Instance.DifficultyLevel = 10; break;
            case 3: this.selectedGameType = GameType.Multiplayer; break;
        }

		// Starts the web session check through WebAccess once the preferences are in place.
		StartCoroutine(WebAccess.Instance.CheckWebSession());

		hasLoadedPreferences = true;
		log.Debug("Loaded game preferences");
    }

    /// <summary>
    /// Marks the local player's security level as Illegal.
    /// </summary>
    public void LockTheGame()
    {
        GameManager.Instance.PlayerSelfData.SecurityLevel = NetworkManager.SecurityLevel.Illegal;
    }

    /// <summary>
    /// Every Store method writes only on clients and only while the preferences have not been wiped
    /// this session.
    /// </summary>
    public void StorePlayerID()
    {
        if (!deletedPreferences && !NetworkManager.Instance.IsStandaloneServer) {
			
			GamePreferences prefs = GamePreferences.Instance;
            prefs.SetInt("PlayerID", GameManager.Instance.PlayerSelfData.UniqueID);
			log.Debug("Stored player name");
		}
    }
    private void StorePlayerName()
    {
        if (!deletedPreferences && !NetworkManager.Instance.IsStandaloneServer) {
			
			GamePreferences prefs = GamePreferences.Instance;
			prefs.SetString("PlayerName", GameManager.Instance.PlayerSelfData.PlayerName);
			log.Debug("Stored player name");
		}		
	}
	private void StoreWallColor()
    {
        if (!deletedPreferences && !NetworkManager.Instance.IsStandaloneServer) {
			
			GamePreferences prefs = GamePreferences.Instance;
			prefs.SetColor("WallColor", GameManager.Instance.PlayerSelfData.WallColor);
			log.Debug("Stored trace-wall color");
		}		
	}
	private void StoreSelectedGameType()
    {
        if (!deletedPreferences && !NetworkManager.Instance.IsStandaloneServer) {
			
			GamePreferences prefs = GamePreferences.Instance;
            prefs.SetInt("SelectedGameType", (int)selectedGameType);
		}		
	}
	private void StoreCredentials()
    {
        if (!deletedPreferences && !NetworkManager.Instance.IsStandaloneServer) {
			
			GamePreferences prefs = GamePreferences.Instance;
			prefs.SetString("UserName", userName);
            // Stored encrypted; LoadPreferences decrypts it and treats any failure as empty data.
            prefs.SetString("UserData", JCsUnityUtils.Encrypt(userDataTM));
		}
	}

	/// <summary>
	/// True only for a client that has not finished connecting; servers and offline play always
	/// count as having a game group.
	/// </summary>
	private bool HasNoGameGroup { get {
		return Network.isClient && !NetworkManager.Instance.HasConnected;
	} }

	/// <summary>
	/// Draws the whole menu each GUI event; each path that starts the profiler stopwatch also ends
	/// it before drawing footer, hints or chat.
	/// </summary>
	void OnGUI()
#region OnGUI
    {
		// A client that is still connecting gets a null group, unless it is a standalone server.
		GameGroupData currentGameGroup = (!HasNoGameGroup || NetworkManager.Instance.IsStandaloneServer) ?
			GameManager.Instance.CurrentGameGroup : null;
        // A null group resets HasConnected, so HasNoGameGroup stays true for a client until the
        // network layer sets HasConnected again.
        if (currentGameGroup == null)
        {
            NetworkManager.Instance.HasConnected = false;
        }

        GUI.depth = myDepth;
		if (mySkin) {
			GUI.skin = mySkin;
		} else {
			log.Error("StartMenuGUI: GUI Skin object missing!");
			return;
		}

		// While the local player's group is playing and the player is in a team, only the chat is
		// drawn.
		if (!HasNoGameGroup && !NetworkManager.Instance.IsStandaloneServer && currentGameGroup.IsPlaying && GameManager.Instance.PlayerSelfData.IsInTeam)
        {
            ShowChat();
            return;
        }

        // Started after the early returns, so it times only the menu drawing and is finished on
        // each later path.
        JCsProfilerMethod jcsPMOnGUIConfig = JCsProfiler.Instance.StartCallStopWatch("GUIMainConfig", this.gameObject.name, "OnGUI_noConfig");


        // Later checks override earlier ones: AI wins, then BetaTest and above, then
        // non-web-player builds get the plain title, then below RegisteredUser, then
        // RegisteredUser; e.g. a BetaTest web player gets the BETA-TESTCLIENT title.
        GUIContent label = new GUIContent(string.Format("Traces of Illumination {0}", NetworkManager.Instance.mpGameComment));

        if (GameManager.Instance.PlayerSelfData.SecurityLevel == NetworkManager.SecurityLevel.RegisteredUser)
        {
            label = new GUIContent(string.Format("Traces of Illumination {0} - Evaluation for Registered User", NetworkManager.Instance.mpGameComment));
        }
        if (GameManager.Instance.PlayerSelfData.SecurityLevel < NetworkManager.SecurityLevel.RegisteredUser)
        {
            label = new GUIContent(string.Format("Traces of Illumination {0} - EVALUATION", NetworkManager.Instance.mpGameComment));
        }
        if (Application.platform != RuntimePlatform.WindowsWebPlayer && Application.platform != RuntimePlatform.OSXWebPlayer)
        {
            label = new GUIContent(string.Format("Traces of Illumination {0}", NetworkManager.Instance.mpGameComment));
        }
        if (GameManager.Instance.PlayerSelfData.SecurityLevel >= NetworkManager.SecurityLevel.BetaTest)
        {
            label = new GUIContent(string.Format("Traces of Illumination {0} - BETA-TESTCLIENT", NetworkManager.Instance.mpGameComment));
        }
        if (GameManager.Instance.PlayerSelfData.IsPlayerAI)
        {
            label = new GUIContent("Computer Player - Testing!!!");
        }

        GUIStyle titleStyle = GUI.skin.FindStyle("mainmenutitle");
        Vector2 titleSize = titleStyle.CalcSize(label);

        // The title is right-aligned: its left edge sits sideMargin plus its own width away from
        // the right screen edge.
        float xPosPanel = Screen.width - (titleSize.x + sideMargin);
        float yPosPanel = sideMargin;
        float footerYPosPanel = yPosPanel + titleSize.y + titleStyle.margin.top + titleStyle.margin.bottom;

        // The button column starts sideMargin from the right edge and 10 px below the title block.
        xPosButtons = Screen.width - (buttonWidth + sideMargin);
        yPosButtons = footerYPosPanel + 10;
        // Steps add up: a 768 px tall screen gets 90 extra pixels (30 + 30 + 30); 1200 px gets 210
        // (adding 60 + 60).
        if (Screen.height > 500) {
            yPosButtons += 30;
        }
        if (Screen.height > 600) {
            yPosButtons += 30;
        }
        if (Screen.height >= 768) {
            yPosButtons += 30;
        }
        if (Screen.height >= 1024) {
            yPosButtons += 60;
        }
        if (Screen.height >= 1200) {
            yPosButtons += 60;
        }

        Rect areaRect = new Rect(xPosPanel, yPosPanel, titleSize.x, titleSize.y);
        GUI.Label(areaRect, label, titleStyle);

        // A second right-aligned label in the guititle font and the title colour sits just above
        // the title, its top at sideMargin minus its own height.
        GUIStyle contactStyle = new GUIStyle(GUI.skin.label);
        contactStyle.font = GUI.skin.FindStyle("guititle").font;
        contactStyle.normal.textColor = GUI.skin.FindStyle("mainmenutitle").normal.textColor;
        GUIContent contactContent = new GUIContent("Developer contact: dev@studio.example, Skype: studio.dev");
        Vector2 contactSize = contactStyle.CalcSize(contactContent);
        Rect contactRect = new Rect(Screen.width - (contactSize.x + sideMargin), yPosPanel - contactSize.y, contactSize.x, contactSize.y);
        GUI.Label(contactRect, contactContent, contactStyle);


        // The next button slot, one button height plus 5 px below the first.
        float backYPosButtons = yPosButtons + buttonHeight + 5;
        // Web-player users at or below RegisteredUser don't get this button here; the evaluation
        // branch draws its own one further down.
        if (GameManager.Instance.PlayerSelfData.SecurityLevel > NetworkManager.SecurityLevel.RegisteredUser || (Application.platform != RuntimePlatform.WindowsWebPlayer && Application.platform != RuntimePlatform.OSXWebPlayer)) {
            PaintFullScreenToggleButton(xPosButtons, backYPosButtons, buttonWidth, buttonHeight);
        }

        // Evaluation layout for web-player users at or below RegisteredUser; it draws everything
        // itself and returns, so the code after it is skipped.
        if (GameManager.Instance.PlayerSelfData.SecurityLevel <= NetworkManager.SecurityLevel.RegisteredUser)
        {
            if (Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
            {
				backYPosButtons += buttonHeight + 15;

                float newBoxHeight = evalBoxHeight;
                evalBoxHeight = Mathf.Lerp(evalBoxHeight, newBoxHeight, Time.deltaTime * 4f);
                // A 320 px panel aligned to the right margin, holding the configuration-type
                // toolbar.
                Rect evalBox = new Rect(Screen.width - (320 + sideMargin), backYPosButtons, 320, evalBoxHeight);
                // The matrix in force before the animated panel is restored afterwards, so
                // whatever transform the panel leaves behind does not reach the buttons drawn
                // next.
                Matrix4x4 savedMatrix = GUI.matrix;
                // The panel contents are drawn only when AnimateBoxEffects returns true; the
                // buttons below are drawn either way.
                if (AnimateBoxEffects(evalBox))
                {
			        GUI.BeginGroup(evalBox);	
                    evalBox = new Rect(0, 0, evalBox.width, evalBox.height);
					GUI.Box(evalBox, "");
					GUILayout.BeginArea(evalBox);
					GUILayout.BeginHorizontal();
					GUILayout.Space(sidePadding);
					GUILayout.BeginVertical();
					GUILayout.Space(sidePadding);

					titleStyle = new GUIStyle(GUI.skin.label);
					titleStyle.font = GUI.skin.FindStyle("guititle").font;
					titleStyle.normal.textColor = GUI.skin.FindStyle("mainmenutitle").normal.textColor;
					titleStyle.margin.bottom = GUI.skin.FindStyle("guititle").margin.bottom;
					GUILayout.Space(10);
					
					GUILayout.BeginHorizontal();
                    DrawConfigurationType();
					GUILayout.EndHorizontal();//ToolBar
					GUILayout.EndVertical();
					GUILayout.Space(20);
					GUILayout.EndHorizontal();
					GUILayout.EndArea();
                    GUI.EndGroup();
                }
                GUI.matrix = savedMatrix;
				float backMainButtonY = backYPosButtons;
				GUIStyle buttonStyle = GUI.skin.button;

                // Shown only to RegisteredUser and always disabled, above the panel at the panel's
                // top position minus one button height and 20 px.
                if (GameManager.Instance.PlayerSelfData.SecurityLevel == NetworkManager.SecurityLevel.RegisteredUser)
                {
                    Rect moreBtnRect = new Rect(xPosButtons - buttonWidth * 2 - 20, backMainButtonY - (buttonHeight + 20), buttonWidth * 3 + 20, buttonHeight);
                    GUIContent moreLabel = new GUIContent("Watch [M]ultiplayer Sessions (Spectator Mode)!",
                    "Once the beta-test is more advanced, you will be able to watch other players while playing - to get a feeling for what multiplayer TOI is like...\n\nNot implemented, yet...");

                    GUI.enabled = false;
                    if (GUI.Button(moreBtnRect, moreLabel, buttonStyle) || (JCsInputManager.InputCtrlKey && Input.GetKeyDown("m") && Event.current.type == EventType.KeyDown))
                    {
                    }
                    GUI.enabled = true;
                }

                // Moves the button cursor below the panel, whose height comes from evalBoxHeight.
                backYPosButtons += evalBoxHeight + 20;


	            // Single player is clickable only with a game group and a current level that has
	            // finished streaming; the keyboard shortcut also checks GUI.enabled, so Ctrl+P
	            // can't bypass a disabled button.
	            GUI.enabled = !HasNoGameGroup && Application.CanStreamedLevelBeLoaded(currentGameGroup.CurrentLevel.fileName);

                GUIContent singlePlayerLabel = new GUIContent("[P]lay Single Player TOI",
                "The evaluation version only lets you play in single-player mode. But hey - that's a lot of fun, too!\n\nLearn to match those AI-cycles and discover the first three levels of TOI!");
                if (blink)
                {
                    // While blink is true, the button uses the stronger "buttonPlayNow" style,
                    // giving a flashing effect.
                    buttonStyle = GUI.skin.FindStyle("buttonPlayNow"); // buttons look too darn weak in WebPlayer! :-/
                }

                Rect btnRectSinglePlayer = new Rect(xPosButtons - buttonWidth, backYPosButtons, buttonWidth * 2, buttonHeight * 2);
                // Sets difficulty and game type, then the first level as the current level before
                // StartGame, then starts the single-player session and registers the play session
                // on the web.
                if (GUI.Button(btnRectSinglePlayer, singlePlayerLabel, buttonStyle) || (GUI.enabled && JCsInputManager.InputCtrlKey && Input.GetKeyDown("p") && Event.current.type == EventType.KeyDown))
                {
                    GameManager.Instance.DifficultyLevel = 10;
                    this.selectedGameType = GameType.SinglePlayer;
                    currentGameGroup.CurrentLevel = currentGameGroup.Levels[0].MetaData;
                    currentGameGroup.StartGame(true);
                    SinglePlayerStateManager.Instance.StartSession();

                    WebAccess.Instance.RegisterPlaySession(this.selectedGameType);
                }

                GUI.enabled = true;


                // spacer duh space
                backYPosButtons += 2 * buttonHeight + 20;
                buttonStyle = GUI.skin.button;

                // tutorial part 1 ... we need that so much!!!
                GUIContent tutorialLabel = new GUIContent("Start Tutorial Part [1]",
                "This is the Newbie-Tutorial which teaches you how to control your vehicle, and what those walls you leave behind do!\n\nRecommended for all beginners!");
	            // Each tutorial button is enabled only once its own tutorial level can be loaded;
	            // Ctrl+1, 2 or 3 trigger the same action.
	            GUI.enabled = !HasNoGameGroup && Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[0].fileName);
                Rect btnRectTutorial = new Rect(xPosButtons - buttonWidth * 0.5f, backYPosButtons, buttonWidth * 1.5f, buttonHeight);
                if (GUI.Button(btnRectTutorial, tutorialLabel, buttonStyle) || (GUI.enabled && JCsInputManager.InputCtrlKey && Input.GetKeyDown("1") && Event.current.type == EventType.KeyDown)) {
				    this.selectedGameType = GameType.Tutorial;
				    // The tutorial part is chosen before StartTutorialLevel and StartSession are
				    // called.
				    TutorialStateManager.Instance.CurrentTutorialLevel = TutorialStateManager.TutorialLevel.Newbie;
					currentGameGroup.StartTutorialLevel();
				    TutorialStateManager.Instance.StartSession();
				}				
					
			    backYPosButtons += buttonHeight + 10;

                // tutorial part 2
                tutorialLabel = new GUIContent("Start Tutorial Part [2]",
                "Learn how to control the camera in the tutorial for TOI-Amateurs! This is recommended for everyone who starts playing Traces of Illumination - you'll have much more fun when you know and use this!");
	            GUI.enabled = !HasNoGameGroup && Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[1].fileName);
                btnRectTutorial = new Rect(xPosButtons - buttonWidth * 0.5f, backYPosButtons, buttonWidth * 1.5f, buttonHeight);
                if (GUI.Button(btnRectTutorial, tutorialLabel, buttonStyle) || (GUI.enabled && JCsInputManager.InputCtrlKey && Input.GetKeyDown("2") && Event.current.type == EventType.KeyDown)) {
				    this.selectedGameType = GameType.Tutorial;
				    TutorialStateManager.Instance.CurrentTutorialLevel = TutorialStateManager.TutorialLevel.Amateur;
					currentGameGroup.StartTutorialLevel();
				    TutorialStateManager.Instance.StartSession();
				}				
					
			    backYPosButtons += buttonHeight + 10;

                // tutorial part 3 challenge trace on pros!
                tutorialLabel = new GUIContent("Start Tutorial Part [3]",
                "This tutorial is a challenge for TOI-Pros who want to know everything there is to know about those funky TOI power-ups!\n\nDon't do this until you're ready for it!!!");
	            GUI.enabled = !HasNoGameGroup && Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[2].fileName);
                btnRectTutorial = new Rect(xPosButtons - buttonWidth * 0.5f, backYPosButtons, buttonWidth * 1.5f, buttonHeight);
                if (GUI.Button(btnRectTutorial, tutorialLabel, buttonStyle) || (GUI.enabled && JCsInputManager.InputCtrlKey && Input.GetKeyDown("3") && Event.current.type == EventType.KeyDown)) {
				    this.selectedGameType = GameType.Tutorial;
				    TutorialStateManager.Instance.CurrentTutorialLevel = TutorialStateManager.TutorialLevel.Pro;
					currentGameGroup.StartTutorialLevel();
				    TutorialStateManager.Instance.StartSession();
				}

				GUI.enabled = true;
		

	            backYPosButtons += buttonHeight + 20;

                // Full-screen button for evaluation users, below the tutorial buttons.
                PaintFullScreenToggleButton(xPosButtons, backYPosButtons, buttonWidth, buttonHeight);

                // The two explosion rows are disabled when all image effects are off, since those
                // flags matter only with effects on.
                GUI.enabled = !QualityManager.Instance.DisableAllImageEffects;
				string ttDisableOpponentMB = "Switch this on for improved visual effects if you have a very powerful computer. Switch it to off, if explosions of others tracers give you stuttering frames. Default is off.";
				GUIContent optionExplosionsLabel = new GUIContent("Show opponent explosion-effects", ttDisableOpponentMB);
				// Three option rows sit above the bottom-left corner at 45, 65 and 85 px from the
				// bottom, each a 200 px label then 40 px On and Off toggles.
				Rect optionExplosionsRect = new Rect(5, Screen.height - 45, 200, 15);
                GUI.Label(optionExplosionsRect, optionExplosionsLabel);
				// The toggles work as a radio pair on a Disable flag: with the flag false, On
				// shows checked and returns true (stays false), and clicking Off returns true and
				// sets it to true.
				bool optionExplosionsChecked = QualityManager.Instance.DisableExplosionEffects;
				optionExplosionsRect.x += optionExplosionsRect.width;
                optionExplosionsRect.width = 40;
                if (GUI.Toggle(optionExplosionsRect, !optionExplosionsChecked, new GUIContent("On", ttDisableOpponentMB)))                {
                    optionExplosionsChecked = false;
                }
				optionExplosionsRect.x += optionExplosionsRect.width;
                optionExplosionsRect.width = 40;
                if (GUI.Toggle(optionExplosionsRect, optionExplosionsChecked, new GUIContent("Off", ttDisableOpponentMB)))                {
                    optionExplosionsChecked = true;
                }
				// QualityManager is written only when the choice differs, so an unchanged frame
				// leaves its setting untouched.
				if (optionExplosionsChecked != QualityManager.Instance.DisableExplosionEffects) {
					QualityManager.Instance.DisableExplosionEffects = optionExplosionsChecked;
				}


                GUI.enabled = !QualityManager.Instance.DisableAllImageEffects;
				string ttDisableOwnMB = "Switch this on for improved visual effects if you have a very powerful computer. Switch it to off, if your own explosions slow down your machine too badly. Default is off.";
				GUIContent optionOwnExplosionsLabel = new GUIContent("Show own explosion-effects", ttDisableOwnMB);
				Rect optionOwnExplosionsRect = new Rect(5, Screen.height - 65, 200, 15);
                GUI.Label(optionOwnExplosionsRect, optionOwnExplosionsLabel);
				bool optionOwnExplosionsChecked = QualityManager.Instance.DisableSelfExplosionEffects;
				optionOwnExplosionsRect.x += optionOwnExplosionsRect.width;
                optionOwnExplosionsRect.width = 40;
                if (GUI.Toggle(optionOwnExplosionsRect, !optionOwnExplosionsChecked, new GUIContent("On", ttDisableOwnMB)))                {
                    optionOwnExplosionsChecked = false;
                }
				optionOwnExplosionsRect.x += optionOwnExplosionsRect.width;
                optionOwnExplosionsRect.width = 40;
                if (GUI.Toggle(optionOwnExplosionsRect, optionOwnExplosionsChecked, new GUIContent("Off", ttDisableOwnMB)))                {
                    optionOwnExplosionsChecked = true;
                }
				if (optionOwnExplosionsChecked != QualityManager.Instance.DisableSelfExplosionEffects) {
					QualityManager.Instance.DisableSelfExplosionEffects = optionOwnExplosionsChecked;
				}
                GUI.enabled = true;


				string ttDisableEffects = "Switch this to off, if your machine really has a hard time with Traces of Illumination - if will disable almost all visual effects. Default is on, so you get the effects.";
				GUIContent optionImgEffectsLabel = new GUIContent("Fancy Effects", ttDisableEffects);
				Rect optionImgEffectsRect = new Rect(5, Screen.height - 85, 200, 15);
                GUI.Label(optionImgEffectsRect, optionImgEffectsLabel);
				bool optionImgEffectsChecked = QualityManager.Instance.DisableAllImageEffects;
				optionImgEffectsRect.x += optionImgEffectsRect.width;
                optionImgEffectsRect.width = 40;
                if (GUI.Toggle(optionImgEffectsRect, !optionImgEffectsChecked, new GUIContent("On", ttDisableEffects)))                {
                    optionImgEffectsChecked = false;
                }
				optionImgEffectsRect.x += optionImgEffectsRect.width;
                optionImgEffectsRect.width = 40;
                if (GUI.Toggle(optionImgEffectsRect, optionImgEffectsChecked, new GUIContent("Off", ttDisableEffects)))                {
                    optionImgEffectsChecked = true;
                }
				if (optionImgEffectsChecked != QualityManager.Instance.DisableAllImageEffects) {
					QualityManager.Instance.DisableAllImageEffects = optionImgEffectsChecked;
				}

                // display tooltip, if any
                if (!string.IsNullOrEmpty(GUI.tooltip))
                {
                    // GUI.tooltip holds the tooltip of the control under the mouse from this
                    // event; a word-wrapped 180x140 box shows it.
                    GUIStyle style = new GUIStyle(GUI.skin.label);
                    style.wordWrap = true;
                    Rect tooltipRect;
                    // At exactly 900 px wide the box is centred; otherwise it sits left of the 320
                    // px panel, at the panel's top position minus one button height and 20 px.
                    if (Screen.width == 900)
                    {
                        tooltipRect = new Rect(Screen.width * 0.5f - 90, backMainButtonY - (buttonHeight + 20), 180, 140);
                    }
                    else
                    {
                        tooltipRect = new Rect(Screen.width - 180 - evalBox.width - 2 * sideMargin, backMainButtonY - (buttonHeight + 20), 180, 140);
                    }

                    GUI.Box(tooltipRect, "");
                    Rect tooltipTextRect = new Rect(tooltipRect.x + 10, tooltipRect.y + 10, tooltipRect.width - 20, tooltipRect.height - 20);
                    GUI.Label(tooltipTextRect, GUI.tooltip, style);
                }

				// The evaluation path ends here with footer and chat; it skips ShowHints, which
				// only the other path draws.
				jcsPMOnGUIConfig.CallIsFinished();
                ShowFooter(currentGameGroup);
                ShowChat();
                return;
            }
        }


		// load, play, finish ...
		backYPosButtons += 3 * buttonHeight + 15;

        // Quit appears in standalone builds when not a client; a connected client not editing its
        // data gets Disconnect instead.
        bool isWebPlayer = Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer;
        if (!isWebPlayer && !Network.isClient)
        {
            Rect btnRect = new Rect(xPosButtons, backYPosButtons, buttonWidth, buttonHeight);
            if (GUI.Button(btnRect, "Quit"))
            {
                Application.Quit();
            }
        }
        else if (!HasNoGameGroup && Network.isClient && !updatePlayerData)
        {
            Rect btnRect = new Rect(xPosButtons, backYPosButtons, buttonWidth, buttonHeight);
            if (GUI.Button(btnRect, "Disconnect")) {
                PlayerData playerSelfData = GameManager.Instance.PlayerSelfData;
                // The sign-off message is sent first, while still connected; then the player
                // leaves its team, the connection is closed and the local team list is cleared.
                global::GUIChatManager.Instance.SendNetworkMessage(
                    string.Format("{0} signed off", playerSelfData.PlayerName)
                );
                currentGameGroup.JoinTeam(null, playerSelfData);
                Network.Disconnect();
                currentGameGroup.ClearTeams();
            }
        }


		// Compact view: only the Configure button, unless this is a standalone server, which also
		// draws the configuration screen here.
		if (isConfigurationScreen == false || NetworkManager.Instance.IsStandaloneServer) {
			if (!HasNoGameGroup && !currentGameGroup.IsLoading) {
				GUIStyle buttonStyle = GUI.skin.button;
				if (blink) {
					buttonStyle = GUI.skin.FindStyle("buttonPlayNow");
				}

				Rect btnRect = new Rect(xPosButtons, yPosButtons, buttonWidth, buttonHeight);

				// The server draws the configuration box itself and hides the HUD while it is
				// open.
				if (NetworkManager.Instance.IsStandaloneServer)
                {
					if (isConfigurationScreen) {
						DrawConfigurationScreen(yPosButtons, currentGameGroup);
					    disableHUD = true;
					}
					else {
                        disableHUD = false;
                    }
				}


				// Ctrl+C works like a click; each toggle replays FadeIn on the effect box.
				if (GUI.Button(btnRect, "[C]onfigure", buttonStyle) || (JCsInputManager.InputCtrlKey && Input.GetKeyDown("c") && Event.current.type == EventType.KeyDown)) {
					isConfigurationScreen = !isConfigurationScreen;
					AEBInstance.StartAnimation(AnimType.FadeIn);
				}
			}
			jcsPMOnGUIConfig.CallIsFinished();
		}
		else {
			// isValid is reset before drawing the configuration, so any draw method that finds a
			// problem this frame can veto the Play button.
			isValid = true;
			jcsPMOnGUIConfig.CallIsFinished();
			DrawConfigurationScreen(yPosButtons, currentGameGroup);
			// Play is offered only with a game group, valid settings, no open name/colour editor,
			// and a current level that has finished streaming.
			if (!HasNoGameGroup && isValid && !updatePlayerData &&
                Application.CanStreamedLevelBeLoaded(currentGameGroup.CurrentLevel.fileName))
            {
                bool isReadyToPlay = GameManager.Instance.PlayerSelfData.IsReadyToPlay;
				// Once the player is ready, the button is drawn only in blink phases, so it
				// flashes as a Waiting label.
				if (!isReadyToPlay || blink) {
					GUIStyle buttonStyle = GUI.skin.button;
					if (isReadyToPlay || currentGameGroup.IsServerWaitingForPlayers) {
						if (blink) {
							buttonStyle = GUI.skin.FindStyle("buttonPlayNow"); // buttons look too darn weak in WebPlayer! :-/
						}
					}
					string btnLabel = "[P]lay";
					if (isReadyToPlay) {
						btnLabel = "Waiting";
					}
					// After the waiting time passes maxWaitTimeForPlayers, the label becomes
					// Force-[P]lay; this overrides Waiting.
					if (currentGameGroup.TimeWaitingForPlayers > currentGameGroup.maxWaitTimeForPlayers) {
						btnLabel = "Force-[P]lay";
					}
					// Multiplayer needs an active network before Play can be shown; the other
					// types always show it.
					if (selectedGameType != GameType.Multiplayer || NetworkManager.Instance.IsNetworkActive) {
						Rect btnRect = new Rect(xPosButtons, yPosButtons, buttonWidth, buttonHeight);
						if (GUI.Button(btnRect, btnLabel, buttonStyle) || (JCsInputManager.InputCtrlKey && Input.GetKeyDown("p") && Event.current.type == EventType.KeyDown)) {

							// Tutorials start through the tutorial path; all other types start the
							// game and register a web play session, and single player also sets
							// difficulty 10 and starts its session.
							if (this.selectedGameType == GameType.Tutorial) {
								currentGameGroup.StartTutorialLevel();
								TutorialStateManager.Instance.StartSession();
							}
							else {
								currentGameGroup.StartGame(true);
								WebAccess.Instance.RegisterPlaySession(this.selectedGameType);
					            if (selectedGameType == GameType.SinglePlayer) {
                                    GameManager.Instance.DifficultyLevel = 10;
						            SinglePlayerStateManager.Instance.StartSession();
					            }
							}
						}
					}
				}
			}
		}
		// Hints, download progress and chat are drawn on top of whichever view was chosen above.
		ShowHints();
		ShowFooter(currentGameGroup);
        ShowChat();
	}
#endregion

    /// <summary>
    /// Draws the download progress, then checks for the Ctrl+X shortcut.
    /// </summary>
    private void ShowFooter(GameGroupData currentGameGroup)
    {
		ShowDownloadProgress(currentGameGroup);

		// secret function to kill all preferences ...
		// for game developer only, WTF!
		if (JCsInputManager.InputCtrlKey && Input.GetKeyDown("x") && Event.current.type == EventType.KeyDown) {
			// Deletes every PlayerPrefs key and sets deletedPreferences so that no Store method
			// writes them back this session.
			PlayerPrefs.DeleteAll();
			deletedPreferences = true;
		}
    }

    private void ShowChat()
    {
        // Chat is drawn only after connecting, when a chat manager is assigned and shows its chat.
        if (NetworkManager.Instance.HasConnected && GUIChatManager != null && GUIChatManager.ShowChat) {
            // Uses the GUIChatManager field assigned on this component, and draws it through its
            // own OnGUICustom call.
            GUIChatManager.OnGUICustom();
        }
    }

    private void PaintFullScreenToggleButton(float xPosButtons, float yPosButton, float buttonwidth, float buttonHeight)
    {
        // The label shows the action: "off" while in full screen.
        string fullscreenButtonLabel = (Screen.fullScreen) ? "[F]ullscreen off" : "[F]ullscreen";

        GUIContent fullscreenLabel = new GUIContent(fullscreenButtonLabel,
                "Use this button to toggle fullscreen on and off. You may get better framerates when using fullscreen ... besides:\n\nMan, it looks so much better!");
        Rect btnRectFullscreen = new Rect(xPosButtons, yPosButton, buttonWidth, buttonHeight);
        if (GUI.Button(btnRectFullscreen, fullscreenLabel) || (JCsInputManager.InputCtrlKey && Input.GetKeyDown("f") && Event.current.type == EventType.KeyDown))
        {
            if (Screen.fullScreen == true)
            {
                Screen.fullScreen = false;
            }
            else {
                // In the web player, full screen is entered by setting the current desktop
                // resolution with full screen on; elsewhere the flag is simply flipped.
                if (QualityManager.IsWebPlayer) {
                    Resolution desired = Screen.currentResolution;
                    Screen.SetResolution(desired.width, Screen.currentResolution.height, true);
                }
                else {
                    Screen.fullScreen = true;
                }
            }
        }
    }

    private void ShowHints()
    {
		// First hint, shown until Ctrl is pressed while the chat is hidden; its text depends on
		// whether the configuration screen is open.
		if (!hasUsedCtrlKey && !GUIChatManager.ShowChat) {
            
			GUIContent helpLabel;
			if (!isConfigurationScreen)
			{
 				helpLabel = new GUIContent(
					"Click on [C]onfigure or use ctrl/strg + [c] to start [C]onfiguration with quick keyboard navigation!"
					);
			} else {
				helpLabel = new GUIContent(
					"Click on buttons or use ctrl/strg + [t], [r], [s] or [m] to switch game modes or ctrl/strg + [p] to play!"
					);
 			}
			Vector2 helpSize = GUI.skin.label.CalcSize(helpLabel);
			Rect hintRect = new Rect(Screen.width - (helpSize.x + sideMargin), Screen.height - (helpSize.y + sideMargin), helpSize.x, helpSize.y);
			GUI.Label(hintRect, helpLabel);
			if (JCsInputManager.InputCtrlKey) {
				hasUsedCtrlKey = true;
			}
		}

		// Second hint, shown while the chat is visible until Return is held once.
		if (!hasUsedEnterKey && GUIChatManager.ShowChat) {

			GUIContent helpLabel = new GUIContent(
				"Use enter to focus chat now, or to show or hide chat window during game session!"
				);
			Vector2 helpSize = GUI.skin.label.CalcSize(helpLabel);
			Rect hintRect = new Rect(Screen.width - (helpSize.x + sideMargin), Screen.height - (helpSize.y + sideMargin), helpSize.x, helpSize.y);



			GUI.Label(hintRect, helpLabel);
            if (Input.GetKey("return"))
            {
                hasUsedEnterKey = true;
            }
		}
	}

	private void ShowDownloadProgress(GameGroupData currentGameGroup)
    {
		// Shows nothing while a client is still connecting, because there is no group to read
		// levels from.
		if (!HasNoGameGroup) {
        	LevelData streamingTutorialLevel = null;
	        // The first tutorial level that can't be loaded yet is reported before the current
	        // level.
	        for (int i = 0; i < currentGameGroup.tutorialLevels.Length; i++) {
		        if (!Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[i].fileName)) {
				    streamingTutorialLevel = currentGameGroup.tutorialLevels[i];
			        break;
		        }
	        }
	        
		    // A bar is drawn when forced by showProgress, or while the current level or a tutorial
		    // level is still streaming.
		    if (showProgress || !Application.CanStreamedLevelBeLoaded(currentGameGroup.CurrentLevel.fileName) || streamingTutorialLevel != null) {
			    LevelData levelData = (streamingTutorialLevel != null) ? streamingTutorialLevel : currentGameGroup.CurrentLevel;
			    GUIContent label = new GUIContent(string.Format("Downloading {0}: ", levelData.shortName));
			    Vector2 labelSize = GUI.skin.label.CalcSize(label);
			    float labelWidth = labelSize.x;
			    // The bar starts after the label and its margins and fills the rest up to
			    // sideMargin from the right.
			    float barStart = sideMargin + labelWidth + GUI.skin.label.margin.left + GUI.skin.label.margin.right;
			    float barWidth = Screen.width - sideMargin - barStart;

			    Rect labelRect = new Rect(sideMargin, sideMargin + 40, labelWidth, labelSize.y);
			    GUI.Label(labelRect, label);

			    // Stream progress of 0.4 is drawn as a value of 4 on the 0 to 10 bar.
			    if (showProgress == false) {
				    float progressBar = Application.GetStreamProgressForLevel(levelData.fileName);
				    Rect barRect = new Rect(barStart, sideMargin + 40, barWidth, labelSize.y);
				    GUI.HorizontalScrollbar(barRect, 0, progressBar * 10, 0f, 10f);
			    }
			    else {
				    Rect barRect = new Rect(barStart, sideMargin + 40, barWidth, labelSize.y);
				    GUI.HorizontalScrollbar(barRect, 0, progress * 10, 0f, 10f);
			    }

		    }
		}
    }

    /// <summary>
    /// Turns the local player into a muted AI with proactivity 2, difficulty 10, level 3 and
    /// vehicle V08 as its highest qualified values.
    /// </summary>
    private void SetPlayerAI() {
        GameManager.Instance.ProactiveLevel = 2;
        GameManager.Instance.DifficultyLevel = 10;
        GameManager.Instance.PlayerSelfData.IsUserControlled = false;
        GameManager.Instance.PlayerSelfData.IsPlayerAI = true;
        GameManager.Instance.PlayerSelfData.MaxQualifiedLevel = 3;
        GameManager.Instance.PlayerSelfData.MaxQualifiedVehicleType = PlayerData.VehicleType.TRaceONCycleV08;
        SoundManager.Instance.CurrentAudioMode = SoundManager.AudioMode.Mute;
    }

    private void DrawConfigurationScreen(float yPos, GameGroupData currentGameGroup)
#region DrawConfigurationScreen
    {
        // Times this method separately from OnGUI's own stopwatch.
        JCsProfilerMethod jcsPMDrawConfigurationScreen = JCsProfiler.Instance.StartCallStopWatch("GUIMainConfig", this.gameObject.name, "DrawConfigurationScreen");

        Matrix4x4 savedMatrix = GUI.matrix;
		float margin = sideMargin;
		// Width rules, applied in order: below smallToMediumThreshold small, otherwise medium,
		// above mediumToLargeThreshold large.
		if (Screen.width < (smallToMediumThreshold)) {
			configurationBoxWidth = smallConfigBoxWidth;
		}
		else {
			configurationBoxWidth = mediumConfigBoxWidth;
		}
		if (Screen.width > mediumToLargeThreshold) {
			configurationBoxWidth = largeConfigBoxWidth;
		}
		// On wide screens the box sits directly left of the button column, keeping sideMargin
		// between them.
		if (Screen.width > leftToRightAlignThreshold) {
			margin = XPosButtons - (configurationBoxWidth + sideMargin);
		}
        // Height leaves a gap at the bottom equal to yPos but never drops below 290: 600 px high
        // with yPos 130 gives 340; 480 with yPos 100 gives 290.
        Rect configBox = new Rect(margin, yPos, configurationBoxWidth, Mathf.Max(290, Screen.height - 2 * yPos));

		// As in the evaluation panel, the contents are drawn only when AnimateBoxEffects returns
		// true, and the matrix is restored afterwards.
		if (AnimateBoxEffects(configBox))
        {
			GUI.BeginGroup(configBox);	
            configBox = new Rect(0, 0, configBox.width, configBox.height);
			GUI.Box(configBox, "");
			GUILayout.BeginArea(configBox);
			GUILayout.BeginHorizontal();
			GUILayout.Space(sidePadding);
			GUILayout.BeginVertical();

			GUIStyle titleStyle = new GUIStyle(GUI.skin.label);
			titleStyle.font = GUI.skin.FindStyle("guititle").font;
			titleStyle.normal.textColor = GUI.skin.FindStyle("mainmenutitle").normal.textColor;
			titleStyle.margin.bottom = GUI.skin.FindStyle("guititle").margin.bottom;

            // The debug view hides the name and colour editor with its page toolbar.
            if (currentConfigType != ConfigurationType.DebugView)
            {
            	// Individualization (name, colour and, in some cases, the page toolbar) heads each
            	// page except DebugView.
            	GUILayout.Space(10);
        			
	            GUILayout.BeginHorizontal();
	            DrawIndividualization(titleStyle, true);
	            GUILayout.EndHorizontal();//ToolBar
            }

            // While the name/colour editor is open, no page is drawn below it.
            if (!updatePlayerData)
            {
                switch (currentConfigType)
                {
                    case ConfigurationType.Game:
                        // Game and Level pages need a game group; the Cycle and System pages do
                        // not.
                        if (!HasNoGameGroup) {
        		            DrawGameConfiguration(titleStyle, currentGameGroup);
		                }
                        break;
                    case ConfigurationType.Level:
                        if (!HasNoGameGroup) {
        		            DrawSelectLevel(titleStyle, currentGameGroup);
		                }
                        break;
                    case ConfigurationType.Cycle:
                        DrawSelectCycle(titleStyle);
                        break;
                    case ConfigurationType.System:
                        DrawSystemSettings(titleStyle);
                        break;
                }
            }

            GUILayout.EndVertical();
			GUILayout.Space(20);
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
            GUI.EndGroup();
        }

        GUI.matrix = savedMatrix;

        jcsPMDrawConfigurationScreen.CallIsFinished();
    }
#endregion

    /// <summary>
    /// Draws the name field, colour swatch, presets, RGB sliders and Store/Cancel controls; where
    /// the page toolbar goes depends on whether the network is active.
    /// </summary>
    private void DrawIndividualization(GUIStyle guiTitleStyle, bool drawTitle)
    {
        PlayerData playerData = GameManager.Instance.PlayerSelfData;

        // Toolbar placement: above the editor when the network is active, at the right side when
        // it is not; both need a higher level than RegisteredUser or a non-web build.
        if (GameManager.Instance.PlayerSelfData.SecurityLevel > NetworkManager.SecurityLevel.RegisteredUser || !QualityManager.IsWebPlayer) {
            if (!updatePlayerData && NetworkManager.Instance.IsNetworkActive)
            {
                // ToolBar
                GUILayout.Space(10);
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                DrawConfigurationType();
                GUILayout.EndHorizontal();//ToolBar
            }
        }

        if (drawTitle)
        {
    		GUILayout.Label("Individualization", guiTitleStyle);
        }

        GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
        GUIContent playerNameLabel = new GUIContent("Your name in the game: ");
        GUIContent colorLabel = new GUIContent("The color of your lightwall: ");
		GUIContent nameContent = new GUIContent("Mr. Coolio");
        Vector2 colorSize = GUI.skin.label.CalcSize(colorLabel);
		Vector2 nameSize = GUI.skin.textField.CalcSize(nameContent);
        float colorWidth = nameSize.x;
        GUILayout.BeginHorizontal();
        colorSize = new Vector2(colorSize.x + 10, colorSize.y);
		GUILayout.Label(playerNameLabel, GUILayout.Width(colorSize.x));
        // Editable while the editor is open, and always for users below RegisteredUser; for other
        // users the swatch is drawn at half width.
        bool isEditable = updatePlayerData;
        if (GameManager.Instance.PlayerSelfData.SecurityLevel < NetworkManager.SecurityLevel.RegisteredUser) {
            isEditable = true;
        }
        else if (!isEditable) {
			colorWidth = nameSize.x / 2;
		}
        string prevPlayerName;
        if (isEditable) {
            prevPlayerName = playerData.PlayerName;
		    // The text field allows at most 10 characters.
		    playerData.PlayerName = GUILayout.TextField(playerData.PlayerName, 10, GUILayout.Width(nameSize.x));

            // correct player name for ai
            if (!prevPlayerName.Equals(playerData.PlayerName)) {
                // Runs only when the text changed this frame: removes spaces, quotes, slashes and
                // punctuation and masks two words, e.g. "A.B C" becomes "ABC", then saves the
                // name.
                playerData.PlayerName = playerData.PlayerName.Replace(" ", "");
                playerData.PlayerName = playerData.PlayerName.Replace("'", "");
                playerData.PlayerName = playerData.PlayerName.Replace("´", "");
                playerData.PlayerName = playerData.PlayerName.Replace("`", "");
                playerData.PlayerName = playerData.PlayerName.Replace("^", "");
                playerData.PlayerName = playerData.PlayerName.Replace("/", "");
                playerData.PlayerName = playerData.PlayerName.Replace("\\", "");
                playerData.PlayerName = playerData.PlayerName.Replace("\"", "");
                playerData.PlayerName = playerData.PlayerName.Replace(",", "");
                playerData.PlayerName = playerData.PlayerName.Replace(";", "");
                playerData.PlayerName = playerData.PlayerName.Replace(".", "");
                playerData.PlayerName = playerData.PlayerName.Replace("%", "");
                playerData.PlayerName = playerData.PlayerName.Replace("[Hero]", "[Wanna-Be]");
                playerData.PlayerName = playerData.PlayerName.Replace("fuck", "oooo");
                playerData.PlayerName = playerData.PlayerName.Replace("shit", "nono");

                StorePlayerName();
            }
		    GUILayout.EndHorizontal();//player name


		    GUILayout.BeginHorizontal();
            GUILayout.Label(colorLabel, GUILayout.Width(colorSize.x));
        }
        else {
		    // When not editable, the name is a plain label sharing the swatch's row.
		    GUILayout.Label(playerData.PlayerName, GUILayout.Width(nameSize.x));
        }
        // The swatch is an empty text field tinted through GUI.backgroundColor; the old colour is
        // restored right after, so later controls are not tinted.
        Color originalColor = GUI.backgroundColor;
        GUI.backgroundColor = playerData.WallColor;
        GUIStyle textFieldStyle = GUI.skin.FindStyle("bgtextfield");
        GUILayout.TextField("", textFieldStyle, GUILayout.Width(colorWidth));
        GUI.backgroundColor = originalColor;

        // Opens the editor for registered users and above; the flag takes effect on the next
        // frame's layout.
        if (!updatePlayerData && GameManager.Instance.PlayerSelfData.SecurityLevel >= NetworkManager.SecurityLevel.RegisteredUser)
        {
			GUILayout.Space(sidePadding);
            if (GUILayout.Button("Change", GUILayout.Width(buttonWidth)))
            {
                updatePlayerData = true;
                AEBInstance.StartAnimation(AnimType.Bump);
            }
        }
		GUILayout.EndHorizontal();//player name & color
			
        if (isEditable)
        {
    		GUILayout.BeginHorizontal();
            // One 20 px swatch per default colour; a click sets the wall colour and saves it when
            // it changed.
            foreach (Color colorOpt in defaultColors) {
                DrawColorButton(playerData, colorOpt, 20, " ");
            }
            GUILayout.EndHorizontal();//pick color
		}
            GUILayout.EndVertical();//left part

		
        // Sliders run from 1 at the top to 0 at the bottom and write the wall colour channels
        // directly.
        bool isColorOk = true;
        if (isEditable)
        {
			GUILayout.Space(5);

            Color playerColor = playerData.WallColor;
            playerData.WallColor.r = GUILayout.VerticalSlider(playerData.WallColor.r, 1, 0, GUILayout.Height(65));
            playerData.WallColor.g = GUILayout.VerticalSlider(playerData.WallColor.g, 1, 0, GUILayout.Height(65));
            playerData.WallColor.b = GUILayout.VerticalSlider(playerData.WallColor.b, 1, 0, GUILayout.Height(65));
            // Unity's grayscale weights are 0.299, 0.587 and 0.114, so pure blue (0,0,1) gives
            // 0.114, below 0.2: the colour is rejected and Play and Store are blocked.
            if (playerData.WallColor.grayscale < .2f)
            {
                isValid = false;
                isColorOk = false;
                DrawErrorLabel("Trace-Wall color is too dark!");
            }
            else if (!playerColor.Equals(playerData.WallColor))
            {
                // Saved only when the colour changed and passed the brightness check.
                log.Debug("Storing trace-wall color");
                StoreWallColor();
            }

            // buttons
    		if (updatePlayerData)
            {
				// Store sends 1 and Cancel sends 0; -1 means neither was clicked this frame, so
				// nothing is sent.
				GUILayout.Space(sidePadding);
                GUILayout.BeginVertical();
                int submit = -1;
        		GUI.enabled = isColorOk;
	            if (GUILayout.Button("Store", GUILayout.Width(buttonWidth)))
                {
                    AEBInstance.StartAnimation(AnimType.Bump);
                    submit = 1;
                }
        		GUI.enabled = true;

                if (GUILayout.Button("Cancel", GUILayout.Width(buttonWidth)))
                {
                    AEBInstance.StartAnimation(AnimType.Bump);
                    submit = 0;
                }

                if (submit >= 0) {
	                updatePlayerDataFailed = false;
                    // With an active network the change goes to the server by RPC; otherwise it
                    // goes straight to the web service as a coroutine.
                    if (NetworkManager.Instance.IsNetworkActive)
                    {
                        networkView.RPC(
                            "RPCChangePlayerDataServer",
                            RPCMode.Server,
                            playerData.PlayerName,
                            playerData.WallColor.r,
                            playerData.WallColor.g,
                            playerData.WallColor.b,
                            submit
                        );
                    } else {
                        StartCoroutine(WebAccess.Instance.UpdatePlayerData(playerData, playerData.PlayerName, playerData.WallColor, submit));
                    }
                }

                string playerNameInUse = "Please use another name - this one is in use!";
                if (updatePlayerDataFailed)
                {
                    DrawErrorLabel(playerNameInUse);
                }
                GUILayout.EndVertical();//buttons
            }
		}
        GUILayout.FlexibleSpace();
        // Toolbar at the right of the editor, used when the network is not active.
        if (GameManager.Instance.PlayerSelfData.SecurityLevel > NetworkManager.SecurityLevel.RegisteredUser || !QualityManager.IsWebPlayer) {
            if (!NetworkManager.Instance.IsNetworkActive && !updatePlayerData)
            {
                // ToolBar
                GUILayout.BeginVertical();
                DrawConfigurationType();
                GUILayout.EndVertical();//ToolBar
            }
        }

        GUILayout.EndHorizontal();
    }

    private void DrawConfigurationType()
    {
        // The three toggles act as radio buttons on a local copy; a change is not applied here but
        // handed to SwitchConfigType.
        ConfigurationType prev = currentConfigType;
        ConfigurationType curr = currentConfigType;

        // can be switched (very carefully) in game too
        if (GUILayout.Toggle(curr == ConfigurationType.Game, "Game Configuration"))
        {
            curr = ConfigurationType.Game;
        }
        // The cycle page is available only for Practice, or for Multiplayer with an active
        // network.
        GUI.enabled = selectedGameType == GameType.Practice || (selectedGameType == GameType.Multiplayer && NetworkManager.Instance.IsNetworkActive);
        if (GUILayout.Toggle(curr == ConfigurationType.Cycle, "Select Cycle"))
        {
            curr = ConfigurationType.Cycle;
        }
        GUI.enabled = true;

        // can be switched (very carefully) in game too
        if (GUILayout.Toggle(curr == ConfigurationType.System, "System Settings"))
        {
            curr = ConfigurationType.System;
        }

        // Starts the FadeOutIn animation and lets the coroutine switch the page, so the new page
        // appears while the box is faded.
        if (curr != prev)
        {
            AEBInstance.StartAnimation(AnimType.FadeOutIn);
            StartCoroutine(SwitchConfigType(curr));
        }
    }

    public IEnumerator SwitchConfigType(ConfigurationType nextConfigType)
    {
        // Checks once per frame and switches as soon as the current animation is no longer
        // FadeOutIn.
        while (currentAnimType == AnimType.FadeOutIn)
        {
            yield return new WaitForEndOfFrame();
        }
        currentConfigType = nextConfigType;
    }


    /// <summary>
    /// Draws an error message in the skin's "errormsg" text colour, 5 px below the control before
    /// it.
    /// </summary>
    private void DrawErrorLabel(string msg)
    {
		GUILayout.Space(5);
        GUIStyle errorLabelStyle = new GUIStyle(GUI.skin.label);
        errorLabelStyle.normal.textColor = GUI.skin.FindStyle("errormsg").normal.textColor;
        GUILayout.Label(msg, errorLabelStyle);
    }
	/// <summary>
	/// A tinted button that sets this player's wall colour; in the team list it gets the player's
	/// own colour, so a click there changes nothing and saves nothing.
	/// </summary>
	private void DrawColorButton(PlayerData playerData, Color color, float width, string btnText) {
        Color saveColor = GUI.backgroundColor;
        GUI.backgroundColor = color;

        GUIStyle buttonStyle = GUI.skin.FindStyle("bgtextfield");

        Color prevColor = playerData.WallColor;
        if (GUILayout.Button(btnText, buttonStyle, GUILayout.Width(width)))
        {
            playerData.WallColor = color;
            if (!prevColor.Equals(playerData.WallColor))
            {
                log.Debug("Storing trace-wall color");
                StoreWallColor();
                AEBInstance.StartAnimation(AnimType.Bump);
            }
        }

        GUI.backgroundColor = saveColor;
    }

    private void DrawSelectLevel(GUIStyle guiTitleStyle, GameGroupData currentGameGroup)
#region DrawSelectLevel
    {
		// Lists each level of the group with a select toggle and, on its right, download progress,
		// votes or a qualification note.
		GUILayout.Label("Level of Illumination to be Played in Next Round", guiTitleStyle);

		scrollPositionStats = GUILayout.BeginScrollView(scrollPositionStats);

    	GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();

		// Column widths are computed once from the widest level name and the current box width;
		// later box width changes don't resize them.
		if (textWidth == null) {
			float maxWidth = 0;
			foreach (LevelDataInstance data in currentGameGroup.Levels) {
				GUIContent fullNameLabel = new GUIContent(data.MetaData.fullName);
				Vector2 size = mySkin.toggle.CalcSize(fullNameLabel);
				maxWidth = Mathf.Max(maxWidth, size.x);
			}
			textWidth = GUILayout.Width(maxWidth);
			// Progress column = box width - 80 - both margins - scrollbar minimum width and
			// margins - 10 - name column with label margins.
			progressWidth = GUILayout.Width((
				configurationBoxWidth
				- 80.0f
				- 2 * sideMargin
				- (GUI.skin.horizontalScrollbar.CalcSize(new GUIContent("")).x +
                    GUI.skin.horizontalScrollbar.margin.left +
                    GUI.skin.horizontalScrollbar.margin.right)
				- 10
				- (maxWidth + mySkin.label.margin.left + mySkin.label.margin.right)
			));
		}

		bool isSelectable = false;
		// The first not-ready level gets the highlighted style and its own message; all later ones
		// get the disabled style and a generic note.
		bool offerNotAvailableOnce = true;

        // Players in teams, used as the denominator for the vote bars.
        int playersInTeams = currentGameGroup.PlayersInTeams.Count;

        foreach (LevelDataInstance data in currentGameGroup.Levels)
        {
		    isSelectable = Application.CanStreamedLevelBeLoaded(data.MetaData.fileName);

		    // beginn one row
		    GUILayout.BeginHorizontal();

		    // label layout
		    GUIContent fullNameLabel = new GUIContent(data.MetaData.fullName);
		    // Not-ready levels use "toggleNextLevel" for the first and "toggleDisabled" after it;
		    // ready levels use the normal toggle.
		    GUIStyle fullNameStyle = (!data.IsReady) ? GUI.skin.FindStyle((offerNotAvailableOnce) ? "toggleNextLevel" : "toggleDisabled") : GUI.skin.toggle;

		    // The toggle returns true while selected too, so the level changes only for a
		    // different, ready, fully streamed level and only offline; online play chooses levels
		    // by vote.
		    if (GUILayout.Toggle(data == currentGameGroup.CurrentLevelInstance, fullNameLabel, fullNameStyle, textWidth) && data.IsReady) {
		        if (isSelectable)
                {
					if (data != currentGameGroup.CurrentLevelInstance &&
                        !NetworkManager.Instance.IsNetworkActive)
                    {
						currentGameGroup.CurrentLevel = data.MetaData;
				        AEBInstance.StartAnimation(AnimType.Bump);
					}
			    }
		    }
			GUILayout.Space(10);
		
		    GUIStyle nextLevelStyle = new GUIStyle(GUI.skin.label);
		    nextLevelStyle.normal.textColor = fullNameStyle.normal.textColor;
		    nextLevelStyle.wordWrap = true;

		    if (data.IsReady) {
				// A level still downloading shows its progress instead of votes or qualification
				// text.
				if (showProgress || !isSelectable) {

					// download progress layout
			        progress = (!showProgress) ? Application.GetStreamProgressForLevel(data.MetaData.fileName) : progress;
                    // Below 5 % an empty label of scrollbar height keeps the row aligned.
                    if (progress > .05f) {
                        GUILayout.HorizontalScrollbar(0, progress * 10, 0f, 10, progressWidth);
                    }
                    else {
                        GUILayout.Label("", progressWidth, GUILayout.Height(GUI.skin.horizontalScrollbar.CalcHeight(new GUIContent(""), 100)));
                    }
			    }
			    else if (data.IsReady && GameManager.Instance.PlayerSelfData.MaxQualifiedLevel > data.MetaData.levelID)
				{
					// Qualified when MaxQualifiedLevel is above the level ID, e.g. 3 qualifies for
					// level IDs up to 2.
					GUILayout.BeginVertical();
                    DrawVoteBar(currentGameGroup, playersInTeams, data, nextLevelStyle);
                    if (GameManager.Instance.PlayerSelfData.MaxQualifiedLevel + 1 == data.MetaData.levelID)
                    {
                        GUILayout.Label("You have qualified to play next level", nextLevelStyle);
                    }
					GUILayout.EndVertical();
                    
				}
			    // level is locked
			    else if (data.IsReady && GameManager.Instance.PlayerSelfData.MaxQualifiedLevel < (data.MetaData.levelID + 1))
				{
					// requirements
                    GUILayout.BeginVertical();
                    // Locked levels still show votes but add their not-qualified message.
                    DrawVoteBar(currentGameGroup, playersInTeams, data, nextLevelStyle);
                    GUILayout.Label(data.MetaData.notQualifiedMsg, nextLevelStyle);
                    GUILayout.EndVertical();
				}
		    }
			// not available ...
			else if (!data.IsReady) {
				// Only the first unavailable level gets its specific message.
				if (offerNotAvailableOnce) {
					GUILayout.Label(data.MetaData.notAvailableMsg, nextLevelStyle);
					offerNotAvailableOnce = false;
				}
				else {
					GUILayout.Label("Not available, yet...", nextLevelStyle);
				}
		    }
    		GUILayout.EndHorizontal();
        }

		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.EndScrollView();
		GUILayout.Space(10);
    }
#endregion

    private void DrawVoteBar(GameGroupData currentGameGroup, int playersInTeams, LevelDataInstance levelData, GUIStyle labelStyle)
    {
        if (NetworkManager.Instance.IsNetworkActive)
        {
            GUILayout.BeginHorizontal();

            // The bar shows the share of players in teams: 2 votes out of 4 fills half of it.
            if (levelData.VoteCount > 0)
            {
                GUILayout.HorizontalScrollbar(0, (float)levelData.VoteCount / (float)playersInTeams, 0f, 1, progressWidth);
            }
            else
            {
                GUILayout.Label("No votes", labelStyle, progressWidth);
            }
            // The Vote button is hidden for the level the player already voted for.
            if (GameManager.Instance.PlayerSelfData.VotedLevel != levelData && GUILayout.Button("Vote"))
            {
                currentGameGroup.RegisterLevelVote(levelData.MetaData.levelID);
                AEBInstance.StartAnimation(AnimType.Bump);
            }

            GUILayout.EndHorizontal();
        }
    }
    

    private void DrawSelectCycle(GUIStyle guiTitleStyle)
        #region DrawSelectCycle
    {
        GUILayout.BeginHorizontal();
        // On narrow screens a flexible space pushes the list to the right.
        if (Screen.width <= leftToRightAlignThreshold) {
            GUILayout.FlexibleSpace();
        }
		GUILayout.BeginVertical();

		GUILayout.Label("Your Tracer", guiTitleStyle);

		PlayerData playerData = GameManager.Instance.PlayerSelfData;
		PlayerData.VehicleType curr = playerData.CurrentVehicleType;

		// Each entry appears when the player qualified for a type at or above it in enum order, or
		// when hackAllowAllCycles is set for all of them.
		if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.TRaceONCycleV10) {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.TRaceONCycleV10, "TOI-Cycle V0.88"))
            {
                curr = PlayerData.VehicleType.TRaceONCycleV10;
            }
        }
		if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.AirTurnCycle) {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.AirTurnCycle, "The AirTurn Cycle"))
            {
                curr = PlayerData.VehicleType.AirTurnCycle;
            }
        }
		if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.TRaceONCycleV08) {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.TRaceONCycleV08, "TOI-Cycle V0.1"))
            {
                curr = PlayerData.VehicleType.TRaceONCycleV08;
            }
        }
		if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.Airborne) {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.Airborne, "Airborne"))
            {
                curr = PlayerData.VehicleType.Airborne;
            }
        }
        if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.JumpmaStarr) {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.JumpmaStarr, "JumpmaStarr"))
            {
                curr = PlayerData.VehicleType.JumpmaStarr;
            }
        }
        if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.Airmaster) {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.Airmaster, "Airmaster"))
            {
                curr = PlayerData.VehicleType.Airmaster;
            }
        }
        if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.TilTair) {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.TilTair, "TilTair"))
            {
                curr = PlayerData.VehicleType.TilTair;
            }
        }
        if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.MissiLair) {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.MissiLair, "MissiLair"))
            {
                curr = PlayerData.VehicleType.MissiLair;
            }
        }
        if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.MissionAir) {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.MissionAir, "MissionAir"))
            {
                curr = PlayerData.VehicleType.MissionAir;
            }
        }
        if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.JCsCar) {
          if (GUILayout.Toggle(curr == PlayerData.VehicleType.JCsCar, "JCsCar"))
          {
                curr = PlayerData.VehicleType.JCsCar;
            }
        }
        if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.Airsolar) {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.Airsolar, "Airsolar"))
            {
                curr = PlayerData.VehicleType.Airsolar;
            }
        }
        if (WebAccess.Instance.hackAllowAllCycles || playerData.MaxQualifiedVehicleType >= PlayerData.VehicleType.BotFC)
        {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.BotFC, "Buddha on the Flying Carpet"))
            {
                curr = PlayerData.VehicleType.BotFC;
            }
        }

        // This entry appears only after Ctrl+S has been pressed on this page.
        if (isScottsCycleAvailable)
        {
            if (GUILayout.Toggle(curr == PlayerData.VehicleType.TRaceONCycleScott, "Scott's Tron Cycle"))
            {
                curr = PlayerData.VehicleType.TRaceONCycleScott;
            }
        }

        // scott's cycle cheat - no you didn't see this ...
        if (JCsInputManager.InputCtrlKey && Input.GetKeyDown("s"))
        {
            // The flag is set after the end of the frame, so the new toggle appears from the next
            // frame.
            StartCoroutine(SwitchOnScottsCycle());
        }
        
		// A choice above the qualified type is refused unless all types are allowed or it is the
		// special type; any other change is applied.
		if (playerData.CurrentVehicleType != curr) {
			// - cheating
			// + valid cycle switch
			if (!WebAccess.Instance.hackAllowAllCycles &&
				curr > playerData.MaxQualifiedVehicleType &&
                curr != PlayerData.VehicleType.TRaceONCycleScott)
            {
				RPCPlayerChangedVehicleFailed();
			}
			// + valid cycle switch but need to adapt
			else {
				// A switch plays the camera effect and spawn sound, shows the matching preview
				// model, and tells the server by RPC.
				playerData.CurrentVehicleType = curr;
                if (cycleSwitchCamEffect == null)
                {
                    cycleSwitchCamEffect = (ExplosionCamera)FindObjectOfType(typeof(ExplosionCamera));
                }
                // The sound is found again by its stored name if the reference was lost; when that
                // fails, two warnings are logged.
                if (cycleSpawnSound == null)
                {
                    GameObject cycleSpawnSoundObj = GameObject.Find(this.cycleSpawnSoundName);
                    if (cycleSpawnSoundObj != null) {
                        cycleSpawnSound = (AudioSource)cycleSpawnSoundObj.GetComponent(typeof(AudioSource));
                    }
                    else {
                        Debug.LogWarning(string.Format("Could not retrieve cycle spawn sound by name: {0}", this.cycleSpawnSoundName));
                        log.WarnFormat("Could not retrieve cycle spawn sound by name: {0}", this.cycleSpawnSoundName);
                    }
                }
                cycleSwitchCamEffect.ExplodeSelf(false);
                SoundManager.Instance.PlayEffect(cycleSpawnSound);
    			// Model i matches vehicle type i; a special (negative) type matches none, so every
    			// regular model is hidden.
    			for (int i = 0; i < PlayerModels.Length; i++) {
					if (playerData.CurrentVehicleType == (PlayerData.VehicleType)i) {
						PlayerModels[i].gameObject.SetActiveRecursively(true);
					}
					else {
                    	PlayerModels[i].gameObject.SetActiveRecursively(false);
					}
                }
                // Online, the server gets the new type as an int through GameManager's network
                // view.
                if (NetworkManager.Instance.IsNetworkActive) {
					GameManager.Instance.networkView.RPC(
						"RPCPlayerChangedVehicleServer",
						RPCMode.Server,
						(int)curr
					);
				}
			}
		}

        // debug don't show
        if (GameManager.Instance.PlayerSelfData.SecurityLevel >= NetworkManager.SecurityLevel.BetaTest)
        {
            // BetaTest and above get a human/computer switch for testing multiplayer with several
            // local instances.
            GUILayout.Label("DEBUG: Computer-Control", guiTitleStyle);
            GUIStyle colorLabelStyle = new GUIStyle(GUI.skin.label);
            colorLabelStyle.wordWrap = true;
            GUILayout.Label("This is for testing multiplayer - you can fire up multiple instances of Traces of Illumination and make all but one of them controlled by the computer. You'll have to join Teams and hit play, but you don't have to control all those cycles...", colorLabelStyle, GUILayout.Width(200));
            bool isHuman = !playerData.IsPlayerAI;
            // The Human toggle is drawn disabled, so only the Computer toggle can be clicked.
            GUI.enabled = false;
            if (GUILayout.Toggle(isHuman, "Human - that is YOU!"))
            {
                isHuman = true;
            }
            GUI.enabled = true;
            if (GUILayout.Toggle(!isHuman, "Computer (some dumb AI for testing)"))
            {
                isHuman = false;
            }
            // True when the chosen mode differs from the current IsPlayerAI value.
            if ((!isHuman && !playerData.IsPlayerAI) || (isHuman && playerData.IsPlayerAI))
            {
                SetPlayerAI();
                AEBInstance.StartAnimation(AnimType.Bump);

                // Online, the other peers are told the player's ID and its new AI flag.
                if (NetworkManager.Instance.IsNetworkActive)
                {
                    NetworkManager.Instance.networkView.RPC("RPCSetUserIsPlayerAIServer", RPCMode.Others, GameManager.Instance.PlayerSelfData.UniqueID, GameManager.Instance.PlayerSelfData.IsPlayerAI);
                }
            }

        }

		GUILayout.EndVertical();
		GUILayout.Space(20);
        GUILayout.EndHorizontal();
    }
    #endregion

    [RPC]
    public void RPCPlayerChangedVehicleFailed()
    {
    }

    /// <summary>
    /// Waits to the end of the frame before turning on the special vehicle entry.
    /// </summary>
    private IEnumerator SwitchOnScottsCycle()
    {
        yield return new WaitForEndOfFrame();
        isScottsCycleAvailable = true;
    }

    private void DrawSystemSettings(GUIStyle guiTitleStyle) {
        // Set by any setting changed below, so a single Bump animation plays at the end.
        bool isSettingsChanged = false;

		GUILayout.BeginHorizontal();
        GUILayout.BeginHorizontal(GUILayout.Width(configurationBoxWidth * 0.5f - sideMargin));

		GUILayout.BeginVertical();

    	GUILayout.Label("Screen Resolution", guiTitleStyle);

        // Entries exactly equal to minWidth x minHeight (0x0) are skipped.
        int minWidth = 0;
        int minHeight = 0;

        List<Resolution> resolutionSet = new List<Resolution>();
        foreach (Resolution resolution in Screen.resolutions) {
            if (resolution.width == minWidth && resolution.height == minHeight) {
                continue;
            }
            resolutionSet.Add(resolution);
        }

        GUILayout.BeginHorizontal();
        int resOption = 0;
        int col = 0;
        GUILayout.BeginVertical();
        for (; resOption < resolutionSet.Count; resOption++) {
            Resolution resolution = resolutionSet[resOption];
            string resLabel = string.Format("{2}: {0}x{1}", resolution.width, resolution.height, resOption);
            // Clicking the current resolution changes nothing; another one is applied while
            // keeping the current full-screen mode.
            if (GUILayout.Toggle((resolution.width == Screen.width && resolution.height == Screen.height), resLabel)
                && (resolution.width != Screen.width || resolution.height != Screen.height))
            {
                Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
                isSettingsChanged = true;
            }
            // Splits into two columns after index (Count - 2) / 2: 10 entries put indices 0 to 4
            // on the left; 1 entry switches after index 0.
            if (col == 0 && resOption >= (resolutionSet.Count - 2)/2) {
                col++;
                GUILayout.EndVertical();
                GUILayout.BeginVertical();
            }
        }
        GUILayout.EndVertical();
		GUILayout.EndHorizontal();

    	GUILayout.Label("Screen Type", guiTitleStyle);

		GUILayout.BeginHorizontal();
        // A radio pair on Screen.fullScreen; each toggle acts only when it would change the mode.
        if (GUILayout.Toggle(Screen.fullScreen, "Fullscreen") && Screen.fullScreen == false)
        {
            Screen.fullScreen = true;
            isSettingsChanged = true;
        }
        if (GUILayout.Toggle(!Screen.fullScreen, "Windowed") && Screen.fullScreen == true)
        {
            Screen.fullScreen = false;
            isSettingsChanged = true;
        }
		GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();//resolution
        GUILayout.BeginHorizontal(GUILayout.Width(configurationBoxWidth * 0.5f - sideMargin));
		GUILayout.BeginVertical();

    	GUILayout.Label("Quality Settings", guiTitleStyle);

        GUILayout.BeginHorizontal();
        GUILayoutOption textWidth = GUILayout.Width(185);
        GUILayout.Label("Auto-Adjust Quality Settings", textWidth);
        // Off shows DisableAutoAdaption directly, On shows its inverse, the same Disable-flag
        // radio pattern as the effect toggles.
        bool autoAdaptionChecked = QualityManager.Instance.DisableAutoAdaption;
        if (GUILayout.Toggle(autoAdaptionChecked, "Off"))
        {
            autoAdaptionChecked = true;
        }
        if (GUILayout.Toggle(!autoAdaptionChecked, "On"))
        {
            autoAdaptionChecked = false;
        }
		if (autoAdaptionChecked != QualityManager.Instance.DisableAutoAdaption) {
			QualityManager.Instance.DisableAutoAdaption = autoAdaptionChecked;
			isSettingsChanged = true;
		}
		GUILayout.EndHorizontal();//auto adapt quality

    	GUILayout.BeginHorizontal();
		// A radio row over the six built-in quality levels; the level is written only when it
		// changed.
		QualityLevel qualityLevel = QualitySettings.currentLevel;
        if (GUILayout.Toggle(qualityLevel == QualityLevel.Fastest, "Fastest"))
        {
            qualityLevel = QualityLevel.Fastest;
        }
        if (GUILayout.Toggle(qualityLevel == QualityLevel.Fast, "2"))
        {
            qualityLevel = QualityLevel.Fast;
        }
        if (GUILayout.Toggle(qualityLevel == QualityLevel.Simple, "3"))
        {
            qualityLevel = QualityLevel.Simple;
        }
        if (GUILayout.Toggle(qualityLevel == QualityLevel.Good, "4"))
        {
            qualityLevel = QualityLevel.Good;
        }
        if (GUILayout.Toggle(qualityLevel == QualityLevel.Beautiful, "5"))
        {
            qualityLevel = QualityLevel.Beautiful;
        }
        if (GUILayout.Toggle(qualityLevel == QualityLevel.Fantastic, "Best"))
        {
            qualityLevel = QualityLevel.Fantastic;
        }
		GUILayout.EndHorizontal();//quality switcher
		if (qualityLevel != QualitySettings.currentLevel) {
			QualitySettings.currentLevel = qualityLevel;
			isSettingsChanged = true;
		}
		

    	GUILayout.Space(5);
        GUILayout.BeginHorizontal();
        GUI.enabled = true;
        GUILayout.Label("Fancy Image Effects", textWidth);
        bool disableImgEffectsOptionChecked = QualityManager.Instance.DisableAllImageEffects;
        if (GUILayout.Toggle(disableImgEffectsOptionChecked, "Off"))
        {
            disableImgEffectsOptionChecked = true;
        }
        if (GUILayout.Toggle(!disableImgEffectsOptionChecked, "On"))
        {
            disableImgEffectsOptionChecked = false;
        }
		if (disableImgEffectsOptionChecked != QualityManager.Instance.DisableAllImageEffects) {
			QualityManager.Instance.DisableAllImageEffects = disableImgEffectsOptionChecked;
			isSettingsChanged = true;
		}
        GUI.enabled = true;
		GUILayout.EndHorizontal();//display fancy image effects

        GUILayout.BeginHorizontal();
        // Self-explosion blur can be changed only with image effects on and either auto adaption
        // on or quality at least SelfExplosionMinBlurQuality.
        GUI.enabled = !QualityManager.Instance.DisableAllImageEffects && 
            (!QualityManager.Instance.DisableAutoAdaption || QualitySettings.currentLevel >= QualityManager.Instance.SelfExplosionMinBlurQuality);
        GUILayout.Label("Self Explosion Motion Blur", textWidth);
        disableImgEffectsOptionChecked = QualityManager.Instance.DisableSelfExplosionEffects;
        if (GUILayout.Toggle(disableImgEffectsOptionChecked, "Off"))
        {
            disableImgEffectsOptionChecked = true;
        }
        if (GUILayout.Toggle(!disableImgEffectsOptionChecked, "On"))
        {
            disableImgEffectsOptionChecked = false;
        }
		if (disableImgEffectsOptionChecked != QualityManager.Instance.DisableSelfExplosionEffects) {
			QualityManager.Instance.DisableSelfExplosionEffects = disableImgEffectsOptionChecked;
			isSettingsChanged = true;
		}
        GUI.enabled = true;
		GUILayout.EndHorizontal();//display fancy image effects

        GUILayout.BeginHorizontal();
        // Opponent blur uses the same rule but also allows qualities below
        // OpponentExplosionMinBlurQuality.
        GUI.enabled = !QualityManager.Instance.DisableAllImageEffects && (
            !QualityManager.Instance.DisableAutoAdaption || 
            QualitySettings.currentLevel >= QualityManager.Instance.OpponentExplosionMinQuality ||
            QualitySettings.currentLevel < QualityManager.Instance.OpponentExplosionMinBlurQuality
        );
        GUILayout.Label("Opponent Explosion Motion Blur", textWidth);
        disableImgEffectsOptionChecked = QualityManager.Instance.DisableExplosionEffects;
        if (GUILayout.Toggle(disableImgEffectsOptionChecked, "Off"))
        {
            disableImgEffectsOptionChecked = true;
        }
        if (GUILayout.Toggle(!disableImgEffectsOptionChecked, "On"))
        {
            disableImgEffectsOptionChecked = false;
        }
		if (disableImgEffectsOptionChecked != QualityManager.Instance.DisableExplosionEffects) {
			QualityManager.Instance.DisableExplosionEffects = disableImgEffectsOptionChecked;
			isSettingsChanged = true;
		}
        GUI.enabled = true;
		GUILayout.EndHorizontal();//display fancy image effects

    	GUILayout.Label("Audio", guiTitleStyle);
		// A radio group over the three audio modes, written back only when it changed.
		SoundManager.AudioMode prevAudioMode = SoundManager.Instance.CurrentAudioMode;
        SoundManager.AudioMode audioMode = prevAudioMode;
        if (GUILayout.Toggle(audioMode == SoundManager.AudioMode.AllSound, "Music & Effects"))
        {
            audioMode = SoundManager.AudioMode.AllSound;
        }
        if (GUILayout.Toggle(audioMode == SoundManager.AudioMode.OnlyEffects, "No Music - but Effects"))
        {
            audioMode = SoundManager.AudioMode.OnlyEffects;
        }
        if (GUILayout.Toggle(audioMode == SoundManager.AudioMode.Mute, "Mute (Total Silence)"))
        {
            audioMode = SoundManager.AudioMode.Mute;
        }
		if (audioMode != SoundManager.Instance.CurrentAudioMode) {
			SoundManager.Instance.CurrentAudioMode = audioMode;
			isSettingsChanged = true;
		}
        GUIStyle msgLabelStyle = new GUIStyle(GUI.skin.label);
        msgLabelStyle.wordWrap = true;
        // A word-wrapped remark for the active mode is drawn below the group.
        switch (SoundManager.Instance.CurrentAudioMode) {
            case SoundManager.AudioMode.AllSound: GUILayout.Label("Max says: Good choice!!!", msgLabelStyle); break;
            case SoundManager.AudioMode.OnlyEffects: GUILayout.Label("Max says: Are you sure? The music's cool! You really shouldn't switch it off... It's what made the download that big!", msgLabelStyle); break;
            case SoundManager.AudioMode.Mute: GUILayout.Label("Max says: WHAT? You can't be serious! DO NOT DO THAT! C'mon, put on a headphone, turn it up real loud and switch to Music & Effects. That's the way it was designed. You won't regret it!", msgLabelStyle); break;
        }
		GUILayout.EndVertical();
        GUILayout.EndHorizontal();//colors
        GUILayout.EndHorizontal();

		if (isSettingsChanged) {
			AEBInstance.StartAnimation(AnimType.Bump);
		}

    }

    void DrawGameConfiguration(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
		// When connected, the page is valid only if the player is in a team, the group is not
		// playing, and there are at least 2 teams or the server is in test mode.
		if (NetworkManager.Instance.HasConnected) {
            isValid = GameManager.Instance.PlayerSelfData.IsInTeam && !currentGameGroup.IsPlaying && 
                (GameManager.Instance.CurrentGameGroup.TeamCount > 1 || NetworkManager.Instance.isServerWithTestMode);
        }
		else {
            // Offline, no server waits for players; non-server clients see only the Multiplayer
            // choice here, also selectable with Ctrl+M.
            currentGameGroup.IsServerWaitingForPlayers = false;
			if (NetworkManager.Instance.IsStandaloneServer == false) {
            	GUILayout.Label("Game Configuration", guiTitleStyle);
				GUILayout.BeginHorizontal(GUILayout.Width(300));
				GUILayout.BeginVertical();
				GameType prev = selectedGameType;
        		if (GUILayout.Toggle(selectedGameType == GameType.Multiplayer, "[M]ultiplayer") || (JCsInputManager.InputCtrlKey && Input.GetKeyDown("m")))                {
                    selectedGameType = GameType.Multiplayer;
                    isValid = false;
                }
				// Saves a changed game type and fades left or right depending on GameType order.
				if (prev != selectedGameType) {
					StoreSelectedGameType();
					AEBInstance.StartAnimation((prev < selectedGameType) ? AnimType.FadeLeft : AnimType.FadeRight);
				}
				GUILayout.EndVertical();
				GUILayout.EndHorizontal();
			}
		}

		switch (selectedGameType) {
			case GameType.Tutorial: DrawConfigurationTutorial(guiTitleStyle); break;
			case GameType.Practice: DrawConfigurationPractice(guiTitleStyle); break;
            case GameType.SinglePlayer: DrawConfigurationSinglePlayer(guiTitleStyle); break;
			case GameType.Multiplayer: DrawConfigurationMultiPlayer(guiTitleStyle, currentGameGroup); break;
		}
    }

    void DrawConfigurationTutorial(GUIStyle guiTitleStyle) {
        // Reads the levels from GameManager's current group instead of taking the group as a
        // parameter.
        GameGroupData currentGameGroup = GameManager.Instance.CurrentGameGroup;
        GUILayout.Label("The Illumination Tutorial", guiTitleStyle);

        GUIStyle descriptionStyle = new GUIStyle(GUI.skin.label);
        descriptionStyle.wordWrap = true;

        GUILayout.Label(
            "The tutorials are meant to get you started with Traces of Illumination as quickly as possible. " +
            "There are three tutorials for different skill levels. While Newbie is for people who have never " +
            "played a game like this before, Amateur and Pro are for experienced Snake(et al.)-pilots. " +
            "Select your tutorial and click the Play button or press ctrl + p on your keyboard to start playing.", descriptionStyle);

        TutorialStateManager.TutorialLevel curr = TutorialStateManager.Instance.CurrentTutorialLevel;

	    // Each part can be chosen only after its level can be loaded; the choice is written back
	    // only when it changed.
	    GUI.enabled = Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[0].fileName);
	    if (GUILayout.Toggle(curr == TutorialStateManager.TutorialLevel.Newbie, "Part 1: Newbie (Turning left and right, the impact of walls)"))        {
		    curr = TutorialStateManager.TutorialLevel.Newbie;
	    }
	    GUI.enabled = Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[1].fileName);
	
	    if (GUILayout.Toggle(curr == TutorialStateManager.TutorialLevel.Amateur, "Part 2: Amateur (How to use the camera professionally ;-) )"))        {
		    curr = TutorialStateManager.TutorialLevel.Amateur;
        }
	    GUI.enabled = Application.CanStreamedLevelBeLoaded(currentGameGroup.tutorialLevels[2].fileName);
	    if (GUILayout.Toggle(curr == TutorialStateManager.TutorialLevel.Pro, "Part 3: Pro (Power-Ups and how to use them most effectively)"))        {
		    curr = TutorialStateManager.TutorialLevel.Pro;
		}
	    GUI.enabled = true;

        if (curr != TutorialStateManager.Instance.CurrentTutorialLevel)
        {
		    TutorialStateManager.Instance.CurrentTutorialLevel = curr;
            AEBInstance.StartAnimation(AnimType.Bump);
        }
    }

    private void DrawConfigurationSinglePlayer(GUIStyle guiTitleStyle)
    {
        GUILayout.Label("Single-Player Game", guiTitleStyle);
        GUIStyle descriptionStyle = new GUIStyle(GUI.skin.label);
        descriptionStyle.wordWrap = true;
        GUILayout.Label("Traces of Illumination is mainly designed to be played with other people. However, you can also play " +
                        "the first three levels alone with the single-player mode. To practice for multiplayer - or, much " +
                        "more fun: For a good ranking in the high-score lists that the world can see on www.studio.example. " +
                        "The faster you win, the better your score - be famous, be a hero, be the best TraceOn player in the " +
                        "single-player realm!\n\nThe time for each level is saved, as well as the overall time (if you make it to the end).\n\nA little tip from the pros: You can " +
                        "farm power-ups and then use them in one very intense session (power-ups are kept between sessions)."
                      , descriptionStyle);
    }

    void DrawConfigurationPractice(GUIStyle guiTitleStyle) {
        GUILayout.Label("Configuration for Practice Session", guiTitleStyle);
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical();

        GUIContent teamLabel = new GUIContent("Team Count: ");
        GUIContent sizeLabel = new GUIContent("Team Size: ");
        GUIContent difficultyLabel = new GUIContent("Opponents Difficulty: ");
        GUIContent proLabel = new GUIContent("Opponents Proactivity: ");
        Vector2 labelSize = GUI.skin.label.CalcSize(proLabel);
        labelSize = new Vector2(labelSize.x + 10, labelSize.y);
        GUILayoutOption labelWidth = GUILayout.Width(labelSize.x);
        GUILayoutOption sliderWidth = GUILayout.Width(120);
        GUILayoutOption valueWidth = GUILayout.Width(15);
        GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
        labelStyle.alignment = TextAnchor.UpperRight;

        GUILayout.BeginHorizontal();
        GUILayout.Label(teamLabel, labelWidth);
        // Sliders are rounded to whole numbers: teams 1 to 4, team size 1 to 5, difficulty 1 to
        // 10, proactivity 0 to 40.
        GameManager.Instance.TeamCount = Mathf.RoundToInt(GUILayout.HorizontalSlider(GameManager.Instance.TeamCount, 1, 4, sliderWidth));
        GUILayout.Label(GameManager.Instance.TeamCount.ToString(), labelStyle, valueWidth);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(sizeLabel, labelWidth);
        GameManager.Instance.TeamSize = Mathf.RoundToInt(GUILayout.HorizontalSlider(GameManager.Instance.TeamSize, 1, 5, sliderWidth));
        GUILayout.Label(GameManager.Instance.TeamSize.ToString(), labelStyle, valueWidth);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(difficultyLabel, labelWidth);
        GameManager.Instance.DifficultyLevel = Mathf.RoundToInt(GUILayout.HorizontalSlider(GameManager.Instance.DifficultyLevel, 1, 10, sliderWidth));
        GUILayout.Label(GameManager.Instance.DifficultyLevel.ToString(), labelStyle, valueWidth);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(proLabel, labelWidth);
        GameManager.Instance.ProactiveLevel = Mathf.RoundToInt(GUILayout.HorizontalSlider(GameManager.Instance.ProactiveLevel, 0, 40, sliderWidth));
        GUILayout.Label(GameManager.Instance.ProactiveLevel.ToString(), labelStyle, valueWidth);
        GUILayout.EndHorizontal();
        
        GUILayout.EndVertical();
        // One team of one player means no opponents, shown as a warning.
        if (GameManager.Instance.TeamCount == 1 && GameManager.Instance.TeamSize == 1) {
            DrawErrorLabel("You'll be playing alone!");
        }
        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();
    }

    void DrawConfigurationMultiPlayer(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
		// A standalone server skips the title.
		if (!NetworkManager.Instance.IsStandaloneServer) {
			GUILayout.Label("Configuration for Multiplayer", guiTitleStyle);
		}

        GUILayoutOption textWidth = GUILayout.Width(120);

        // Before connecting, a non-server gets the test-client button and any authentication
        // error.
        if (!Network.isClient && !NetworkManager.Instance.IsStandaloneServer) {
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal();
			if (!NetworkManager.Instance.IsStandaloneServer && GUILayout.Button("Start Testclient", textWidth)) {
				StartTestClient();
			}
			GUILayout.EndHorizontal();

            GUILayout.Space(5);
            GUIStyle errorLabelStyle = new GUIStyle(GUI.skin.label);
            errorLabelStyle.wordWrap = true;
            if (authenticationErrorMsg != null) {
                GUILayout.Label(authenticationErrorMsg, errorLabelStyle);
            }
            GUILayout.EndVertical();
        }

		// Connected clients get four tab toggles; the fade direction follows MultiplayerView
		// order.
		if (Network.isClient) {
		    GUILayout.BeginHorizontal();
		    MultiplayerView prev = currentView;
		    if (GUILayout.Toggle(currentView == MultiplayerView.GameGroups, "Game Sessions"))        {
		        currentView = MultiplayerView.GameGroups;
		    }

            GUILayout.Space(5);
		    if (GUILayout.Toggle(currentView == MultiplayerView.Teams, "Teams"))        {
		        currentView = MultiplayerView.Teams;
            }

		    GUILayout.Space(5);
		    if (GUILayout.Toggle(currentView == MultiplayerView.TeamStats, "Team Stats"))        {
		        currentView = MultiplayerView.TeamStats;
		    }

		    GUILayout.Space(5);
		    if (GUILayout.Toggle(currentView == MultiplayerView.PlayerStats, "Player Stats"))        {
		        currentView = MultiplayerView.PlayerStats;
		    }
		    if (prev != currentView) {
			    AEBInstance.StartAnimation((prev < currentView) ? AnimType.FadeLeft : AnimType.FadeRight);
		    }
		    GUILayout.EndHorizontal();
		}

		// While a host list request runs, the found hosts are drawn below the tabs.
		if (NetworkManager.Instance.IsRequestingHostList == true) {
			ShowHostList();
		}

		if (NetworkManager.Instance.IsNetworkActive) {
			if (NetworkManager.Instance.IsStandaloneServer) {
				// A standalone server always shows the session list.
				currentView = MultiplayerView.GameGroups;
			}

		    switch (currentView) {
		        case MultiplayerView.GameGroups: DrawGameGroupConfiguration(guiTitleStyle, currentGameGroup); break;
		        case MultiplayerView.Teams: DrawTeamConfiguration(guiTitleStyle, currentGameGroup); break;
		        case MultiplayerView.TeamStats: DrawTeamStatsViewer(guiTitleStyle, currentGameGroup); break;
		        case MultiplayerView.PlayerStats: DrawPlayerStatsViewer(guiTitleStyle, currentGameGroup); break;
		    }
		}
    }

    public void AuthenticationFailed(string errorMsg)
    {
        this.authenticationErrorMsg = errorMsg;
    }

    /**
     * Password field displaying a mask.
     */
    public static string PasswordField(string password, string maskChar, params GUILayoutOption[] layoutOptions)
    {
        // Masks the text only for Repaint and MouseDown events and passes the real text otherwise,
        // so key input edits the real password: "abc" with "*" is drawn as "***".
        string buff = "";

        if ((Event.current.type == EventType.Repaint) || (Event.current.type == EventType.MouseDown)) {
            for (int i = 0; i < password.Length; i++) {
                buff += maskChar;
            }
        } else {
            buff = password;
        }

        // GUI.changed is cleared first, so only an edit in this text field counts as a change.
        GUI.changed = false;

        buff = GUILayout.TextField(buff, layoutOptions);

        if (GUI.changed) {
            password = buff;
        }

        return password;
    }

    private void DrawGameGroupConfiguration(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        // Not read after this method increments it.
        int displayCount = 0;

        GUILayout.Label("Game Sessions", guiTitleStyle);
        GUIContent stringLabel = new GUIContent("Game Session Name!!");
        GUIContent createBtn = new GUIContent("Create new Game Session");

        // Column widths come from sample strings; UpTime and Rounds are shown only when the box is
        // wider than the small size.
        Vector2 sizeString = GUI.skin.textField.CalcSize(stringLabel);
        Vector2 sizeCreateBtn = GUI.skin.button.CalcSize(createBtn);
        GUILayoutOption textWidthLeft = GUILayout.Width(sizeString.x);
        GUILayoutOption textWidthHeight = GUILayout.Height(sizeString.y);
		GUILayoutOption textWidthRight = GUILayout.Width(sizeCreateBtn.x);
        Vector2 sizeLabelStats = GUI.skin.label.CalcSize(new GUIContent("UpTime1"));
        GUILayoutOption textWidthStats = GUILayout.Width(sizeLabelStats.x);
        GUILayout.BeginHorizontal();
        GUILayout.Label("", textWidthLeft);
        GUILayout.Label("Teams", CenterAlignedLabel, textWidthStats);
        GUILayout.Label("Players", CenterAlignedLabel, textWidthStats);
        if (configurationBoxWidth > smallConfigBoxWidth) {
            GUILayout.Label("UpTime", CenterAlignedLabel, textWidthStats);
            GUILayout.Label("Rounds", CenterAlignedLabel, textWidthStats);
        }
        GUILayout.Label("Arena", CenterAlignedLabel, textWidthStats);
        GUILayout.Label("Status", CenterAlignedLabel, textWidthStats);
        GUILayout.EndHorizontal();
        scrollPositionStats = GUILayout.BeginScrollView(scrollPositionStats);

        int minPlayers = 20;
		// GameManager.Instance is enumerated as the list of game groups.
		foreach(GameGroupData gameGroup in GameManager.Instance) {
			GUILayout.BeginHorizontal();
            bool isCurrent = gameGroup.Equals(GameManager.Instance.CurrentGameGroup);
            // The player's own group can be renamed in place, except on a standalone server.
            if (isCurrent && !NetworkManager.Instance.IsStandaloneServer)
            {
				gameGroup.RenameGameGroup(GUILayout.TextField(gameGroup.GameGroupName, textWidthLeft));
			}
			else
            {
				GUILayout.Label(gameGroup.GameGroupName, textWidthLeft, textWidthHeight);
			}
			GUILayout.Label(gameGroup.TeamCount.ToString(), RightAlignedLabel, textWidthStats);
			GUILayout.Label((gameGroup.Players.Count).ToString(), RightAlignedLabel, textWidthStats);
            if (configurationBoxWidth > smallConfigBoxWidth) {
			    GUILayout.Label(JCsUnityUtils.FormatFloatTime(gameGroup.TimeOfGameGroup), RightAlignedLabel, textWidthStats);
				GUILayout.Label(gameGroup.RoundCount.ToString(), RightAlignedLabel, textWidthStats);
            }
			GUILayout.Label(gameGroup.CurrentLevel.shortName, RightAlignedLabel, textWidthStats);
			GUILayout.Label((gameGroup.IsPlaying)?"Playing":"Idle", RightAlignedLabel, textWidthStats);
			GUILayout.Space(5);
            // Joining another group switches GameManager's current group too.
            if (!GameManager.Instance.CurrentGameGroup.Equals(gameGroup))
            {
                if (GUILayout.Button("Join", textWidthStats))
                {
					gameGroup.JoinGameGroup();
                    GameManager.Instance.CurrentGameGroup = gameGroup;
                    AEBInstance.StartAnimation(AnimType.Bump);
                }
			}
			GUILayout.EndHorizontal();
            // Tracks the smallest player count over all groups, starting at 20.
            minPlayers = Mathf.Min(minPlayers, gameGroup.Players.Count);
            displayCount++;
        }
		// Create appears only when every group has more than MinPlayersPerGameGroup players:
		// groups of 3 and 7 with a minimum of 5 hide it.
		if (minPlayers > NetworkManager.Instance.MinPlayersPerGameGroup) {
			GUILayout.Space(5);
			GUILayout.BeginHorizontal();
            if (GUILayout.Button(createBtn, textWidthRight))
            {
				string gameGroupName = string.Format("{0}'s Game", GameManager.Instance.PlayerSelfData.PlayerName);
				GameManager.Instance.CreateGameGroup(GameManager.Instance.PlayerSelfData.UniqueID, gameGroupName);
                AEBInstance.StartAnimation(AnimType.Bump);
            }
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        GUILayout.FlexibleSpace();
        DrawStatusLineBottom(currentGameGroup); 
    }

    private void DrawTeamConfiguration(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        int teamCount = 0;
        string teamsLabel = string.Format("Teams in {0} ({1})", currentGameGroup.GameGroupName, currentGameGroup.CurrentLevel.fullName);
        GUILayout.Label(teamsLabel, guiTitleStyle);
        GUILayout.BeginHorizontal();

        // Local width option for the small "+" and "-" buttons, separate from the class field
        // buttonWidth.
        GUILayoutOption buttonWidth = GUILayout.Width(addTeamButtonWidth);
        GUIContent nameContent = new GUIContent("Mr. Coolio");
        Vector2 nameSize = GUI.skin.textField.CalcSize(nameContent);
        float calcMaxTeamNameWidth = 0.25f * (configurationBoxWidth - 2 * sideMargin - 4 * addTeamButtonWidth - 4 * GUI.skin.button.margin.left - 4 * GUI.skin.button.margin.right);
        // Width is a quarter of the space left after margins and buttons, at least the sample name
        // width and at most maxTeamNameWidth: box 630, margin 20, buttons 20 and no button margins
        // gives 127.5.
        GUILayoutOption nameWidth = GUILayout.Width(Mathf.Min(maxTeamNameWidth, Mathf.Max(nameSize.x, calcMaxTeamNameWidth)));
        GUILayoutOption nameHeight = GUILayout.Height(nameSize.y);

        foreach (TeamData team in GameManager.Instance.CurrentGameGroup.TeamsCopy) {
    		GUILayout.BeginVertical();
    		
    		GUILayout.BeginHorizontal();
            // A team counts as local when its first member is user controlled; only such teams get
            // an editable name.
            bool isLocalTeam = team.TeamMembers.Count > 0 && team.TeamMembers[0] != null && team.TeamMembers[0].IsUserControlled;
            if (isLocalTeam) {
    			currentGameGroup.RenameTeam(team, GUILayout.TextField(team.TeamName, nameWidth));
		    }
		    else {
			    GUILayout.Label(team.TeamName, nameWidth, nameHeight);
		    }
		    // Non-local teams can be deleted only when empty; the server can delete any team.
		    if (!isLocalTeam || Network.isServer) {
                if (team.TeamMembers.Count == 0 || Network.isServer) {
                    if (GUILayout.Button("-", buttonWidth))
                    {
		                currentGameGroup.DeleteTeam(team);
                        AEBInstance.StartAnimation(AnimType.Bump);
                    }
                }
            }

            GUILayout.EndHorizontal();//team name/remove

	        bool isMember = false;
            foreach (PlayerData player in team.TeamMembers) {
        		GUILayout.BeginHorizontal();
                if (player == GameManager.Instance.PlayerSelfData) {
                    GUIStyle selfStyle = new GUIStyle(GUI.skin.label);
                    selfStyle.normal.textColor = player.WallColor;
                    GUILayout.Label(player.PlayerName, selfStyle, nameWidth);
                }
                else {
				    GUILayout.Label(player.PlayerName, nameWidth);
                }

                // The colour button shows P for ready players and F for those asking for force
                // play.
                string btnLabel = " ";
                if (player.IsReadyToPlay)
                {
                    btnLabel = (player.WantsForcePlay) ? "F" : "P";
                }
                DrawColorButton(player, player.WallColor, 20, btnLabel);
                isMember |= player.Equals(GameManager.Instance.PlayerSelfData);
                GUILayout.EndHorizontal();//player name/change color
            }

            if (!currentGameGroup.IsPlaying)
            {
                PlayerData playerData = GameManager.Instance.PlayerSelfData;
                // Join and Leave appear only between rounds; Join is offered only while the team
                // has fewer than 5 members.
                if (isMember) {
                    if (GUILayout.Button("Leave", nameWidth))
                    {
	                    currentGameGroup.JoinTeam(null, playerData);
                        AEBInstance.StartAnimation(AnimType.Bump);
                    }
		        }
                else if (team.TeamMembers.Count < 5 && GUILayout.Button("Join", nameWidth))
			    {
	                currentGameGroup.JoinTeam(team, playerData);
                    AEBInstance.StartAnimation(AnimType.Bump);
                }
            }
			GUILayout.FlexibleSpace();
            GUILayout.EndVertical();//team
            teamCount++;
        }
        // Up to 4 teams; new teams are named after the local player with a number from the current
        // count.
        if (!currentGameGroup.IsPlaying && teamCount < 4) {
			if (GUILayout.Button("+", buttonWidth))
			{
				string teamName = string.Format("{0}'s Team {1}", GameManager.Instance.PlayerSelfData.PlayerName, teamCount + 1);
                currentGameGroup.CreateTeam(teamName);
                AEBInstance.StartAnimation(AnimType.Bump);
			}
			if (teamCount == 0) {
				GUILayout.Label("Click + to create first team!");
			}
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();//team list
        GUILayout.Space(10);
        GUILayout.FlexibleSpace();
        DrawStatusLineBottom(currentGameGroup);
    }

    private void DrawStatusLineBottom(GameGroupData currentGameGroup)
    {
		// The server draws no status lines.
		if (NetworkManager.Instance.IsStandaloneServer) {
			return;
		}


		// While playing, the blinking notice is shown along with team, player and time counts.
		if (currentGameGroup.IsPlaying) {
            if (blink) {
                GUILayout.Label("Game is currently being played - please wait a few moments to join...");
            }
            GUILayout.Label(string.Format("Active teams: {0}, Players alive: {1}, Time played: {2}s",
                                          currentGameGroup.TeamsWithPlayers, currentGameGroup.TotalPlayerCount,
                                          Mathf.RoundToInt(currentGameGroup.TimePlaying)));
		}
        else if (GameManager.Instance.PlayerSelfData.IsReadyToPlay ||
		         currentGameGroup.IsServerWaitingForPlayers) {
                // Waiting messages flash with blink: a countdown before force play, then
                // force-play instructions afterwards.
                if (blink) {
                    float timeWaiting = currentGameGroup.TimeWaitingForPlayers;
                    if (timeWaiting > 0) {
                        // A max wait of 60 s and 45 s waited shows a 15 s countdown.
                        if (timeWaiting < currentGameGroup.maxWaitTimeForPlayers) {
                            float waitTimeForce = currentGameGroup.maxWaitTimeForPlayers - timeWaiting;
                            GUILayout.Label(string.Format("Time until force-play becomes available: {0}",
                                            JCsUnityUtils.FormatFloatTime(waitTimeForce)));
                        }
                        else {
                    GUILayout.Label("Hit Force-[P]lay to start game without waiting for others!");
                            GUILayout.Label(string.Format("When {0} people have hit Force-[P]lay, game starts immediately!",
                                currentGameGroup.minPlayersForForcePlay));
                            GUILayout.Label("Who has not hit play until then will be removed from their team.");
                            GUILayout.Label("... but can re-join after the session is finished...");
                }
                    }
                    else if (GameManager.Instance.PlayerSelfData.IsReadyToPlay)
                    {
                        GUILayout.Label("Waiting for other players to hit [P]lay...");
                    }
                    else {
                        GUILayout.Label("Please hit [P]lay to start Multiplayer Game!");
                    }
					
                }
			}
			else {
                // Otherwise it explains what is still missing: a team for this player or a second
                // team.
                if (blink) {
                    // Player not selected yet, need to join team first
                    if (!GameManager.Instance.PlayerSelfData.IsInTeam)
                    {
                        GUILayout.Label("You need to join a team to play in multiplayer mode!");
                    }
                    // No teams in gamegroup
                    else if (NetworkManager.Instance.HasConnected && GameManager.Instance.CurrentGameGroup.TeamCount < 2 && !NetworkManager.Instance.isServerWithTestMode)
                    {
                        GUILayout.Label("There must be at least 2 teams for a multiplayer session!");
                    }
            	}
            }
		// Online list of names; after the string passes 250 characters, ", ..." is added and the
		// loop stops.
		string playerCountComment = string.Format("Users online: {0}", NetworkManager.Instance.PlayerCount);
		if (NetworkManager.Instance.Players.Count > 0) {
			string userList = "";
			foreach (PlayerData player in NetworkManager.Instance.Players) {
				userList += player.PlayerName + ", ";
				if (userList.Length > 250) {
				    userList += "..., ";
				    break;
				}
			    
            }
            // Drops the final ", " left by the loop.
            userList = userList.Substring(0, userList.Length - 2);
			playerCountComment = string.Format("{0} ({1})", playerCountComment, userList);
            GUIStyle multiPlayerCommentStyle = new GUIStyle(GUI.skin.label);
            multiPlayerCommentStyle.wordWrap = true;
			GUILayout.Label(playerCountComment, multiPlayerCommentStyle);
        }
        GUILayout.Space(10);
    }

    void DrawTeamStatsViewer(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        Vector2 sizeLabelLeft = GUI.skin.label.CalcSize(new GUIContent("Mr. Coolio"));
        GUILayoutOption textWidthLeft = GUILayout.Width(sizeLabelLeft.x);
        Vector2 sizeLabelRight = GUI.skin.label.CalcSize(new GUIContent("NoRespect"));
        GUILayoutOption textWidthRight = GUILayout.Width(sizeLabelRight.x);
        string statsLabel = string.Format("Teams Stats of {0}", currentGameGroup.GameGroupName);
        GUILayout.Label(statsLabel, guiTitleStyle);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Team", textWidthLeft);
        GUILayout.Label("Players", CenterAlignedLabel, textWidthRight);
        GUILayout.Label("Sessions", CenterAlignedLabel, textWidthRight);
        GUILayout.Label("LvlTime", CenterAlignedLabel, textWidthRight);
        GUILayout.Label("PlayTime", CenterAlignedLabel, textWidthRight);
        GUILayout.Label("Wins", CenterAlignedLabel, textWidthRight);
        GUILayout.Label("Tie Count", CenterAlignedLabel, textWidthRight);
        GUILayout.EndHorizontal();
        scrollPositionStats = GUILayout.BeginScrollView(scrollPositionStats);
        foreach (TeamData team in GameManager.Instance.CurrentGameGroup) {
            GUILayout.BeginHorizontal();
            // The player's own team name is drawn in its wall colour.
            if (team.TeamMembers.Contains(GameManager.Instance.PlayerSelfData)) {
                GUIStyle colorLabelStyle = new GUIStyle(GUI.skin.label);
                colorLabelStyle.normal.textColor = GameManager.Instance.PlayerSelfData.WallColor;
                GUILayout.Label(team.TeamName, colorLabelStyle, textWidthLeft);
            } else {
                GUILayout.Label(team.TeamName, textWidthLeft);
            }
            GUILayout.Label(team.TeamMembers.Count.ToString(), RightAlignedLabel, textWidthRight);
            GUILayout.Label(team.Stats.SessionCount.ToString(), RightAlignedLabel, textWidthRight);
            GUILayout.Label(Mathf.RoundToInt(team.Stats.LevelTime) + "s", RightAlignedLabel, textWidthRight);
            GUILayout.Label(Mathf.RoundToInt(team.Stats.PlayTime) + "s", RightAlignedLabel, textWidthRight);
            GUILayout.Label(team.Stats.Wins.ToString(), RightAlignedLabel, textWidthRight);
            GUILayout.Label(team.Stats.TieCount.ToString(), RightAlignedLabel, textWidthRight);
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        GUILayout.Space(10);
        GUILayout.FlexibleSpace();
        DrawStatusLineBottom(currentGameGroup);
    }

    void DrawPlayerStatsViewer(GUIStyle guiTitleStyle, GameGroupData currentGameGroup) {
        Vector2 sizeLabelLeft = GUI.skin.label.CalcSize(new GUIContent("Mr. Coolio"));
        GUILayoutOption textWidthLeft = GUILayout.Width(sizeLabelLeft.x);
        Vector2 sizeLabelRight = GUI.skin.label.CalcSize(new GUIContent("NoRespect"));
        GUILayoutOption textWidthRight = GUILayout.Width(sizeLabelRight.x);
        string statsLabel = string.Format("Player Stats of {0}", currentGameGroup.GameGroupName);
        GUILayout.Label(statsLabel, guiTitleStyle);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Player", textWidthLeft);
        GUILayout.Label("Sessions", CenterAlignedLabel, textWidthRight);
        GUILayout.Label("LvlTime", CenterAlignedLabel, textWidthRight);
        GUILayout.Label("PlayTime", CenterAlignedLabel, textWidthRight);
        GUILayout.Label("Wins", CenterAlignedLabel, textWidthRight);
        GUILayout.Label("Victims", CenterAlignedLabel, textWidthRight);
        GUILayout.Label("Kamikaze", CenterAlignedLabel, textWidthRight);
        // Narrower boxes drop columns: ShotSelf and NoRespect need more than small, and the
        // OwnWall column (SuicideCount) needs more than medium.
        if (configurationBoxWidth > smallConfigBoxWidth) {
            GUILayout.Label("ShotSelf", CenterAlignedLabel, textWidthRight);
            if (configurationBoxWidth > mediumConfigBoxWidth) {
                GUILayout.Label("OwnWall", CenterAlignedLabel, textWidthRight);
            }
            GUILayout.Label("NoRespect", CenterAlignedLabel, textWidthRight);
        }
        GUILayout.EndHorizontal();
        // One right-aligned style, re-coloured per row with that player's wall colour.
        GUIStyle colorLabelStyle = new GUIStyle(RightAlignedLabel);
        scrollPositionStats = GUILayout.BeginScrollView(scrollPositionStats);
        foreach (PlayerData player in GameManager.Instance.CurrentGameGroup.Players) {
            colorLabelStyle.normal.textColor = player.WallColor;
            GUILayout.BeginHorizontal();
            if (player == GameManager.Instance.PlayerSelfData) {
                GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
                labelStyle.normal.textColor = player.WallColor;
                GUILayout.Label(player.PlayerName, labelStyle, textWidthLeft);
            } else {
                GUILayout.Label(player.PlayerName, textWidthLeft);
            }
            GUILayout.Label(player.Stats.SessionCount.ToString(),              colorLabelStyle, textWidthRight);
            GUILayout.Label(Mathf.RoundToInt(player.Stats.LevelTime) + "s",    colorLabelStyle, textWidthRight);
            GUILayout.Label(Mathf.RoundToInt(player.Stats.PlayTime) + "s",     colorLabelStyle, textWidthRight);
            GUILayout.Label(player.Stats.Wins.ToString(),                      colorLabelStyle, textWidthRight);
            GUILayout.Label(player.Stats.WallVictims.ToString(),               colorLabelStyle, textWidthRight);
            GUILayout.Label(player.Stats.KamikazeCrashs.ToString(),            colorLabelStyle, textWidthRight);
            if (configurationBoxWidth > smallConfigBoxWidth) {
                GUILayout.Label(player.Stats.ShotSelf.ToString(),              colorLabelStyle, textWidthRight);
                if (configurationBoxWidth > mediumConfigBoxWidth) {
                    GUILayout.Label(player.Stats.SuicideCount.ToString(),          colorLabelStyle, textWidthRight);
                }
                GUILayout.Label(player.Stats.NoRespectCrashs.ToString(),       colorLabelStyle, textWidthRight);
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
        GUILayout.Space(10);
        GUILayout.FlexibleSpace();
        DrawStatusLineBottom(currentGameGroup);
    }

    private void ShowHostList()
    {
        // Polls the master server's current host list on every GUI call.
        HostData[] data = MasterServer.PollHostList();

        if (data.Length == 0) {
		    // No hosts: "Polling..." until the poll times out, then the failure notice once, and
		    // the request flag is cleared.
		    if (!NetworkManager.Instance.IsPollingTimedOut) {
			    GUILayout.Label("Polling...");
			    serverNotFoundShown = false;
		    }
		    else {
                GUILayout.Label("Server not found - please retry!");
			    if (!serverNotFoundShown) {
				    AEBInstance.StartAnimation(AnimType.FadeIn);
				    GUISystemMessages.Instance.ShowGameMessage("Server not found - please try again later!");
				    serverNotFoundShown = true;
				    StartCoroutine(SetRequestingHostList(false));
                }
            }
		} else if (data.Length == 1) {
			string versionComment = NetworkManager.Instance.mpGameComment;
			string hostComment = data[0].comment;
		    // A single host connects automatically when its comment equals this build's comment;
		    // otherwise the version mismatch is shown.
		    if (hostComment.Equals(versionComment)) {
		        Connect(data[0]);
		    }
		    else {
	            string msgBox = string.Format("Server currently running is for version {0}, this build is for {1}!", hostComment, versionComment);
    			GUILayout.Label(msgBox);
	            msgBox = string.Format("Please get version {0} of Traces of Illumination to play!", hostComment);
    			GUILayout.Label(msgBox);
		    }
		} else {
			// Several hosts: a one-time notice, then one row per host; hosts with another version
			// get only a mismatch line.
			if (!serverNotFoundShown) {
				AEBInstance.StartAnimation(AnimType.FadeIn);
			    GUISystemMessages.Instance.ShowGameMessage("Automatic server detection failed. Please select server to connect to...");
			    serverNotFoundShown = true;
			}
		    string gameVersion = NetworkManager.Instance.mpGameComment;
            foreach (HostData hostData in data)
            {
			    string hostVersion = hostData.comment;
			    string hostAndVersionInfo = string.Format("{0} {1} / {2}", hostData.gameName, hostData.connectedPlayers, hostData.playerLimit);
		        if (!hostVersion.Equals(gameVersion)) {
			        string msgBox = string.Format("{0} - is for {1}, but this build is for {2}!", hostAndVersionInfo, hostVersion, gameVersion);
				    GUILayout.Label(msgBox);
		        }
		        else {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label(hostAndVersionInfo);
				    GUILayout.Space(5);
                    GUILayout.Label(hostData.comment);
				    GUILayout.Space(5);
                    GUILayout.Label(hostData.useNat ? "NAT" : "direct");
				    GUILayout.Space(5);
                    GUILayout.FlexibleSpace();
				    // With FilterNATHosts on, only NAT hosts get a Connect button.
				    if (!NetworkManager.Instance.FilterNATHosts || hostData.useNat) {
                        if (GUILayout.Button("Connect")) {
                            Connect(hostData);
					        AEBInstance.StartAnimation(AnimType.Bump);
                        }
				    } else {
					    GUILayout.Label("NAT disabled");
				    }
				    GUILayout.EndHorizontal();
                }
			}
        }
    }
    private IEnumerator SetRequestingHostList(bool val)
    {
        // Clears the request flag after the end of the frame, so ShowHostList's drawing for this
        // frame is finished first.
        yield return new WaitForEndOfFrame();
        NetworkManager.Instance.IsRequestingHostList = false;
    }

	private void Connect(HostData hostData) {
        // The host's NAT setting is copied before connecting, so the connection uses the same
        // method the host registered with.
        Network.useNat = hostData.useNat;
        if (Network.useNat) {
            log.Info("Using Nat punchthrough to connect to host");
        } else {
            log.Info("Connecting directly to host");
        }
		Network.Connect(hostData.ip, hostData.port);
        // Clearing the flag stops ShowHostList from being drawn, so Connect isn't triggered again
        // for the same host.
        NetworkManager.Instance.IsRequestingHostList = false;
	}
}
