// Stand-in for the Unity engine's NetworkView: only the members the game calls.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Sends RPCs for its object. No other peer exists in this process, so an RPC reaches only the
	/// [RPC] methods of this object's scripts, and only where its receivers include this peer.
	/// </summary>
	public class NetworkView : Behaviour
	{
		public int group;
		/// <summary>Each view, copies included, gets its own id.</summary>
		[NonSerialized]
		public NetworkViewID viewID = Network.AllocateViewID();

		/// <summary>The peer that owns this view.</summary>
		public new NetworkPlayer owner { get; private set; }

		/// <summary>All and AllBuffered include this peer, Server only on the server; Others never do.</summary>
		public void RPC(string name, RPCMode mode, params object[] args)
		{
			if (!Sendable(name))
			{
				return;
			}
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && Network.isServer)
			{
				Call(name, args);
			}
		}

		/// <summary>To one player: reaches this object's scripts when the target is this peer.</summary>
		public void RPC(string name, NetworkPlayer target, params object[] args)
		{
			if (Sendable(name) && target.Equals(Network.player))
			{
				Call(name, args);
			}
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

		/// <summary>Without a connection the engine only logs an error and calls nothing.</summary>
		private static bool Sendable(string name)
		{
			if (!Network.isClient && !Network.isServer)
			{
				Console.Out.WriteLine("Can't send RPC function since no connection was started: " + name);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Calls the [RPC] methods of that name on this object's scripts; a trailing NetworkMessageInfo
		/// names this peer as the sender, and a returned IEnumerator runs as a coroutine.
		/// </summary>
		private void Call(string name, object[] args)
		{
			bool found = false;
			foreach (Component c in gameObject.GetComponents(typeof(MonoBehaviour)))
			{
				foreach (MethodInfo method in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (method.Name != name || !method.IsDefined(typeof(RPC), true))
					{
						continue;
					}
					found = true;
					object[] callArgs = args;
					ParameterInfo[] parameters = method.GetParameters();
					if (parameters.Length == args.Length + 1 && parameters[args.Length].ParameterType == typeof(NetworkMessageInfo))
					{
						callArgs = new object[args.Length + 1];
						args.CopyTo(callArgs, 0);
						callArgs[args.Length] = new NetworkMessageInfo(Network.time, Network.player);
					}
					try
					{
						IEnumerator routine = method.Invoke(c, callArgs) as IEnumerator;
						if (routine != null)
						{
							((MonoBehaviour)c).StartCoroutine(routine);
						}
					}
					catch (TargetInvocationException e)
					{
						EngineHost.LogException(e.InnerException);
					}
				}
			}
			if (!found)
			{
				Debug.LogError(string.Format("RPC call failed because the function '{0}' does not exist in any script attached to '{1}'", name, gameObject.name));
			}
		}
	}
}
