// The start: a console program that plays the Unity engine's part for the game. It builds the scenes
// the game loads (as the engine would from its scene files), feeds keys, clicks and text from standard
// input, runs frames, and prints the log and what OnGUI drew.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using UnityEngine;

public class Program
{
	/// <summary>
	/// Arguments: options (--name or --name=value) and an optional log4net level (default INFO),
	/// e.g. DEBUG to see every Awake and Start.
	/// </summary>
	public static int Main(string[] args)
	{
		string level = "INFO";
		List<string> hosts = new List<string>();
		string webPlayerPage = null;
		foreach (string arg in args)
		{
			if (!arg.StartsWith("--"))
			{
				level = arg;
				continue;
			}
			int equals = arg.IndexOf('=');
			string option = equals < 0 ? arg : arg.Substring(0, equals);
			string value = equals < 0 ? "" : arg.Substring(equals + 1);
			switch (option)
			{
				case "--fps":
					EngineHost.FrameRate = float.Parse(value, CultureInfo.InvariantCulture);
					break;
				case "--host":
					hosts.Add(value);
					break;
				case "--webplayer":
					webPlayerPage = value;
					break;
				case "--webport":
					Scenes.WebServerBase = "http://127.0.0.1:" + int.Parse(value) + "/";
					break;
				default:
					Console.WriteLine("unknown option: " + arg);
					return 1;
			}
		}
		if (webPlayerPage != null)
		{
			Application.RunInWebPlayer(webPlayerPage.Length > 0 ? webPlayerPage : Scenes.WebServerBase + "WebPlayer.unity3d");
		}
		ConfigureLog(level);
		Scenes.Register();
		EngineHost.LoadScene(Scenes.StartupLevel);
		foreach (string host in hosts)
			RegisterHost(host);
		Run(Console.In, Console.Out);
		return 0;
	}

	/// <summary>
	/// Prints INFO and above (or the given level) to the console.
	/// </summary>
	public static void ConfigureLog(string level)
	{
		Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository(Assembly.GetExecutingAssembly());
		ConsoleAppender appender = new ConsoleAppender();
		appender.Layout = new PatternLayout("%-5level %logger - %message%newline");
		appender.ActivateOptions();
		hierarchy.Root.RemoveAllAppenders();
		hierarchy.Root.AddAppender(appender);
		hierarchy.Root.Level = hierarchy.LevelMap[level.ToUpperInvariant()] ?? Level.Info;
		hierarchy.Configured = true;
	}

	/// <summary>
	/// Lists a game server in the master-server stand-in: "NAME,VERSION[,nat]" (VERSION defaults to
	/// this build's mpGameComment), under the game type the NetworkManager requests.
	/// </summary>
	public static void RegisterHost(string spec)
	{
		string[] parts = spec.Split(',');
		string version = parts.Length > 1 ? parts[1].Trim() : NetworkManager.Instance.mpGameComment;
		Network.useNat = parts.Length > 2 && parts[2].Trim() == "nat";
		MasterServer.RegisterHost(NetworkManager.Instance.mpGameTypeName, parts[0].Trim(), version);
		Network.useNat = false;
	}

	/// <summary>
	/// Runs the commands, one a line: frames N, key K, hold K, release K, click TEXT, type TEXT, drag X Y DX DY, host SPEC, screen, quit.
	/// </summary>
	public static void Run(TextReader input, TextWriter output)
	{
		string line;
		while (!EngineHost.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			output.WriteLine("> " + line);
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string argument = space < 0 ? "" : line.Substring(space + 1);
			switch (command)
			{
				case "frames":
					EngineHost.RunFrames(int.Parse(argument));
					break;
				case "key":
					Input.Press(Input.KeyFromName(argument));
					break;
				case "hold":
					Input.Hold(Input.KeyFromName(argument));
					break;
				case "release":
					Input.Release(Input.KeyFromName(argument));
					break;
				case "click":
					GUIHost.Click(argument);
					break;
				case "type":
					GUIHost.Type(argument);
					break;
				case "screen":
					foreach (string drawn in GUIHost.LastFrameLines)
						output.WriteLine("| " + drawn);
					break;
				case "drag":
					string[] drag = argument.Split(' ');
					GUIHost.Drag(float.Parse(drag[0], CultureInfo.InvariantCulture), float.Parse(drag[1], CultureInfo.InvariantCulture),
						float.Parse(drag[2], CultureInfo.InvariantCulture), float.Parse(drag[3], CultureInfo.InvariantCulture));
					break;
				case "host":
					RegisterHost(argument);
					break;
				case "quit":
					return;
				default:
					output.WriteLine("unknown command: " + command);
					break;
			}
		}
	}
}
