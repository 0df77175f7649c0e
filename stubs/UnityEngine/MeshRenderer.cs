// Stand-in for the Unity engine's MeshRenderer: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Renderer of a mesh.</summary>
	public class MeshRenderer : Renderer
	{
	}
}
