/*
 * Redirects the console while the startup scene runs 200 frames, then checks that nothing printed
 * contains "[Exception]", that the managers exist, and that the performance window appears on
 * screen.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartupSceneTests
{
	[Fact]
	public void StartupSceneRunsWithEveryManagerAndNoException()
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		string screen;
		try
		{
			screen = TestEngine.Start("frames 200\nscreen\n");
		}
		finally
		{
			// Restored in finally, so the console is put back for later tests even if Start
			// throws.
			Console.SetOut(console);
		}

		Assert.False(log.ToString().Contains("[Exception]"), log.ToString());
		Assert.NotNull(GameManager.Instance.CurrentGameGroup);
		Assert.NotNull(NetworkManager.Instance);
		Assert.NotNull(SoundManager.Instance);
		Assert.Same(GUIMainConfig.Instance, AnimEffectBox.AEBInstance);
		Assert.Contains("Window: GUIPerformance", screen);
	}
}
