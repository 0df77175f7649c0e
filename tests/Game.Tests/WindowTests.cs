/*
 * Starts the scene and shows the performance window at a fixed rect before each test; Dispose
 * resets both the window and the saved preference, so a moved rect does not carry into later
 * tests. Drag commands move the window by its title or resize it from its bottom-right corner.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The resizable windows (the performance window from the start) and the system messages.
/// </summary>
public class WindowTests : IDisposable
{
	private static readonly Rect defaultRect = new Rect(10f, 10f, 300f, 200f);

	public WindowTests()
	{
		TestEngine.Start("frames 150\n");
		GUIPerformance.Instance.showPerformance = true;
		GUIPerformance.Instance.windowRect = defaultRect;
		TestEngine.Run("frames 1\n");
	}

	public void Dispose()
	{
		GUIPerformance.Instance.windowRect = defaultRect;
		GamePreferences.Instance.SetRect("GUIPerformanceRect", defaultRect);
	}

	[Fact]
	public void AMovedAndResizedWindowKeepsItsRectAcrossStarts()
	{
		// Dragging from (50, 15) by (200, 100) moves the window from 10,10 to 210,110; dragging
		// from (500, 300), near the corner at 510,310, by (40, -50) resizes it from 300x200 to
		// 340x150.
		string screen = TestEngine.Run("drag 50 15 200 100\nframes 1\ndrag 500 300 40 -50\nframes 1\nscreen\n");
		Assert.Contains("Window: GUIPerformance at 210,110 size 340x150", screen);

		// A new start: the window's object is made afresh from the scene and reads its rect back.
		UnityEngine.Object.Destroy(GUIPerformance.Instance.gameObject);
		TestEngine.Run("frames 1\n");
		screen = TestEngine.Start("frames 2\nscreen\n");
		Assert.Contains("Window: GUIPerformance at 210,110 size 340x150", screen);
	}

	[Fact]
	public void AWindowStaysOnTheScreenWhenTheScreenGetsSmaller()
	{
		int width = Screen.width;
		int height = Screen.height;
		try
		{
			Screen.SetResolution(1024, 768, false);
			// The window ends at 660,510, which is legal at 1024x768; at 640x480 it is pushed back
			// to 640 - 300 = 340 and 480 - 200 = 280.
			TestEngine.Run("frames 1\ndrag 50 15 650 500\nframes 1\n");
			Screen.SetResolution(640, 480, false);
			string screen = TestEngine.Run("frames 1\nscreen\n");
			Assert.Contains("Window: GUIPerformance at 340,280 size 300x200", screen);
		}
		finally
		{
			Screen.SetResolution(width, height, false);
		}
	}

	[Fact]
	public void ASystemMessageShowsForItsTime()
	{
		GUISystemMessages.Instance.ShowGameMessage("A message for the test");
		Assert.Contains("Label: A message for the test", TestEngine.Run("frames 1\nscreen\n"));
		// The message is still shown after 240 frames and gone 20 frames later.
		Assert.Contains("Label: A message for the test", TestEngine.Run("frames 240\nscreen\n"));
		Assert.DoesNotContain("A message for the test", TestEngine.Run("frames 20\nscreen\n"));
	}
}
