using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(NetworkView))]
public class GUIPerformance : ResizableWindow
{
    private static readonly JCsLogger log = new JCsLogger(typeof(GUIPerformance));
    
    public  bool showPerformance = true;
    public  bool showHUDStats = true;

    public GUISkin skin;

    // Used to determine wether this GUI class is being used as singleton
    private static GUIPerformance instance = null;
    
    // FPS
    private float currentServerFPS = 0;
    private float maxServerFPS = 0;
    private float minServerFPS = 999; // We need to initialize this to something obviously wrong, LOL
    
    // Packet time
    private double serverTransitTime = 0;
    private float maxServerTransitTime = 0;
    private float minServerTransitTime = 999; // We need to initialize this to something obviously wrong, LOL
    
    // Ping
    private int maxPing = 0;
    private int minPing = 999; // We need to initialize this to something obviously wrong, LOL

    // Layout
    private GUILayoutOption nameWidth;
    private GUILayoutOption dataWidth;
    private GUIStyle right;

    // Manually set when player succesfully respawns
    private bool sendLocalStatsImmediately = false;

    // Level name used when stats are sent
    private string levelName;

    public float updateClientsInterval = 1.0f;
    public float updateServerInterval = 30.0f;
    public float logInterval = 300.0f;

    bool isSpawnSequence = false;
    bool hasSmokeActivated = false;
    bool isSelfExplosion = false;
    int maxExplosionCount = 0;
    int explosionCount = 0;

    // Singleton instance accessor
    public float ServerFPS { get { return currentServerFPS; } }
    public static GUIPerformance Instance { get { return instance; } }
    
    /// <summary>
    /// Only the first instance is kept. Later copies destroy their whole GameObject and skip
    /// Initialize.
    /// </summary>
    void Awake()
    {
        // Allow only one instance
        if (instance != null && instance != this)
        {
            // Destroy takes effect at the end of the frame, so this returns at once to keep the
            // duplicate from claiming the singleton or initializing.
            GameObject.Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        // Save this object from being destroyed
        DontDestroyOnLoad(this.gameObject);

        // Initialize the object
        windowFunction = PerformanceWindow;
        Initialize();
    }

    
    void Start()
    {
        base.Start();
        
        // Keep track of size changes
        InitLastScreenSize();
        // Set after base.Start so that it overrides whatever the base class sets up.
        doResizeOnScreenResize = false;
        
        // Only run if we are a client (meaning not a standalone server)
        if (!NetworkManager.Instance.IsStandaloneServer) {

            // Start our ping
            StartCoroutine(SendServerLocalStats());
        }

        // Set our management group, which is used for network RPCs
        networkView.group = NetworkManager.Instance.CurrentManagementGroup;
    }

    void Update()
    {
        // Toggle game status display with Ctrl+0 (zero)
        if (JCsInputManager.InputCtrlKey && Input.GetKeyDown("0"))
        {
            showPerformance = !showPerformance;
        }
    }

    void OnGUI()
    {
        GUI.skin = skin;
        if (right == null)
        {
            // Names and figures in two columns, the figures right-aligned.
            nameWidth = GUILayout.Width(150);
            dataWidth = GUILayout.Width(100);
            right = new GUIStyle(GUI.skin.label);
            right.alignment = TextAnchor.UpperRight;
        }
        if (showPerformance)
        {
            OnGUICustom();
        }
    }

    public void PerformanceWindow(int id)
    {
        GUI.depth = myDepth;
        
        if (!Minimized)
        {
            GUILayout.BeginVertical();
            GUILayout.Label("Use 'ctrl+0' (zero) key to toggle this!");
            GUILayout.Space(6);

            // Show time game has been running
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("Game time:"), nameWidth);
            GUILayout.Label(string.Format("{0}", JCsUnityUtils.FormatFloatTime(Time.realtimeSinceStartup)), right, dataWidth);
            GUILayout.EndHorizontal();

            // Show level time
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("Level time:"), nameWidth);
            GUILayout.Label(string.Format("{0}", JCsUnityUtils.FormatFloatTime(Time.timeSinceLevelLoad)), right, dataWidth);
            GUILayout.EndHorizontal();

            GUILayout.Space(4);

            // Show local current FPS
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("Local FPS:"), nameWidth);
            GUILayout.Label(string.Format("{0}", QualityManager.Instance.CurrentFPS.ToString("000")), right, dataWidth);
            GUILayout.EndHorizontal();

            // Show local avg FPS
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("Local Avg FPS:"), nameWidth);
            GUILayout.Label(string.Format("{0}", QualityManager.Instance.AvgFPS.ToString("000")), right, dataWidth);
            GUILayout.EndHorizontal();

            // Show Min FPS
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("Local Min-FPS:"), nameWidth);
            GUILayout.Label(string.Format("{0}", QualityManager.Instance.MinFPS.ToString("000")), right, dataWidth);
            GUILayout.EndHorizontal();
            
            // Show Max FPS
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.Format("Local Max-FPS:"), nameWidth);
            GUILayout.Label(string.Format("{0}", QualityManager.Instance.MaxFPS.ToString("000")), right, dataWidth);
            GUILayout.EndHorizontal();

            // Only show if we are using Network
            if (NetworkManager.Instance.IsNetworkActive && !NetworkManager.Instance.IsStandaloneServer) {

                GUILayout.Space(4);

                // Show Server Current FPS
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Server FPS:"), nameWidth);
                GUILayout.Label(string.Format("{0}", currentServerFPS.ToString("000")), right, dataWidth);
                GUILayout.EndHorizontal();

                // Show Server min FPS
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Server Min-FPS:"), nameWidth);
                GUILayout.Label(string.Format("{0}", minServerFPS.ToString("000")), right, dataWidth);
                GUILayout.EndHorizontal();
                
                // Show Server Max FPS
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Server Max-FPS:"), nameWidth);
                GUILayout.Label(string.Format("{0}", maxServerFPS.ToString("000")), right, dataWidth);
                GUILayout.EndHorizontal();

                GUILayout.Space(4);

                // Show current time to send
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Server transit time:"), nameWidth);
                GUILayout.Label(string.Format("{0}ms", (serverTransitTime).ToString("0")), right, dataWidth);
                GUILayout.EndHorizontal();
                
                // Show min time to send
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Server transit min:"), nameWidth);
                GUILayout.Label(string.Format("{0}ms", (minServerTransitTime).ToString("0")), right, dataWidth);
                GUILayout.EndHorizontal();
                
                // Show max time to send
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Server transit max:"), nameWidth);
                GUILayout.Label(string.Format("{0}ms", (maxServerTransitTime).ToString("0")), right, dataWidth);
                GUILayout.EndHorizontal();
                
                GUILayout.Space(4);

                // Show last ping time
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Last ping time:"), nameWidth);
                // This reads the live value on each repaint. minPing and maxPing are updated only
                // when a server FPS RPC arrives.
                GUILayout.Label(string.Format("{0}ms", (Network.GetLastPing(networkView.owner)).ToString("0")), right, dataWidth);
                GUILayout.EndHorizontal();

                // Show min ping time
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Min ping time:"), nameWidth);
                GUILayout.Label(string.Format("{0}ms", (minPing).ToString("0")), right, dataWidth);
                GUILayout.EndHorizontal();

                // Show average ping time
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Avg. ping time:"), nameWidth);
                GUILayout.Label(string.Format("{0}ms", (Network.GetAveragePing(networkView.owner)).ToString("0")), right, dataWidth);
                GUILayout.EndHorizontal();
                
                // Show Max ping time
                GUILayout.BeginHorizontal();
                GUILayout.Label(string.Format("Max ping time:"), nameWidth);
                GUILayout.Label(string.Format("{0}ms", (maxPing).ToString("0")), right, dataWidth);
                GUILayout.EndHorizontal();

            }

            GUILayout.EndVertical();
            
            GUILayout.Space(6);

            if (GUILayout.Button("Reset max/min"))
            {
                ResetMinMax();
            }
        }

        // This runs even when the window is minimized, so the window can still be moved or
        // resized.
        HandleDragOrResize(id);
    }

    public Dictionary<string, string> ClientData {
        get {
            // A new dictionary is built on every access. Numbers are written as strings and flags
            // as "1" or "0".
            Dictionary<string, string> clientData = new Dictionary<string, string>();
            clientData["operatingSystem"] = SystemInfo.operatingSystem;
            clientData["processorType"] = SystemInfo.processorType;
            clientData["processorCount"] = SystemInfo.processorCount.ToString();
            clientData["systemMemorySize"] = SystemInfo.systemMemorySize.ToString();
            clientData["graphicsDeviceVendor"] = SystemInfo.graphicsDeviceVendor;
            clientData["graphicsDeviceName"] = SystemInfo.graphicsDeviceName;
            clientData["graphicsDeviceVersion"] = SystemInfo.graphicsDeviceVersion;
            clientData["graphicsMemorySize"] = SystemInfo.graphicsMemorySize.ToString();
            clientData["supportsImageEffects"] = SystemInfo.supportsImageEffects ? "1" : "0";
            clientData["supportsRenderTextures"] = SystemInfo.supportsRenderTextures ? "1" : "0";
            clientData["supportsShadows"] = SystemInfo.supportsShadows ? "1" : "0";
            clientData["supportsVertexPrograms"] = SystemInfo.supportsVertexPrograms ? "1" : "0";
            clientData["unityVersion"] = Application.unityVersion;
            // This sends the numeric value of the platform enum rather than its name.
            clientData["runtimePlatform_id"] = ((int)Application.platform).ToString();
            clientData["gameName"] = NetworkManager.Instance.mpGameTypeName;
            clientData["gameVersion"] = NetworkManager.Instance.mpGameComment;
            clientData["clientVersion"] = NetworkManager.Instance.ClientVersion;
            return clientData;
        }
    }

    public bool IsSpawnSequence {
        // Setting this property reports and resets the stats, whatever the value. The flag itself
        // changes only after that report.
        set {
            // Immediately reset if our player just spawned
            ResetMinMax();
            StartCoroutine(SetSpawnSequence(value));
        }
    }
    IEnumerator SetSpawnSequence(bool val) {
        yield return new WaitForEndOfFrame();
        // This holds the new value back until any pending report has gone out, so the report just
        // triggered by ResetMinMax still describes the period before the change.
        while (sendLocalStatsImmediately) { yield return new WaitForEndOfFrame(); }
        isSpawnSequence = val;
    }

    public bool HasSmokeActivated {
        set {
            // Immediately reset when smoke changes
            ResetMinMax();
            StartCoroutine(SetSmokeActivated(value));
        }
    }
    IEnumerator SetSmokeActivated(bool val) {
        yield return new WaitForEndOfFrame();
        while (sendLocalStatsImmediately) { yield return new WaitForEndOfFrame(); }
        hasSmokeActivated = val;
    }
    
    public bool IsSelfExplosion {
        set {
            // Immediately reset when self explosion changes
            ResetMinMax();
            StartCoroutine(SetSelfExplosion(value));
        }
    }
    IEnumerator SetSelfExplosion(bool val) {
        yield return new WaitForEndOfFrame();
        while (sendLocalStatsImmediately) { yield return new WaitForEndOfFrame(); }
        isSelfExplosion = val;
    }

    /// <summary>
    /// The change is applied later by a coroutine. Calls made in quick succession each wait on
    /// their own, and all of them apply.
    /// </summary>
    public void ChangeExplosionCount(bool increment) {
        StartCoroutine(ChangeExplosionCountCo(increment));
    }
    IEnumerator ChangeExplosionCountCo(bool increment) {
        // Delay change on level load, when resetMinMax has fired
        yield return new WaitForSeconds(0.3f);

        yield return new WaitForEndOfFrame();
        while (sendLocalStatsImmediately) { yield return new WaitForEndOfFrame(); }

        if (increment) {
            explosionCount++;
        } else {
            explosionCount--;
        }

        // When the count returns to zero, the peak is cleared. Otherwise the peak only rises.
        // Because decrements are not clamped, an unmatched decrement can drive the count below
        // zero.
        if (explosionCount == 0) {
            maxExplosionCount = 0;
        } else {
            maxExplosionCount = Mathf.Max(explosionCount, maxExplosionCount);
        }
    }
    
    // Send our local stats in an interval to the webserver
    public IEnumerator SendServerLocalStats() {
        // The loop never exits while this component is active. Each pass covers one reporting
        // window, ended by updateServerInterval or by ResetMinMax setting
        // sendLocalStatsImmediately. For example, with the default 30 seconds and a reset at 12
        // seconds, that pass reports a duration of about 12.
        while (true)
        {
            // Used to see how long we've been running
            float startTime = Time.realtimeSinceStartup;

            // Reset immediate send var
            sendLocalStatsImmediately = false;
            
            // Wait until it's time to send, or until a respawn has triggered a reset
            while (!sendLocalStatsImmediately && (Time.realtimeSinceStartup - startTime < updateServerInterval)) { yield return new WaitForEndOfFrame(); }
            
            // Sanity check
            if (levelName == null) levelName = Application.loadedLevelName;
            
            log.DebugFormat("Now logging, after {0}", Time.realtimeSinceStartup - startTime);
            
            // Send off our collected stats to the webserver
            WebAccess.Instance.RegisterPlaySessionPerformance(
                Time.realtimeSinceStartup - startTime,
                levelName,
                isSpawnSequence,
                hasSmokeActivated,
                maxExplosionCount,
                isSelfExplosion,
                QualitySettings.currentLevel,
                QualityManager.Instance.AvgFPS,
                QualityManager.Instance.MinFPS,
                QualityManager.Instance.MaxFPS,
                serverTransitTime,
                minServerTransitTime,
                maxServerTransitTime);
            
            // Reset our counters and minmaxes
            ResetMinMax();
        }
    }
    
    public void ResetMinMax()
    {
        log.DebugFormat("Starting ResetMinMax() {0}", Time.realtimeSinceStartup);

        // Special case for clients, which should wait an end of frame so SendStats fires before reset of counters
        if (!NetworkManager.Instance.IsStandaloneServer) {

            // Flag that we should immediately send local stats
            sendLocalStatsImmediately = true;
        }
        
        StartCoroutine(ResetMinMaxDelayed());
    }
    
    IEnumerator ResetMinMaxDelayed()
    {
        yield return new WaitForEndOfFrame();
        
        // This waits until SendServerLocalStats has reported and cleared the flag, so the figures
        // are sent before they are wiped. On a standalone server the flag is never set, so the
        // reset happens at the next end of frame.
        while (sendLocalStatsImmediately) { yield return new WaitForEndOfFrame(); }

        // A report that follows the reset is still tagged as having had an explosion if one
        // happened before. A count of zero stays zero.
        if (maxExplosionCount > 0) {
            maxExplosionCount = 1;
        }

        // Save current level name for use when stats are sent
        levelName = Application.loadedLevelName;
        
        // Reset min/max of local stats
        if (QualityManager.Instance != null)
        {
            QualityManager.Instance.ResetMinMax();
        }
        
        // Reset server stats
        maxServerFPS = 0;
        // These sentinels are above any expected reading, so the first Mathf.Min call replaces
        // them. Until an RPC arrives, the overlay shows 999.
        minServerFPS = 999;
        maxServerTransitTime = 0;
        minServerTransitTime = 999;
        maxPing = 0;
        minPing = 999;
    }

    // Reset on level load
    public void OnLevelWasLoaded(int level)
    {
        // OnLevelWasLoaded only starts the coroutine. The reset itself happens at least 0.2
        // seconds later.
        StartCoroutine(InitializeStats());
        log.DebugFormat("Resetting stats on level load: {0}", level);
    }
    
    // Reset on level load
    IEnumerator InitializeStats()
    {
        // This reset is delayed so that it follows other scene objects setting up after the load.
        yield return new WaitForSeconds(0.2f);
        
        // Extra sanity check
        ResetMinMax();
        
        yield return new WaitForEndOfFrame();
        
        while (sendLocalStatsImmediately) { yield return new WaitForEndOfFrame(); }
        
        // These are cleared only after the pre-load report has gone out. isSpawnSequence is not
        // touched here.
        explosionCount = 0;
        maxExplosionCount = 0;
        isSelfExplosion = false;
        hasSmokeActivated = false;
    }

    // Get server stats from rpc with current fps as first param
    [RPC]
    public void RPCUpdateServerFPS(float currentServerFPS, float minFPS, float maxFPS, NetworkMessageInfo info)
    {
        this.currentServerFPS = currentServerFPS;
        
        // The server sends its own min and max values, which are folded into the local extremes.
        // They are not recomputed from currentServerFPS.
        maxServerFPS = Mathf.Max(maxServerFPS, maxFPS);
        minServerFPS = Mathf.Min(minServerFPS, minFPS);
        
        // Network.time and info.timestamp are in seconds, so their difference is scaled to
        // milliseconds. For example, 0.045 seconds becomes 45. Clock drift between peers can make
        // this value small or negative.
        serverTransitTime = (Network.time - info.timestamp) * 1000;
        maxServerTransitTime = Mathf.Max(maxServerTransitTime, (float)serverTransitTime);
        minServerTransitTime = Mathf.Min(minServerTransitTime, (float)serverTransitTime);

        maxPing = Mathf.Max(maxPing, Network.GetLastPing(networkView.owner));
        minPing = Mathf.Min(minPing, Network.GetLastPing(networkView.owner));
    }
}
