// Stand-in for the Unity engine's GUIStyle: only the members the game calls.
namespace UnityEngine
{
	/// <summary>How a control looks; sizes are estimated at 8 pixels per character and 20 pixels per line.</summary>
	public class GUIStyle
	{
		private const float CharWidth = 8f;
		private const float LineHeight = 20f;

		public string name = "";
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public Font font;
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset margin = new RectOffset();
		public bool wordWrap;

		public GUIStyle()
		{
		}

		/// <summary>A copy of other; its state and margin are copied too, not shared.</summary>
		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			alignment = other.alignment;
			font = other.font;
			normal.textColor = other.normal.textColor;
			margin.left = other.margin.left;
			margin.right = other.margin.right;
			margin.top = other.margin.top;
			margin.bottom = other.margin.bottom;
			wordWrap = other.wordWrap;
		}

		/// <summary>The size of the content on one line.</summary>
		public Vector2 CalcSize(GUIContent content)
		{
			return new Vector2(content.text.Length * CharWidth, LineHeight);
		}

		/// <summary>The height of the content at that width, over several lines when wordWrap is on.</summary>
		public float CalcHeight(GUIContent content, float width)
		{
			if (!wordWrap)
			{
				return LineHeight;
			}
			return LineHeight * System.Math.Max(1, (int)System.Math.Ceiling(content.text.Length * CharWidth / width));
		}
	}
}
