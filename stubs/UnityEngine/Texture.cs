// Stand-in for the Unity engine's Texture: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Base of all textures.</summary>
	public class Texture : Object
	{
	}
}
