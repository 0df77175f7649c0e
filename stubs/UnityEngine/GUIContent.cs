// Stand-in for the Unity engine's GUIContent: only the members the game calls.
namespace UnityEngine
{
	/// <summary>The text of a control and the tooltip shown for it.</summary>
	public class GUIContent
	{
		public string text;
		public string tooltip;

		public GUIContent(string text)
			: this(text, "")
		{
		}

		public GUIContent(string text, string tooltip)
		{
			this.text = text;
			this.tooltip = tooltip;
		}
	}
}
