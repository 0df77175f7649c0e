using UnityEngine;

/// <summary>
/// Base of the GUI windows that can be dragged by their title bar, minimized, and scaled with the
/// screen. The subclass sets windowFunction before Initialize; whoever shows the
/// window calls OnGUICustom during an OnGUI pass.
/// </summary>
public class ResizableWindow : MonoBehaviour
{
	public int myDepth;
	public Rect windowRect = new Rect(10f, 10f, 300f, 200f);

	/// <summary>
	/// When true, the window keeps its place and size relative to the screen when the screen size
	/// changes.
	/// </summary>
	protected bool doResizeOnScreenResize;
	/// <summary>
	/// Draws the window body; set by the subclass before Initialize.
	/// </summary>
	protected GUI.WindowFunction windowFunction;

	private const float titleHeight = 20f;
	private int windowID;
	private bool minimized;
	private float lastScreenWidth;
	private float lastScreenHeight;

	/// <summary>
	/// A minimized window shows only its title bar.
	/// </summary>
	public bool Minimized
	{
		get { return minimized; }
	}

	/// <summary>
	/// Called at the end of the subclass's Awake.
	/// </summary>
	protected void Initialize()
	{
		windowID = GetInstanceID();
	}

	protected void Start()
	{
		InitLastScreenSize();
		doResizeOnScreenResize = true;
	}

	protected void InitLastScreenSize()
	{
		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;
	}

	/// <summary>
	/// Draws the window, scaling it first when the screen has changed size.
	/// </summary>
	public void OnGUICustom()
	{
		if (doResizeOnScreenResize && (Screen.width != lastScreenWidth || Screen.height != lastScreenHeight))
		{
			float scaleX = Screen.width / lastScreenWidth;
			float scaleY = Screen.height / lastScreenHeight;
			windowRect = new Rect(windowRect.x * scaleX, windowRect.y * scaleY, windowRect.width * scaleX, windowRect.height * scaleY);
			InitLastScreenSize();
		}
		Rect shown = new Rect(windowRect.x, windowRect.y, windowRect.width, minimized ? titleHeight : windowRect.height);
		shown = GUI.Window(windowID, shown, windowFunction, name);
		windowRect.x = shown.x;
		windowRect.y = shown.y;
	}

	/// <summary>
	/// Called at the end of the window function: the button at the right of the title bar
	/// minimizes, the rest of the title bar drags.
	/// </summary>
	protected void HandleDragOrResize(int id)
	{
		if (GUI.Button(new Rect(windowRect.width - titleHeight, 0f, titleHeight, titleHeight), minimized ? "+" : "-"))
		{
			minimized = !minimized;
		}
		GUI.DragWindow(new Rect(0f, 0f, windowRect.width - titleHeight, titleHeight));
	}
}
