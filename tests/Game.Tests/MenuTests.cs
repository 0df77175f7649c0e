/*
 * Starts the menu through TestEngine and checks the screen dumps, whose entries begin with "| ",
 * along with the menu, animation box and sound manager state. StartMenu runs enough frames for the
 * menu's one-time login load check to finish and turns sound back on. One test instead launches
 * the program twice as separate dotnet processes that share a temporary preferences file. This
 * checks that settings typed in the first run appear in the second.
 */
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Lets LoginLoadTester (0.5 s to 2.5 s after the menu's Start, once per process) finish first.
	/// </summary>
	private static GUIMainConfig StartMenu()
	{
		// At 50 fps, 130 frames are 2.6 s, just past the 2.5 s end of LoginLoadTester's window.
		TestEngine.Start("frames 130\n");
		// Undoes the muting done by the test client's start, so sound-dependent checks can run.
		SoundManager.Instance.CurrentAudioMode = SoundManager.AudioMode.AllSound;
		return GUIMainConfig.Instance;
	}

	[Fact]
	public void ConfigureOpensThePagesAndASettingReachesItsManager()
	{
		GUIMainConfig menu = StartMenu();
		// Starting closed lets the first dump show the menu without any configuration page.
		menu.isConfigurationScreen = false;

		string closed = TestEngine.Run("frames 1\nscreen\n");
		// Ctrl+C opens the configuration, shown by isConfigurationScreen turning true; the click
		// and 60 frames then select the game page and let it fade in.
		string opened = TestEngine.Run("hold left ctrl\nframes 1\nkey c\nframes 1\nrelease left ctrl\nclick Game Configuration\nframes 60\nscreen\n");
		// Five frames into the page switch, the fade hides the new page's contents.
		string fading = TestEngine.Run("click System Settings\nframes 5\nscreen\n");
		// The 60 frames finish the switch; the two frames after the click let the choice reach
		// SoundManager.
		string system = TestEngine.Run("frames 60\nclick No Music - but Effects\nframes 1\nframes 1\nscreen\n");

		Assert.Contains("| [Button] [C]onfigure", closed);
		Assert.DoesNotContain("Game Configuration", closed);
		Assert.True(menu.isConfigurationScreen);
		Assert.Contains("| [Toggle on] Game Configuration", opened);
		Assert.Contains("| Label: Configuration for Multiplayer", opened);
		Assert.DoesNotContain("Screen Resolution", fading);
		Assert.Contains("| [Toggle on] System Settings", system);
		Assert.Contains("| Label: Screen Resolution", system);
		Assert.Contains("| [Toggle on] No Music - but Effects", system);
		Assert.Equal(SoundManager.AudioMode.OnlyEffects, SoundManager.Instance.CurrentAudioMode);

		// Puts sound back to AllSound for the other tests.
		SoundManager.Instance.CurrentAudioMode = SoundManager.AudioMode.AllSound;
	}

	[Fact]
	public void AnimationsRunOverTheirTimeWithTheirSounds()
	{
		GUIMainConfig menu = StartMenu();
		menu.isConfigurationScreen = true;
		AnimEffectBox box = AnimEffectBox.AEBInstance;

		box.StartAnimation(AnimEffectBox.AnimType.FadeIn);
		string shown = TestEngine.Run("frames 30\nscreen\n");
		// Picks the page not currently shown, so that a click on it while the box is off can be
		// checked for having no effect.
		string otherPage = shown.Contains("| [Toggle on] System Settings") ? "Game Configuration" : "System Settings";

		// The fade-out sound starts in the same call, before any frame runs.
		box.StartAnimation(AnimEffectBox.AnimType.FadeOut);
		Assert.True(box.soundFadeOut.isPlaying);
		TestEngine.Run("frames 10\n");
		Assert.True(box.IsFadingOutToOff);
		Assert.False(box.IsOffOrInvisible);
		// After 30 frames in all, the box is off; the click made while it is invisible is tested
		// below.
		string off = TestEngine.Run("frames 20\nclick " + otherPage + "\nframes 60\nscreen\n");
		Assert.True(box.IsOffOrInvisible);
		Assert.True(box.AllAnimationsDone);
		Assert.DoesNotContain("| Box:", off);
		Assert.DoesNotContain("| [Toggle", off);

		box.StartAnimation(AnimEffectBox.AnimType.FadeIn);
		string appearing = TestEngine.Run("frames 10\nscreen\n");
		Assert.False(box.IsFadedIn);
		// The page clicked while the box was off is still unselected, so the click did nothing.
		Assert.Contains("| [Toggle off] " + otherPage, appearing);
		TestEngine.Run("frames 20\n");
		Assert.True(box.IsFadedIn);

		// Fading out and back in takes more than 30 frames but is done within 60.
		box.StartAnimation(AnimEffectBox.AnimType.FadeOutIn);
		TestEngine.Run("frames 30\n");
		Assert.False(box.AllAnimationsDone);
		TestEngine.Run("frames 30\n");
		Assert.True(box.IsFadedIn);

		// The bump plays its sound at once and leaves the box faded in after 13 frames.
		box.StartAnimation(AnimEffectBox.AnimType.Bump);
		Assert.True(box.soundBump.isPlaying);
		TestEngine.Run("frames 13\n");
		Assert.True(box.IsFadedIn);
	}

	[Fact]
	public void FadedOutPageStillRunsSoTheTimeOutBringsItBack()
	{
		GUIMainConfig menu = StartMenu();
		GamePreferences.Instance.SetString("UserName", "tester");
		menu.LoadPreferences();
		menu.selectedGameType = GUIMainConfig.GameType.Multiplayer;
		menu.isConfigurationScreen = true;
		NetworkManager.Instance.IsRequestingHostList = false;
		AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.FadeIn);

		// Clicking Start Testclient fades the page out, but its host-list request keeps running
		// while the page is hidden.
		string hidden = TestEngine.Run("frames 30\nclick Start Testclient\nframes 40\nscreen\n");
		Assert.True(AnimEffectBox.AEBInstance.IsOffOrInvisible);
		Assert.True(NetworkManager.Instance.IsRequestingHostList);
		Assert.DoesNotContain("| [Button] Start Testclient", hidden);

		// Within 560 frames (11.2 s at 50 fps), the poll times out and the page fades back in with
		// the retry message.
		string back = TestEngine.Run("frames 560\nscreen\n");
		Assert.True(AnimEffectBox.AEBInstance.IsFadedIn);
		Assert.False(NetworkManager.Instance.IsRequestingHostList);
		Assert.Contains("| [Button] Start Testclient", back);
		Assert.Contains("| Label: Server not found - please try again later!", back);

		GamePreferences.Instance.SetString("UserName", "");
	}

	[Fact]
	public void NameWallColourAndGameTypeComeBackInTheNextStart()
	{
		// The process id in the name keeps separate test runs from sharing a preferences file.
		string prefs = Path.Combine(Path.GetTempPath(), "menu-tests-prefs-" + System.Environment.ProcessId + ".txt");
		// Deleting the file first makes the first run start from no saved preferences.
		File.Delete(prefs);
		// Shared opening for both runs: Ctrl+C opens the configuration.
		string configure = "frames 2\nhold left ctrl\nframes 1\nkey c\nframes 1\nrelease left ctrl\nframes 2\n";
		try
		{
			// The first run picks Multiplayer, types the name and sets sliders 2 to 4, which the
			// second run shows as colour 0.9 0.8 0.1.
			string first = StartProgram(prefs, configure + "screen\nclick [M]ultiplayer\nframes 1\ntype Kevin\nframes 1\n"
				+ "click Slider 2\ntype 0.9\nframes 2\nclick Slider 3\ntype 0.8\nframes 2\nclick Slider 4\ntype 0.1\nframes 2\n");
			string second = StartProgram(prefs, configure + "screen\n");

			// Before Multiplayer is picked, the first run's dump shows the tutorial page.
			Assert.Contains("| Label: The Illumination Tutorial", first);
			Assert.Contains("| [TextField 0] Kevin", second);
			Assert.Contains("(colour 0.9 0.8 0.1)", second);
			Assert.Contains("| [Toggle on] [M]ultiplayer", second);
			Assert.Contains("| Label: Configuration for Multiplayer", second);
		}
		finally
		{
			// Removes the preferences file even when an assertion fails.
			File.Delete(prefs);
		}
	}

	/// <summary>
	/// Runs the start as its own process, with its preferences in that file.
	/// </summary>
	private static string StartProgram(string prefsFile, string commands)
	{
		// Runs the assembly that holds Program through the dotnet host.
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\"");
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.UseShellExecute = false;
		// The environment variable points the child's preferences at the given file, so both runs
		// read and write the same one.
		info.Environment["UNITY_PLAYERPREFS"] = prefsFile;
		using (Process process = Process.Start(info))
		{
			// Closing input ends the command script.
			process.StandardInput.Write(commands);
			process.StandardInput.Close();
			// Output is read to the end before waiting; waiting first could block if the child
			// filled the output pipe.
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}
}
