/*
 * Drives the lobby through TestEngine command scripts (frames, click, screen) and checks the
 * dumped screen text together with the NetworkManager and Network flags. The constructor calls
 * Begin and Dispose calls End, so each test starts with no registered host, a short polling
 * timeout and the multiplayer configuration page open. End then puts back the timeout that Begin
 * saved. Hosts are added with Program.RegisterHost as a comma-separated name, an optional version
 * and an optional "nat" marker, and removed with MasterServer.UnregisterHost.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The multiplayer lobby's client side: the test client's host-list request against the hosts
/// registered in the master-server stand-in.
/// </summary>
public class LobbyTests : IDisposable
{
	/// <summary>
	/// Holds the manager's own timeout, saved in Begin and written back in End; 10f is only what it
	/// holds before the first Begin.
	/// </summary>
	private static float pollingTimeout = 10f;

	public LobbyTests()
	{
		Begin();
	}

	public void Dispose()
	{
		End();
	}

	/// <summary>
	/// Starts without hosts and a short time-out, lets the automatic test client of the first start
	/// run out, and opens the multiplayer page.
	/// </summary>
	internal static void Begin()
	{
		// Clears hosts left by an earlier test, so the automatic test client of this start finds
		// none.
		MasterServer.UnregisterHost();
		// One frame is enough to create NetworkManager.Instance before its timeout is read.
		TestEngine.Start("frames 1\n");
		pollingTimeout = NetworkManager.Instance.pollingTimeout;
		// With 0.2 s, the automatic poll of the first start runs out well inside the next 150
		// frames (3 s at the 50 fps EngineHost otherwise runs at).
		NetworkManager.Instance.pollingTimeout = 0.2f;
		TestEngine.Run("frames 150\n");
		// Game type, screen flag and fade-in are set directly, so the following click opens the
		// multiplayer page that holds the Start Testclient button.
		GUIMainConfig.Instance.selectedGameType = GUIMainConfig.GameType.Multiplayer;
		GUIMainConfig.Instance.isConfigurationScreen = true;
		GUIMainConfig.Instance.StartAnimation(AnimEffectBox.AnimType.FadeIn);
		// The 30 frames let the fade-in finish before the click; the 60 after it let the page
		// settle.
		TestEngine.Run("frames 30\nclick Game Configuration\nframes 60\n");
	}

	internal static void End()
	{
		// Leaves any host a test joined, so the next test starts unconnected.
		Network.Disconnect();
		MasterServer.UnregisterHost();
		NetworkManager.Instance.pollingTimeout = pollingTimeout;
		// Turns off the NAT filter that SeveralHostsAreListedWithTheNatFilter switches on.
		NetworkManager.Instance.filterNATHosts = false;
		// Clears the request flag in case a test ends while a host-list request is still open.
		NetworkManager.Instance.IsRequestingHostList = false;
	}

	[Fact]
	public void WithoutHostsThePollTimesOutAndTheTestClientCanStartAgain()
	{
		// A single frame after the click already shows the polling label.
		string screen = TestEngine.Run("click Start Testclient\nframes 1\nscreen\n");
		Assert.Contains("Label: Polling...", screen);

		// Eleven single frames dumped one after another cover 0.22 s at 50 fps, just past the 0.2
		// s timeout, so one of the dumps holds the timeout label.
		screen = TestEngine.Run("frames 1\nscreen\nframes 1\nscreen\nframes 1\nscreen\nframes 1\nscreen\nframes 1\nscreen\n"
			+ "frames 1\nscreen\nframes 1\nscreen\nframes 1\nscreen\nframes 1\nscreen\nframes 1\nscreen\nframes 1\nscreen\n");
		Assert.Contains("Label: Server not found - please retry!", screen);
		Assert.True(NetworkManager.Instance.IsPollingTimedOut);
		Assert.False(NetworkManager.Instance.IsRequestingHostList);

		// After 30 more frames the retry message changes and the start button comes back.
		screen = TestEngine.Run("frames 30\nscreen\n");
		Assert.Contains("Label: Server not found - please try again later!", screen);
		Assert.Contains("[Button] Start Testclient", screen);
		Assert.DoesNotContain("Polling...", screen);
		Assert.False(Network.isClient);
	}

	[Fact]
	public void OneHostConnectsByItselfOnlyWithThisBuildsVersion()
	{
		// The only host reports version 0.9, so the client shows the mismatch and does not
		// connect.
		Program.RegisterHost("Old Arena,0.9");
		string screen = TestEngine.Run("click Start Testclient\nframes 2\nscreen\n");
		Assert.Contains("Label: Server currently running is for version 0.9, this build is for 1.0!", screen);
		Assert.False(Network.isClient);

		// Removes the old host and clears the request flag, so the next click starts a fresh
		// request.
		MasterServer.UnregisterHost();
		NetworkManager.Instance.IsRequestingHostList = false;
		// A host without a version is accepted by this build: the client connects by itself.
		Program.RegisterHost("Arena");
		screen = TestEngine.Run("click Start Testclient\nframes 3\nscreen\n");
		Assert.True(Network.isClient);
		Assert.True(NetworkManager.Instance.HasConnected);
		Assert.True(NetworkManager.Instance.IsNetworkActive);
		Assert.Contains("[Button] Disconnect", screen);
		Assert.Contains("[Toggle on] Teams", screen);

		// Disconnecting shows the sign-off label with the player's own name.
		screen = TestEngine.Run("click Disconnect\nframes 2\nscreen\n");
		Assert.Contains("Label: " + GameManager.Instance.PlayerSelfData.PlayerName + " signed off", screen);
		Assert.False(NetworkManager.Instance.HasConnected);
		Assert.False(NetworkManager.Instance.IsNetworkActive);
		Assert.Contains("[Button] Start Testclient", screen);
	}

	[Fact]
	public void SeveralHostsAreListedWithTheNatFilter()
	{
		// With the filter on, the NAT host is still listed; the checks below show where it
		// appears.
		NetworkManager.Instance.filterNATHosts = true;
		Program.RegisterHost("Direct Arena,1.0");
		Program.RegisterHost("Old Arena,0.9");
		Program.RegisterHost("NAT Arena,1.0,nat");
		string screen = TestEngine.Run("click Start Testclient\nframes 2\nscreen\n");

		// With more than one host, automatic detection gives up and lists them for manual choice.
		Assert.Contains("Label: Automatic server detection failed. Please select server to connect to...", screen);
		Assert.Contains("Label: Old Arena 1 / 32 - is for 0.9, but this build is for 1.0!", screen);
		// The direct host must appear before the NAT host, and the stretch between them (the
		// direct host's row) must carry the NAT-disabled label.
		int direct = screen.IndexOf("Label: Direct Arena 1 / 32");
		int nat = screen.IndexOf("Label: NAT Arena 1 / 32");
		Assert.True(direct >= 0 && nat > direct, screen);
		Assert.Contains("Label: NAT disabled", screen.Substring(direct, nat - direct));
		Assert.Contains("[Button] Connect", screen.Substring(nat));
		Assert.False(Network.isClient);

		// The connection made uses NAT, and the host-list request ends with it.
		TestEngine.Run("click Connect\nframes 1\n");
		Assert.True(Network.isClient);
		Assert.True(Network.useNat);
		Assert.False(NetworkManager.Instance.IsRequestingHostList);
	}

	[Fact]
	public void AListedHostThatHasGoneFailsWithTheErrorShown()
	{
		Program.RegisterHost("Arena One");
		Program.RegisterHost("Arena Two");
		TestEngine.Run("click Start Testclient\nframes 2\n");
		// Removing the hosts after the list is shown makes the following Connect fail.
		MasterServer.UnregisterHost();
		string screen = TestEngine.Run("click Connect\nframes 2\nscreen\n");

		Assert.False(Network.isClient);
		Assert.False(NetworkManager.Instance.HasConnected);
		Assert.Contains("Label: Could not connect to the game server: ConnectionFailed", screen);
	}
}
