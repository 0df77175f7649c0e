/*
 * Checks that preferences written through GamePreferences read back, that FormatFloatTime gives
 * the expected text forms, that Encrypt and Decrypt round-trip, and that persistent managers stay
 * single across a level load.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class FoundationTests
{
	[Fact]
	public void GamePreferencesStoreAndReadBackThroughPlayerPrefs()
	{
		TestEngine.Start("frames 1\n");
		GamePreferences prefs = GamePreferences.Instance;
		prefs.SetInt("test.int", 42);
		prefs.SetBool("test.bool", true);
		prefs.SetColor("test.colour", new Color(0.25f, 0.5f, 0.75f, 1f));
		prefs.SetRect("test.rect", new Rect(10f, 20f, 300f, 400f));

		Assert.Equal(42, prefs.GetInt("test.int", 0));
		Assert.True(prefs.GetBool("test.bool", false));
		Assert.Equal(new Color(0.25f, 0.5f, 0.75f, 1f), prefs.GetColor("test.colour", Color.black));
		Assert.Equal(new Rect(10f, 20f, 300f, 400f), prefs.GetRect("test.rect", new Rect(0f, 0f, 1f, 1f)));
		// The rect is stored under one key per field, such as test.rect.height, in the prefs file
		// the test engine uses.
		Assert.Contains("test.rect.height", File.ReadAllText(TestEngine.PrefsFile));
	}

	[Fact]
	public void FormatFloatTimeForms()
	{
		// 3665 s is 1 h 1 min 5 s; 7.9 s loses its fraction and shows as 0:07.
		Assert.Equal("1:01:05", JCsUnityUtils.FormatFloatTime(3665f));
		Assert.Equal("0:07", JCsUnityUtils.FormatFloatTime(7.9f));
		Assert.Equal("0:00:07", JCsUnityUtils.FormatFloatTime(7f, true, false));
		Assert.Equal("2:05", JCsUnityUtils.FormatFloatTime(125f, false, false));
		Assert.Equal("7s", JCsUnityUtils.FormatFloatTime(7f, false, false));
	}

	[Fact]
	public void EncryptAndDecryptRoundTrip()
	{
		string secret = "player:Name 0123456789 with a longer tail than the key";
		string encrypted = JCsUnityUtils.Encrypt(secret);
		Assert.NotEqual(secret, encrypted);
		Assert.Equal(secret, JCsUnityUtils.Decrypt(encrypted));
	}

	[Fact]
	public void PersistentObjectsKeepOneInstanceAcrossLoadLevel()
	{
		TestEngine.Start("frames 2\n");
		JCsInputManager input = JCsInputManager.Instance;
		Application.LoadLevel(Scenes.StartupLevel);
		TestEngine.Run("frames 2\n");

		// After LoadLevel and two frames, the same input manager instance is still there, and
		// there is no second copy of it or of the music manager.
		Assert.Same(input, JCsInputManager.Instance);
		Assert.Single(Object.FindObjectsOfType(typeof(JCsInputManager)));
		Assert.Single(Object.FindObjectsOfType(typeof(MusicManager)));
	}
}
