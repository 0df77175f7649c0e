// Stand-in for the Unity engine's GUILayout: only the members the game calls; controls go through GUIHost.
using System.Globalization;

namespace UnityEngine
{
	/// <summary>Auto-layout controls. Groups, areas, scroll views and spaces add no line.</summary>
	public static class GUILayout
	{
		/// <summary>
		/// The layout options are ignored here, as is the style in the style overloads; in Unity
		/// they set the label's look and its size in the layout.
		/// </summary>
		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUIHost.Label(text);
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIHost.Label(text);
		}

		public static void Label(GUIContent content, params GUILayoutOption[] options)
		{
			GUIHost.Label(content.text);
		}

		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			GUIHost.Label(content.text);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUIHost.Button(text, "");
		}

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIHost.Button(text, "", style);
		}

		public static bool Button(GUIContent content, params GUILayoutOption[] options)
		{
			return GUIHost.Button(content.text, content.tooltip);
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			return GUIHost.Toggle(value, text, "");
		}

		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIHost.Toggle(value, content.text, content.tooltip);
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			return GUIHost.TextField(text, -1);
		}

		/// <summary>Typed text is cut to maxLength characters.</summary>
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
		{
			return GUIHost.TextField(text, maxLength);
		}

		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			return GUIHost.TextField(text, -1, style);
		}

		/// <summary>Set by typing a number while it has focus.</summary>
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			return GUIHost.Slider(value, leftValue, rightValue);
		}

		/// <summary>Set by typing a number while it has focus.</summary>
		public static float VerticalSlider(float value, float topValue, float bottomValue, params GUILayoutOption[] options)
		{
			return GUIHost.Slider(value, topValue, bottomValue);
		}

		/// <summary>Returns the value passed in.</summary>
		public static float HorizontalScrollbar(float value, float size, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			GUIHost.Record("[Scrollbar " + value.ToString(CultureInfo.InvariantCulture) + "]");
			return value;
		}

		/// <summary>
		/// Unity leaves a gap of this many pixels in the current layout direction; here the amount
		/// is dropped and nothing is recorded.
		/// </summary>
		public static void Space(float pixels)
		{
		}

		public static void FlexibleSpace()
		{
		}

		public static void BeginArea(Rect screenRect)
		{
		}

		public static void EndArea()
		{
		}

		public static void BeginHorizontal(params GUILayoutOption[] options)
		{
		}

		public static void EndHorizontal()
		{
		}

		public static void BeginVertical(params GUILayoutOption[] options)
		{
		}

		public static void EndVertical()
		{
		}

		/// <summary>Returns the scroll position unchanged.</summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition)
		{
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}

		public static GUILayoutOption Width(float width)
		{
			return new GUILayoutOption(GUILayoutOption.Type.Width, width);
		}

		public static GUILayoutOption Height(float height)
		{
			return new GUILayoutOption(GUILayoutOption.Type.Height, height);
		}
	}
}
