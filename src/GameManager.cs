using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the game groups and the local player's data; survives level loads.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class GameManager : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(GameManager));

	private static GameManager instance;

	public static GameManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Instantiated for each new game group; carries the levels, TimeManager and JCsNetwork.
	/// </summary>
	public GameGroupData gameGroupPrefab;
	public bool UsePreferences = true;

	public GameObject powerUpBlinkMarker;
	public GameObject[] player;
	public float volumeFadeTime = 1f;

	private PlayerData playerSelfData;
	private GameGroupData currentGameGroup;
	private List<GameGroupData> gameGroups = new List<GameGroupData>();
	private string startupLevel;

	private int difficultyLevel = 10;
	private int proactiveLevel = 2;
	private int teamCount = 2;
	private int teamSize = 1;

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);

		// The manager is placed in the menu scene, so the scene it wakes in is the startup level.
		startupLevel = Application.loadedLevelName;
		playerSelfData = new PlayerData(UniqueIDManager.Instance.NewUniqueID(true), "Player", Color.white);
		playerSelfData.IsUserControlled = true;
	}

	void Start()
	{
		// Offline play also runs in a game group, so one exists before the menu is drawn.
		NetworkManager.Instance.Players.Add(playerSelfData);
		CreateGameGroup(playerSelfData.UniqueID, string.Format("{0}'s Game", playerSelfData.PlayerName));
	}

	public PlayerData PlayerSelfData
	{
		get { return playerSelfData; }
	}

	public GameGroupData CurrentGameGroup
	{
		get { return currentGameGroup; }
		set { currentGameGroup = value; }
	}

	public bool HasNoGameGroup
	{
		get { return currentGameGroup == null; }
	}

	/// <summary>
	/// Name of the menu scene.
	/// </summary>
	public string StartupLevel
	{
		get { return startupLevel; }
	}

	/// <summary>
	/// AI skill, 1 to 10.
	/// </summary>
	public int DifficultyLevel
	{
		get { return difficultyLevel; }
		set { difficultyLevel = Mathf.Clamp(value, 1, 10); }
	}

	/// <summary>
	/// How proactive the AI plays, 0 to 40.
	/// </summary>
	public int ProactiveLevel
	{
		get { return proactiveLevel; }
		set { proactiveLevel = Mathf.Clamp(value, 0, 40); }
	}

	public int TeamCount
	{
		get { return teamCount; }
		set { teamCount = Mathf.Clamp(value, 1, 4); }
	}

	public int TeamSize
	{
		get { return teamSize; }
		set { teamSize = Mathf.Clamp(value, 1, 5); }
	}

	/// <summary>
	/// Heading of the local player's cycle; forward while it has none.
	/// </summary>
	public Vector3 cycleDirection
	{
		get
		{
			CycleParameters cycle = playerSelfData.CycleParameters;
			return cycle != null ? cycle.transform.forward : Vector3.forward;
		}
	}

	/// <summary>
	/// Null if no group has this ID.
	/// </summary>
	public GameGroupData GetGameGroup(int id)
	{
		foreach (GameGroupData gameGroup in gameGroups)
		{
			if (gameGroup.UniqueID == id)
			{
				return gameGroup;
			}
		}
		return null;
	}

	public IEnumerator<GameGroupData> GetEnumerator()
	{
		return gameGroups.GetEnumerator();
	}

	/// <summary>
	/// The creator joins the new group at once.
	/// </summary>
	public void CreateGameGroup(int creatorID, string name)
	{
		GameGroupData gameGroup = (GameGroupData)Instantiate(gameGroupPrefab);
		gameGroup.UniqueID = UniqueIDManager.Instance.NewUniqueID();
		gameGroup.gameGroupName = name;
		gameGroups.Add(gameGroup);
		log.DebugFormat("Created {0}", gameGroup);

		gameGroup.RPCJoinGameGroup(creatorID);
	}

	/// <summary>
	/// Server side: records the vehicle a client chose; a sender it cannot resolve is refused with
	/// RPCPlayerChangedVehicleFailed.
	/// </summary>
	[RPC]
	public void RPCPlayerChangedVehicleServer(int vehicleType, NetworkMessageInfo info)
	{
		foreach (PlayerData player in NetworkManager.Instance.Players)
		{
			if (player.NetworkPlayer.Equals(info.sender))
			{
				player.CurrentVehicleType = (PlayerData.VehicleType)vehicleType;
				return;
			}
		}
		log.WarnFormat("Could not resolve sender of vehicle {0}", vehicleType);
		GUIMainConfig.Instance.networkView.RPC("RPCPlayerChangedVehicleFailed", info.sender);
	}
}
