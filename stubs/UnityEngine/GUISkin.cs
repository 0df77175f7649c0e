// Stand-in for the Unity engine's GUISkin: only the members the game calls.
using System;

namespace UnityEngine
{
	/// <summary>The styles of the standard controls, and custom styles found by name.</summary>
	public class GUISkin : ScriptableObject
	{
		public GUIStyle label = new GUIStyle();
		public GUIStyle button = new GUIStyle();
		public GUIStyle toggle = new GUIStyle();
		public GUIStyle textField = new GUIStyle();
		public GUIStyle horizontalScrollbar = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];

		/// <summary>The custom style of that name (case ignored), or null.</summary>
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle style in customStyles)
			{
				if (string.Equals(style.name, styleName, StringComparison.OrdinalIgnoreCase))
				{
					return style;
				}
			}
			return null;
		}
	}
}
