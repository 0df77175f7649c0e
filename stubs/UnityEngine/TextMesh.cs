// Stand-in for the Unity engine's TextMesh: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Text shown in the 3D scene.</summary>
	public class TextMesh : Component
	{
		public string text = "";
	}
}
