/*
 * Runs one persistent game object that talks to a web server with Unity WWW requests: anonymous
 * usage statistics, a session check at startup, periodic keep-alive pings, player name updates and
 * hi score saving. The statistics form a chain of coroutines that poll once per second. A client
 * ID stored in preferences gates game session registration, the game session ID gates play session
 * and performance posts, and the play session ID gates status posts. PostAnonymousData writes
 * these IDs from the server replies, and it requests a fresh client ID once if the first game
 * session post fails. Every request except the player data update is timed against the warn and
 * error limits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Choose to compile to web or to standlone version and choose server in this file.
/// </summary>
public class WebAccess : MonoBehaviour
{
	
    /// <summary>
    /// Start sets this back to false, so a value set in the inspector does not last past startup.
    /// </summary>
    public bool hackAllowAllCycles = false;
    public bool forceAllowed = false;
    public bool allowAsyncDBAccess = false;

    /// <summary>
    /// -1 means no play session ID yet. RegisterPlaySession resets it, PostAnonymousData fills it
    /// from the registerPlaySession reply, and status posts wait while it is negative.
    /// </summary>
    private int playSessionID = -1;

    public bool ForceAllowed {
        get {
          return forceAllowed;
        }
      }

    /// <summary>
    /// When false, no request in this class is sent; CheckWebSession then fills in local player
    /// data instead.
    /// </summary>
    public bool allowWebAccess = true;
    /// <summary>
    /// Millisecond limits that CheckExecutionTime reads through Instance: a request slower than the
    /// warn limit is logged as a warning, and one at or above the error limit is logged as an
    /// error.
    /// </summary>
    public int maxTimeMSPerWebRequestWarn = 150;
    public int maxTimeMSPerWebRequestError = 300;

    public int MaxTimeMSPerWebRequestWarn {
    	get { return maxTimeMSPerWebRequestWarn; }
    	set { maxTimeMSPerWebRequestWarn = value; }
  	}

    public int MaxTimeMSPerWebRequestError {
    	get { return maxTimeMSPerWebRequestError; }
    	set { maxTimeMSPerWebRequestError = value; }
  	}

    public bool allowDatabaseAccess = true;
    public int maxTimeMSPerDBRequestWarn = 150;
    public int maxTimeMSPerDBRequestError = 300;

    public bool AllowDatabaseAccess {
        get {
          return allowDatabaseAccess;
        }
      }

      public bool AllowAsyncDBAccess {
          get {
            return allowAsyncDBAccess;
          }
        }

    public int MaxTimeMSPerDBRequestWarn {
    	get { return maxTimeMSPerDBRequestWarn; }
    	set { maxTimeMSPerDBRequestWarn = value; }
  	}

    public int MaxTimeMSPerDBRequestError {
    	get { return maxTimeMSPerDBRequestError; }
    	set { maxTimeMSPerDBRequestError = value; }
  	}


    private static readonly JCsLogger log = new JCsLogger(typeof(WebAccess));
    
    /// <summary>
    /// Each command string is concatenated directly onto this base, so the separating slash has to
    /// be part of the base.
    /// </summary>
    public string serverBase = "http://192.168.0.101/DotNetNukeSrc/";

	public string authenticateUserCommand = "GameCmd.aspx?cmd=authenticate&usr={0}&pwd={1}&id={2}&lid={3}";

    public string checkNameCommand = "GameCmd.aspx?cmd=checkname&pid={0}&name={1}";

    /// <summary>
    /// UpdatePlayerData fills the placeholders with the logging ID, the escaped name, the red,
    /// green and blue components, and the code.
    /// </summary>
    public string updatePlayerDataCommand = "GameCmd.aspx?cmd=update&pid={0}&name={1}&r={2}&g={3}&b={4}&mode={5}";

	/// <summary>
	/// Filled with the session logging ID and the player's UniqueID on each ping.
	/// </summary>
	public string pingWebServerCommand = "GameCmd.aspx?cmd=ping&id={0}&pid={1}";

	/// <summary>
	/// Filled with the player ID, the score type code, the score rounded to three decimals and the
	/// mangled check string built in SaveHiScore.
	/// </summary>
	public string saveHiScoreCommand = "GameCmd.aspx?cmd=hi&pid={0}&c={1}&v={2}&d={3}";

	/// <summary>
	/// CheckWebSession has no placeholders to fill here; it appends its query string piece by
	/// piece.
	/// </summary>
	public string checkWebPlayerIDCommand = "DotNetNukeSrc/WebPlayer.aspx";

	/// <summary>
	/// {0} takes the command name; the parameters travel in the POST body, not in the query string.
	/// </summary>
	public string postAnonymous = "GameCmd.aspx?cmd={0}&anon=1";

	/// <summary>
	/// Set by PingWebServer to the logging ID taken from the session reply.
	/// </summary>
	private int loggingID = -1;

    public int LoggingID {
        get {
          return loggingID;
        }
      }

	/// <summary>
	/// True until the first failed registerGameSession post. PostAnonymousData then clears it and
	/// requests a new client ID, and LogGameSessionDelayed waits for that ID to change. Later
	/// failures are only logged.
	/// </summary>
	private bool firstAttempt = true;

    /// <summary>
    /// Kept in game preferences so it lasts across runs, and -1 when never assigned. Setting it
    /// also stamps FirstPlayDate with the current local time, so a newly issued client ID restarts
    /// the SecondsSinceFirstPlay count.
    /// </summary>
    public int ClientID {
        get { return GamePreferences.Instance.GetInt("ClientID", -1); }
        set {
          GamePreferences.Instance.SetString("FirstPlayDate", DateTime.Now.ToString());
          GamePreferences.Instance.SetInt("ClientID", value);
        }
      }

    /// <summary>
    /// Stays -1 until the registerGameSession reply arrives. Play session and performance posts
    /// wait while it is negative.
    /// </summary>
    private int gameSessionID = -1;

    /// <summary>
    /// Parses the stored FirstPlayDate text, written and read in the current culture, and subtracts
    /// it from now. With nothing stored the default is now, which gives about 0. A date stored 90
    /// seconds ago gives 90. Text that cannot be parsed is logged, and the fixed value 23 is
    /// returned.
    /// </summary>
    public long SecondsSinceFirstPlay {
        get {
          GamePreferences gamePreferences = GamePreferences.Instance;
          String firstPlayDateStr = gamePreferences.GetString("FirstPlayDate",
            DateTime.Now.ToString());
          DateTime firstPlayDate;
          try {
            firstPlayDate = DateTime.Parse(firstPlayDateStr);
            TimeSpan span = DateTime.Now.Subtract(firstPlayDate);
            // The cast drops fractional seconds, so 90.7 becomes 90.
            return (int) span.TotalSeconds;
          } catch (FormatException ex) {
            log.ErrorFormat("Could not parse FirstPlayDate = {0}", firstPlayDateStr);
            log.Debug("Caught exception: ", ex);
          }
          return 23;
        }
      }

    private static WebAccess instance = null;

  	public static WebAccess Instance {
    	get { return instance; }
  	}

  	/// <summary>
  	/// Keeps one instance across scene loads. A later copy destroys its whole game object and
  	/// returns before touching instance, so Instance keeps returning the first one.
  	/// </summary>
  	private void Awake() {
        log.DebugFormat("{0}.Awake()", gameObject.name);
        if (instance != null && instance != this) {
            UnityEngine.Object.Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Clients only: when no client ID is stored, one is requested, and game session registration
    /// is started. That registration waits for the ID, so the two coroutines may run in either
    /// order. A standalone server sends nothing.
    /// </summary>
    public void Start() {
    	if (!NetworkManager.Instance.IsStandaloneServer) {
            if (this.ClientID < 0) {
                Debug.Log("First start, determining client ID");
                StartCoroutine(PostAnonymousData("registerClient", GUIPerformance.Instance.ClientData));
            }
            StartCoroutine(LogGameSessionDelayed());
        }
        hackAllowAllCycles = false;
    }

    /// <summary>
    /// Polls once per second until a usable client ID exists. On the first attempt any non-negative
    /// ID will do. Once a failed registration has cleared firstAttempt, it also waits for ClientID
    /// to differ from the value read on entry. For example, if ID 42 was rejected, it keeps waiting
    /// until registerClient stores a different number.
    /// </summary>
    public IEnumerator LogGameSessionDelayed() {
        int clientIDBeforeYield = this.ClientID;
        // wait until we have a client ID
        while (this.ClientID < 0 ||
            (!this.firstAttempt && clientIDBeforeYield == this.ClientID))
        {
            yield return new WaitForSeconds(1f);
        }
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["clientID"] = this.ClientID.ToString();
        parameters["secondsSinceFirstPlay"] = this.SecondsSinceFirstPlay.ToString();
        StartCoroutine(PostAnonymousData("registerGameSession", parameters));
    }

    public void RegisterPlaySession(GUIMainConfig.GameType gameType, int? tutorialStep = null) {
        // only register from client side & if there is actually a player
        if (!NetworkManager.Instance.IsStandaloneServer) {
            // A status sent from now on waits for this play session's ID.
            this.playSessionID = -1;
            // The coroutine waits for the game session ID itself, so this may be called before
            // game session registration has finished.
            StartCoroutine(RegisterPlaySessionCo(gameType, tutorialStep));
        }
    }

    private IEnumerator RegisterPlaySessionCo(GUIMainConfig.GameType gameType, int? tutorialStep) {
        // wait until we have a game session ID
        while (this.gameSessionID < 0) {
            yield return new WaitForSeconds(1f);
        }
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["clientGameSession_id"] = this.gameSessionID.ToString();
        parameters["secondsSinceFirstPlay"] = this.SecondsSinceFirstPlay.ToString();
        // Realtime since application start, truncated to whole seconds.
        parameters["secondsInGameSession"] = ((int)Time.realtimeSinceStartup).ToString();
        parameters["isFullScreen"] = Screen.fullScreen ? "1" : "0";
        parameters["screenWidth"] = Screen.width.ToString();
        parameters["screenHeight"] = Screen.height.ToString();
        parameters["initialQualityLevel_id"] = ((int)QualitySettings.currentLevel).ToString();
        // The quality flags are inverted into show and auto values, so 1 means the feature is on.
        // DisableAutoAdaption true sends autoAdjustQuality=0.
        parameters["autoAdjustQuality"] =
          QualityManager.Instance.DisableAutoAdaption ? "0" : "1";
        parameters["showImageEffects"] =
          QualityManager.Instance.DisableAllImageEffects ? "0" : "1";
        parameters["showExplosionEffects"] =
          QualityManager.Instance.DisableExplosionEffects ? "0" : "1";
        parameters["showSelfExplosionEffects"] =
          QualityManager.Instance.DisableSelfExplosionEffects ? "0" : "1";
        parameters["gameType_id"] = ((int) gameType).ToString();
        parameters["levelName"] = GameManager.Instance.CurrentGameGroup.
          CurrentLevel.shortName;
        // A missing tutorial step is sent as -1.
        parameters["tutorialStep"] = tutorialStep == null ? "-1" : tutorialStep.ToString();
        parameters["tracer_id"] = ((int)GameManager.Instance.PlayerSelfData.vehicleType).ToString();
        StartCoroutine(PostAnonymousData("registerPlaySession", parameters));
    }

    /// <summary>
    /// Status posts wait for a play session ID. Because RegisterPlaySession resets that ID first, a
    /// status sent right after it is held until the new ID arrives, instead of being attached to
    /// the previous session.
    /// </summary>
    public void RegisterPlaySessionStatus(int status, int secondsInPlaySession) {
        // only register from client side & if there is actually a player
        if (!NetworkManager.Instance.IsStandaloneServer) {
            StartCoroutine(RegisterPlaySessionStatusCo(status,
                secondsInPlaySession));
        }
    }

    private IEnumerator RegisterPlaySessionStatusCo(int status, int secondsInPlaySession) {
        // wait until we have a play session ID
        while (this.playSessionID < 0) {
            yield return new WaitForSeconds(1f);
        }
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters["clientPlaySession_id"] = this.playSessionID.ToString();
        parameters["secondsSinceFirstPlay"] = this.SecondsSinceFirstPlay.ToString();
        parameters["secondsInGameSession"] = ((int)Time.realtimeSinceStartup).ToString();
        parameters["secondsInPlaySession"] = secondsInPlaySession.ToString();
        parameters["status"] = status.ToString();
        StartCoroutine(PostAnonymousData("registerPlaySessionStatus", parameters));
    }

    public void RegisterPlaySessionPerformance(float sampleLength, string levelName,
            bool isSpawnSequence, bool hasSmokeActivated,
            		int maxExplosionCount, bool isSelfExplosion,
            		QualityLevel qualityLevel_id,
                    float currentFPS, float minFPS, float maxFPS,
                    double serverTransitTime, double minServerTransitTime,
                    double maxServerTransitTime) {
        // only register from client side & if there is actually a player
        if (!NetworkManager.Instance.IsStandaloneServer) {
            StartCoroutine(RegisterPlaySessionPerformanceCo(sampleLength, levelName,
                isSpawnSequence, hasSmokeActivated,
                maxExplosionCount, isSelfExplosion,
                qualityLevel_id, currentFPS, minFPS, maxFPS,
                serverTransitTime, minServerTransitTime, maxServerTransitTime));
        }
    }

    private IEnumerator RegisterPlaySessionPerformanceCo(
            float sampleLength, string levelName,
            bool isSpawnSequence, bool hasSmokeActivated,
            int maxExplosionCount, bool isSelfExplosion,
            QualityLevel qualityLevel_id,
            float currentFPS, float minFPS, float maxFPS,
            double serverTransitTime, double minServerTransitTime,
            double maxServerTransitTime) {
        // en-US formatting gives the floats a dot as decimal separator whatever the player's
        // locale. With "0.#", 12.34 becomes "12.3" and 59.96 becomes "60".
        CultureInfo ci = System.Globalization.CultureInfo.
          CreateSpecificCulture("en-US");
        // wait until we have a game session ID
        while (this.gameSessionID < 0) {
            yield return new WaitForSeconds(1f);
        }
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // Performance samples are keyed to the game session, not the play session, so they only
        // wait for gameSessionID.
        parameters["clientGameSession_id"] = this.gameSessionID.ToString();
        parameters["secondsInGameSession"] = ((int)Time.realtimeSinceStartup).ToString();
        parameters["sampleLength"] = sampleLength.ToString("0.#", ci);
        parameters["levelName"] = levelName;
        parameters["isSpawnSequence"] = isSpawnSequence ? "1" : "0";
        parameters["hasSmokeActivated"] = hasSmokeActivated ? "1" : "0";
        parameters["maxExplosionCount"] = maxExplosionCount.ToString();
        parameters["isSelfExplosion"] = isSelfExplosion ? "1" : "0";
        parameters["isFullScreen"] = Screen.fullScreen ? "1" : "0";
        parameters["screenWidth"] = Screen.width.ToString();
        parameters["screenHeight"] = Screen.height.ToString();
        parameters["qualityLevel_id"] = ((int)qualityLevel_id).ToString();
        parameters["showImageEffects"] =
          QualityManager.Instance.DisableAllImageEffects ? "0" : "1";
        parameters["showExplosionEffects"] =
          QualityManager.Instance.DisableExplosionEffects ? "0" : "1";
        parameters["showSelfExplosionEffects"] =
          QualityManager.Instance.DisableSelfExplosionEffects ? "0" : "1";
        parameters["currentFPS"] = currentFPS.ToString("0.#", ci);
        parameters["minFPS"] = minFPS.ToString("0.#", ci);
        parameters["maxFPS"] = maxFPS.ToString("0.#", ci);
        parameters["network"] = NetworkManager.Instance.IsNetworkActive ? "1" : "0";
        // When the network is inactive, network=0 is sent and the three transit time keys are left
        // out.
        if (NetworkManager.Instance.IsNetworkActive) {
        	parameters["serverTransitTime"] = serverTransitTime.ToString("0.#", ci);
	       	parameters["minServerTransitTime"] = minServerTransitTime.ToString("0.#", ci);
	       	parameters["maxServerTransitTime"] = maxServerTransitTime.ToString("0.#", ci);
    	}
        StartCoroutine(PostAnonymousData("registerPlaySessionPerformance", parameters));
    }

    /// <summary>
    /// Sends one command as a POST whose ASCII body is a fixed notice line followed by one
    /// key=value line per parameter. The reply then fills whichever ID the command asks for.
    /// </summary>
    public IEnumerator PostAnonymousData(string cmd,
        Dictionary<string, string> parameters) {
        // On a standalone server the post is refused with a warning, and the coroutine ends at
        // once.
        if (NetworkManager.Instance.IsStandaloneServer) {
            log.WarnFormat("Trying to post anonymous data from server: {0}", cmd);
        } else {
	        if (this.allowWebAccess) {
	            string url = this.serverBase + this.postAnonymous;
	            url = String.Format(url, cmd);
	            StringBuilder postDataBuilder = new StringBuilder();
	            postDataBuilder.AppendLine("This data is stored anonymously, please see " +
	                "http://www.gamesite.example/tabid/138/Default.aspx for further details!");
	            foreach (String key in parameters.Keys) {
	                // Each parameter becomes its own line, in the dictionary's enumeration order.
	                postDataBuilder.AppendFormat("{0}={1}\n", key, parameters[key]);
	            }
	            // ASCIIEncoding replaces characters outside ASCII with '?', so such characters in
	            // values arrive changed.
	            ASCIIEncoding encoding = new ASCIIEncoding();
	            double timestamp = JCsUnityUtils.GetCurrentMS();
	            // Start a download of the given URL
	            WWW request = new WWW(url, encoding.GetBytes(postDataBuilder.ToString()));
	            log.DebugFormat("Retrieving {0}", request.url);
	            // Suspends the coroutine until the request has completed or failed.
	            yield return request;
	            CheckExecutionTime(timestamp, request.url);
	            // Besides a transport error, a reply starting with ERROR or containing an HTML
	            // page counts as failure. The lower-casing lets an upper-case HTML tag match too.
	            if (request.error != null || request.data.StartsWith("ERROR") ||
	                    request.data.ToLower().Contains("<html>"))
	            {
	                Debug.LogError("Posting anonymous data failed: "
	                    + request.error + ", data: " + request.data
	                        + " (" + request.url + ")");
	                // Only the first failed game session registration triggers recovery. It
	                // requests a new client ID and restarts LogGameSessionDelayed, which waits for
	                // that changed ID before posting again.
	                if (cmd.Equals("registerGameSession") && this.firstAttempt) {
	                    Debug.Log("Trying to create a new client ID");
	                    this.firstAttempt = false;
	                    StartCoroutine(this.PostAnonymousData("registerClient", GUIPerformance.
	                      Instance.ClientData));
	                    StartCoroutine(this.LogGameSessionDelayed());
	                }
	            } else {
	                // No Error, all good
	                try {
		                // A successful reply is a bare integer, and the command decides which ID
		                // it fills. A reply that is not an integer throws FormatException, which
		                // is logged. The ID is then left unchanged, so coroutines waiting on it
		                // keep polling.
		                if (cmd.Equals("registerClient")) {
		                    // Going through the property also stores the ID in preferences and
		                    // resets FirstPlayDate.
		                    this.ClientID = Convert.ToInt32(request.data);
		                    Debug.Log(string.Format("Received client ID = {0}", this.ClientID));
		                } else if (cmd.Equals("registerGameSession")) {
		                    this.gameSessionID = Convert.ToInt32(request.data);
		                    Debug.Log(string.Format("Received game session ID = {0}", this.gameSessionID));
		                } else if (cmd.Equals("registerPlaySession")) {
		                    this.playSessionID = Convert.ToInt32(request.data);
		                    Debug.Log(string.Format("Received play session ID = {0}", this.playSessionID));
		                } else if (cmd.Equals("registerPlaySessionStatus")) {
		                    Debug.Log(string.Format("Received play session ID = {0}",
		                      Convert.ToInt32(request.data)));
		                }
		            } catch (FormatException ex) {
		              log.ErrorFormat("Could not parse {0} when getting client ID {1} ({2})",
		                request.data, request.url, ex.Message);
		            }
	            }
	        }
    	}
    }

    /// <summary>
    /// Records the logging ID. Then, on clients with web access, it loops: it waits
    /// pingTimeSeconds, sends a ping and logs error replies. The loop has no exit and runs until
    /// the coroutine is stopped or its object destroyed. UniqueID is read on each pass, so a later
    /// change to it shows up in the next ping.
    /// </summary>
    public IEnumerator PingWebServer(int loggingID, int pingTimeSeconds) {
    	this.loggingID = loggingID;
        if (this.allowWebAccess && !NetworkManager.Instance.IsStandaloneServer) {
            while (true) {
                yield return new WaitForSeconds(pingTimeSeconds);
                double timestamp = JCsUnityUtils.GetCurrentMS();
                // Start a download of the given URL
                WWW request = new WWW(string.
                	Format(this.serverBase + this.pingWebServerCommand,
                	loggingID, GameManager.Instance.PlayerSelfData.UniqueID));
                log.DebugFormat("Retrieving {0}", request.url);
                yield return request;
                CheckExecutionTime(timestamp, request.url);
                if (request.error != null || request.data.ToLower().Contains("<html>")) {
                    log.ErrorFormat("Server returned error: {0}, data: {1} ({2})",
                        request.error, request.data, request.url);
                }
            }
        }
    }

    /// <summary>
    /// Sends the URL-escaped name, the color components and the code, formatting the floats with
    /// the invariant culture. Without web access or on a request error the player name stays
    /// unchanged. This request is not timed.
    /// </summary>
    public IEnumerator UpdatePlayerData(PlayerData playerData, string playerName, Color playerColor, int code) {
        if (!this.allowWebAccess) {
            yield break;
        }

        WWW request = new WWW(string.Format(CultureInfo.InvariantCulture, serverBase + updatePlayerDataCommand,
            playerData.LoggingID, Uri.EscapeDataString(playerName), playerColor.r, playerColor.g, playerColor.b, code));
        Debug.Log("Retrieving " + request.url);
        yield return request;
        if (request.error != null) {
            yield break;
        }
        // this lock is needed because we're reading/writing the name in a different thread
        lock (playerData) {
            // Keeps the text after the last semicolon, so the reply "ok;Pilot" gives "Pilot". A
            // reply with no semicolon is used whole, because LastIndexOf returns -1 and
            // Substring(0) is taken.
            playerData.PlayerName = request.data.Substring(request.data.LastIndexOf(";") + 1);
        }
    }

    /// <summary>
    /// Checks the session with the web server and fills in the local player data. An auth pair is
    /// sent with the request and used afterwards to work out the player's UniqueID from the reply.
    /// The reply must be logging id;ping interval;security level;secure id;name.
    /// </summary>
    public IEnumerator CheckWebSession() {
        GamePreferences gamePreferences = GamePreferences.Instance;
        PlayerData playerData = GameManager.Instance.PlayerSelfData;
        string auth = Application.srcValue;
        int authID01 = 1;
        int authID02 = 1;
        if (this.allowWebAccess) {
            if (QualityManager.IsWebPlayer) {
                // The text after the first "authID01" and its "=", up to the next "&", becomes the
                // first value. The text after the following "=", up to any later "&", becomes the
                // second. For "?authID01=12&authID02=7&x=1" this yields 12 and 7.
                if (auth.Contains("authID01") && auth.Contains("authID02")) {
                    auth = auth.Substring(auth.IndexOf("authID01"));
                    auth = auth.Substring(auth.IndexOf("=") + 1);
                    string authID = auth.Substring(0, auth.IndexOf("&"));
                    string authMult = auth.Substring(auth.IndexOf("=") + 1);
                    if (authMult.Contains("&")) {
                      authMult = authMult.Substring(0, authMult.IndexOf("&"));
                    }
                    authID01 = int.Parse(authID);
                    authID02 = int.Parse(authMult);
                } else {
                    authID01 = 1;
                    authID02 = 1;
                }
            } else {
                // The integer Random range excludes its upper bound, so each value lies between 2
                // and 9999. Neither can be 0 or 1, and the division below never divides by zero.
                authID01 = UnityEngine.Random.RandomRange(2, 10000);
                authID02 = UnityEngine.Random.RandomRange(2, 10000);
            }
            string url = this.serverBase + this.checkWebPlayerIDCommand;
            // The platform is sent as the integer value of its enum.
            url += string.Format("?rp={0}", (int)Application.platform);
            url += string.Format("&v={0}", NetworkManager.Instance.mpGameComment);
            // The stored name is loaded before the request, and "." stands for "no name stored
            // yet".
            playerData.PlayerName = gamePreferences.
                GetString("PlayerName", ".");
            url += string.Format("&n={0}", playerData.PlayerName);
            url += string.Format("&id={0}", playerData.UniqueID);
            // "00000" pads to at least five digits: 42 is sent as "00042".
            url += string.Format("&authID01={0}", authID01.ToString("00000"));
            url += string.Format("&authID02={0}", authID02.ToString("00000"));
            double timestamp = JCsUnityUtils.GetCurrentMS();
            WWW request = new WWW(url);
            log.DebugFormat("Retrieving {0}", request.url);
            yield return request;
            CheckExecutionTime(timestamp, request.url);
            // Locking the game does not end the method. The reply is still split and parsed below.
            if (request.error != null || request.data.Equals("ERROR")) {
                Debug.LogError("Server returned error: " + request.error + ", data: " + request.data
                    + " (" + request.url + ")");
                GUIMainConfig.Instance.LockTheGame();
            }
            String[] values = request.data.Split(';');
            try {
                int sessionLoggingID = int.Parse(values[0]);
                int pingInterval = int.Parse(values[1]);
                // The ping loop starts before the remaining fields are parsed, so it keeps running
                // even if a later field fails to parse.
                StartCoroutine(this.PingWebServer(sessionLoggingID, pingInterval));
                playerData.LoggingID = sessionLoggingID;
                playerData.SecurityLevel =
    		        (NetworkManager.SecurityLevel) int.Parse(values[2]);
                string secureID = values[3];
                int id = int.Parse(secureID);
                // Integer arithmetic on the reply's secure ID. With id 1000, authID01 5 and
                // authID02 5 it gives (1000 - 10 + 5) / 5 = 199.
                int backendCalcID = ((id - 10 + authID01) / authID02);
                string name = values[4];
                // A name stored in preferences takes precedence over the one from the server. If
                // the result is the placeholder ".", a prompt name is shown instead.
                playerData.PlayerName = gamePreferences.GetString("PlayerName",
                    name);
                if (playerData.PlayerName.Equals(".")) {
                    playerData.PlayerName = "EnterName!";
                }
                // This replaces the UniqueID that was just sent in the query, so later pings and
                // hi score saves use the derived value.
                playerData.UniqueID = backendCalcID;
                if (playerData.SecurityLevel ==
                        NetworkManager.SecurityLevel.Illegal) {
                    GUIMainConfig.Instance.LockTheGame();
                }
            } catch (FormatException ex) {
                log.FatalFormat("Result from Webserver: {0}", request.data);
                log.Fatal("Caught format exception:", ex);
            }
            
        } else {
            // For local tests
            playerData.PlayerName = "NoWeb!";
            playerData.SecurityLevel = NetworkManager.SecurityLevel.PayingCustomer;
        }
    }

    /// <summary>
    /// Starts the saving of a hi score or creates dummy data if no
    /// web connection desired
    /// </summary>
    /// <param name="singlePlayerStateManager">Receives the result of the saving</param>
    /// <param name="scoreTypeCode">Code of the score type</param>
    /// <param name="level">Name of level</param>
    /// <param name="scoreValueOrig">Highscore value</param>
    public IEnumerator SaveHiScore(SinglePlayerStateManager singlePlayerStateManager,
            string scoreTypeCode, string level, float scoreValueOrig) {
        GamePreferences playerPrefs = GamePreferences.Instance;
        PlayerData playerData = GameManager.Instance.PlayerSelfData;
        if (this.allowWebAccess) {
            // round to three digits
            string scoreValue = scoreValueOrig.ToString("0.000", CultureInfo.InvariantCulture);
            float scoreValueMult = Convert.ToSingle(scoreValue, CultureInfo.InvariantCulture);
            // Perform a bit of mangling to sum the playerdata and the score,
            // just a bit of simple encryption to prevent pure http sniffing and 
            // replaying this message
            int id = GameManager.Instance.PlayerSelfData.UniqueID;
            // The absolute value of (id - 120) times the score in thousandths. With id 125 and
            // score 12.346 this is 5 * 12346 = 61730, and bits becomes "61730".
            int bitsID = Math.Abs((id - 120) * (int)Math.Round(scoreValueMult * 1000f));
            string bits = bitsID.ToString();
            string finalMessage = "X";
            int sendPos = 0;
            char[] charsScore = scoreTypeCode.ToCharArray();
            int charsScoreLength = charsScore.Length;
            // Each character of the score type code adds half its code, by integer division, to
            // one digit character. sendPos returns to 0 on reaching bits.Length - 1. With bits
            // "61730" and code "AB": '6' (54) + 65/2 gives 'V', '1' (49) + 66/2 gives 'R', and the
            // result is "XVR".
            for (int charsScorePos = 0; charsScorePos < charsScoreLength; charsScorePos++) {
                char modifier = charsScore[charsScorePos];
                finalMessage = finalMessage +
                    ((char)((char)bits[sendPos++] + modifier / 2));
                if (sendPos >= bits.Length - 1) {
                    sendPos = 0;
                }
            }
            string url = string.Format(this.serverBase +
                this.saveHiScoreCommand, id, scoreTypeCode, scoreValue, finalMessage);
            double timestamp = JCsUnityUtils.GetCurrentMS();
            WWW request = new WWW(url);
            log.DebugFormat("Retrieving {0}", request.url);
            yield return request;
            CheckExecutionTime(timestamp, request.url);
            // A transport error is passed to the state manager as the failure text. Otherwise the
            // reply is expected to be the integer position in the hi score list.
            if (request.error != null) {
                singlePlayerStateManager.SavingHiScoreFailed(request.error);
                Debug.LogError("Storing high score failed with message: " + request.error + ", data: " + request.data
                    + " (" + request.url + ")");
            } else {
                try {
                    int position = Convert.ToInt32(request.data);
                    singlePlayerStateManager.SetHiScorePosition(level, position);
                } catch (FormatException ex) {
                    // A reply that is not an integer is itself passed on as the failure reason.
                    singlePlayerStateManager.SavingHiScoreFailed(request.data);
                    log.ErrorFormat("Could not parse {0} when saving highscores", request.data);
                    log.Debug("Caught exception:", ex);
                }
            }
        } else {
            playerData.PlayerName = "NoWeb!";
            playerData.SecurityLevel = NetworkManager.SecurityLevel.PayingCustomer;
        }
    }

    /// <summary>
    /// Measures the time since the timestamp taken before the request. It reads the web limits
    /// through Instance, not this object. With limits 150 and 300, a 200 ms request logs a warning,
    /// a 300 ms one logs an error, and 150 ms or less logs nothing.
    /// </summary>
    private void CheckExecutionTime(double timestamp, string url) {
        double totalTime = JCsUnityUtils.GetCurrentMS() - timestamp;
        if (totalTime > WebAccess.Instance.MaxTimeMSPerWebRequestWarn) {
            string msg = string.Format("Retrieving {0} took {1} ms",
                url, totalTime);
            if (totalTime < WebAccess.Instance.MaxTimeMSPerWebRequestError) {
                log.Warn(msg);
            } else {
                log.Error(msg);
            }
        }
    }

}
