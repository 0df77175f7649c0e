using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The chat window once the test client has connected to a registered host.
/// </summary>
public class ChatTests : IDisposable
{
	public ChatTests()
	{
		LobbyTests.Begin();
		// A round played before keeps the player in its team; the chat is tried outside one.
		GameManager.Instance.PlayerSelfData.Team = null;
		Program.RegisterHost("Arena");
		TestEngine.Run("click Start Testclient\nframes 3\n");
	}

	public void Dispose()
	{
		LobbyTests.End();
	}

	/// <summary>
	/// Enter focuses the chat; each line is typed into it and sent with Return.
	/// </summary>
	private static string Say(params string[] lines)
	{
		StringBuilder commands = new StringBuilder("key Return\nframes 1\n");
		foreach (string line in lines)
		{
			commands.Append("type ").Append(line).Append("\nframes 1\nkey Return\nframes 1\n");
		}
		return TestEngine.Run(commands.Append("screen\n").ToString());
	}

	[Fact]
	public void CommandsChangeTheModeOrAnswerWithTheirErrors()
	{
		string name = GameManager.Instance.PlayerSelfData.PlayerName;
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		string screen;
		try
		{
			Assert.Contains("Label: Enter /help for all available chat commands", TestEngine.Run("screen\n"));
			Assert.Contains("Label: ====== Chat help ======", Say("Hello", "?"));
			screen = Say("/cls", "/g", "/team Spread!", "/global Anyone there?", "/w " + name.ToLowerInvariant() + " psst",
				"/tell Nobody hi", "/w", "/gloabl typo", "/t " + name + " hi me", "and again");
		}
		finally
		{
			Console.SetOut(console);
		}

		Assert.DoesNotContain("[Exception]", log.ToString());
		Assert.DoesNotContain("Hello", screen);
		Assert.DoesNotContain("Chat help", screen);
		Assert.DoesNotContain("Label: You: " + Environment.NewLine, screen);
		Assert.Contains("Label: You can only start team-chat when you're in a team!", screen);
		Assert.Contains("Label: You tell all: Anyone there?", screen);
		Assert.Contains("Label: Did you look for " + name + "? Please make sure case ans spelling is correct - your message was discarded!", screen);
		Assert.Contains("Label: Nobody is currently not online or name was misspelled - your message was discarded!", screen);
		Assert.Contains("Label: '/gloabl' is not a legal command, message discarded!", screen);
		Assert.Contains("Label: You whisper to " + name + ": hi me", screen);
		Assert.Contains("Label: You whisper to " + name + ": and again", screen);
	}
}
