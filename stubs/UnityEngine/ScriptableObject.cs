// Stand-in for the Unity engine's ScriptableObject: a data asset.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
