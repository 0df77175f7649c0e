/*
 * Steers an AI-driven cycle by casting line segments from refPointCenter to ten surrounding
 * reference points and turning a MoveCycleDigitally controller left or right. Each probe uses one
 * layer mask in one of two ways: the mask alone hits only power-ups and plane transitions, and its
 * complement hits everything else (walls, trails, other cycles). HandleAI is the per-tick decision
 * path: it throttles itself with minimumTime, reads difficulty and proactive levels from
 * CycleParameters.PlayerData, may steer toward a power-up, and otherwise hands off to
 * ConsiderTurn. ConsiderTurn tries one side through ConsiderRightTurn or ConsiderLeftTurn and
 * turns the other way when that side declines. Awake must run before any probe, since it builds
 * the mask they all use.
 */
using UnityEngine;
using System;

[AddComponentMenu("TRaceON Cycles/Cycle AI")]
[RequireComponent(typeof(CycleParameters))]
public class CycleAI : MonoBehaviour
{
    #region Logging
    static readonly JCsLogger log = new JCsLogger(typeof(CycleAI));
    #endregion

    #region Required references
    /// <summary>
    /// Every probe is a Linecast from refPointCenter to one of the points below. ConsiderRightTurn
    /// and ConsiderLeftTurn treat Close, Medium and Far on one side as growing distances, so a
    /// clear Far line means open space on that side.
    /// </summary>
    public Transform refPointCenter;
    public Transform refPointFront1VeryCloseLeft;
    public Transform refPointFront1VeryCloseRight;
    public Transform refPointFront2Medium;
    public Transform refPointFront3Far;

    public Transform refPointLeft1Close;
    public Transform refPointLeft2Medium;
    public Transform refPointLeft3Far;

    public Transform refPointRight1Close;
    public Transform refPointRight2Medium;
    public Transform refPointRight3Far;
    #endregion

    private CycleParameters cycleParameters;
    /// <summary>
    /// Time.time of the last decision HandleAI acted on. Adding 0.2 to it postpones the next
    /// decision.
    /// </summary>
    private float lastTimeStamp;

    /// <summary>
    /// Bits for the PlaneTransitions and PowerUps layers. Used as is, it finds collectibles.
    /// Inverted, it finds obstacles.
    /// </summary>
    private int ignoreRaycastMask;

    /// <summary>
    /// Counts consecutive decisions in which a power-up was seen to one side. HandleAI clears it
    /// only when no power-up branch returned early.
    /// </summary>
    private int friendlyCount;

    /// <summary>
    /// Shortest gap in seconds between two decisions in HandleAI. Calls that come sooner only draw
    /// the debug lines.
    /// </summary>
    public float minimumTime = 0.02f;

    /// <summary>
    /// These defaults hold only until HandleAI first copies the values from PlayerData.
    /// ConsiderRightTurn and ConsiderLeftTurn use whatever the last tick stored.
    /// </summary>
    private int difficultyLevel = 5;
    private int proactiveLevel = 5;

    void Awake()
    {
        cycleParameters = (CycleParameters) GetComponent(typeof(CycleParameters));
        // 1 << layer sets one bit per named layer, and OR joins the two into one mask.
        ignoreRaycastMask = (1 << LayerMask.NameToLayer("PlaneTransitions"))
                            | (1 << LayerMask.NameToLayer("PowerUps"));
        log.DebugFormat("ignoreRaycastMask = {0}, PlaneTransitions = {1}, PowerUps = {2}",
            ignoreRaycastMask,
            LayerMask.NameToLayer("PlaneTransitions"), LayerMask.NameToLayer("PowerUps"));
    }

    void Update ()
    {
    }

    /*
     * Will return a value for left or right direction whenever the AI really wants to take the turn - not something it just considers. 
     */
    public MoveCycleDigitally.Direction GetRequiredUpTurnDirection()
    {
        RaycastHit hitInfo;
        // A hit only forces a turn when the collider has neither a WallTimer nor a
        // MoveCycleDigitally component. The right side is tested first, so Right wins when both
        // sides qualify.
        if (Physics.Linecast(refPointCenter.position, refPointRight1Close.position, out hitInfo, ~ignoreRaycastMask)
            && hitInfo.collider.GetComponent(typeof(WallTimer)) == null
            && hitInfo.collider.GetComponent(typeof(MoveCycleDigitally)) == null)
        {
            return MoveCycleDigitally.Direction.Right;
        }
        if (Physics.Linecast(refPointCenter.position, refPointLeft1Close.position, out hitInfo, ~ignoreRaycastMask)
            && hitInfo.collider.GetComponent(typeof(WallTimer)) == null
            && hitInfo.collider.GetComponent(typeof(MoveCycleDigitally)) == null)
        {
            return MoveCycleDigitally.Direction.Left;
        }
        return MoveCycleDigitally.Direction.None;
    }

    /*
     * Make AI turn when it's close to a wall (either left- nor right-side) so it doesn't get stuck.
     */
    public void ForceAITurn(MoveCycleDigitally controller)
    {
        // Turns toward whichever side is clear out to its far point while the opposite side is
        // blocked at its medium point. The right side is checked first. When neither pattern
        // holds, the controller is left alone.
        if (!Physics.Linecast(refPointCenter.position, refPointRight3Far.position, ~ignoreRaycastMask)
                && Physics.Linecast(refPointCenter.position, refPointLeft2Medium.position, ~ignoreRaycastMask))
        {
            log.Debug("Forcing right-turn to get away from wall");
            controller.TurnRight();
        }
        else if (!Physics.Linecast(refPointCenter.position, refPointLeft3Far.position, ~ignoreRaycastMask)
                && Physics.Linecast(refPointCenter.position, refPointRight2Medium.position, ~ignoreRaycastMask))
        {
            log.Debug("Forcing left-turn to get away from wall");
            controller.TurnLeft();
        }
    }

    public void HandleAI(MoveCycleDigitally controller)
    {
        // Drawn before the throttle check, so the lines show on every call. Brighter lines mark
        // shorter probes.
        if (log.IsDebugEnabled)
        {
            Debug.DrawLine(refPointCenter.position, refPointFront1VeryCloseLeft.position, new Color(1f, 1f, 1f));
            Debug.DrawLine(refPointCenter.position, refPointFront1VeryCloseRight.position, new Color(1f, 1f, 1f));
            Debug.DrawLine(refPointCenter.position, refPointFront3Far.position, new Color(0.5f, 0.5f, 0.5f));
            Debug.DrawLine(refPointCenter.position, refPointFront2Medium.position, new Color(0.7f, 0.7f, 0.7f));
            Debug.DrawLine(refPointCenter.position, refPointLeft3Far.position, new Color(0.5f, 0.5f, 0.5f));
            Debug.DrawLine(refPointCenter.position, refPointLeft2Medium.position, new Color(0.7f, 0.7f, 0.7f));
            Debug.DrawLine(refPointCenter.position, refPointLeft1Close.position, new Color(1f, 1f, 1f));
            Debug.DrawLine(refPointCenter.position, refPointRight3Far.position, new Color(0.5f, 0.5f, 0.5f));
            Debug.DrawLine(refPointCenter.position, refPointRight2Medium.position, new Color(0.7f, 0.7f, 0.7f));
            Debug.DrawLine(refPointCenter.position, refPointRight1Close.position, new Color(1f, 1f, 1f));
        }

        if (Time.time - lastTimeStamp < minimumTime)
            return;
        lastTimeStamp = Time.time;

        // Read on every tick that passes the throttle, so changes to PlayerData take effect on the
        // next decision.
        difficultyLevel = cycleParameters.PlayerData.DifficultyLevel;
        proactiveLevel = cycleParameters.PlayerData.ProactiveLevel;

        // Every return from here on must call CallIsFinished on this stopwatch.
        JCsProfilerMethod jCsProfilerMethodHandleAI = JCsProfiler.Instance.StartCallStopWatch(
            "CycleAI",
            gameObject.name,
            "HandleAI");

        // The mask is not inverted here, so this hits only a power-up or plane transition straight
        // ahead at medium range. The extra 0.2 s keeps the cycle going straight for at least 0.2 +
        // minimumTime before it decides again.
        if (difficultyLevel > 3 && Physics.Linecast(refPointCenter.position, refPointFront2Medium.position, ignoreRaycastMask))
        {
            log.DebugFormat("Going straight for something nice");
            lastTimeStamp += 0.2f;
            jCsProfilerMethodHandleAI.CallIsFinished();
            return;
        }

        // Look for friendlies (power  ups)
        if (difficultyLevel > 5)
        {
            // Difficulty 6 to 7 probes the medium side points, and above 7 the far ones.
            Vector3 refPointLeft = refPointLeft2Medium.position;
            Vector3 refPointRight = refPointRight2Medium.position;
            if (difficultyLevel > 7)
            {
                refPointLeft = refPointLeft3Far.position;
                refPointRight = refPointRight3Far.position;
            }

            bool foundObstacle = false;

            RaycastHit hitInfoFriendly;
            // Friendly probe. A second, inverted cast along the same segment then finds the
            // nearest obstacle, so the two hit distances can be compared.
            if (Physics.Linecast(refPointCenter.position, refPointLeft, out hitInfoFriendly, ignoreRaycastMask))
            {
                RaycastHit hitInfoObstacle;
                foundObstacle = Physics.Linecast(refPointCenter.position, refPointLeft, out hitInfoObstacle,
                                                  ~ignoreRaycastMask);
                // Counts up even when the turn is not taken yet, so the cycle must see the
                // power-up on several ticks before committing.
                friendlyCount++;
                // A power-up counts as reachable when nothing solid is on the line, or when it
                // lies nearer than the first obstacle.
                if (!foundObstacle || hitInfoFriendly.distance < hitInfoObstacle.distance)
                {
                    // Threshold = clamp(20 - 2·difficulty, 2, 7). Difficulty 6 gives 8, clamped to
                    // 7, so the turn happens on the 8th sighting. Difficulty 8 gives 4, so the 5th
                    // sighting. Difficulty 9 or 10 clamps to 2.
                    if (friendlyCount > Mathf.Clamp(20 - difficultyLevel*2, 2, 7))
                    {
                        log.DebugFormat("Turning left towards something cool");
                        controller.TurnLeft();
                    }
                    jCsProfilerMethodHandleAI.CallIsFinished();
                    return;
                }
                log.DebugFormat("Dangerous stuff: {0}", hitInfoObstacle.collider.gameObject.name);
            }
            // Reached only if the left probe found nothing or found an obstacle nearer than the
            // power-up. The right side then gets the same test.
            if (Physics.Linecast(refPointCenter.position, refPointRight, out hitInfoFriendly, ignoreRaycastMask))
            {
                RaycastHit hitInfoObstacle;
                foundObstacle = Physics.Linecast(refPointCenter.position, refPointRight, out hitInfoObstacle,
                                                  ~ignoreRaycastMask);
                friendlyCount++;
                if (!foundObstacle || hitInfoFriendly.distance < hitInfoObstacle.distance)
                {
                    if (friendlyCount > Mathf.Clamp(20 - difficultyLevel*2, 2, 7))
                    {
                        log.DebugFormat("Turning right towards something cool");
                        controller.TurnRight();
                    }
                    jCsProfilerMethodHandleAI.CallIsFinished();
                    return;
                }
                log.DebugFormat("Dangerous stuff: {0}", hitInfoObstacle.collider.gameObject.name);
            }
        }
        // Reached only when no power-up was steerable this tick, so the sighting streak restarts
        // from zero.
        friendlyCount = 0;

        // Guts of the AI: Barreling towards something, turning when free
        if (Physics.Linecast(refPointCenter.position, refPointFront1VeryCloseLeft.position,
                              ~ignoreRaycastMask)
            ||
            Physics.Linecast(refPointCenter.position, refPointFront1VeryCloseRight.position,
                              ~ignoreRaycastMask))
        {
            // Float Range includes both ends, so random < difficulty succeeds with chance
            // (difficulty + 50) / 55. At difficulty 5 that is 100%. At difficulty 0 it is about
            // 91%.
            float random = UnityEngine.Random.Range(-50f, 5f);
            if (random < difficultyLevel)
            {
                log.Debug("Considering immediate turn");
                ConsiderTurn(controller);
            }
            else
            {
                log.Debug("NOT Considering immediate turn!!!");
            }
        }
        else if (Physics.Linecast(refPointCenter.position, refPointFront2Medium.position, ~ignoreRaycastMask))
        {
            // Chance of considering a turn is difficulty / 10, for example 50% at difficulty 5.
            float random = UnityEngine.Random.Range(0f, 10f);
            if (random < difficultyLevel)
            {
                log.Debug("Considering medium turn");
                ConsiderTurn(controller);
            }
            else
            {
                log.Debug("NOT Considering medium turn!!!");
            }
        }
        else if (Physics.Linecast(refPointCenter.position, refPointFront3Far.position, ~ignoreRaycastMask))
        {
            // The comparison is reversed here, so higher difficulty makes a far-range turn less
            // likely. At difficulty 5 the chance is (7.5 - 5) / 6.5, about 38%. At difficulty 8 or
            // more it is never taken.
            float random = UnityEngine.Random.Range(1, 7.5f);
            if (random > difficultyLevel)
            {
                log.Debug("Considering far turn");
                ConsiderTurn(controller);
            }
            else
            {
                log.Debug("NOT Considering far turn!!!");
            }
        }
        else
        {
            // With proactiveLevel 5, a turn on open road is considered on about 4.9 / 399.9,
            // roughly 1.2%, of the throttled ticks.
            float random = UnityEngine.Random.Range(0.1f, 400);
            if (random < proactiveLevel)
            {
                // When both medium sides are clear, ConsiderTurn picks a side freely. Otherwise
                // the same wall-escape test as ForceAITurn applies. If none of these holds, the
                // cycle keeps straight.
                if (!Physics.Linecast(refPointCenter.position, refPointRight2Medium.position, ~ignoreRaycastMask)
                    && !Physics.Linecast(refPointCenter.position, refPointLeft2Medium.position, ~ignoreRaycastMask))
                {
                    log.Debug("Turning pro-actively");
                    ConsiderTurn(controller);
                }
                else if (!Physics.Linecast(refPointCenter.position, refPointRight3Far.position, ~ignoreRaycastMask)
                        && Physics.Linecast(refPointCenter.position, refPointLeft2Medium.position, ~ignoreRaycastMask))
                {
                    log.Debug("Turning pro-actively right to get away from wall");
                    controller.TurnRight();
                }
                else if (!Physics.Linecast(refPointCenter.position, refPointLeft3Far.position, ~ignoreRaycastMask)
                        && Physics.Linecast(refPointCenter.position, refPointRight2Medium.position, ~ignoreRaycastMask))
                {
                    log.Debug("Turning pro-actively left to get away from wall");
                    controller.TurnLeft();
                }
            }
        }
        // The returns after the stopwatch's start finish it before they leave.
        jCsProfilerMethodHandleAI.CallIsFinished();
    }

    public bool IsWallAhead
    {
        get
        {
            // Uses the same two very-close front probes as HandleAI's first obstacle branch.
            return
                Physics.Linecast(refPointCenter.position, refPointFront1VeryCloseLeft.position, ~ignoreRaycastMask) ||
                Physics.Linecast(refPointCenter.position, refPointFront1VeryCloseRight.position, ~ignoreRaycastMask);
        }
    }

    private void ConsiderTurn(MoveCycleDigitally controller)
    {
        // A coin flip picks which side is asked first. When that side declines, the cycle turns
        // the opposite way without probing it.
        if (UnityEngine.Random.Range(0f, 1f) > 0.5)
        {
            if (!ConsiderRightTurn(controller))
            {
                controller.TurnLeft();
            }
        }
        else
        {
            if (!ConsiderLeftTurn(controller))
            {
                controller.TurnRight();
            }
        }
    }

    private bool ConsiderRightTurn(MoveCycleDigitally controller)
    {
        // Returning false makes ConsiderTurn turn left, so a blocked close right point always
        // sends the cycle left.
        if (Physics.Linecast(refPointCenter.position, refPointRight1Close.position, ~ignoreRaycastMask))
        {
            log.Debug("RIGHT CLOSE: Must turn LEFT because right is not possible");
            return false;
        }
        // A clear far point means the whole right side is open, so no random roll is needed.
        if (!Physics.Linecast(refPointCenter.position, refPointRight3Far.position, ~ignoreRaycastMask))
        {
            log.Debug("RIGHT FAR: Want to turn RIGHT because there is enough SPACE...");
            controller.TurnRight();
            return true;
        }
        // A blocked medium point means the right side is open only out to between the close and
        // medium points.
        if (Physics.Linecast(refPointCenter.position, refPointRight2Medium.position, ~ignoreRaycastMask))
        {
            // Only medium space
            if (Physics.Linecast(refPointCenter.position, refPointLeft1Close.position, ~ignoreRaycastMask))
            {
                log.Debug("RIGHT MEDIUM: Must turn RIGHT because left is too close");
                controller.TurnRight();
                return true;
            }
            // With difficulty 5, Range(0, 8) > 5 turns right 37.5% of the time. From difficulty 8
            // up, the cycle only goes right here when left is blocked close.
            float random = UnityEngine.Random.Range(0f, 8f);
            if (random > difficultyLevel)
            {
                log.Debug("RIGHT MEDIUM: Turning RIGHT even though not much space is available");
                controller.TurnRight();
                return true;
            }
            log.Debug("RIGHT MEDIUM: Turning LEFT");
            return false;
        }
        else
        {
            // Only medium-far right space
            float random = UnityEngine.Random.Range(0f, 10f);
            // Medium is clear but far is blocked. Range(0, 10) > difficulty turns right, for
            // example half the time at difficulty 5.
            if (random > difficultyLevel)
            {
                log.Debug("RIGHT MEDIUM-FAR: Turning RIGHT which is relaxed");
                controller.TurnRight();
                return true;
            }
            log.Debug("RIGHT MEDIUM-FAR: Turning LEFT which is relaxed");
            return false;
        }
    }

    private bool ConsiderLeftTurn(MoveCycleDigitally controller)
    {
        // Mirror of ConsiderRightTurn with the sides swapped. Returning false makes ConsiderTurn
        // turn right.
        if (Physics.Linecast(refPointCenter.position, refPointLeft1Close.position, ~ignoreRaycastMask))
        {
            log.Debug("LEFT CLOSE: Must turn RIGHT because left is not possible");
            return false;
        }
        if (!Physics.Linecast(refPointCenter.position, refPointLeft3Far.position, ~ignoreRaycastMask))
        {
            log.Debug("LEFT FAR: Want to turn LEFT because there is enough SPACE...");
            controller.TurnLeft();
            return true;
        }
        if (Physics.Linecast(refPointCenter.position, refPointLeft2Medium.position, ~ignoreRaycastMask))
        {
            // Only medium space
            if (Physics.Linecast(refPointCenter.position, refPointRight1Close.position, ~ignoreRaycastMask))
            {
                log.Debug("LEFT MEDIUM: Must turn LEFT because right is too close");
                controller.TurnLeft();
                return true;
            }
            float random = UnityEngine.Random.Range(0f, 8f);
            if (random > difficultyLevel)
            {
                log.Debug("LEFT MEDIUM: Turning LEFT even though not much space is available");
                controller.TurnLeft();
                return true;
            }
            log.Debug("LEFT MEDIUM: Turning RIGHT");
            return false;
        }
        else
        {
            // Only medium-far left space
            float random = UnityEngine.Random.Range(0f, 10f);
            if (random > difficultyLevel)
            {
                log.Debug("LEFT MEDIUM-FAR: Turning LEFT which is relaxed");
                controller.TurnLeft();
                return true;
            }
            log.Debug("LEFT MEDIUM-FAR: Turning RIGHT which is relaxed");
            return false;
        }
    }
}
