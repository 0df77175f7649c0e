/*
 * Runs a networked in-game chat window: typed lines are parsed for slash commands, echoed locally,
 * and sent by RPC to the server, and incoming chat and system RPCs are appended to a capped
 * history. Every line, whether received, echoed or generated locally, goes through AddEntryToList,
 * and the window function RenderChatEntries later draws each one, fading its colour in and then
 * down to a resting tint. The current channel and whisper target are kept between messages: a
 * command switches the mode once, and later plain lines reuse it. Focus requests raised in Update
 * are held in flags until the GUI pass of the window function, where they are applied and cleared.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(NetworkView))]
public class GUIChatManager : ResizableWindow
{
    /// <summary>
    /// Values cross the network as plain ints (RPCReceiveChatMsg and RPCReceiveSystemMsg cast them
    /// back), so the order of these members must match on every peer; reordering changes what a
    /// sent number means.
    /// </summary>
    public enum MessageType
    {
        ChatSelf,
        ChatPrivate,
        ChatTeam,
        ChatGameGroup,
        ChatGlobal,
        ChatAdmin,
        MsgGame,
        MsgNetwork,
        MsgServer
    }

    /// <summary>
    /// Used as the index into each three-colour array: a fresh line blends from Start to Max, then
    /// from Max to Final, and rests at Final.
    /// </summary>
    public enum FadePhase
    {
        Start,
        Max,
        Final
    }

    /// <summary>
    /// Each array needs at least three colours, read by FadePhase index; with the defaults a fresh
    /// self line starts fully transparent and settles at half-alpha grey.
    /// </summary>
    public Color[] colorSelf = new Color[]{new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(0.4f, 0.4f, 0.4f, 0.4f), new Color(0.6f, 0.6f, 0.6f, 0.5f)};
    public Color[] colorPrivate = new Color[]{new Color(0.3f, 0.3f, 0.3f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(0.3f, 1.0f, 0.3f, 1.0f)};
    public Color[] colorTeam = new Color[]{new Color(0.3f, 0.3f, 0.3f, 0.0f), new Color(1.0f, 1.0f, 0.1f, 1.0f), new Color(0.9f, 0.9f, 0.7f, 0.8f)};
    public Color[] colorGameGroup = new Color[]{new Color(0.3f, 0.3f, 0.3f, 0.0f), new Color(1.0f, 0.7f, 0.1f, 0.8f), new Color(0.7f, 0.7f, 0.7f, 0.7f)};
    public Color[] colorGlobal = new Color[]{new Color(0.3f, 0.3f, 0.3f, 0.0f), new Color(1.0f, 0.7f, 0.1f, 0.6f), new Color(0.5f, 0.5f, 0.7f, 0.5f)};
    public Color[] colorAdmin = new Color[]{new Color(0.3f, 0.3f, 0.3f, 0.0f), new Color(1.0f, 0.0f, 0.0f, 1.0f), new Color(1.0f, 0.3f, 0.3f, 1.0f)};
    public Color[] colorNetwork = new Color[]{new Color(0.3f, 0.3f, 0.3f, 0.0f), new Color(0.0f, 1.0f, 1.0f, 1.0f), new Color(0.0f, 1.0f, 1.0f, 0.4f)};
    public Color[] colorGame = new Color[]{new Color(0.3f, 0.3f, 0.3f, 0.0f), new Color(1.0f, 1.0f, 0.5f, 1.0f), new Color(1.0f, 0.9f, 0.0f, 0.9f)};
    public Color[] colorServer = new Color[]{new Color(0.3f, 0.3f, 0.3f, 0.0f), new Color(1.0f, 0.0f, 0.0f, 1.0f), new Color(1.0f, 0.3f, 0.3f, 0.9f)};
    /// <summary>
    /// Seconds for the fade-in from Start to Max; flashDown is the seconds for the following fade
    /// from Max to Final.
    /// </summary>
    public float flashUp = 0.3f;
    public float flashDown = 2.0f;
    public Transform GUIMainConfiguration;
    public GUISkin skin;

    /// <summary>
    /// One history line, created and filled in by the receive and apply methods and read by
    /// RenderChatEntries.
    /// </summary>
    private class ChatEntry
    {
        public string sender = "";
        public string text = "";
        public MessageType type;
        /// <summary>
        /// Only meaningful when type is ChatSelf: the channel the local line stands for, which
        /// picks its wording and, for help lines, its colour.
        /// </summary>
        public MessageType selfType;
        public float receiveTime;
        /// <summary>
        /// Set once the fade has finished, so later frames skip the timing maths and draw the Final
        /// colour directly.
        /// </summary>
        public bool isSteady;
        public bool isHelp;
    }

    private bool showChat = true;
    private GUIStyle wrapStyleLabel;
    private GUIStyle wrapStyleTextField;
    /// <summary>
    /// Holds ChatEntry objects in arrival order, oldest at index 0; AddEntryToList keeps it at 40
    /// entries or fewer.
    /// </summary>
    private IList entries = new System.Collections.ArrayList();
    private bool isStandaloneServer;
    private static readonly JCsLogger log = new JCsLogger(typeof(GUIChatManager));
    private GUIMainConfig GUIMainConfig;
    private string inputField = "";
    private Vector2 scrollPosition;
    /// <summary>
    /// The channel used for a plain line without a command; commands in ProcessCommands change it,
    /// and it persists until the next command or a reset in SendChatMessage.
    /// </summary>
    private MessageType defaultMessageType = MessageType.ChatGameGroup;
    /// <summary>
    /// Set only together with ChatPrivate, and cleared to null whenever another channel is chosen.
    /// </summary>
    private string defaultPrivateReceiver;
    /// <summary>
    /// focusWindow is a request raised outside the GUI pass (Update, mouse click) and consumed by
    /// GlobalChatWindow, which applies and clears it.
    /// </summary>
    private bool focusWindow;
    private bool unfocusWindow;
    private bool hasFocus;

    private static GUIChatManager instance = null;

    /// <summary>
    /// Returns the field's array itself, so a caller that changes an element changes that channel's
    /// colours for all later lines; an out-of-range value, possible after an int cast from an RPC,
    /// falls back to colorSelf.
    /// </summary>
    public Color[] GetMessageColor(MessageType type)
    {
        switch (type)
        {
            case MessageType.ChatSelf:
                return colorSelf;
            case MessageType.ChatPrivate:
                return colorPrivate;
            case MessageType.ChatTeam:
                return colorTeam;
            case MessageType.ChatGameGroup:
                return colorGameGroup;
            case MessageType.ChatGlobal:
                return colorGlobal;
            case MessageType.ChatAdmin:
                return colorAdmin;
            case MessageType.MsgGame:
                return colorGame;
            case MessageType.MsgNetwork:
                return colorNetwork;
            case MessageType.MsgServer:
                return colorServer;
            default:
                return colorSelf;
        }
    }

    public bool ShowChat
    {
        get
        {
            return showChat;
        }
    }

    /// <summary>
    /// Created lazily on first read, which happens inside GlobalChatWindow after GUI.skin was set
    /// to skin, so the copy takes that skin's label style with word wrap added; one shared instance
    /// serves every line.
    /// </summary>
    public GUIStyle WrapStyleLabel
    {
        get
        {
            if (null == wrapStyleLabel)
            {
                wrapStyleLabel = new GUIStyle(GUI.skin.label);
                wrapStyleLabel.wordWrap = true;
            }

            return wrapStyleLabel;
        }
    }

    public GUIStyle WrapStyleTextField
    {
        get
        {
            if (null == wrapStyleTextField)
            {
                wrapStyleTextField = new GUIStyle(GUI.skin.textField);
                wrapStyleTextField.wordWrap = true;
            }

            return wrapStyleTextField;
        }
    }

    public bool HasFocus
    {
        get
        {
            return hasFocus;
        }
    }

    /// <summary>
    /// True only while the local player is alive, in a team, and in a game group that is playing;
    /// in that mode the window shows hotkey hints instead of an input field, and Return shows or
    /// hides the chat instead of focusing it.
    /// </summary>
    public bool IsHotkeyMode
    {
        get
        {
            // Short-circuits before touching CurrentGameGroup or PlayerSelfData, so those are not
            // read on a standalone server, before connecting, or without a game group.
            if (NetworkManager.Instance.IsStandaloneServer
                || !NetworkManager.Instance.HasConnected
                || GameManager.Instance.HasNoGameGroup)
            {
                return false;
            }

            return GameManager.Instance.CurrentGameGroup.IsPlaying
                    && GameManager.Instance.PlayerSelfData.IsAlive
                    && GameManager.Instance.PlayerSelfData.IsInTeam;
        }
    }

    public static GUIChatManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Singleton setup: a second copy destroys its own game object and returns before it can
    /// overwrite instance, so the first one survives scene loads.
    /// </summary>
    void Awake()
    {
        log.DebugFormat("{0}.Awake()", gameObject.name);

        if ((null != instance) && (instance != this))
        {
            Destroy(gameObject);

            return;
        }
        instance = this;

        // Do not destroy this object, when we load a new scene
        DontDestroyOnLoad(gameObject);

        // GUIMainConfiguration must be assigned before Awake, since GetComponent is called on it
        // directly.
        GUIMainConfig = (GUIMainConfig)GUIMainConfiguration.GetComponent(typeof(GUIMainConfig));

        log.DebugFormat("{0}.Awake() finished", gameObject.name);

        // Hands the window drawing routine to the base class before Initialize runs.
        windowFunction = GlobalChatWindow;
        Initialize();
    }

    void Start()
    {
        // base.Start() handling the resizing
        base.Start();
        // Set after base.Start so the window is resized again whenever the screen size changes.
        doResizeOnScreenResize = true;

        // Places this component's RPCs in the network group of the current chat group.
        networkView.group = NetworkManager.Instance.CurrentChatGroup;

        // Cached once here; until Start has run, Update treats the instance as a client.
        isStandaloneServer = NetworkManager.Instance.IsStandaloneServer;
    }

    /// <summary>
    /// Sent by the engine once connected, when the chat starts being shown.
    /// </summary>
    void OnConnectedToServer()
    {
        ShowHelpLine();
    }

    void Update()
    {
        if (isStandaloneServer)
        {
            return;
        }

        // Enter focuses the chat, showing it if it was hidden; during a game session, where the
        // chat takes no input, Enter shows or hides it.
        if (NetworkManager.Instance.HasConnected && Input.GetKeyDown(KeyCode.Return))
        {
            // During a game session Return only toggles visibility; otherwise it shows the chat
            // and asks for input focus, unless the window is already shown and focused.
            if (IsHotkeyMode)
            {
                showChat = !showChat;
            }
            else if (!showChat || !hasFocus)
            {
                showChat = true;
                focusWindow = true;
            }
        }

        // The hotkeys fire only while the chat is visible, so hiding it in hotkey mode also
        // silences them.
        if (NetworkManager.Instance.HasConnected && IsHotkeyMode && showChat)
        {
            // o = Team: Spread!
            if (Input.GetKeyDown("o"))
            {
                SendChatMessage("/team Team spread!");
            }

            // p = Team: Need Bullet-Time
            if (Input.GetKeyDown("p"))
            {
                SendChatMessage("/team Need Bullet-Time!");
            }

            // k = Game: Harr harr, we won!
            if (Input.GetKeyDown("k"))
            {
                SendChatMessage("/g Harr harr, we won!");
            }

            // l = Global: OH NOOO!
            if (Input.GetKeyDown("l"))
            {
                SendChatMessage("/global OH NOOO!");
            }
        }
    }

    /// <summary>
    /// Resets every focus flag and drops any unsent input, so reopening starts with an empty field.
    /// </summary>
    public void CloseChatWindow()
    {
        hasFocus = false;
        showChat = false;
        focusWindow = false;
        unfocusWindow = false;
        inputField = "";
    }

    /// <summary>
    /// Called by the base window for every GUI event, which is why key and mouse checks test
    /// Event.current.type before acting.
    /// </summary>
    public void GlobalChatWindow(int id)
    {
        // Set first so that the lazily created wrap styles copy from this skin.
        GUI.skin = skin;

        if (!Minimized)
        {
            // A click anywhere in the window requests input focus, which is applied further down
            // in this same call.
            if (Event.current.type == EventType.MouseDown)
            {
                focusWindow = true;
            }

            RenderChatEntries();

            if (IsHotkeyMode)
            {
                GUILayout.Label("[o] Team spread!, [p] Need Bullet-Time!");
                GUILayout.Label("[k] Harr harr, we won!, [L] OH NOOO!");
            }
            else
            {
                // Checked before the TextField is drawn, so Return sends the text typed so far; an
                // empty field sends nothing.
                if (Event.current.type == EventType.KeyDown)
                {
                    if ((Event.current.keyCode == KeyCode.Return)
                        && (inputField.Length > 0))
                    {
                        SendChatMessage(inputField);
                        inputField = "";
                    }

                    // Any key press pushes the scroll position far past the content, keeping the
                    // newest lines in view while typing.
                    scrollPosition.y = 1000000f;
                }

                // The name given here is what GUI.FocusControl below targets, so the two strings
                // must match.
                GUI.SetNextControlName("ChatInput");
                inputField = GUILayout.TextField(inputField, WrapStyleTextField);

                if (unfocusWindow)
                {
                    GUI.UnfocusWindow();
                    hasFocus = false;
                    unfocusWindow = false;
                }

                // Focus has to be set during the GUI pass, so the request raised in Update waits
                // for this point; clearing the flag makes it act once.
                if (focusWindow)
                {
                    GUI.FocusWindow(id);
                    GUI.FocusControl("ChatInput");

                    hasFocus = true;
                    focusWindow = false;
                }
            }
        }

        // Runs even when minimized, so the window can still be dragged or resized.
        HandleDragOrResize(id);
    }

    /// <summary>
    /// All lines share one label style, so its text colour is set just before each Label is drawn.
    /// </summary>
    private void RenderChatEntries()
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition);

        GUIContent msgLine = null;

        foreach (ChatEntry entry in entries)
        {
            Color[] colors = GetMessageColor(entry.type);

            // Help lines are stored as ChatSelf, so their colour comes from the channel they
            // describe instead.
            if (entry.isHelp)
            {
                colors = GetMessageColor(entry.selfType);
            }

            if (!entry.isSteady)
            {
                // Worked example with the defaults (flashUp 0.3, flashDown 2.0): at 0.15 s the
                // colour is halfway from Start to Max; at 1.3 s it is (1.3 − 0.3) / 2 = 0.5 of the
                // way from Max to Final; from 2.3 s the entry is marked steady.
                float diffTime = Time.realtimeSinceStartup - entry.receiveTime;

                if (diffTime < flashUp)
                {
                    float amount = diffTime / flashUp;

                    WrapStyleLabel.normal.textColor = Color.Lerp(colors[(int)FadePhase.Start], colors[(int)FadePhase.Max], amount);
                }
                else if (diffTime < (flashUp + flashDown))
                {
                    float amount = (diffTime - flashUp) / flashDown;

                    WrapStyleLabel.normal.textColor = Color.Lerp(colors[(int)FadePhase.Max], colors[(int)FadePhase.Final], amount);
                }
                else
                {
                    entry.isSteady = true;

                    WrapStyleLabel.normal.textColor = colors[(int)FadePhase.Final];
                }
            }
            else
            {
                WrapStyleLabel.normal.textColor = colors[(int)FadePhase.Final];
            }

            // Only chat channels show the sender name; system lines such as network or server
            // messages show the text alone behind a fixed prefix.
            switch (entry.type)
            {
                case MessageType.ChatTeam:
                    msgLine = new GUIContent(string.Format("{0} tells team: {1}", entry.sender, entry.text));
                    break;
                case MessageType.ChatGameGroup:
                    msgLine = new GUIContent(string.Format("{0}: {1}", entry.sender, entry.text));
                    break;
                case MessageType.ChatGlobal:
                    msgLine = new GUIContent(string.Format("{0} tells all: {1}", entry.sender, entry.text));
                    break;
                case MessageType.ChatPrivate:
                    msgLine = new GUIContent(string.Format("{0} whispers to you: {1}", entry.sender, entry.text));
                    break;
                case MessageType.ChatAdmin:
                    msgLine = new GUIContent(string.Format("ADMIN SAYS: {0}", entry.text));
                    break;
                case MessageType.MsgNetwork:
                    msgLine = new GUIContent(string.Format("NETWORK: {0}", entry.text));
                    break;
                case MessageType.MsgGame:
                    msgLine = new GUIContent(string.Format("{0}", entry.text));
                    break;
                case MessageType.MsgServer:
                    msgLine = new GUIContent(string.Format("SERVER MESSAGE: {0}", entry.text));
                    break;
                case MessageType.ChatSelf:
                    if (entry.isHelp)
                    {
                        msgLine = new GUIContent(string.Format("{0}", entry.text));
                    }
                    else
                    {
                        // For the local echo of a whisper, sender holds the receiver's name, as
                        // set by ApplyLocalChatText, which gives "You whisper to Joe: …".
                        switch (entry.selfType)
                        {
                            case MessageType.ChatPrivate:
                                msgLine = new GUIContent(string.Format("You whisper to {0}: {1}", entry.sender, entry.text));
                                break;
                            case MessageType.ChatTeam:
                                msgLine = new GUIContent(string.Format("You tell team: {0}", entry.text));
                                break;
                            case MessageType.ChatGameGroup:
                                msgLine = new GUIContent(string.Format("You: {0}", entry.text));
                                break;
                            case MessageType.ChatGlobal:
                                msgLine = new GUIContent(string.Format("You tell all: {0}", entry.text));
                                break;
                            case MessageType.ChatAdmin:
                                msgLine = new GUIContent(string.Format("You say as ADMIN: {0}", entry.text));
                                break;
                            // This will never happen, but we need line to initialize the variable
                            case MessageType.MsgGame:
                                msgLine = new GUIContent(string.Format("{0}", entry.text));
                                break;
                            default:
                                msgLine = new GUIContent(string.Format("?Self?: {0}", entry.text));
                                break;
                        }
                    }
                    break;
            }

            GUILayout.Label(msgLine, WrapStyleLabel);
        }

        // Pushes the lines to the bottom of the scroll area when they are fewer than its height.
        GUILayout.FlexibleSpace();

        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Path of one typed line: help request, then command parsing, then the local echo, then
    /// resolving a receiver ID for the current channel and sending it to the server.
    /// </summary>
    private void SendChatMessage(string msg)
    {
        // Show help-text
        if (msg.Equals("/help") || msg.Equals("?"))
        {
            StartCoroutine(PrintHelpText());

            return;
        }

        // Are we sending a command or a message?
        if (msg.StartsWith("/"))
        {
            // ProcessCommands may switch the channel before returning the remaining text; a
            // command alone, such as "/g", returns an empty string, so only the mode changes.
            msg = ProcessCommands(msg);

            // Local command like '/cls' => 'null'; a command alone only changes the mode
            if (null == msg || msg.Length == 0)
            {
                return;
            }
        }

        // A message typed while offline still appears in the window but goes nowhere; online the
        // local echo is added once the message is sent, not when it is discarded.
        if (!Network.isClient && !Network.isServer)
        {
            ApplyLocalChatText(msg, defaultMessageType, defaultPrivateReceiver);
            return;
        }

        // Channels without a specific target, such as global or admin, keep receiver ID 0.
        int receiverID = 0;

        switch (defaultMessageType)
        {
            case MessageType.ChatGameGroup:
                receiverID = GameManager.Instance.CurrentGameGroup.UniqueID;

                break;
            case MessageType.ChatTeam:
                // Team membership is checked again at send time because a mode chosen earlier may
                // no longer be valid; the line is dropped and the mode falls back to game group.
                if (!GameManager.Instance.PlayerSelfData.IsInTeam)
                {
                    ApplyLocalHelpText(string.Format("You are no longer in a team, your message was discarded and the mode reset to game session!"), MessageType.MsgGame);
                    defaultMessageType = MessageType.ChatGameGroup;

                    return;
                }
                receiverID = GameManager.Instance.PlayerSelfData.Team.UniqueID;

                break;
            case MessageType.ChatPrivate:
                // Exact-name lookup, the same form ProcessCommands accepted; if the player has
                // left, the line is dropped and both mode and target are reset.
                PlayerData receiver = NetworkManager.Instance.FindPlayerByName(defaultPrivateReceiver, false);

                if (null == receiver)
                {
                    ApplyLocalHelpText(string.Format("{0} is no longer online, your message was discarded and the mode reset to game session!", defaultPrivateReceiver), MessageType.MsgGame);
                    defaultPrivateReceiver = null;
                    defaultMessageType = MessageType.ChatGameGroup;

                    return;
                }

                receiverID = receiver.UniqueID;

                break;
            default:
                break;
        }

        // The echo is added before the RPC and uses the resolved mode, so it carries the receiver
        // name only for whispers.
        ApplyLocalChatText(msg, defaultMessageType, defaultPrivateReceiver);
        networkView.RPC("RPCServerDistributeChatMsg", RPCMode.Server, msg, (int)defaultMessageType, receiverID);
    }

    /// <summary>
    /// Returns the message text left after the command, or null when nothing should be sent: after
    /// /cls, an unknown command, or a failed team or whisper check.
    /// </summary>
    private string ProcessCommands(string str)
    {
        // clear all chat messages
        if (str.StartsWith("/cls"))
        {
            // Matched by prefix, so any line that starts with "/cls" clears the history.
            entries.Clear();

            return null;
        }

        // find first whitespace; a command typed alone is followed by an empty message
        if (str.IndexOf(' ') < 0)
        {
            str += " ";
        }
        int firstSpace = str.IndexOf(' ');
        string cmd = str.Substring(0, firstSpace);
        string receiver;
        PlayerData receiverData;
        
        switch (cmd)
        {
            case "/team":
            case "/tm":
                if (GameManager.Instance.PlayerSelfData.IsInTeam)
                {
                    defaultMessageType = MessageType.ChatTeam;
                    defaultPrivateReceiver = null;

                    // Example: "/team Need help" gives cmd "/team" and returns "Need help"; the
                    // team check means the mode is never switched to team for a player outside
                    // one.
                    return str.Substring(firstSpace + 1);
                }

                ApplyLocalHelpText("You can only start team-chat when you're in a team!", MessageType.MsgGame);

                return null;
            case "/gamegroup":
            case "/g":
                defaultMessageType = MessageType.ChatGameGroup;
                defaultPrivateReceiver = null;

                return str.Substring(firstSpace + 1);
            case "/global":
                defaultMessageType = MessageType.ChatGlobal;
                defaultPrivateReceiver = null;

                return str.Substring(firstSpace + 1);
            case "/whisper":
            case "/w":
            case "/tell":
            case "/t":
                // Second split on the remainder: "/w Joe hi there" leaves "Joe hi there", so
                // receiver is "Joe" and "hi there" is returned; "/w Joe" alone gives an empty
                // message and only switches the mode.
                str = str.Substring(firstSpace + 1);
                if (str.IndexOf(' ') < 0)
                {
                    str += " ";
                }
                firstSpace = str.IndexOf(' ');
                receiver = str.Substring(0, firstSpace);
                receiverData = NetworkManager.Instance.FindPlayerByName(receiver, false);

                // The first lookup passes false; only if it fails is a lookup with true tried, and
                // a match there is reported back by its PlayerName as a suggestion while the line
                // is still discarded.
                if (null == receiverData)
                {
                    receiverData = NetworkManager.Instance.FindPlayerByName(receiver, true);

                    if (null == receiverData)
                    {
                        ApplyLocalHelpText(string.Format("{0} is currently not online or name was misspelled - your message was discarded!", receiver), MessageType.MsgGame);
                    }
                    else
                    {
                        ApplyLocalHelpText(string.Format("Did you look for {0}? Please make sure case ans spelling is correct - your message was discarded!", receiverData.PlayerName), MessageType.MsgGame);
                    }

                    return null;
                }

                // The name typed by the user is stored, and SendChatMessage looks it up again with
                // the same flag at send time.
                defaultPrivateReceiver = receiver;
                defaultMessageType = MessageType.ChatPrivate;

                return str.Substring(firstSpace + 1);
        }

        ApplyLocalHelpText(string.Format("'{0}' is not a legal command, message discarded!", cmd), MessageType.MsgGame);

        return null;
    }

    [RPC]
    public void RPCCommandServer(string cmd, string args, NetworkMessageInfo info)
    {
    }

    /// <summary>
    /// Run as a coroutine so the lines arrive in half-second steps, each with its own fade; each
    /// command line takes the colour of the channel it describes via selfType.
    /// </summary>
    private IEnumerator PrintHelpText()
    {
        ApplyLocalHelpText(string.Format("====== Chat help ======"), MessageType.MsgGame);
        ApplyLocalHelpText(string.Format("Commands:"), MessageType.MsgGame);
        yield return new WaitForSeconds(0.5f);
        ApplyLocalHelpText(string.Format("/help or simply ? (no space before or after): This help"), MessageType.MsgGame);
        yield return new WaitForSeconds(0.5f);
        ApplyLocalHelpText(string.Format("/cls to clear chat messages"), MessageType.MsgGame);
        yield return new WaitForSeconds(0.5f);
        ApplyLocalHelpText(string.Format("/tell <player> <msg>: Tells player msg privately"), MessageType.ChatPrivate);
        ApplyLocalHelpText(string.Format("Example: /tell Joe Hi Joe, how are you?"), MessageType.ChatPrivate);
        yield return new WaitForSeconds(0.5f);
        ApplyLocalHelpText(string.Format("/team <msg>: Sends msg to team"), MessageType.ChatTeam);
        ApplyLocalHelpText(string.Format("Example: /team This time, we'll make it!!!"), MessageType.ChatTeam);
        yield return new WaitForSeconds(0.5f);
        ApplyLocalHelpText(string.Format("/g <msg>: Sends msg to people in your game session (default)"), MessageType.ChatGameGroup);
        ApplyLocalHelpText(string.Format("Example: /g Everyone hit play, so we can start"), MessageType.ChatGameGroup);
        yield return new WaitForSeconds(0.5f);
        ApplyLocalHelpText(string.Format("/global <msg>: Sends msg to all people connected to game server"), MessageType.ChatGlobal);
        ApplyLocalHelpText(string.Format("Example: /global Any game sessions still looking for people?"), MessageType.ChatGlobal);
        yield return new WaitForSeconds(0.5f);
        ApplyLocalHelpText(string.Format("By using a chat command, you automatically enter the respective mode and don't need to enter the command again, until you have changed the mode."), MessageType.MsgGame);
    }

    [RPC]
    public void RPCServerDistributeChatMsg(string msg, int typeInt, int receiver, NetworkMessageInfo info)
    {
    }

    /// <summary>
    /// Entry point for chat lines delivered by RPC: resolves the sender ID to a name, stores the
    /// line, and plays a sound that depends on the channel.
    /// </summary>
    [RPC]
    public void RPCReceiveChatMsg(string msg, int type, int playerID)
    {
        ChatEntry entry = new ChatEntry();
        PlayerData sender = NetworkManager.Instance.GetPlayer(playerID);

        // An unknown player ID still produces a line, labelled "-?-", so the message is not lost.
        if (null == sender)
        {
            entry.sender = "-?-";
        }
        else
        {
            entry.sender = sender.PlayerName;
        }

        entry.text = msg;
        entry.type = (MessageType)type;
        entry.receiveTime = Time.realtimeSinceStartup;

        // Admin lines are also passed to the system message display, but not on a standalone
        // server or when that display does not exist.
        if ((MessageType.ChatAdmin == entry.type) && !NetworkManager.Instance.IsStandaloneServer && (null != GUISystemMessages.Instance))
        {
            GUISystemMessages.Instance.ShowGameMessage(msg);
        }

        AddEntryToList(entry);
        
        // Network messages and the types not listed here add the line without any sound.
        switch ((MessageType)type)
            {
            case MessageType.MsgNetwork:
                break;
            case MessageType.ChatGameGroup:
                SoundManager.Instance.PlayEffect(SoundManager.Instance.chatGameGroupMsgArrived);
                break;
            case MessageType.ChatTeam:
                SoundManager.Instance.PlayEffect(SoundManager.Instance.chatTeamMsgArrived);
                break;
            case MessageType.ChatGlobal:
                SoundManager.Instance.PlayEffect(SoundManager.Instance.chatGlobalMsgArrived);
                break;
            case MessageType.ChatAdmin:
            case MessageType.ChatPrivate:
                SoundManager.Instance.PlayEffect(SoundManager.Instance.chatPrivateMsgArrived);
                break;
        }
    }

    public void SendGlobalMessageFromServer(string msg)
    {
    }

    /// <summary>
    /// Does nothing while neither client nor server; otherwise it delegates to a coroutine that
    /// waits for a connection.
    /// </summary>
    public void SendNetworkMessage(string msg)
    {
        if (Network.isClient || Network.isServer)
        {
            StartCoroutine(SendReceiveSystemMsgDelayed(RPCMode.All, msg, MessageType.MsgNetwork));
        }
    }

    private IEnumerator SendReceiveSystemMsgDelayed(RPCMode mode, string msg, MessageType type)
    {
        // The coroutine waits until a connection exists, polling every 0.05 s, and only then
        // sends.
        while (0 >= Network.connections.Length)
        {
            yield return new WaitForSeconds(0.05f);
        }

        if (Network.isClient || Network.isServer)
        {
            networkView.RPC("RPCReceiveSystemMsg", mode, msg, (int)type);
        }
    }

    /// <summary>
    /// With networking active this must run on a standalone server, and a client call throws;
    /// without networking the text goes straight into the local history as a game message.
    /// </summary>
    public void SendGameMessage(GameGroupData gameGroup, string msg)
    {
        if (NetworkManager.Instance.IsNetworkActive)
        {
            if (!NetworkManager.Instance.IsStandaloneServer)
            {
                throw new System.ApplicationException("Cannot call SendGameMessage on clients!");
            }
        }
        else
        {
            RPCReceiveSystemMsg(msg, (int)MessageType.MsgGame);
        }
    }

    [RPC]
    public void RPCServerDistributeSystemMsg(string msg, int typeInt, int? gameGroupID)
    {
    }

    public void ShowHelpLine()
    {
        // Called directly, not sent as an RPC, so only the local history receives the hint.
        RPCReceiveSystemMsg("Enter /help for all available chat commands", (int)MessageType.MsgGame);
    }

    /// <summary>
    /// Every system line is labelled "SERVER", is also shown on the system message display outside
    /// a standalone server, and plays the system message sound whatever its type.
    /// </summary>
    [RPC]
    public void RPCReceiveSystemMsg(string msg, int type)
    {
        ChatEntry entry = new ChatEntry();
        entry.sender = "SERVER";
        entry.text = msg;
        entry.type = (MessageType)type;
        entry.receiveTime = Time.realtimeSinceStartup;

        AddEntryToList(entry);

        if (!NetworkManager.Instance.IsStandaloneServer && (null != GUISystemMessages.Instance))
        {
            GUISystemMessages.Instance.ShowGameMessage(msg);
        }

        SoundManager.Instance.PlayEffect(SoundManager.Instance.chatSystemMsgArrived);
    }

    /// <summary>
    /// Shared by every path that adds a line: it appends, trims to 40 (the 41st entry removes index
    /// 0, the oldest) and scrolls to the newest line.
    /// </summary>
    private void AddEntryToList(ChatEntry entry)
    {
        entries.Add(entry);

        if (entries.Count > 40)
        {
            entries.RemoveAt(0);
        }

        scrollPosition.y = 1000000f;
    }
    
    /// <summary>
    /// Help and notice lines are stored as ChatSelf with isHelp set, so RenderChatEntries shows the
    /// bare text coloured by the given type.
    /// </summary>
    public void ApplyLocalHelpText(string str, MessageType type)
    {
        ChatEntry entry = new ChatEntry();
        entry.text = str;
        entry.type = MessageType.ChatSelf;
        entry.selfType = type;
        entry.receiveTime = Time.realtimeSinceStartup;
        entry.isHelp = true;

        AddEntryToList(entry);
    }

    /// <summary>
    /// A local echo: type is ChatSelf and the real channel goes into selfType; toPlayer fills
    /// sender and is used only in the whisper wording.
    /// </summary>
    public void ApplyLocalChatText(string str, MessageType type, string toPlayer)
    {
        ChatEntry entry = new ChatEntry();
        entry.sender = toPlayer;
        entry.text = str;
        entry.type = MessageType.ChatSelf;
        entry.selfType = type;
        entry.receiveTime = Time.realtimeSinceStartup;

        AddEntryToList(entry);
    }
}
