// Stand-in for the Unity engine's RPC attribute: marks a method callable through NetworkView.RPC.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute
	{
	}
}
