// Stand-in for the Unity engine's GUI: only the members the game calls; controls go through GUIHost.
using System.Globalization;

namespace UnityEngine
{
	/// <summary>Fixed-position immediate-mode controls and the shared GUI state.</summary>
	public static class GUI
	{
		public delegate void WindowFunction(int id);

		private static GUISkin currentSkin;
		private static GUISkin defaultSkin;

		public static bool enabled = true;
		public static bool changed;
		public static int depth;
		public static string tooltip = "";
		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		/// <summary>The skin in use; a default skin while none (or null) is set.</summary>
		public static GUISkin skin
		{
			get
			{
				if (currentSkin == null)
				{
					if (defaultSkin == null)
					{
						defaultSkin = new GUISkin();
					}
					return defaultSkin;
				}
				return currentSkin;
			}
			set { currentSkin = value; }
		}

		public static void Label(Rect position, GUIContent content)
		{
			GUIHost.Label(content.text);
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			GUIHost.Label(content.text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			GUIHost.Label(text);
		}

		/// <summary>Listed by the texture's name.</summary>
		public static void Label(Rect position, Texture image)
		{
			if (image != null)
			{
				GUIHost.Label(image.name);
			}
		}

		/// <summary>Listed like a texture label.</summary>
		public static void DrawTexture(Rect position, Texture image)
		{
			Label(position, image);
		}

		public static void Box(Rect position, string text)
		{
			GUIHost.Record("Box: " + text);
		}

		public static bool Button(Rect position, string text)
		{
			return GUIHost.Button(text, "");
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return GUIHost.Button(text, "", style);
		}

		public static bool Button(Rect position, GUIContent content)
		{
			return GUIHost.Button(content.text, content.tooltip);
		}

		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			return GUIHost.Button(content.text, content.tooltip, style);
		}

		public static bool Toggle(Rect position, bool value, GUIContent content)
		{
			return GUIHost.Toggle(value, content.text, content.tooltip);
		}

		/// <summary>Returns the value passed in.</summary>
		public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue)
		{
			GUIHost.Record("[Scrollbar " + value.ToString(CultureInfo.InvariantCulture) + "]");
			return value;
		}

		public static void BeginGroup(Rect position)
		{
		}

		public static void EndGroup()
		{
		}

		/// <summary>Lists the window's title with its place and size and draws its contents at once; returns
		/// the rectangle, moved if DragWindow took a drag of the mouse.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			GUIHost.Record(string.Format(CultureInfo.InvariantCulture, "Window: {0} at {1},{2} size {3}x{4}",
				text, clientRect.x, clientRect.y, clientRect.width, clientRect.height));
			return GUIHost.Window(id, clientRect, func);
		}

		/// <summary>A mouse press in position (window coordinates) starts dragging the window being drawn.</summary>
		public static void DragWindow(Rect position)
		{
			GUIHost.DragWindow(position);
		}

		/// <summary>Names the next control, so FocusControl and clicks can find it.</summary>
		public static void SetNextControlName(string name)
		{
			GUIHost.SetNextControlName(name);
		}

		public static void FocusControl(string name)
		{
			GUIHost.FocusControl(name);
		}

		/// <summary>Windows are not stacked in the stand-in, so there is no window focus to change.</summary>
		public static void FocusWindow(int windowID)
		{
		}

		/// <summary>Takes keyboard focus away from the focused text field.</summary>
		public static void UnfocusWindow()
		{
			GUIHost.FocusControl(null);
		}
	}
}
