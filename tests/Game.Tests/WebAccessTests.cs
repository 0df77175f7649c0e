/*
 * Runs a WebServer in this process on a free loopback port, and each test's constructor points
 * WebAccess at it and resets the player's security level to Normal. The tests check the IDs handed
 * out at registration, a refused session check, the ping, hi-score saving, and the behavior when
 * nothing listens. The server and its log are static and shared by all tests, so the log collects
 * every test's requests and is searched with Contains. Dispose restores the default server base.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// WebAccess against the web back end's stand-in, started in this process on a free port.
/// </summary>
public class WebAccessTests : IDisposable
{
	private static readonly StringWriter serverLog = new StringWriter();
	/// <summary>
	/// Static initializers run in textual order, so serverLog already exists when StartServer
	/// passes it on; port has no initializer, so the value StartServer assigns is not overwritten.
	/// </summary>
	private static readonly WebServer server = StartServer();
	private static int port;

	private static WebServer StartServer()
	{
		port = FreePort();
		WebServer started = new WebServer(port, serverLog);
		started.Start();
		return started;
	}

	private static int FreePort()
	{
		// Port 0 lets the system pick a free port; stopping the probe frees it for the server, and
		// the unreachable test uses the same call to get a port nobody is listening on.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int free = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return free;
	}

	public WebAccessTests()
	{
		TestEngine.Start("frames 1\n");
		WebAccess.Instance.serverBase = "http://127.0.0.1:" + port + "/";
		GameManager.Instance.PlayerSelfData.SecurityLevel = NetworkManager.SecurityLevel.Normal;
	}

	public void Dispose()
	{
		WebAccess.Instance.serverBase = Scenes.WebServerBase;
	}

	[Fact]
	public void RegistrationsKeepTheIDsTheBackEndHandedOut()
	{
		WebAccess web = WebAccess.Instance;
		// Set to -1 so that Start takes a new client ID from the back end, which the asserts then
		// compare with the server's last registerClient ID.
		GamePreferences.Instance.SetInt("ClientID", -1);
		web.Start();
		TestEngine.Run("frames 60\n");
		web.RegisterPlaySession(GUIMainConfig.GameType.Practice);
		TestEngine.Run("frames 2\n");
		web.RegisterPlaySessionStatus(1, 30);
		web.RegisterPlaySessionPerformance(5f, "Level 01", false, false, 0, false, QualityLevel.Good, 50f, 40f, 60f, 0, 0, 0);
		TestEngine.Run("frames 2\n");

		Assert.Equal(server.LastID("registerClient"), web.ClientID);
		Assert.Equal(web.ClientID, GamePreferences.Instance.GetInt("ClientID", -1));
		// Follows the IDs back from the latest status record to its play session and then its game
		// session, which must carry the client ID that web holds.
		Dictionary<string, string> status = server.Registration("registerPlaySessionStatus", server.LastID("registerPlaySessionStatus"));
		Dictionary<string, string> play = server.Registration("registerPlaySession", int.Parse(status["clientPlaySession_id"]));
		Dictionary<string, string> game = server.Registration("registerGameSession", int.Parse(play["clientGameSession_id"]));
		Assert.Equal(web.ClientID.ToString(), game["clientID"]);
		Dictionary<string, string> performance = server.Registration("registerPlaySessionPerformance", server.LastID("registerPlaySessionPerformance"));
		Assert.Equal(play["clientGameSession_id"], performance["clientGameSession_id"]);
	}

	[Fact]
	public void TheRefusedSessionCheckLocksTheGame()
	{
		// The server refuses this check, which must set the player's security level to Illegal.
		GUIMainConfig.Instance.StartCoroutine(WebAccess.Instance.CheckWebSession());
		TestEngine.Run("frames 2\n");

		Assert.Equal(NetworkManager.SecurityLevel.Illegal, GameManager.Instance.PlayerSelfData.SecurityLevel);
		Assert.Contains("WebPlayer.aspx", serverLog.ToString());
		Assert.Contains(" refused", serverLog.ToString());
	}

	[Fact]
	public void PlayerDataPingAndHiScoreTakeTheBackEndsAnswers()
	{
		WebAccess web = WebAccess.Instance;
		PlayerData rider = new PlayerData(5, ".", Color.red);
		GUIMainConfig.Instance.StartCoroutine(web.UpdatePlayerData(rider, "Ann Rider", Color.red, 1));
		Coroutine ping = web.StartCoroutine(web.PingWebServer(77, 1));
		web.StartCoroutine(web.SaveHiScore(SinglePlayerStateManager.Instance, "Level_02", "Level 02", 20f));
		TestEngine.Run("frames 2\n");
		// Sent after the first save of 20 has had two frames; the screen must show position 1 and
		// must not show position 2.
		web.StartCoroutine(web.SaveHiScore(SinglePlayerStateManager.Instance, "Level_02", "Level 02", 10f));
		string screen = TestEngine.Run("frames 60\nscreen\n");
		web.StopCoroutine(ping);

		Assert.Equal("Ann Rider", rider.PlayerName);
		Assert.Contains("cmd=ping&id=77&pid=" + GameManager.Instance.PlayerSelfData.UniqueID + " -> OK", serverLog.ToString());
		Assert.Contains("Your hi-score for Level 02 is at position 1!", screen);
		Assert.DoesNotContain("position 2!", screen);

		// Under a locale with a decimal comma the score still goes out with a point.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// de-DE writes 12.5 as "12,5"; the request must still carry "12.500".
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			web.StartCoroutine(web.SaveHiScore(SinglePlayerStateManager.Instance, "Level_03", "Level 03", 12.5f));
			TestEngine.Run("frames 60\n");
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Contains("c=Level_03&v=12.500&", serverLog.ToString());
	}

	[Fact]
	public void AnUnreachableBackEndHandsOutNothingAndLocksTheGame()
	{
		WebAccess web = WebAccess.Instance;
		// A free port with no listener makes every request fail.
		web.serverBase = "http://127.0.0.1:" + FreePort() + "/";
		GamePreferences.Instance.SetInt("ClientID", -1);
		web.Start();
		GUIMainConfig.Instance.StartCoroutine(web.CheckWebSession());
		web.StartCoroutine(web.SaveHiScore(SinglePlayerStateManager.Instance, "Level_01", "Level 01", 12.5f));
		string screen = TestEngine.Run("frames 60\nscreen\n");

		// Registration failed, so the ID stays at the -1 set above.
		Assert.Equal(-1, web.ClientID);
		Assert.Equal(NetworkManager.SecurityLevel.Illegal, GameManager.Instance.PlayerSelfData.SecurityLevel);
		Assert.Contains("Sorry, your hi-score could not be saved!", screen);
	}
}
