// Stand-in for the Unity engine's Skybox: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Sky drawn behind a camera; only its enabled flag is used.</summary>
	public class Skybox : Behaviour
	{
	}
}
