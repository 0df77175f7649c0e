// Stand-in for the Unity engine's NetworkView: only the members the game calls.
using System;

namespace UnityEngine
{
	/// <summary>Sends RPCs for its object; this stand-in has no transport, so nothing is ever connected.</summary>
	public class NetworkView : Behaviour
	{
		public int group;
		/// <summary>Each view, copies included, gets its own id.</summary>
		[NonSerialized]
		public NetworkViewID viewID = Network.AllocateViewID();

		/// <summary>The peer that owns this view.</summary>
		public new NetworkPlayer owner { get; private set; }

		/// <summary>Without a connection the engine only logs an error and calls nothing.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			Console.Out.WriteLine("Can't send RPC function since no connection was started: " + name);
		}

		/// <summary>To one player; without a connection the engine only logs an error and calls nothing.</summary>
		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			Console.Out.WriteLine("Can't send RPC function since no connection was started: " + name);
		}

		/// <summary>The view with this id, or null.</summary>
		public static NetworkView Find(NetworkViewID viewID)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(NetworkView)))
			{
				NetworkView view = (NetworkView)o;
				if (view.viewID == viewID)
				{
					return view;
				}
			}
			return null;
		}
	}
}
