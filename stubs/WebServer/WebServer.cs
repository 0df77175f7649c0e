// Stand-in for the game's web back end, which is not part of this code: a small HTTP server on
// 127.0.0.1 that answers the requests WebAccess makes, in the formats WebAccess parses, and logs
// each request with its answer. It keeps what it is sent in memory while it runs.
// Start: dotnet run --project stubs/WebServer -- PORT   (default 8085)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

/// <summary>
/// GameCmd.aspx: the anonymous registrations (POSTed lines of key=value, answered with a new integer ID
/// per registration), ping, update (answered "pid;name") and hi (answered with the score's rank).
/// WebPlayer.aspx: the session check, a licence check, which always refuses.
/// </summary>
public class WebServer
{
	/// <summary>The answer WebAccess takes for an error, and the session check for a refusal.</summary>
	public const string Error = "ERROR";

	private static readonly string[] Registrations = { "registerClient", "registerGameSession",
		"registerPlaySession", "registerPlaySessionStatus", "registerPlaySessionPerformance" };

	private readonly HttpListener listener = new HttpListener();
	private readonly TextWriter log;
	private readonly Thread thread;
	private readonly int port;
	/// <summary>What each registration was sent, per command; a registration's ID is its place + 1.</summary>
	private readonly Dictionary<string, List<Dictionary<string, string>>> registered = new Dictionary<string, List<Dictionary<string, string>>>();
	private readonly Dictionary<string, string> playerNames = new Dictionary<string, string>();
	/// <summary>The scores sent, per score type code.</summary>
	private readonly Dictionary<string, List<float>> scores = new Dictionary<string, List<float>>();

	public static int Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
		WebServer server = new WebServer(port, Console.Out);
		server.Start();
		server.thread.Join();
		return 0;
	}

	public WebServer(int port, TextWriter log)
	{
		this.log = TextWriter.Synchronized(log);
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		this.port = port;
		foreach (string cmd in Registrations)
			registered[cmd] = new List<Dictionary<string, string>>();
		thread = new Thread(new ThreadStart(Serve));
		thread.IsBackground = true;
	}

	public void Start()
	{
		listener.Start();
		log.WriteLine("Web back end stand-in listening on http://127.0.0.1:" + port + "/");
		thread.Start();
	}

	/// <summary>The fields sent with registration ID id of the command.</summary>
	public Dictionary<string, string> Registration(string cmd, int id)
	{
		lock (registered)
		{
			return registered[cmd][id - 1];
		}
	}

	/// <summary>The last ID handed out for the command (0 before the first).</summary>
	public int LastID(string cmd)
	{
		lock (registered)
		{
			return registered[cmd].Count;
		}
	}

	private void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			HttpListenerRequest request = context.Request;
			Dictionary<string, string> fields = Fields(new StreamReader(request.InputStream, Encoding.ASCII).ReadToEnd());
			string answer = Answer(request.Url.AbsolutePath, request.QueryString, fields);
			List<string> posted = new List<string>();
			foreach (KeyValuePair<string, string> field in fields)
				posted.Add(field.Key + "=" + field.Value);
			log.WriteLine("{0} {1}{2} -> {3}", request.HttpMethod, request.Url.PathAndQuery,
				posted.Count > 0 ? " [" + string.Join("; ", posted) + "]" : "", answer ?? "404");
			HttpListenerResponse response = context.Response;
			byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "Not found");
			response.StatusCode = answer == null ? 404 : 200;
			response.ContentType = "text/plain; charset=utf-8";
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}
	}

	/// <summary>The answer to a request, or null when there is no such page.</summary>
	private string Answer(string path, NameValueCollection query, Dictionary<string, string> fields)
	{
		if (path.EndsWith("/WebPlayer.aspx"))
		{
			// The session check is a licence check: it refuses every session.
			log.WriteLine("Session check of player {0} ({1}) refused", query["id"], query["n"]);
			return Error;
		}
		if (!path.EndsWith("/GameCmd.aspx"))
			return null;
		string cmd = query["cmd"] ?? "";
		if (registered.ContainsKey(cmd))
			return Register(cmd, fields);
		switch (cmd)
		{
			case "ping":
				return "OK";
			case "update":
				return Update(query["pid"], query["name"], query["mode"]);
			case "hi":
				return HiScore(query["c"], query["v"]);
		}
		return Error + ": unknown command " + cmd;
	}

	/// <summary>The posted lines of key=value (WebAccess posts them unencoded, after a line of notice).</summary>
	private static Dictionary<string, string> Fields(string body)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (string line in body.Split('\n'))
		{
			int equals = line.IndexOf('=');
			if (equals > 0)
				fields[line.Substring(0, equals)] = line.Substring(equals + 1).TrimEnd('\r');
		}
		return fields;
	}

	/// <summary>Keeps what the registration was sent and answers its new ID.</summary>
	private string Register(string cmd, Dictionary<string, string> fields)
	{
		lock (registered)
		{
			registered[cmd].Add(fields);
			return registered[cmd].Count.ToString();
		}
	}

	/// <summary>Mode 1 stores the player's name, otherwise the stored one stays; answers "pid;name".</summary>
	private string Update(string pid, string name, string mode)
	{
		if (pid == null || name == null)
			return Error + ": pid and name needed";
		string stored;
		if (mode == "1" || !playerNames.TryGetValue(pid, out stored))
		{
			stored = name;
			if (mode == "1")
				playerNames[pid] = name;
		}
		return pid + ";" + stored;
	}

	/// <summary>Keeps the score under its type code and answers its rank there: a score is a time, 1 = the lowest (fastest).</summary>
	private string HiScore(string code, string value)
	{
		float score;
		if (code == null || !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out score))
			return Error + ": c and v needed";
		List<float> sent;
		if (!scores.TryGetValue(code, out sent))
		{
			sent = new List<float>();
			scores[code] = sent;
		}
		sent.Add(score);
		int rank = 1;
		foreach (float other in sent)
		{
			if (other < score)
				rank++;
		}
		return rank.ToString();
	}
}
