/*
 * Runs the in-game tutorial as one component that survives scene loads. StartSession resets its
 * state. StartLevel fades in and starts TutorialWorker, which beams the player down, runs
 * StartCurrentStep repeatedly while doContinue holds, then shows a retry or farewell message. Each
 * step waits for track tiles and the fade, then runs a lesson coroutine picked by the stored
 * tutorial level and currentStep. Lessons speak through SetDisplayTextRoutine and wait on
 * lastKeyCode, keyDown, waitForAction and doExit, which OnGUI, NextStep, PreviousStep and
 * ExitTutorial change from outside. Update moves the structure, power-ups and water each frame,
 * and OnGUI draws the display, code image and lightning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TutorialStateManager : AnimEffectBox
{
    public const int WaitForMusic = -1;

    /// <summary>
    /// Set through the GameGroup property; several lesson methods declare a local gameGroup taken
    /// from GameManager, which hides this field inside them.
    /// </summary>
    public GameGroupData gameGroup;
    public Material usualMaterial;
    public Material materialForEnd;
    /// <summary>
    /// The pause Wait ends with while skipping is not yet allowed, also used as a fixed pause
    /// before and after the fight loops.
    /// </summary>
    public float waitTimeUsual;
    /// <summary>
    /// Short pause after most key prompts, and the pause chosen instead of waitTimeUsual once
    /// allowSkipping is set.
    /// </summary>
    public float waitTimeQuick;
    /// <summary>
    /// Pause after a hint inside the fight loops, and also the fade-out length of the code image,
    /// since ComputerCodeCoRoutine divides elapsed real time by it.
    /// </summary>
    public float waitTimeLong;
    public float leftRightDistance;
    /// <summary>
    /// MoveObjects reads x and z as the side and forward offsets of the placed objects, while
    /// LiftStructureDown reads y as the height at which lowering stops.
    /// </summary>
    public Vector3 structureDistance;
    /// <summary>
    /// Scales the per-frame Lerp in LiftStructure: at 2 and 50 frames a second, each frame closes 4
    /// percent of the remaining gap.
    /// </summary>
    public float structureDamping;
    public Vector3 crashWallDistance;
    public Vector3 powerUpPositionMap;
    public Vector3[] powerUpPositionsJump;
    public Vector3[] powerUpInitVelocityJump;
    public Vector3[] powerUpJumpCycles;
    public float gravityPowerUpSpawnJump;
    public Vector3 powerUpSmokeCycle;
    public Vector3 powerUpPositionDropWall;
    public Vector3 crashWallDropWallDistance;
    public Vector3[] powerUpDropWallCycle;
    public float[] powerUpDrowWallTurnTimesLeft;
    public float[] powerUpDrowWallTurnTimesRight;
    public Vector3[] powerUpPositionSlowDown;
    public Vector3 slowDownMazeDistance;
    public Vector3[] powerUpSpeedUpCycle;
    public Vector3[] powerUpPositionsShootWall;
    public Vector3[] powerUpInitVelocityShootWall;
    public Vector3[] powerUpPositionsBTSpeedUps;
    public Vector3[] powerUpInitVelocityBTSpeedUps;
    public Vector3[] powerUpBulletTimeCycle;
    public Vector3[] powerUpPositions;
    public Vector3 jumpPlatformDistance;
    public float[] distancesLeftA;
    public MoveCycleDigitally.Direction[] directionsLeftA;
    public float[] distancesRightA;
    public MoveCycleDigitally.Direction[] directionsRightA;
    public float[] distancesLeftB;
    public MoveCycleDigitally.Direction[] directionsLeftB;
    public float[] distancesRightB;
    public MoveCycleDigitally.Direction[] directionsRightB;
    public Transform powerUpPrefab;
    /// <summary>
    /// Added to the local y position per second in PowerUpsFalling, so it must be negative for
    /// power-ups to sink toward finalPowerUpHeight.
    /// </summary>
    public float powerUpFallSpeed;
    /// <summary>
    /// World height at which CheckPowerUpLanded stops a power-up, puts it back onto this height and
    /// plays its landing sounds.
    /// </summary>
    public float finalPowerUpHeight;
    /// <summary>
    /// Its width and height center the image on screen when ComputerCodeCoRoutine starts.
    /// </summary>
    public Texture2D codeTexture;
    /// <summary>
    /// True while ComputerCodeCoRoutine fades the image; OnGUI draws it only then.
    /// </summary>
    private bool showCodeTexture;
    /// <summary>
    /// Animated by Update only while set and active; MoveObjects places it 80 units under the
    /// cycle.
    /// </summary>
    private GameObject water;
    /// <summary>
    /// Moved by LiftStructure and LiftStructureDown; the latter sets it back to null once it has
    /// sunk, which stops both moves.
    /// </summary>
    private Transform structure;
    private bool liftStructure;
    private bool liftStructureDown;
    /// <summary>
    /// Vertical speed of the lowered structure; LiftStructureDown lowers it by 9 each second, so
    /// after half a second it is -4.5.
    /// </summary>
    private float downVelocity;
    /// <summary>
    /// Main run flag: IsActive reports it, TutorialWorker loops on it, Update clears it when the
    /// player has no cycle parameters, and OnGUI ignores keys while it is false.
    /// </summary>
    private bool doContinue;
    /// <summary>
    /// Set by StartCurrentStep when a step begins; NextStep, PreviousStep and ExitTutorial clear it
    /// to end the running step.
    /// </summary>
    private bool continueStep;
    /// <summary>
    /// Zero-based index into the current level's row of stepNames; NextStep and PreviousStep keep
    /// it inside that row.
    /// </summary>
    private int currentStep;
    /// <summary>
    /// Start time for LevelTime, in real seconds since startup.
    /// </summary>
    private float stepStartTime;
    /// <summary>
    /// Set by RegisterCrash; a crash ends the tile and fade waits in StartCurrentStep.
    /// </summary>
    private bool crashRegistered;
    /// <summary>
    /// Key of the latest KeyDown event OnGUI saw, mapped from the typed character when the event
    /// carries no key code; lessons set it to None before a prompt so an earlier press does not
    /// count.
    /// </summary>
    private KeyCode? lastKeyCode;
    /// <summary>
    /// Holds lessons in their action loops until cleared, for example by StartAllLeftCyclesSecond
    /// or by the bullet-time key check in OnGUI.
    /// </summary>
    private bool waitForAction;
    /// <summary>
    /// Set by ExitTutorial and cleared by StartSession; the lesson loops and Wait stop waiting once
    /// it is set.
    /// </summary>
    private bool doExit;
    /// <summary>
    /// Chooses the retry message over the farewell at the end of TutorialWorker.
    /// </summary>
    private bool failedTutorial;
    private bool finishedLastStep;
    /// <summary>
    /// Power-ups moved each frame by PowerUpsFalling until they land.
    /// </summary>
    private List<Transform> fallingPowerups;
    /// <summary>
    /// jumpingPowerups and jumpingPowerupsVelocities are parallel lists: entry i of one belongs to
    /// entry i of the other, so they must be added to and cleared together.
    /// </summary>
    private List<Transform> jumpingPowerups;
    private List<Vector3> jumpingPowerupsVelocities;
    /// <summary>
    /// Indexed by the TutorialLevel value in CurrentTutorialName.
    /// </summary>
    private string[] tutorialNames;
    /// <summary>
    /// One row of step names per TutorialLevel value, in level order; the row length is that
    /// level's step count.
    /// </summary>
    private string[][] stepNames;
    private int currentSubStep;
    private int currentSubStepCount;
    private bool checkBulletTime;
    /// <summary>
    /// Counts every KeyDown event OnGUI sees while active; Wait, StillActiveAndWaiting and the
    /// first fight in ExecuteAmateurSteps1 compare against it.
    /// </summary>
    private int keyDown;
    /// <summary>
    /// Set once the left cycles or the left-right cycle are spawned; the fight loops break out when
    /// it is false.
    /// </summary>
    private bool cyclesSpawned;
    private int countAttempts;
    /// <summary>
    /// Selects extra text in the lessons: ExecuteAmateurSteps1 gives its long explanation only
    /// while this is NoOp.
    /// </summary>
    private SpecialOperation nextSpecialOperation;
    /// <summary>
    /// When true, lesson pauses use waitTimeQuick instead of waitTimeUsual.
    /// </summary>
    private bool allowSkipping;
    /// <summary>
    /// Screen position, speed, turn, stretch and opacity of the code image, all stepped by
    /// ComputerCodeCoRoutine each frame; the public accelerations are its only tuning inputs.
    /// </summary>
    private Vector2 codePos;
    private Vector2 codeVelocity;
    public Vector2 codeAcceleration;
    private float codeRotation;
    private float codeRotationVelocity;
    public float codeRotationAcceleration;
    private float codeOpacity;
    private Vector2 codeStretch;
    private Vector2 codeStretchVelocity;
    public Vector2 codeStretchAcceleration;
    private bool isGoingLeft;
    /// <summary>
    /// Cleared by RemovePowerUpsFromScene.
    /// </summary>
    private bool keepSpawning;
    private bool checkForCheats;
    private bool hasCheated;
    private Coroutine rightTurnRoutine;
    /// <summary>
    /// True types a character every 0.02 seconds, false every 0.06; ExecuteNewbieSteps2 switches it
    /// to the slow speed.
    /// </summary>
    public bool setDisplayTextSpeed = true;
    /// <summary>
    /// Second line of the display, below displayPlayerName; OnGUI joins them with a line break.
    /// </summary>
    private string displayText = "";
    private string displayPlayerName = "";
    private bool showDisplay;
    /// <summary>
    /// Stamp of the current display text: each text call raises it, and a typing routine whose
    /// stamp is no longer current stops typing.
    /// </summary>
    private int displayTextVersion;
    /// <summary>
    /// Time.time until which OnGUI draws the lightning.
    /// </summary>
    private float lightningUntil;
    /// <summary>
    /// Set to 2 by ExecuteAmateurSteps4 before the final chase.
    /// </summary>
    private int targetNearIndex;
    /// <summary>
    /// Popup flags; KillAllSpecialPopups and AmateurSoundTrackChanges clear them together.
    /// </summary>
    private bool showAchievementPopups;
    private bool showBlockLeftFragmentsPopup;
    private bool showLostHitpointsPopup;
    private bool showFriendRadarPopup;
    private bool showSearchResourcePopup;
    private bool showEliminatedPopup;
    private bool showResourceLostPopup;
    private bool showTransferringPopup;

    static readonly JCsLogger log = new JCsLogger(typeof(TutorialStateManager));
    private static int cycleID = -1000;
    /// <summary>
    /// The one live instance; Awake sets it and destroys any later copy.
    /// </summary>
    private static TutorialStateManager instance = null;

    public GameGroupData GameGroup { set { gameGroup = value; } }
     
    /// <summary>
    /// Whole seconds since stepStartTime, cut toward zero: 3.9 seconds gives 3.
    /// </summary>
    private int LevelTime
    {
        get { return (int)(Time.realtimeSinceStartup - stepStartTime); }
    }

    public bool IsActive
    { 
        get { return doContinue; }
    }
 
    /// <summary>
    /// Stored in GamePreferences as an int, so the chosen level survives restarts; with nothing
    /// stored it reads as Newbie.
    /// </summary>
    public TutorialLevel CurrentTutorialLevel
    {
        get { return (TutorialLevel)(GamePreferences.Instance.GetInt("CurrentTutorialLevel", (int)TutorialLevel.Newbie)); }
        set { GamePreferences.Instance.SetInt("CurrentTutorialLevel", (int)value); }
    }

    /// <summary>
    /// Needs tutorialNames to hold an entry for every level value.
    /// </summary>
    public string CurrentTutorialName
    {
        get { return tutorialNames[(int)CurrentTutorialLevel]; }
    }
    
    public int CurrentStep
    {
        get { return currentStep; }
    }
    
    /// <summary>
    /// One-based step for display: step 0 shows as 1.
    /// </summary>
    public int CurrentStepHuman
    {
        get { return currentStep + 1; }
    }
    
    /// <summary>
    /// Row length for the stored level: with the names set in Awake, 3 for Newbie, 6 for Amateur
    /// and 9 for Pro.
    /// </summary>
    public int CurrentStepCount
    {
        get { return stepNames[(int)CurrentTutorialLevel].Length; }
    }
    
    /// <summary>
    /// Highest Pro step NextStep may reach; with the default of 0 only the Pro test is reachable
    /// that way, and Ctrl+R sets it back to 0.
    /// </summary>
    public int MaxAllowedProStep {
        get { return GamePreferences.Instance.GetInt("MaxAllowedProStep", 0); }
        set { GamePreferences.Instance.SetInt("MaxAllowedProStep", value); }
    }
    
    /// <summary>
    /// Stored flag, true until set otherwise; ExecuteNewbieSteps1 greets the player only while it
    /// is true.
    /// </summary>
    public bool FirstTime
    {
        get { return GamePreferences.Instance.GetBool("FirstTime", true); }
        set { GamePreferences.Instance.SetBool("FirstTime", value); }
    }

    /// <summary>
    /// Throws when currentStep lies outside the level's row, so currentStep must stay below
    /// CurrentStepCount.
    /// </summary>
    public string CurrentStepName {
        get { return stepNames[(int)CurrentTutorialLevel][currentStep]; }
    }
    
    public int CurrentSubStepHuman
    {
        get { return currentSubStep + 1; }
    }
    
    public int CurrentSubStepCount
    {
        get { return currentSubStepCount; }
    }

    /// <summary>
    /// Looked up anew on every access from the current game group, so it follows a group change.
    /// </summary>
    public TimeManager TimeManager {
        get { return GameManager.Instance.CurrentGameGroup.TimeManager; }
    }

    public string PlayerName {
        get { return GameManager.Instance.PlayerSelfData.PlayerName; }
    }

    /// <summary>
    /// Null until the first Awake has run.
    /// </summary>
    public static TutorialStateManager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// A second copy destroys its own GameObject and returns before touching any state, so the
    /// first instance keeps its lists and flags.
    /// </summary>
    private void Awake()
    {
        log.DebugFormat("{0}.Awake()", gameObject.name);
        
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        
        // Registering the instance and keeping its object across scene loads keeps the tutorial
        // alive while levels change beneath it.
        instance = this;
        DontDestroyOnLoad(gameObject);
        // Update reads these lists every frame; Unity runs Awake before the first Update, so they
        // exist by then.
        fallingPowerups = new List<Transform>();
        jumpingPowerups = new List<Transform>();
        jumpingPowerupsVelocities = new List<Vector3>();
        // The step counts per level (3/6/9) also give the step count and the track ids; the names
        // are those of the lessons ExecuteCurrentStep runs.
        stepNames = new string[][] {
            new string[] { "Welcome", "Turns", "Trace-Walls" },
            new string[] { "Camera", "Distances", "Side Views", "Looking Left and Right", "Locked View", "Camera Test" },
            new string[] { "Pro Test", "Map", "Jump", "Smoke", "TraceOFF", "Slow Down", "Speed Up", "Shoot Trace-Walls", "Bullet-Time" }
        };
    }

    void Start()
    { }
 
    /**
     * Perform cycle specific operations, like lifting the waiting room.
     */ 
    public void Update()
    { 
        // Without cycle parameters the tutorial stops: TutorialWorker leaves its loop once the
        // running step returns, and a later CheckStillPlaying call shows the HUD stats again.
        if (GameManager.Instance.PlayerSelfData.CycleParameters == null) {
            doContinue = false;
        } else if (doContinue) {
            // The track tiles are generated along with the player's tile.
            GameManager.Instance.CurrentGameGroup.GenericChunkGroupManager.FollowTile(Mathf.RoundToInt(GameManager.Instance.PlayerSelfData.GetWorldPositionRegardingZero().z / GameGroupData.TRACK_TILE_LENGTH));
        }
        // The null check matters because LiftStructureDown releases structure when it has sunk.
        if (liftStructure && structure != null) {
            LiftStructure(); 
        } 
        if (liftStructureDown && structure != null) {
            LiftStructureDown();
        }
        // The counts are checked first, so frames without power-ups skip the list copies in the
        // move methods.
        if (fallingPowerups.Count > 0) {
            PowerUpsFalling();
        } 
        if (jumpingPowerups.Count > 0) {
            PowerUpsJumping();
        }
        // active is the legacy GameObject flag; an inactive water object is not moved.
        if (water != null && water.active) {
            AnimateWater();
        }
    }    
    
    /// <summary>
    /// Eases the structure's height toward the player's cycle each frame and leaves x and z alone.
    /// Example: at y 0, target 10, damping 2 and 0.02 seconds a frame, Lerp closes 4 percent of the
    /// gap, so y becomes 0.4.
    /// </summary>
    private void LiftStructure() {
        CycleParameters cycleParameters = GameManager.Instance.PlayerSelfData.CycleParameters;
        if (cycleParameters != null) {
            float newY = structure.position.y;
            float targetY = cycleParameters.transform.position.y;

            // Within 0.001 below the target, or anywhere above it, the structure snaps to the
            // target and the lift ends at once.
            if (newY >= targetY - 0.001f) {
                newY = targetY;
                liftStructure = false;   
            } else { 
                newY = Mathf.Lerp(newY, targetY, Time.deltaTime * structureDamping);
            }

            Vector3 newPosition = structure.position;
            newPosition.y = newY;
            structure.position = newPosition;
        }
        
    }
    
    /// <summary>
    /// Lowers the structure with a constant pull of 9 units per second squared, so after one second
    /// it moves at 9 units per second; Translate moves along the structure's own up axis.
    /// </summary>
    private void LiftStructureDown() {
        downVelocity -= 9.0f * Time.deltaTime;
        structure.Translate(0, downVelocity*Time.deltaTime, 0);
        // Below structureDistance.y the lowering ends and the reference is dropped, so Update
        // stops calling this.
        if (structure.position.y < structureDistance.y) {
            liftStructureDown = false;
            structure = null;
        }
    }

    private void PowerUpsFalling() {
        // Works on a copy because CheckPowerUpLanded removes landed entries from fallingPowerups
        // during the loop.
        List<Transform> fallingPowerupsCopy = new List<Transform>(fallingPowerups);
        bool removeNullPowerups = false;
        foreach (Transform powerUpTransform in fallingPowerupsCopy) {
            // Destroyed Unity objects compare equal to null, so a power-up destroyed elsewhere
            // shows up here as a null entry.
            if (powerUpTransform != null) {
                powerUpTransform.Translate(0, Time.deltaTime * powerUpFallSpeed, 0);
                CheckPowerUpLanded(powerUpTransform, fallingPowerups);
            } else {
                removeNullPowerups = true;
            }
        }
        if (removeNullPowerups) {
            PurgeNullPowerUps(fallingPowerups);
        }
    }
    
    /// <summary>
    /// Removes all null entries. The indexes are gathered from the end, so removing them in that
    /// order never shifts one still to be removed: nulls at 1 and 3 are removed as 3, then 1.
    /// </summary>
    private void PurgeNullPowerUps(List<Transform> powerUpList) {
        List<int> nullIndexes = new List<int>();
        for (int i = powerUpList.Count -1; i >= 0; i--) {
            if (powerUpList[i] == null) {
                nullIndexes.Add(i);
            }
        }
        foreach (int index in nullIndexes) {
            powerUpList.RemoveAt(index);
        }
    }

    /// <summary>
    /// Moves each jumping power-up as a simple projectile: velocity y loses gravityPowerUpSpawnJump
    /// per second, then the position moves by velocity times frame time. Example: velocity y 10,
    /// gravity 20 and a 0.05 second frame give velocity y 9 and a move of 0.45 up.
    /// </summary>
    private void PowerUpsJumping() {
        List<Transform> jumpingPowerupsCopy = new List<Transform>(jumpingPowerups);
        List<int> powerupsToRemove = new List<int>();
        // Index i runs over the copy, which matches jumpingPowerupsVelocities because nothing is
        // removed from that list until the loop ends.
        for (int i = 0; i < jumpingPowerupsCopy.Count; i++) {
            Transform powerUpTransform = jumpingPowerupsCopy[i];
            if (powerUpTransform != null) {
                Vector3 powerUpVelocity = jumpingPowerupsVelocities[i];
                powerUpVelocity.y -= Time.deltaTime * gravityPowerUpSpawnJump;
                jumpingPowerupsVelocities[i] = powerUpVelocity;
                powerUpTransform.Translate(powerUpVelocity * Time.deltaTime);
                // A landed power-up leaves jumpingPowerups inside CheckPowerUpLanded; its index is
                // kept for the velocity removal pass.
                if (CheckPowerUpLanded(powerUpTransform, jumpingPowerups)) {
                    powerupsToRemove.Add(i);
                }
            } else {
                jumpingPowerups.Remove(powerUpTransform);
                powerupsToRemove.Add(i);
            }
        }
        // Remove velocities from the highest index down, so lower indexes still point at the right
        // entries. Landed transforms have already left jumpingPowerups through CheckPowerUpLanded,
        // destroyed ones just above.
        for (int i = powerupsToRemove.Count - 1; i >= 0; i--) {
            jumpingPowerupsVelocities.RemoveAt(powerupsToRemove[i]);
        }
    }
    
    /// <summary>
    /// Lands a power-up once its world height is below finalPowerUpHeight: it moves along its own y
    /// by the shortfall, leaves the given list, bumps and plays its sounds. Returns true on landing
    /// so the jumping loop can drop the matching velocity. Example: at y -0.3 with a final height
    /// of 0, it moves up 0.3.
    /// </summary>
    private bool CheckPowerUpLanded(Transform powerUpTransform, List<Transform> listForOptionalRemoval) {
        if (powerUpTransform.position.y < finalPowerUpHeight) {
            powerUpTransform.Translate(0, finalPowerUpHeight - powerUpTransform.position.y, 0);
            listForOptionalRemoval.Remove(powerUpTransform);
            // The cast needs a PowerUp component on the transform, whose sounds are played next.
            PowerUp powerUp = (PowerUp)powerUpTransform.GetComponent(typeof(PowerUp));
            powerUp.BumpOnLand();
            // Pitch varies by at most 2 percent either way, so repeated landings do not sound the
            // same.
            powerUp.powerUpStop.pitch = UnityEngine.Random.RandomRange(0.98f, 1.02f);
            SoundManager.Instance.PlayEffect(powerUp.powerUpStop);
            SoundManager.Instance.PlayEffect(powerUp.powerUpSound);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Bobs the water on a sine with a 20 second period, between heights -100 and -20; x and z
    /// stay. Example: at Time.time 5 the sine is 1, giving -20; at 15 it is -1, giving -100.
    /// </summary>
    public void AnimateWater() {
        Vector3 newPosition = water.transform.position;
        newPosition.y = Mathf.Sin(Mathf.PI*Time.time*0.1f) * 40.0f - 60.0f;
        water.transform.position = newPosition;
    }
        
    /// <summary>
    /// Runs for each GUI event. It draws the display first. Then, only while the tutorial runs, it
    /// handles the step keys, records the key for the lessons, checks the bullet-time key and draws
    /// the code image and lightning.
    /// </summary>
    public void OnGUI()
    {
        // The display is drawn even after the tutorial stops, for the farewell, where the level's
        // tutorial screen places it.
        GUITutorialMain tutorialScreen = (GUITutorialMain)GUITutorialMain.Instance;
        if (showDisplay) {
            // Without a tutorial screen the display falls back to a rectangle a quarter in from
            // the left, 70 percent down, half the screen wide and 60 high: on 1920 by 1080 it
            // starts at 480, 756 and is 960 by 60.
            Rect displayRect = tutorialScreen != null ? tutorialScreen.DisplayRect : new Rect(Screen.width * 0.25f, Screen.height * 0.7f, Screen.width * 0.5f, 60);
            GUI.Label(displayRect, new GUIContent(displayPlayerName + "\n" + displayText));
        }
        // Keys only count while the tutorial runs; the display above is drawn either way.
        if (!IsActive) {
            return;
        }
        
        if (Event.current.type == EventType.KeyDown)
        {
            //  Manage tutorial beginning
            if (Event.current.keyCode == KeyCode.R && JCsInputManager.InputCtrlKey) {
                // Ctrl+R puts the Pro limit back to 0, so NextStep can no longer go past the Pro
                // test.
                MaxAllowedProStep = 0;
                ShowMessage("Tutorial reset to initial state!");
            }
            // Tab moves a step forward and Shift+Tab a step back; either clears continueStep,
            // which ends the running step.
            if (Event.current.keyCode == KeyCode.Tab) {
                if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift)) {
                    PreviousStep();
                } else {
                    NextStep();
                }  
            }
            
            // Every KeyDown event is recorded and counted here, Tab included, after the step keys
            // above have been handled.
            lastKeyCode = Event.current.keyCode;
            keyDown = keyDown + 1;
            
            // Character events can arrive with no key code, so the typed character is mapped to a
            // KeyCode. Letters with an empty case, or with no case, stay None. A tab character
            // maps to Return, just like a newline.
            if (lastKeyCode == KeyCode.None) {
                //  Can it be any of these keys?
                switch (Event.current.character) 
                {
                    case 'a':
                        lastKeyCode = KeyCode.A;
                        break;
                    case 'b':
                        break;
                    case 'c':
                        break;
                    case 'd':
                        lastKeyCode = KeyCode.D;
                        break;
                    case 'e':
                        lastKeyCode = KeyCode.E;
                        break;
                    case 'f':
                        lastKeyCode = KeyCode.F;
                        break;
                    case 'g':
                        break;
                    case 'h':
                        break;
                    case 'i':
                        break;
                    case 'j':
                        break;
                    case 'k':
                        break;
                    case 'l':
                        break;
                    case 'm':
                        lastKeyCode = KeyCode.M;
                        break;
                    case 'n':
                        break;
                    case 'o':
                        break;
                    case 'p':
                        lastKeyCode = KeyCode.P;
                        break;
                    case 'q':
                        lastKeyCode = KeyCode.Q;
                        break;
                    case 'r':
                        lastKeyCode = KeyCode.R;
                        break;
                    case 's':
                        lastKeyCode = KeyCode.S;
                        break;
                    case 't':
                        lastKeyCode = KeyCode.T;
                        break;
                    case 'u':
                        break;
                    case 'v':
                        break;
                    case 'w':
                        lastKeyCode = KeyCode.W;
                        break;
                    case 'x':
                        lastKeyCode = KeyCode.X;
                        break;
                    case 'y':
                        lastKeyCode = KeyCode.Y;
                        break;       
                    case 'z':
                        lastKeyCode = KeyCode.Z;
                        break;
                    case '1':
                        lastKeyCode = KeyCode.Alpha1;
                        break;
                    case '2':
                        lastKeyCode = KeyCode.Alpha2;
                        break;
                    case '3':
                        lastKeyCode = KeyCode.Alpha3;
                        break;
                    case '4':
                        lastKeyCode = KeyCode.Alpha4;
                        break;
                    case '5':
                        lastKeyCode = KeyCode.Alpha5;
                        break;
                    case '6':
                        lastKeyCode = KeyCode.Alpha6;
                        break;
                    case '7':
                        lastKeyCode = KeyCode.Alpha7;
                        break;
                    case '8':
                        lastKeyCode = KeyCode.Alpha8;
                        break;
                    case '9':
                        lastKeyCode = KeyCode.Alpha9;
                        break;
                    case '0':
                        lastKeyCode = KeyCode.Alpha0;
                        break;
                    case ' ':
                        lastKeyCode = KeyCode.Space;
                        break;
                    case '\n':
                        lastKeyCode = KeyCode.Return;
                        break;
                    case '\t':
                        lastKeyCode = KeyCode.Return;
                        break;
                }
            }
        }
        
        // While checkBulletTime is set, the left arrow starts ProTestBulletTime once, then clears
        // the check and the action wait.
        if (checkBulletTime) {
            if (lastKeyCode == KeyCode.LeftArrow) {
                StartCoroutine(ProTestBulletTime());
                checkBulletTime = false;
                waitForAction = false;
            }
        }
        
        if (showCodeTexture) {
            DrawCodeTexture();
        }
        // The lightning takes its end points from the tutorial screen, so nothing is drawn without
        // one.
        if (Time.time < lightningUntil && tutorialScreen != null) {
            DrawLightning(tutorialScreen.LightningFrom, tutorialScreen.LightningTo);
        }
    }
    
    
    /**
     * Start all tutorial processes, these should be available from start up.
     */ 
    public void StartSession()
    {
        // Resets the run state and leaves doContinue false, so IsActive stays false until
        // StartLevel. HUD stats stay hidden until CheckStillPlaying sees the tutorial stop, and
        // the player is put on the TRaceONCycleV10 vehicle.
        failedTutorial = false;
        finishedLastStep = false;
        currentStep = 0;
        currentSubStepCount = 0;
        doExit = false;
        doContinue = false;
        
        GUIPerformance.Instance.showHUDStats = false;
        
        GameManager.Instance.PlayerSelfData.CurrentVehicleType = PlayerData.VehicleType.TRaceONCycleV10;
    }

    /**
     * Main tutorial method.
     */
    public void StartLevel()
    {   
        // The player rides the tutorial, whatever drove the cycle before.
        AddControlls();
        // Set before the coroutine starts, so IsActive and OnGUI key handling are live from this
        // frame on.
        doContinue = true;
        // StartCurrentStep waits for the fade-in started here before running each step.
        AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.FadeIn);   
        StartCoroutine(TutorialWorker());
    }

    /// <summary>
    /// Tells whether the level should keep running: true while the tutorial runs or the fade-out is
    /// still playing. As soon as the tutorial has stopped, the HUD stats come back, even while the
    /// fade finishes.
    /// </summary>
    public bool CheckStillPlaying(LevelStatus levelStatus, GameGroupData gameGroup)
    {
        if (!doContinue)
        {
            GUIPerformance.Instance.showHUDStats = true;
        }
        return doContinue || AnimEffectBox.AEBInstance.IsFadingOutToOff;
    }

    public void ExitTutorial()
    {
        // Clearing continueStep ends the step now running.
        this.continueStep = false;
        // RunCurrentStep then ends the tutorial, also when the exit comes before a step starts; the
        // key waits all check doExit.
        doExit = true;
    }

    /// <summary>
    /// Advances a step and restarts its track. Past the last step, or past MaxAllowedProStep in the
    /// Pro level, it steps back through PreviousStep, so currentStep is unchanged but the track
    /// still restarts. Example: Newbie step 2 becomes 3, which equals the count of 3, and returns
    /// to 2.
    /// </summary>
    public void NextStep()
    {
        this.continueStep = false;
        this.currentStep++;
        if (currentStep >= CurrentStepCount
            || ((CurrentTutorialLevel == TutorialLevel.Pro) && (currentStep > MaxAllowedProStep)))
        {
            PreviousStep();
            return;
        }
        StartCurrentSoundTrack();
    }

    /// <summary>
    /// Goes back a step, no lower than 0, and starts that step's track.
    /// </summary>
    public void PreviousStep()
    {
        this.continueStep = false;
        this.currentStep--;
        if (currentStep < 0)
        {
            currentStep = 0;
        }
        StartCurrentSoundTrack();
    }

    /// <summary>
    /// Sets crashRegistered, which StartCurrentStep checks in its waits.
    /// </summary>
    public void RegisterCrash()
    {
        log.DebugFormat("Crash registered in step {0}", currentStep);
        crashRegistered = true;
    }
    
    /// <summary>
    /// Drives the whole run: beams the player down, runs one step after another until doContinue is
    /// cleared, then shows the closing message and hides the guide logo.
    /// </summary>
    public IEnumerator TutorialWorker() {
        doContinue = true;
        Debug.Log("TSM:TutorialWorker");
        yield return GameManager.Instance.PlayerSelfData.puppet.BeamPlayerDown(PlayerName);

        // Each pass waits for the whole step, so NextStep or PreviousStep take effect when the
        // running step returns and the next pass reads the new currentStep.
        while (doContinue) {
            yield return StartCoroutine(StartCurrentStep());
        }

        TSMUnityAddOns.TSMAddOns.PsMove();

        // failedTutorial is reset in StartSession and set when the Pro test sends the player back
        // (SetTutorialState); otherwise the farewell branch runs.
        if (failedTutorial) {
            // finished tutorial: 
            // - show tutorial failed notice
            SetDisplayPlayerName(PlayerName + "!");
            TSMUnityAddOns.TSMAddOns.PsMove();
            SetDisplayText("Please try again!");
            // The first retry line shows for one second and the second for three, then the display
            // stays hidden for one more second.
            yield return new WaitForSeconds(1);
            TSMUnityAddOns.TSMAddOns.PsMove();
            SetDisplayText("I know you can handle it!");
            yield return new WaitForSeconds(3);
            TSMUnityAddOns.TSMAddOns.PsMove();
            HideMessage();
            yield return new WaitForSeconds(1);
            TSMUnityAddOns.TSMAddOns.PsMove();
        } else {
            // canceled tutorial early:
            // - show byebye message
            SetDisplayPlayerName("Bye " + PlayerName + "!");
            // The farewell shows for one second before hiding, then one more second passes.
            yield return new WaitForSeconds(1);
            TSMUnityAddOns.TSMAddOns.PsMove();
            HideMessage();
            yield return new WaitForSeconds(1);
            TSMUnityAddOns.TSMAddOns.PsMove();
        }
        
        // - restore HUD
        GUIPerformance.Instance.enabled = true;
        
        // - hide Trace
        ProtoAnimation traceLogo = TraceLogo.Instance;
        // The logo is set to idle before its object tree is deactivated.
        traceLogo.PlayAnim(AnimationState.Idle);
   
        traceLogo.gameObject.SetActiveRecursively(false);

        Debug.Log("TSM:Tutorial done.");
        TSMUnityAddOns.TSMAddOns.PsMove();
    }
    
	// can be used to remove powerups from scene, e.g. when changing steps. 
    private void RemovePowerUpsFromScene() {
        // Explodes every PowerUp in the scene except power-up areas. It then empties both move
        // lists and the velocity list together, keeping them parallel, and stops further spawning.
        PowerUp[] powerUps = (PowerUp[])FindObjectsOfType(typeof(PowerUp));
        foreach (PowerUp powerUp in powerUps) {
            if (!powerUp.IsPowerUpArea) {
                powerUp.ExplodePowerUp();
            }
        }
        fallingPowerups.Clear();
        jumpingPowerups.Clear();
        jumpingPowerupsVelocities.Clear();
        keepSpawning = false;
    }

    public IEnumerator StartCurrentStep()
    {
        // Prepares one step: empties the display line, waits until the track is generated far
        // enough ahead, sets the music and waits for the fade-in, then runs the step with
        // continueStep set.
        log.DebugFormat("Initializing step {0}: {1}", currentStep, CurrentStepName);

        // The delegate creates the step's enumerator only when it is called below, after the
        // waits.
        Func<IEnumerator> actionToStart = delegate () { return RunCurrentStep(); };
        // A null text raises the display stamp, so a typing routine left from the last step stops.
        StartCoroutine(SetDisplayTextRoutine(null));

        // Pre tile generation.
        while (!crashRegistered && CurrentTutorialLevel == TutorialLevel.Newbie || CurrentTutorialLevel == TutorialLevel.Pro) {
            int newTileReady = GameManager.Instance.CurrentGameGroup.GenericChunkGroupManager.ActiveWorldOffset;
            // Same tile index Update passes to FollowTile: the player's z divided by the tile
            // length, rounded.
            int currentTile = Mathf.RoundToInt(GameManager.Instance.PlayerSelfData.GetWorldPositionRegardingZero().z / GameGroupData.TRACK_TILE_LENGTH);
            // Sequential turns - generate near.
            if ((newTileReady - currentTile) < 10) {
                // Waits while fewer than 10 tiles lie between the player and the generated offset:
                // with the offset at 25 and the player on tile 18, the gap of 7 keeps waiting; at
                // 30 the gap of 12 breaks out.
                Debug.Log("TSM:Waiting for tile: " + newTileReady);
            }
            else {
                break;
            }
            yield return null;
        }
		if (MusicManager.Instance != null) {
            MusicManager.Instance.NextTrack = GetCurrentSoundTrackID();
            Debug.Log("TSM:Waiting for animEffectBox ...");
            // Step index 2 gets track 12 instead of its computed id; other steps keep the id just
            // set.
            if (CurrentStep != 2) {
                MusicManager.Instance.NextTrack = GetCurrentSoundTrackID();
            }
            else {
                MusicManager.Instance.NextTrack = 12;
            }
            GameGroupData gameGroup = GameManager.Instance.CurrentGameGroup;
            
            // While waiting for the fade, a BassCube explosion goes off at the camera plus 100
            // times cycleDirection every 1.5 seconds; a crash or a finished game also ends the
            // wait.
            while (!crashRegistered && (!AnimEffectBox.AEBInstance.IsFadedIn) && (!gameGroup.IsGameFinished))
            {
                ExplosionManager.Instance.CreateExplosion(ExplosionManager.ExpName.BassCube, Camera.main.transform.position + GameManager.Instance.cycleDirection * 100.0f);
                yield return new WaitForSeconds(1.5f);
            }
        }
        
        CycleParameters cycleParameters = GameManager.Instance.PlayerSelfData.CycleParameters;
        // Drops any voice request left over from before the step.
        cycleParameters.voiceCommand.ClearRequest();
		Debug.Log("TSM:Waiting for crash or finished level...");
        
        // Tab, Shift+Tab and exit clear this again to stop the step; after an exit it stays clear,
        // so the step ends at once and RunCurrentStep ends the tutorial.
        continueStep = !doExit;
        // The step runs to its end before this coroutine, and so the TutorialWorker pass,
        // finishes.
        yield return StartCoroutine(actionToStart());
        Debug.Log("TSM:Level crashed or finished!");
    }
    
    /// <summary>
    /// Places the tutorial scene objects relative to the player's cycle and copies its rotation.
    /// With structureDistance.z at 100, the camera demo and crash wall sit 100 ahead, the slow-down
    /// maze 200 ahead and the jump floors 300 ahead, 200 to either side. Each named object must
    /// exist in the scene, since GameObject.Find returns null otherwise.
    /// </summary>
    private void MoveObjects() {
        GameObject tutorialObject = GameObject.Find("Tutorial_CameraDemo");
        CycleParameters cycleParameters = GameManager.Instance.PlayerSelfData.CycleParameters;
        Transform cycleTransform = cycleParameters.transform;

        // The camera demo goes 110 below the cycle and structureDistance.x to its right; the crash
        // wall below goes 30 below and 150 to the right.
        Vector3 newPosition = cycleTransform.position + cycleTransform.forward * structureDistance.z - cycleTransform.up * 110.0f + cycleTransform.right * structureDistance.x;
        tutorialObject.transform.position = newPosition;
        tutorialObject.transform.rotation = cycleTransform.rotation;

        tutorialObject = GameObject.Find("Tutorial_CrashWall");
        newPosition = cycleTransform.position + cycleTransform.forward * structureDistance.z - cycleTransform.up * 30.0f + cycleTransform.right * 150.0f;
        tutorialObject.transform.position = newPosition;
        tutorialObject.transform.rotation = cycleTransform.rotation;

        tutorialObject = GameObject.Find("Tutorial_SlowDownMaze");
        newPosition = cycleTransform.position + cycleTransform.forward * structureDistance.z * 2.0f - cycleTransform.up * 7.0f - cycleTransform.right * 20.0f;
        tutorialObject.transform.position = newPosition;
        tutorialObject.transform.rotation = cycleTransform.rotation;

        tutorialObject = GameObject.Find("Tutorial_JumpFloor_01");
        newPosition = cycleTransform.position + cycleTransform.forward * structureDistance.z * 3.0f - cycleTransform.up * 7.0f - cycleTransform.right * 200.0f;
        tutorialObject.transform.position = newPosition;
        tutorialObject.transform.rotation = cycleTransform.rotation;

        tutorialObject = GameObject.Find("Tutorial_JumpFloor_02");
        newPosition = cycleTransform.position + cycleTransform.forward * structureDistance.z * 3.0f - cycleTransform.up * 15.0f + cycleTransform.right * 200.0f;
        tutorialObject.transform.position = newPosition;
        tutorialObject.transform.rotation = cycleTransform.rotation;

        // The water goes 80 below the cycle; AnimateWater then sets its height each frame.
        newPosition = cycleTransform.position - cycleTransform.up * 80.0f;
        water.transform.position = newPosition;
    }
    
    /// <summary>
    /// Maps level and step to one track number by adding the step counts of earlier levels. Newbie
    /// steps give 0 to 2, Amateur steps 3 to 8, and Pro steps start at 3 plus 6 plus 3, giving 12
    /// to 20. Example: Amateur step 4 gives 7, Pro step 1 gives 13.
    /// </summary>
    private int GetCurrentSoundTrackID()
    {
        int id = 0;
        switch (CurrentTutorialLevel) {
            case TutorialLevel.Newbie:
                id = currentStep;
                break;
            case TutorialLevel.Amateur:
                id = stepNames[(int)(TutorialLevel.Newbie)].Length + currentStep;
                break;
            case TutorialLevel.Pro:
                id = stepNames[(int)(TutorialLevel.Newbie)].Length + stepNames[(int)(TutorialLevel.Amateur)].Length + 3 + currentStep;
                break;
        }
        
        log.DebugFormat("Determined next track {0} from {1}, {2}", id, CurrentTutorialLevel, currentStep);
        
        return id;
    }
    
    /// <summary>
    /// Called by NextStep and PreviousStep, so a step change is heard at once.
    /// </summary>
    private void StartCurrentSoundTrack()
    {
        MusicManager.Instance.NextTrack = GetCurrentSoundTrackID();
    }
    
    /// <summary>
    /// Returns the lesson enumerator for the stored level without starting it; an unknown level
    /// falls back to Wait.
    /// </summary>
    public IEnumerator ExecuteCurrentStep() {
        switch (CurrentTutorialLevel) {
        case TutorialLevel.Newbie:
            return ExecuteNewbieSteps();
        case TutorialLevel.Amateur:
            return ExecuteAmateurSteps();
        case TutorialLevel.Pro:
            return ExecuteProSteps();
        default:
            return Wait();
        }
    }
    
    public IEnumerator Wait() {
        int startKeyDown = keyDown - 1;
        while (StillActiveAndWaiting(startKeyDown))
        {
            yield return null;
        }
        // Ends with a pause that is short once skipping is allowed.
        yield return new WaitForSeconds(allowSkipping ? waitTimeQuick : waitTimeUsual);
    }
    
    public IEnumerator ExecuteNewbieSteps()
    {
        // The Newbie part teaches driving and walls: the step lists of RunStepAndNewbieLessons
        // run, the coroutines ExecuteNewbieSteps1 to 3 (a HUD-energy lesson) stay unused.
        switch (currentStep) {
        case 0:
            return SubStepExecutionIntro();
        case 1:
            return SubStepExecutionAmateurFirst();
        case 2:
            return SubStepExecutionAmateurSecond();
        default:
            return Wait();
        }
    }
    
    /// <summary>
    /// On a first run it greets the player and waits for Return, then types the step name and waits
    /// for right Shift. The lesson prompts follow one pattern: set lastKeyCode to None so an
    /// earlier press does not count, check it once a frame until the key or an exit comes, then
    /// pause.
    /// </summary>
    public IEnumerator ExecuteNewbieSteps1()
    {
        if (FirstTime)
        {
            // Start words by Trace.
            StartCoroutine(SetDisplayTextRoutine("Hi! I'm $TracePlayerName. Let's begin our tutorial!"));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #1...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.Return && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
        }
        // The step name is typed to its end, plus the one-second hold, before the key wait starts.
        yield return StartCoroutine(SetDisplayTextRoutine(CurrentStepName));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #2...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
    }

    
    /// <summary>
    /// Explains the thrust panel in four prompts ended by right Shift, then waits for W or S. An
    /// exit skips the rest after the second and after the third prompt.
    /// </summary>
    public IEnumerator ExecuteNewbieSteps2()
    {
        // Switches typing to the slow speed, 0.06 seconds a character; nothing here switches it
        // back.
        setDisplayTextSpeed = false;
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(SetDisplayTextRoutine("The red light indicates that this panel controls the thrust."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #3...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
       
        yield return StartCoroutine(SetDisplayTextRoutine("It is called Sub-Energy."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #4...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        // A prompt ended by an exit still pauses first; this check then skips the rest.
        if (doExit)
        {
            yield break;
        }
        yield return StartCoroutine(SetDisplayTextRoutine("It indicates how much thrust you can use"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #5...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        if (doExit)
        {
            yield break;
        }
        yield return StartCoroutine(SetDisplayTextRoutine("in super boost."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #6...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("Use W (forward) and S (back) to check how bar is changing."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #7...");
            yield return null;
        }
        while ((lastKeyCode != KeyCode.W && lastKeyCode != KeyCode.S)  && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
    }
    
    /// <summary>
    /// Counts down, flashes the lightning, then explains the main energy and the wall crash with
    /// key prompts, allowing quick pauses from the first countdown on.
    /// </summary>
    public IEnumerator ExecuteNewbieSteps3()
    {
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(SetDisplayTextRoutine("Good job! Get yourself ready for the next step!"));
        yield return StartCoroutine(SetDisplayTextRoutine("... 3 ..."));
        yield return StartCoroutine(SetDisplayTextRoutine("... 2 ..."));
        yield return StartCoroutine(SetDisplayTextRoutine("... 1 ..."));
        // Sets the lightning end time one second ahead; OnGUI draws the lightning until then.
        DrawLightningConnection();
        yield return new WaitForSeconds(waitTimeQuick);
        AllowSkippingNext();
        
        yield return StartCoroutine(SetDisplayTextRoutine("This panel shows the Main-Energy."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #9...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("You already used most of it with your lightning move!"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #10...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        // lastKeyCode is not set to None here: it still holds the right Shift that ended the
        // prompt before, so a fresh P press is needed.
        yield return StartCoroutine(SetDisplayTextRoutine("Press P on your keyboard to refill it!"));
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #11...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.P && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("Good job! Get ready for our last step of newbie level!"));
        yield return StartCoroutine(SetDisplayTextRoutine("... 3 ..."));
        yield return StartCoroutine(SetDisplayTextRoutine("... 2 ..."));
        yield return StartCoroutine(SetDisplayTextRoutine("... 1 ..."));
        yield return new WaitForSeconds(waitTimeQuick);
        AllowSkippingNext();
        
        yield return StartCoroutine(SetDisplayTextRoutine("Oooops, the people at the city did some modifications!"));
        yield return new WaitForSeconds(2);
        yield return StartCoroutine(SetDisplayTextRoutine("Do you see a \"LeftWallCrash\" sign?"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #12...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.Return && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);

        yield return StartCoroutine(SetDisplayTextRoutine("And do you see a gray arrow leading TOWARDS IT?"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #13...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.Return && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("Touch it and you're dead..."));
        // The two texts are typed back to back before the wait for A starts.
        yield return StartCoroutine(SetDisplayTextRoutine("To avoid this, flip your cycle to the right by press A"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #14...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.A && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
    }
    
    public IEnumerator ExecuteAmateurSteps()
    {
        // The Amateur part teaches the camera: the step lists of RunStepAndNewbieLessons,
        // CamChanges and CameraTestLesson run, the coroutines ExecuteAmateurSteps1 to 6 (a fight
        // lesson) stay unused.
        if (currentStep == 0)
        {
            return SubStepExecutionCameraIntro();
        }
        else if (currentStep == 1)
        {
            return StepPerspective();
        }
        else if (currentStep == 2)
        {
            return StepLeftRightViews();
        }
        else if (currentStep == 3)
        {
            return StepLeftAndRight();
        }
        else if (currentStep == 4)
        {
            return StepLockedView();
        }
        else if (currentStep == 5)
        {
            return TutorialStateSequence();
        }
        else
        {
            return Wait();
        }
    }
    
    /// <summary>
    /// Tells the fight story with key prompts, lets the player fire once with E for an extra line,
    /// then spawns the left cycles. The first fight runs until the action wait ends, the cycles are
    /// gone, or hit points or speed run out.
    /// </summary>
    public IEnumerator ExecuteAmateurSteps1()
    {
        SoundManager.Instance.PlayEffect(SoundManager.TRESources.Under_Attack, AudioType.Level);
        yield return StartCoroutine(SetDisplayTextRoutine("You see this? I'm not sure if this is a good thing..."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #1...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine("Hold on..."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #2...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("Let me check!"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #3...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine("... Oh I just realized that the grid is blocked by a group of canary players!"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #4...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine("They stole our beloved Main-Energy!"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #5...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("I don't know why, they're fighting us for these resources..."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #6...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("... But be aware - you can use Fragments to beat them!"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #7...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine("They are green blocks we recently adapt for combats."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #8...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("Please pay attention to this display,..."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #9...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine("... it is called Combat-Energy, it displays the number of Fragments you possess now."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #10...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        // allowSkipping is off only while this text is typed and is set again right after.
        allowSkipping = false;
        yield return StartCoroutine(SetDisplayTextRoutine("Now press fire button to shoot an energy bullet"));
        allowSkipping = true;
        lastKeyCode = KeyCode.None;
        bool firedBullet = false;
        
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #11...");
            // The first E press inserts one extra line without ending the wait; right Shift still
            // ends it.
            if (!firedBullet && lastKeyCode == KeyCode.E)
            {
                firedBullet = true;
                yield return StartCoroutine(SetDisplayTextRoutine("We use it to attack those players."));
            }
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("Try to avoid the trains and hit those blockades!"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #12...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("Below that display is called Cockpit-View."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #13...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("It shows the cockpit coordinate system."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #14...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("... and we also have a hologram."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #15...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        yield return StartCoroutine(SetDisplayTextRoutine("Why? Because we can keep locking a target player."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #16...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        
        // The long explanation runs only while no special operation has been set; any other value
        // skips straight to the countdown.
        if (nextSpecialOperation == SpecialOperation.NoOp)
        {
            yield return StartCoroutine(SetDisplayTextRoutine("... it helps us to navigate back to our beloved ether stream."));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #17...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("Press U or J to move the pointer up or down."));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #18...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("This is very useful since you may lose some of your fragments."));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #19...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("However, I don't recommend locking a player manually for now."));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #20...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("It is so easy for them to get back to the game through the ether stream..."));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #21...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("... Just like a switchback!!! Don't want to see that!"));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #22...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("Unless you are a group of canaries, you can try it out then."));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #23...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("Here is another tip. Let's check the hologram again."));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #24...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("You recognize the arrows? Those are for gravity."));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #25...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("Why? Because we are reflecting our Cycle's coordinate system!"));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #26...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("When we are near to the ether stream, the grid direction changes."));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #27...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
            
            yield return StartCoroutine(SetDisplayTextRoutine("The new grid direction indicates where we gonna be pulled soon!"));
            lastKeyCode = KeyCode.None;
            do
            {
                Debug.Log("TutorialStateManager:Waiting for input #28...");
                yield return null;
            }
            while (lastKeyCode != KeyCode.RightShift && !doExit);
            yield return new WaitForSeconds(waitTimeQuick);
        }
        
        yield return StartCoroutine(SetDisplayTextRoutine("Get ready!"));
        yield return StartCoroutine(SetDisplayTextRoutine("... 3 ..."));
        // A BassCube explosion 10 above the camera marks the countdown.
        ExplosionManager.Instance.CreateExplosion(ExplosionManager.ExpName.BassCube, Camera.main.transform.position + Vector3.up * 10);
        yield return StartCoroutine(SetDisplayTextRoutine("... 2 ..."));
        yield return StartCoroutine(SetDisplayTextRoutine("... 1 ..."));
        yield return new WaitForSeconds(waitTimeQuick);
        
        SetSpecialOperationDoesntKnowCockpitView();
        // Spawns the cycles unless they are spawned already.
        StartAllLeftCycles();
        showAchievementPopups = true;
        yield return StartCoroutine(SetDisplayTextRoutine("Try that! Each player has a weakness which helps us to hit them."));
        yield return StartCoroutine(SetDisplayTextRoutine("The weakness is highlighted in red."));

        // keyDown is not reset here, so any key pressed earlier in the session lets this pass at
        // once.
        do
        {
            yield return null;
        }
        while (keyDown < 1);
        yield return new WaitForSeconds(allowSkipping ? waitTimeQuick : waitTimeUsual);
        
        AllowSkippingNext();
        waitForAction = true;
        bool targetsRegistered = false;
        LevelStatus levelStatus = GameManager.Instance.PlayerSelfData.LevelStatus;
        GameGroupData gameGroup = GameManager.Instance.CurrentGameGroup;
        int hitpointTolerance = 0;

        // Not yielded, so the text types while the wait below runs.
        StartCoroutine(SetDisplayTextRoutine("Hit them or destroy them with as many Fragments as possible!"));

        // Keeps the text up for the HUD message time before the fight checks start.
        yield return new WaitForSeconds(levelStatus.HUD_messageTimeout);

        targetsRegistered = true;

        yield return new WaitForSeconds(waitTimeUsual);

        // True until the time hint has shown; the half-hit-point popup waits for it to be false.
        bool hitPointHintPending = true;
        // Runs once a frame until waitForAction is cleared, the cycles are gone, or an end
        // condition below quits the lesson.
        while (waitForAction)
        {
            if (!cyclesSpawned) {
                break;
            }
            // Hit points down to 20 or less give the time hint. The flag limits it to once per
            // step.
            if (TimeManager.HitPoints <= 20.0f && waitForAction && hitPointHintPending) {
                // The four hint lines are yielded in turn, so the checks below pause until they
                // and the long wait are done.
                yield return StartCoroutine(SetDisplayTextRoutine("Oh no, we've already used a lot of hit points!"));
                yield return StartCoroutine(SetDisplayTextRoutine("But we can use time to gain more hit points!"));
                yield return StartCoroutine(SetDisplayTextRoutine("We earn one hit point per 0.01 seconds."));
                yield return StartCoroutine(SetDisplayTextRoutine("Press Z to slow down, X to speed up time."));

                hitPointHintPending = false;
                yield return new WaitForSeconds(waitTimeLong);
            }

            // After lost hitpoints, show up.
            if (waitForAction && hitPointHintPending == false &&
                TimeManager.HitPoints < TutorialStateManager.Instance.TimeManager.MaximumHitPoints / 2f && !showLostHitpointsPopup) {
                // After the hint, the popup opens when hit points drop under half the maximum:
                // with a maximum of 100, at 49.
                showLostHitpointsPopup = true;
            }
            // With a tolerance of 0, the game ends as soon as hit points reach zero or less, after
            // the allowed level is raised.
            if (TimeManager.HitPoints <= hitpointTolerance)
            {
                // No more hit points, we shoot to chop ourselves:
                SetSpecialOperationAlmostFailed();
                StartCoroutine(SetDisplayTextRoutine("Oh no, we should stop chopping us up :)" ));
                levelStatus.EndGameMaxHitPointsReached();
                yield break;
            }
            // A cycle speed of exactly zero ends the game the same way.
            if (waitForAction && TimeManager.CycleSpeed == 0.0f) {
                // No more moving forward, we almost failed
                SetSpecialOperationAlmostFailed();
                StartCoroutine(SetDisplayTextRoutine("Let's speed up or we'll be stuck!" ));
                levelStatus.EndGameNotMovingForward();
                yield break;
            }
            yield return null;
        }
        yield return new WaitForSeconds(waitTimeQuick);
        
        // Reached only when the loop ends without quitting; the quitting paths leave the popups
        // on.
        showAchievementPopups = false;
    }
    
    /// <summary>
    /// Explains the overview views with right Shift prompts, waits for R and then for 1 or 2, and
    /// sets a special operation before and after.
    /// </summary>
    public IEnumerator ExecuteAmateurSteps2()
    {
        SetSpecialOperationDoesntKnowOverview();
        yield return StartCoroutine(SetDisplayTextRoutine( "You've got a lot of experience, it's time to battle them!"));
        yield return StartCoroutine(SetDisplayTextRoutine( "Good job, There are some examples before the real battle."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #2...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "Please combine Display-Left 1 and Display-Right 2 to see them."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #3...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "We have two cameras on each side of the display"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #4...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "They are pointing the same direction"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #5...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "... but from different view...."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #6...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "and you are always the center."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #7...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "Try it, press R to see the views!"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #8...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.R && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "This is what we say: Overview!"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #9...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "Left one is the world coordinate system,"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #10...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "... and right one is the cockpit coordinate system. "));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #11...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "you see the players? That's indicated by the Radar Arrow."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #12...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "Now to set a target, please choose one."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #13...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "We also have an option to navigate the overview - Target-Near!"));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #14...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "When a player pass by, this will be useful."));
        lastKeyCode = KeyCode.None;
        do
        {
            Debug.Log("TutorialStateManager:Waiting for input #15...");
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "Press 1 or 2 to switch the near target option!"));
        // The key is not reset before this wait; the right Shift left from the prompt before does
        // not count, so a fresh 1 or 2 is needed.
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.Alpha1 && lastKeyCode != KeyCode.Alpha2 && !doExit);
        SetSpecialOperationDoesntKnowCloseCameraDistance();
        yield return StartCoroutine(SetDisplayTextRoutine( "This is useful for example when we attack from the behind."));

    }
    
    /// <summary>
    /// Teaches overtaking and the shield with key prompts, then runs the second fight, which ends
    /// the game when fragments run out.
    /// </summary>
    public IEnumerator ExecuteAmateurSteps3()
    {
        LevelStatus levelStatus = GameManager.Instance.PlayerSelfData.LevelStatus;
        GameGroupData gameGroup = GameManager.Instance.CurrentGameGroup;
        yield return new WaitForSeconds(allowSkipping ? waitTimeQuick : waitTimeUsual);
        yield return StartCoroutine(SetDisplayTextRoutine( "Press W to overtake players, maybe you are chasing..."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.W && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "Can you see that red lights?"));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "If an attack is close, we need to know that!"));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "Next presentation is just after these light go out."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "It shows what the closest player is doing."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "In this example, he may shoot you from a locking behind position."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "And these are the reflectors."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "When we can see an energy ball shooting,"));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "We have only one second to react, and that's why we made this option!"));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "It is the shield!"));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "Try it, Press Q to shield up one fragment."));
        // No reset here either: the right Shift from the prompt before stays, so a fresh Q is
        // needed.
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.Q && !doExit);

        yield return StartCoroutine(SetDisplayTextRoutine( "Please be aware to keep enough fragements!"));
        // waitForAction holds the loop below until something outside clears it or the tutorial
        // exits.
        waitForAction = true;
        bool targetsRegistered = false;
        StartCoroutine(SetDisplayTextRoutine( "Now chase me again!" ));
        SetSpecialOperationDoesntKnowLockingBehind();
        yield return new WaitForSeconds(levelStatus.HUD_messageTimeout);
        targetsRegistered = true;
        yield return new WaitForSeconds(waitTimeUsual);
        // True until the first fragment warning has shown.
        bool fragmentWarningPending = true;
        while (waitForAction && !doExit)
        {
            if (!cyclesSpawned) {
                break;
            }
            // With no fragments left, the message types first, then the allowed level is raised
            // and the game ends.
            if (TimeManager.FragmentsRemaining <= 0 && waitForAction && cyclesSpawned) {
                Debug.Log("TSM:Too few Fragments!");
                yield return StartCoroutine(SetDisplayTextRoutine("Oh no! You've lost your fragments!" ));
                SetSpecialOperationAlmostFailed();
                levelStatus.EndGameNoFragmentsLeft();
                yield break;
            }
            else {
                // Show shield when reaching 20 fragments left.
                if (showBlockLeftFragmentsPopup == false && TimeManager.FragmentsRemaining <= 20 && TimeManager.FragmentsRemaining > 0) {
                    // Opens the popup once fragments are between 1 and 20; it is not reopened
                    // while the flag stays set.
                    showBlockLeftFragmentsPopup = true;
                }
                // The first drop below 96 fragments shows one warning, raises the allowed level,
                // then pauses waitTimeLong: 95 triggers it, 96 does not.
                if (waitForAction && fragmentWarningPending && TimeManager.FragmentsRemaining < 96) {
                    yield return StartCoroutine(SetDisplayTextRoutine("Oh no, we've already lost a lot of fragments!" ));
                    fragmentWarningPending = false;
                    SetSpecialOperationAlmostFailed();
                    yield return new WaitForSeconds(waitTimeLong);
                }
            }
            yield return null;
        }
        Debug.Log("TSM:Fight is over1");
        yield return new WaitForSeconds(waitTimeUsual);
        Debug.Log("TSM:Fight is over2");
        yield return new WaitForSeconds(waitTimeQuick);
        Debug.Log("TSM:Fight is over3");
    }
    
    /// <summary>
    /// Spawns the left-right cycle, explains the AIs, waits twice for waitForAction to be cleared,
    /// then waits until the cycle is shot.
    /// </summary>
    public IEnumerator ExecuteAmateurSteps4()
    {
        LevelStatus levelStatus = GameManager.Instance.PlayerSelfData.LevelStatus;
        InitLeftRightCycles();
        yield return StartCoroutine(SetDisplayTextRoutine( "We also have a lot of different AIs, they are dangerous."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "They are not Obstacles, player can place them for blocking."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "They are not Cyclic Code Execution either, they are simulations."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "Human players can make a lot of mistakes, but they can't."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "Press H to see where our AI going to"));
        // Unlike the key prompts, these waits end only when waitForAction is cleared from outside,
        // or on exit.
        waitForAction = true;
        while (waitForAction && !doExit)
        {
            yield return null;
        }
        yield return StartCoroutine(SetDisplayTextRoutine( "A long light shows their plan, they may redefined it."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "You see the energy balls on your left and right?"));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "Our AIs are trying to get you into one of these bullets."));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "Please watch out for that!"));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.RightShift && !doExit);
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SetDisplayTextRoutine( "Press Up ARROW to show their long presentation"));
        waitForAction = true;
        while (waitForAction && !doExit)
        {
            yield return null;
        }
        yield return StartCoroutine(SetDisplayTextRoutine( "Now please finish these players."));
        
        targetNearIndex = 2;
        //  Using left-right cycles since it is a multiple instantiation class.
        float killTime = Time.realtimeSinceStartup;
        
        // killTime is taken just before this call, so the elapsed time passed is about 0 and the
        // logged total counts from here.
        yield return StartCoroutine(WaitForCyclesToBeShot(levelStatus, new LeftRightCycle[] { LeftRightCycle.Instance },
            Time.realtimeSinceStartup - killTime, true));
    }
    
    /// <summary>
    /// Starts the spawn only while no cycles are flagged as spawned.
    /// </summary>
    private void InitLeftRightCycles()
    {
        if (cyclesSpawned == false) {
            StartCoroutine(LeftRightCycles());
        }
    }
    
    /// <summary>
    /// Spawns, activates and parks the left-right cycle in order, each step finishing first;
    /// cyclesSpawned is set only at the end.
    /// </summary>
    private IEnumerator LeftRightCycles()
    {
        yield return StartCoroutine(LeftRightCycle.Instance.SpawnCycle());
        yield return StartCoroutine(LeftRightCycle.Instance.ActivateCycle(false));
        LeftRightCycle.Instance.IdlePosition();
        cyclesSpawned = true;
    }
    
    public IEnumerator ExecuteAmateurSteps5()
    {
        SoundManager.Instance.PlayEffect(SoundManager.TRESources.Under_Attack, AudioType.Level);
        yield return StartCoroutine(SetDisplayTextRoutine( "OH NO! We have a crash with the other cycles!"));
    }
    
    /// <summary>
    /// Talks the player through a crash: waits for Q, starts AmateurSoundTrackChanges alongside,
    /// waits for P, then plays the closing lines and a 6-second pause.
    /// </summary>
    public IEnumerator ExecuteAmateurSteps6()
    {
        SoundManager.Instance.PlayEffect(SoundManager.TRESources.Under_Attack, AudioType.Level);
        yield return StartCoroutine(SetDisplayTextRoutine( "If we crash with the other cycles,..."));
        yield return StartCoroutine(SetDisplayTextRoutine( "...we should minimize the damages first!"));
        yield return StartCoroutine(SetDisplayTextRoutine( "Press Q to raise the SUB-ENERGY as high as possible!"));
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.Q && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "Hold it on until you get out from this big blast!"));
        yield return new WaitForSeconds(allowSkipping ? waitTimeQuick : waitTimeUsual);
        yield return StartCoroutine(SetDisplayTextRoutine( "Keep holding the button or you will get hurt."));
        
        // Runs beside this lesson: after its own pause it releases the action wait, closes the
        // popups and switches to track 0.
        InitAmateurSoundTrackChanges();
        yield return new WaitForSeconds(allowSkipping ? waitTimeQuick : waitTimeUsual);
        
        yield return StartCoroutine(SetDisplayTextRoutine( "240 HIT POINTS in damage!"));
        yield return StartCoroutine(SetDisplayTextRoutine( "We are in the central descent in deep rift!"));
        yield return StartCoroutine(SetDisplayTextRoutine( "Hurry up, or we were be sucked into the deeper canyon!"));
        yield return StartCoroutine(SetDisplayTextRoutine( "We have to move upwards to escape from that!"));
        lastKeyCode = KeyCode.None;
        do
        {
            yield return null;
        }
        while (lastKeyCode != KeyCode.P && !doExit);
        yield return StartCoroutine(SetDisplayTextRoutine( "We will fall down if you release the button later."));
        yield return new WaitForSeconds(2);
        yield return StartCoroutine(SetDisplayTextRoutine( "Almost 120 HIT POINT in damage..."));
        yield return StartCoroutine(SetDisplayTextRoutine( "Woow that was close, good job!"));
        yield return StartCoroutine(SetDisplayTextRoutine( "Let's get back :)"));
        yield return new WaitForSeconds(6);
    }
    
    private void InitAmateurSoundTrackChanges()
    {
        StartCoroutine(AmateurSoundTrackChanges());
    }
    
    /// <summary>
    /// After one pause, releases the action wait, arms the bullet-time key check and closes every
    /// popup, then sets the next track to 0.
    /// </summary>
    private IEnumerator AmateurSoundTrackChanges()
    {
        yield return new WaitForSeconds(allowSkipping ? waitTimeQuick : waitTimeUsual);
        
        // Besides allowing quick pauses, this clears waitForAction when cycles are spawned and
        // sets checkBulletTime, which OnGUI checks for the left arrow.
        StartAllLeftCyclesSecond();
        // Allow skip in preparation for PRO tutorial.
        showFriendRadarPopup = false;
        showBlockLeftFragmentsPopup = false;
        showLostHitpointsPopup = false;
        showSearchResourcePopup = false;
        BonusWordPopup.StopAchievementRoutine();
        showEliminatedPopup = false;
        showResourceLostPopup = false;
        showAchievementPopups = false;
        showTransferringPopup = false;
        
        KillAllSpecialPopups();
        
        MusicManager.Instance.NextTrack = 0;
    }
    
    public IEnumerator ExecuteProSteps()
    {
        // Same dispatch as the other levels. Steps beyond 8 only wait. The Pro part teaches the
        // power-ups: the step lists of ProTestLesson, MapAndJumpLessons, SmokeAndTraceOffLessons,
        // SlowDownAndSpeedUpLessons, ShootWallLesson (with ShootWallCycles) and BulletTimeLesson
        // run, the coroutines ExecuteProSteps1 to 9 (text and pointer groups the code does not
        // hold) stay unused.
        int step = currentStep;
        // Pro step 0 runs the test; steps 1 to 8 each get their own power-up lesson.
        if (step == 0)
        {
            return SetTutorialState();
        }
        else if (step == 1)
        {
            return TutorialSteps_PowerUpMap();
        }
        else if (step == 2)
        {
            return TutorialSteps_PowerUpJumpPart1();
        }
        else if (step == 3)
        {
            return TutorialSteps_PowerUpSmoke();
        }
        else if (step == 4)
        {
            return ForCrashDontForgetToRemoveWall();
        }
        else if (step == 5)
        {
            return InitSlowDownSteps();
        }
        else if (step == 6)
        {
            return InitSpeedUpSteps();
        }
        else if (step == 7)
        {
            // Step 7 passes 6, one less than its index.
            return ExecuteStep_08(step - 1);
        }
        else if (step == 8)
        {
            return TutorialSteps_PowerUpBulletTime();
        }
        else
        {
            return Wait();
        }
    }
    
    /// <summary>
    /// Warns, allows quick pauses, then holds until waitForAction is cleared or the tutorial exits.
    /// </summary>
    public IEnumerator ExecuteProSteps1()
    {
        SetSpecialOperationAlmostFailed();
        SoundManager.Instance.PlayEffect(SoundManager.TRESources.Under_Attack, AudioType.Level);
        yield return StartCoroutine(SetDisplayTextRoutine( "Lot of crashes, keep moving!"));
        yield return StartCoroutine(SetDisplayTextRoutine( "Whooo... that was close."));
        yield return StartCoroutine(SetDisplayTextRoutine( "We must be faster in the professional level!"));
        yield return new WaitForSeconds(allowSkipping ? waitTimeQuick : waitTimeUsual);

        AllowSkippingNext();

        yield return StartCoroutine(SetDisplayTextRoutine( "Ok, you are here for battle."));
        yield return StartCoroutine(SetDisplayTextRoutine( "You should maximize your HIT POINTS and your FRAGMENTS."));
        waitForAction = true;
        LevelStatus levelStatus = GameManager.Instance.PlayerSelfData.LevelStatus;
        GameGroupData gameGroup = GameManager.Instance.CurrentGameGroup;
        // Clearing waitForAction or an exit ends this loop.
        while (waitForAction && !doExit)
        {
            yield return null;
        }
    }
    
    private void SetSpecialOperationDoesntKnowCockpitView()
    {
        nextSpecialOperation = SpecialOperation.DoesntKnowCockpitView;
    }
    
    private void SetSpecialOperationDoesntKnowOverview()
    {
        nextSpecialOperation = SpecialOperation.DoesntKnowOverview;
    }
    
    private void SetSpecialOperationDoesntKnowCloseCameraDistance()
    {
        nextSpecialOperation = SpecialOperation.DoesntKnowCloseCameraDistance;
    }
    
    private void SetSpecialOperationDoesntKnowLockingBehind()
    {
        nextSpecialOperation = SpecialOperation.DoesntKnowLockingBehind;
    }
    
    /// <summary>
    /// Besides marking the near failure, raises the allowed level through IncreaseAllowedLevel.
    /// </summary>
    private void SetSpecialOperationAlmostFailed()
    {
        nextSpecialOperation = SpecialOperation.AlmostFailed;
        IncreaseAllowedLevel();
    }
    
    /// <summary>
    /// Apart from the brief switch-off in ExecuteAmateurSteps1, nothing shown here clears it again.
    /// </summary>
    private void AllowSkippingNext()
    {
        allowSkipping = true;
    }
    
    /// <summary>
    /// Spawns the slow-down cycles at most once; cyclesSpawned is set right away, before the spawn
    /// coroutine has finished.
    /// </summary>
    private void StartAllLeftCycles()
    {
        if (!cyclesSpawned) {
            waitForAction = true;
            StartCoroutine(SpawnSlowDownCycles());
            cyclesSpawned = true;
        }
    }
    
    /// <summary>
    /// Ends the fight wait when cycles are spawned and arms the bullet-time key.
    /// </summary>
    private void StartAllLeftCyclesSecond()
    {
        AllowSkippingNext();
        if (cyclesSpawned) {
            waitForAction = false;
        }
        checkBulletTime = true;
    }
    
    /// <summary>
    /// The same release as StartAllLeftCyclesSecond, without arming bullet time.
    /// </summary>
    private void StartAllLeftCyclesThreeAndFour()
    {
        if (cyclesSpawned) {
            waitForAction = false;
        }
    }
    
    /// <summary>
    /// Starts the code image animation without waiting for it.
    /// </summary>
    private void ShowComputerCode()
    {
        StartCoroutine(ComputerCodeCoRoutine());
    }
    
    /// <summary>
    /// Shows the code image from the middle of the screen, then lets it drift, turn and stretch
    /// with the code accelerations while it fades out over a long wait.
    /// </summary>
    private IEnumerator ComputerCodeCoRoutine()
    {
        // Centers the image: on a 1920-wide screen, a 512-wide texture starts at x 704.
        codePos = new Vector2((Screen.width - codeTexture.width) * 0.5f, (Screen.height - codeTexture.height) * 0.5f);
        codeVelocity = Vector2.zero;
        codeRotation = 0f;
        codeRotationVelocity = 0f;
        codeStretch = new Vector2(1f, 1f);
        codeStretchVelocity = Vector2.zero;
        codeOpacity = 1f;
        showCodeTexture = true;
        // Real time drives the fade, so its pace does not follow Time.timeScale.
        float started = Time.realtimeSinceStartup;
        while (codeOpacity > 0f) {
            // Yields before the first step, so the image is drawn once at its start state.
            yield return null;
            float deltaTime = Time.deltaTime;
            // Each frame the speed grows by acceleration times frame time, then the position by
            // speed times frame time; turn and stretch are stepped the same way.
            codeVelocity = new Vector2(codeVelocity.x + codeAcceleration.x * deltaTime, codeVelocity.y + codeAcceleration.y * deltaTime);
            codePos = new Vector2(codePos.x + codeVelocity.x * deltaTime, codePos.y + codeVelocity.y * deltaTime);
            codeRotationVelocity += codeRotationAcceleration * deltaTime;
            codeRotation += codeRotationVelocity * deltaTime;
            codeStretchVelocity = new Vector2(codeStretchVelocity.x + codeStretchAcceleration.x * deltaTime, codeStretchVelocity.y + codeStretchAcceleration.y * deltaTime);
            codeStretch = new Vector2(codeStretch.x + codeStretchVelocity.x * deltaTime, codeStretch.y + codeStretchVelocity.y * deltaTime);
            // Opacity falls linearly to 0 over waitTimeLong seconds: with 4, it is 0.75 after one
            // second and the loop ends after four.
            codeOpacity = 1f - (Time.realtimeSinceStartup - started) / waitTimeLong;
        }
        showCodeTexture = false;
    }

    /// <summary>
    /// Types the text into the display, fast or slow after setDisplayTextSpeed, then holds it for a
    /// second; $TracePlayerName becomes the player's name. A later call takes over; null clears.
    /// </summary>
    private IEnumerator SetDisplayTextRoutine(string text)
    {
        // Takes a new stamp and empties the line before anything else, so even a null call stops
        // older typing.
        int version = ++displayTextVersion;
        displayText = "";
        // A null text leaves the display's visibility as it was and returns at once.
        if (text == null) {
            yield break;
        }
        text = text.Replace("$TracePlayerName", PlayerName);
        showDisplay = true;
        // Shows one more character per wait and stops early once a newer text call raises the
        // stamp. Example: "Hi!" at the fast speed shows "H", "Hi", "Hi!" 0.02 seconds apart.
        for (int i = 1; i <= text.Length && version == displayTextVersion; i++) {
            displayText = text.Substring(0, i);
            yield return new WaitForSeconds(setDisplayTextSpeed ? 0.02f : 0.06f);
        }
        // Callers that yield on this routine also wait out this extra second.
        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Shows the text on the display at once.
    /// </summary>
    private void SetDisplayText(string text)
    {
        // Raising the stamp stops any typing routine, so it cannot overwrite this text.
        displayTextVersion++;
        displayText = text;
        showDisplay = true;
    }

    /// <summary>
    /// Sets the header line of the display.
    /// </summary>
    private void SetDisplayPlayerName(string playerName)
    {
        // Stays until HideMessage; the text calls leave it alone.
        displayPlayerName = playerName;
        showDisplay = true;
    }

    /// <summary>
    /// Hides the display and clears both its lines.
    /// </summary>
    private void HideMessage()
    {
        // Raising the stamp also stops any typing, so no text comes back after the hide.
        displayTextVersion++;
        displayText = "";
        displayPlayerName = "";
        showDisplay = false;
    }

    /// <summary>
    /// True until a key is pressed after startKeyDown, or the tutorial exits or stops.
    /// </summary>
    private bool StillActiveAndWaiting(int startKeyDown)
    {
        // keyDown must rise above startKeyDown, so only a press counted after the value was taken
        // ends the wait.
        return keyDown <= startKeyDown && !doExit && doContinue;
    }

    /// <summary>
    /// Flashes the lightning between the HUD points the tutorial screen gives, for a second.
    /// </summary>
    private void DrawLightningConnection()
    {
        // Uses Time.time, the same clock OnGUI compares against.
        lightningUntil = Time.time + 1f;
    }

    /// <summary>
    /// Draws the bolt as eight short boxes on a jagged line from one point to the other, the
    /// jags changing every frame.
    /// </summary>
    private void DrawLightning(Vector2 from, Vector2 to)
    {
        // A zero length returns early, which also avoids dividing by it below.
        float length = Vector3.Distance(new Vector3(from.x, from.y, 0f), new Vector3(to.x, to.y, 0f));
        if (length <= 0f) {
            return;
        }
        for (int i = 0; i < 8; i++) {
            // Centers of eight equal parts of the line: t runs 1/16, 3/16 and so on up to 15/16.
            float t = (i + 0.5f) / 8f;
            float jag = UnityEngine.Random.Range(-8f, 8f);
            // The jag is added along the line's unit normal. Example: from 0,0 to 160,0 gives
            // length 160 and boxes 20 wide at x 10, 30 up to 150, each moved up or down by up to
            // 8.
            float x = from.x + (to.x - from.x) * t - (to.y - from.y) / length * jag;
            float y = from.y + (to.y - from.y) * t + (to.x - from.x) / length * jag;
            // Each box is length/8 wide and 4 high, centered on its point, so before the jags the
            // boxes cover the line end to end.
            GUI.Box(new Rect(x - length / 16f, y - 2, length / 8f, 4), "");
        }
    }

    /// <summary>
    /// Waits until all the given cycles are destroyed; with stopOnExit, leaving the tutorial also
    /// ends the wait. elapsed is the time already spent, counted in the logged total.
    /// </summary>
    private IEnumerator WaitForCyclesToBeShot(LevelStatus levelStatus, LeftRightCycle[] cycles, float elapsed, bool stopOnExit)
    {
        // Back-dates the start by elapsed, so the logged total includes the time already spent.
        float startTime = Time.realtimeSinceStartup - elapsed;
        bool anyLeft = true;
        // With stopOnExit, an exit or a stop ends the wait; without it, only the cycles decide.
        while (anyLeft && !(stopOnExit && (doExit || !doContinue))) {
            anyLeft = false;
            foreach (LeftRightCycle cycle in cycles) {
                // Destroyed Unity objects compare equal to null, so a shot cycle counts as gone;
                // an empty array ends the wait after one frame.
                anyLeft |= cycle != null;
            }
            yield return null;
        }
        log.DebugFormat("Cycles shot after {0} s", Time.realtimeSinceStartup - startTime);
    }

    /// <summary>
    /// Closes every tutorial HUD popup.
    /// </summary>
    private void KillAllSpecialPopups()
    {
        // Sets the same flags that AmateurSoundTrackChanges clears one by one.
        showAchievementPopups = false;
        showBlockLeftFragmentsPopup = false;
        showLostHitpointsPopup = false;
        showFriendRadarPopup = false;
        showSearchResourcePopup = false;
        showEliminatedPopup = false;
        showResourceLostPopup = false;
        showTransferringPopup = false;
    }
}
