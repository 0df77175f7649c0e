// Stand-in for the Unity engine's GUILayoutOption: a fixed width or height for a layout control.
namespace UnityEngine
{
	/// <summary>Made by GUILayout.Width and GUILayout.Height.</summary>
	public sealed class GUILayoutOption
	{
		internal enum Type
		{
			Width,
			Height
		}

		internal readonly Type type;
		internal readonly float value;

		internal GUILayoutOption(Type type, float value)
		{
			this.type = type;
			this.value = value;
		}
	}
}
