using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Connection state, the master-server host list, the known players and the network groups.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class NetworkManager : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(NetworkManager));

	private static NetworkManager instance;

	public static NetworkManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Ordered by rights, so levels compare with &lt; and &gt;.
	/// </summary>
	public enum SecurityLevel { Illegal, Normal, RegisteredUser, PayingCustomer, BetaTest }

	/// <summary>
	/// Headless server.
	/// </summary>
	public bool isStandaloneServer;
	/// <summary>
	/// Server without visuals.
	/// </summary>
	public bool isServerSimplified;
	public bool isServerWithTestMode;
	public string mpGameTypeName = "LightCycleArena";
	/// <summary>
	/// Build version; hosts must announce the same in HostData.comment.
	/// </summary>
	public string mpGameComment = "1.0";
	public string clientVersion = "1.0";
	public bool filterNATHosts;
	public int minPlayersPerGameGroup = 4;
	public float pollingTimeout = 10f;

	private bool hasConnected;
	private bool isRequestingHostList;
	private bool isPollingTimedOut;
	private List<PlayerData> players = new List<PlayerData>();

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public bool IsStandaloneServer
	{
		get { return isStandaloneServer; }
	}

	public bool IsNetworkActive
	{
		get { return Network.isClient || Network.isServer; }
	}

	/// <summary>
	/// Set once this client is connected to the game server.
	/// </summary>
	public bool HasConnected
	{
		get { return hasConnected; }
		set { hasConnected = value; }
	}

	public int CurrentLobbyGroup
	{
		get { return 0; }
	}

	/// <summary>
	/// Group 1 holds the level's buffered RPCs, which are removed before each game.
	/// </summary>
	public int CurrentLevelGroup
	{
		get { return 1; }
	}

	public int CurrentChatGroup
	{
		get { return 2; }
	}

	public int CurrentManagementGroup
	{
		get { return 3; }
	}

	public bool IsRequestingHostList
	{
		get { return isRequestingHostList; }
		set { isRequestingHostList = value; }
	}

	public bool IsPollingTimedOut
	{
		get { return isPollingTimedOut; }
	}

	/// <summary>
	/// Only hosts that use NAT can be connected to.
	/// </summary>
	public bool FilterNATHosts
	{
		get { return filterNATHosts; }
	}

	public string ClientVersion
	{
		get { return clientVersion; }
	}

	public int MinPlayersPerGameGroup
	{
		get { return minPlayersPerGameGroup; }
	}

	/// <summary>
	/// All known players, the local one included.
	/// </summary>
	public List<PlayerData> Players
	{
		get { return players; }
	}

	public int PlayerCount
	{
		get { return players.Count; }
	}

	/// <summary>
	/// Null if the player is unknown.
	/// </summary>
	public PlayerData GetPlayer(int id)
	{
		foreach (PlayerData player in players)
		{
			if (player.UniqueID == id)
			{
				return player;
			}
		}
		return null;
	}

	/// <summary>
	/// Exact names only; loose also matches a name that starts with the given one in any case,
	/// to suggest it.
	/// </summary>
	public PlayerData FindPlayerByName(string name, bool loose)
	{
		foreach (PlayerData player in players)
		{
			if (player.PlayerName.Equals(name)
			    || (loose && name.Length > 0 && player.PlayerName.StartsWith(name, StringComparison.OrdinalIgnoreCase)))
			{
				return player;
			}
		}
		return null;
	}

	/// <summary>
	/// Requests the hosts of this game type from the master server and polls until some are
	/// listed or pollingTimeout seconds have passed. The menu shows the list while
	/// IsRequestingHostList is set; a time-out sets IsPollingTimedOut and ends the request at the
	/// end of that frame, after the menu has shown it.
	/// </summary>
	public IEnumerator GetHostList(string user, string userData)
	{
		log.InfoFormat("Requesting the host list for {0}", user.Length > 0 ? user : "the test client");
		MasterServer.ClearHostList();
		MasterServer.RequestHostList(mpGameTypeName);
		isRequestingHostList = true;
		isPollingTimedOut = false;
		float startTime = Time.realtimeSinceStartup;
		while (isRequestingHostList && MasterServer.PollHostList().Length == 0)
		{
			if (Time.realtimeSinceStartup - startTime > pollingTimeout)
			{
				log.InfoFormat("No host found after {0} s", pollingTimeout);
				isPollingTimedOut = true;
				yield return new WaitForEndOfFrame();
				isRequestingHostList = false;
				yield break;
			}
			yield return null;
		}
	}

	void OnConnectedToServer()
	{
		log.Info("Connected to the game server");
		hasConnected = true;
	}

	/// <summary>
	/// The login is the connection to the game server, so its failure is shown as the
	/// authentication error.
	/// </summary>
	void OnFailedToConnect(NetworkConnectionError error)
	{
		log.WarnFormat("Could not connect to the game server: {0}", error);
		hasConnected = false;
		GUIMainConfig.Instance.AuthenticationFailed(string.Format("Could not connect to the game server: {0}", error));
	}

	/// <summary>
	/// The other players and the sessions' play were the server's; only the local player stays,
	/// and the player returns to the menu scene, where the menu fades back in.
	/// </summary>
	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		log.InfoFormat("Disconnected from the game server: {0}", info);
		hasConnected = false;
		PlayerData self = GameManager.Instance.PlayerSelfData;
		players.Clear();
		players.Add(self);
		foreach (GameGroupData gameGroup in GameManager.Instance)
		{
			gameGroup.ServerDisconnected();
		}
		Application.LoadLevel(GameManager.Instance.StartupLevel);
	}

	[RPC]
	public void RPCSetUserIsPlayerAIServer(int id, bool isAI)
	{
		PlayerData player = GetPlayer(id);
		if (player == null)
		{
			log.WarnFormat("Could not resolve player {0}", id);
			return;
		}
		player.IsPlayerAI = isAI;
	}
}
