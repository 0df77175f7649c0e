using UnityEngine;

/// <summary>
/// Base of the GUI windows that can be dragged by their title bar, resized by dragging their
/// lower right corner, minimized, and kept on screen when the screen changes size. The rect the
/// player gives the window is kept in the preferences under the window's name. The subclass sets
/// windowFunction before Initialize; whoever shows the window calls OnGUICustom during an OnGUI
/// pass.
/// </summary>
public class ResizableWindow : MonoBehaviour
{
	public int myDepth;
	public Rect windowRect = new Rect(10f, 10f, 300f, 200f);

	/// <summary>
	/// When true, the window keeps its place and size relative to the screen when the screen size
	/// changes; otherwise it keeps its size and is only moved back onto the screen.
	/// </summary>
	protected bool doResizeOnScreenResize;
	/// <summary>
	/// Draws the window body; set by the subclass before Initialize.
	/// </summary>
	protected GUI.WindowFunction windowFunction;

	private const float titleHeight = 20f;
	private const float gripSize = 16f;
	private const float minWidth = 120f;
	private const float minHeight = 60f;
	private int windowID;
	private bool minimized;
	private bool isResizing;
	private float lastScreenWidth;
	private float lastScreenHeight;

	/// <summary>
	/// A minimized window shows only its title bar.
	/// </summary>
	public bool Minimized
	{
		get { return minimized; }
	}

	private string RectKey
	{
		get { return name + "Rect"; }
	}

	/// <summary>
	/// Called at the end of the subclass's Awake.
	/// </summary>
	protected void Initialize()
	{
		windowID = GetInstanceID();
	}

	/// <summary>
	/// Reads the kept rect and puts it wholly on the screen.
	/// </summary>
	protected void Start()
	{
		windowRect = GamePreferences.Instance.GetRect(RectKey, windowRect);
		InitLastScreenSize();
		KeepOnScreen();
		doResizeOnScreenResize = true;
	}

	protected void InitLastScreenSize()
	{
		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;
	}

	/// <summary>
	/// Draws the window at its depth, first adapting it when the screen has changed size, and
	/// keeps the rect when dragging or resizing has changed it.
	/// </summary>
	public void OnGUICustom()
	{
		if (Screen.width != lastScreenWidth || Screen.height != lastScreenHeight)
		{
			if (doResizeOnScreenResize)
			{
				float scaleX = Screen.width / lastScreenWidth;
				float scaleY = Screen.height / lastScreenHeight;
				windowRect = new Rect(windowRect.x * scaleX, windowRect.y * scaleY, windowRect.width * scaleX, windowRect.height * scaleY);
			}
			InitLastScreenSize();
			KeepOnScreen();
		}
		Rect before = windowRect;
		GUI.depth = myDepth;
		Rect shown = new Rect(windowRect.x, windowRect.y, windowRect.width, minimized ? titleHeight : windowRect.height);
		shown = GUI.Window(windowID, shown, windowFunction, name);
		windowRect.x = shown.x;
		windowRect.y = shown.y;
		if (windowRect.x != before.x || windowRect.y != before.y || windowRect.width != before.width || windowRect.height != before.height)
		{
			GamePreferences.Instance.SetRect(RectKey, windowRect);
		}
	}

	/// <summary>
	/// No wider or higher than the screen, and wholly on it.
	/// </summary>
	private void KeepOnScreen()
	{
		windowRect.width = Mathf.Min(windowRect.width, Screen.width);
		windowRect.height = Mathf.Min(windowRect.height, Screen.height);
		windowRect.x = Mathf.Clamp(windowRect.x, 0f, Screen.width - windowRect.width);
		windowRect.y = Mathf.Clamp(windowRect.y, 0f, Screen.height - windowRect.height);
	}

	/// <summary>
	/// Called at the end of the window function: the button at the right of the title bar
	/// minimizes and restores, the lower right corner resizes, the rest of the title bar drags.
	/// </summary>
	protected void HandleDragOrResize(int id)
	{
		if (GUI.Button(new Rect(windowRect.width - titleHeight, 0f, titleHeight, titleHeight), minimized ? "+" : "-"))
		{
			minimized = !minimized;
		}
		Event e = Event.current;
		if (e.type == EventType.MouseDown && !minimized
		    && new Rect(windowRect.width - gripSize, windowRect.height - gripSize, gripSize, gripSize).Contains(e.mousePosition))
		{
			isResizing = true;
			e.Use();
		}
		else if (e.type == EventType.MouseDrag && isResizing)
		{
			windowRect.width = Mathf.Max(minWidth, windowRect.width + e.delta.x);
			windowRect.height = Mathf.Max(minHeight, windowRect.height + e.delta.y);
			e.Use();
		}
		else if (e.type == EventType.MouseUp)
		{
			isResizing = false;
		}
		GUI.DragWindow(new Rect(0f, 0f, windowRect.width - titleHeight, titleHeight));
	}
}
