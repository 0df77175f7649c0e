// Stand-in for the Unity engine's Light: only the members the game calls.
namespace UnityEngine
{
	/// <summary>A light source.</summary>
	public class Light : Behaviour
	{
		public float intensity = 1f;
	}
}
