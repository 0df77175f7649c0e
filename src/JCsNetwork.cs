using UnityEngine;

/// <summary>
/// Sends a game group's RPCs from the server to its players.
/// </summary>
[RequireComponent(typeof(GameGroupData))]
public class JCsNetwork : MonoBehaviour
{
	private GameGroupData GameGroup
	{
		get { return (GameGroupData)GetComponent(typeof(GameGroupData)); }
	}

	/// <summary>
	/// Players of the game group who are in a team.
	/// </summary>
	public int PlayerPlayingCount
	{
		get { return GameGroup.PlayersInTeams.Count; }
	}

	/// <summary>
	/// To every other peer; the server runs the call itself.
	/// </summary>
	public void RPCToAll(NetworkView view, string rpc, params object[] args)
	{
		view.RPC(rpc, RPCMode.Others, args);
	}

	/// <summary>
	/// Only to the players of the game group who are in a team.
	/// </summary>
	public void RPCToAllInLevel(NetworkView view, string rpc, params object[] args)
	{
		foreach (PlayerData player in GameGroup.PlayersInTeams)
		{
			view.RPC(rpc, player.NetworkPlayer, args);
		}
	}
}
