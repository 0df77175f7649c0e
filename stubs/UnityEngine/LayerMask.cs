// Stand-in for the Unity engine's LayerMask: only the members the game calls.
using System;

namespace UnityEngine
{
	/// <summary>Layer names: the engine's built-in layers and the game's own from 8 upward.</summary>
	public struct LayerMask
	{
		private static readonly string[] layerNames = new string[]
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", null, null, null,
			"Vehicles", "PlaneTransitions", "PowerUps", "VehicleWalls", "MapOnly", "MapInvisible", null, null,
			null, null, null, null, null, null, null, null,
			null, null, null, null, null, null, null, null
		};

		/// <summary>The layer number of a name, or -1 if no layer has it.</summary>
		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(layerNames, layerName);
		}

		/// <summary>The name of a layer, or "" if it has none.</summary>
		public static string LayerToName(int layer)
		{
			return layerNames[layer] ?? "";
		}
	}
}
