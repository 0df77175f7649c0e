// Stand-in for the Unity engine's Font: a placeholder asset, as text is not rendered.
namespace UnityEngine
{
	/// <summary>A font asset, only passed between styles.</summary>
	public class Font : Object
	{
	}
}
