/*
 * Manages a vehicle's power-ups: it checks the player's stock, consumes one and applies the
 * effect. The effects are speed changes, jumps and falls with landing detection, dropped walls,
 * shot projectiles, smoke, the map view and bullet time. Each trigger reached from ActivatePowerUp
 * checks the count in PlayerData. It then either runs the matching RPC-marked method locally or,
 * with a network active, sends a request to the server through networkView. The RPC-marked methods
 * call UsePowerUp, so the stock is spent where the effect is applied. Jump state is shared with
 * MoveCycleDigitally: RPCJump sets vertical speed, HandleJump applies gravity and detects landing,
 * and RPCJumpLanded restores speed and audio.
 */
using JashanChittesh.Unity.Collections;
using System;
using System.Collections;
using UnityEngine;

public class PowerUpHandler : MonoBehaviour
{
    private static readonly JCsLogger log = new JCsLogger(typeof(PowerUpHandler));

    public bool immediateTurns = true;
    public float turnDelaySeconds = 0.2f;
    /// <summary>
    /// Upper bound for a speed-up: IsSpeedChangeAllowed refuses it when current velocity plus
    /// speedUpAmount would exceed this.
    /// </summary>
    public float maxSpeed = 80.0f;
    /// <summary>
    /// Forward velocity set on every landing in RPCJumpLanded, whatever the speed before the jump.
    /// </summary>
    public float standardGameVelocity = 40.0f;
    /// <summary>
    /// Added to CurrentVelocity for speedUpTime session seconds; engine pitch rises by a hundredth
    /// of it, so 8 gives +0.08.
    /// </summary>
    public float speedUpAmount = 8.0f;
    public float speedUpTime = 4.0f;
    /// <summary>
    /// Subtracted for slowDownTime session seconds; a slow-down is refused below this plus 2, which
    /// is 17 with the default.
    /// </summary>
    public float slowDownAmount = 15.0f;
    public float slowDownTime = 3.0f;
    public MoveCycleDigitally moveCycleDigitally;
    public CycleParameters cycleParameters;
    /// <summary>
    /// Upward velocity given by a real jump; a plain fall starts with 3 instead.
    /// </summary>
    public float jumpImpulse = 20.0f;
    /// <summary>
    /// Subtracted from forward velocity when a jump or fall starts; RPCJumpLanded later resets
    /// velocity to standardGameVelocity.
    /// </summary>
    public float jumpSlowDown = 20.0f;
    /// <summary>
    /// Vertical deceleration per second, used by HandleJump each step and by the latency
    /// compensation in RPCJump.
    /// </summary>
    public float gravity = 15.0f;
    /// <summary>
    /// Downward speed beyond which a falling vehicle is crashed instead of landing.
    /// </summary>
    public float speedExplosionVelocity = 100.0f;
    public Transform projectile;
    /// <summary>
    /// Emits only between RPCJump and RPCJumpLanded.
    /// </summary>
    public ParticleEmitter jumpTrail;
    public float jumpManuallyTime = 3.0f;
    public bool jumpManually = false;
    public AudioSource jumpSound;
    public AudioSource smokeSound;
    public ParticleEmitter smokeGenerator;
    public float smokeDuration = 10.0f;
    /// <summary>
    /// RPCChangeSpeedStart pushes the engine pitch and RPCChangeSpeedEnd pops it, so overlapping
    /// speed changes restore pitch in last-in, first-out order.
    /// </summary>
    public JCsStack<float> pitches = new JCsStack<float>(5);
    public bool blockPowerUpsWhileJumping = true;
    public bool blockTurnsWhileJumping = true;
    public bool blockUpTurns = true;
    public bool blockDownTurns = true;
    public bool blockTiltTurns = true;
    public bool allowShootWallAndBulletTime = false;
    public bool allowJumpsWhileJumping = false;
    public bool isMissileTracer = false;
    public bool isSaviorMode = false;    
    /// <summary>
    /// Real time of the last power-up use or savior grant; the savior loop waits for
    /// saviorModePowerUpTime to pass from this.
    /// </summary>
    private float lastSaviorPowerUpTime = 0.0f;
    public float saviorModePowerUpTime = 1.0f;
    /// <summary>
    /// Polling interval of SaviorPowerUps, in scaled seconds.
    /// </summary>
    public float saviorModePowerUpCheckTime = 0.2f;

    public bool ImmediateTurns { get { return immediateTurns; } }
    public float TurnDelaySeconds { get { return turnDelaySeconds; } }
    public float StandardGameVelocity { get { return standardGameVelocity; } }
    
    public float Gravity { 
        get { return gravity; } 
        set { gravity = value; }
    }
    
    public bool BlockTurnsWhileJumping { get { return blockTurnsWhileJumping; } }
    public bool BlockUpTurns { get { return blockUpTurns; } }
    public bool BlockDownTurns { get { return blockDownTurns; } }
    public bool BlockTiltTurns { get { return blockTiltTurns; } }
    
    public bool IsMissileTracer { get { return isMissileTracer; } }
    public bool IsSaviorMode { get { return isSaviorMode; } }

    /// <summary>
    /// Requires cycleParameters, which Awake fetches from the same object.
    /// </summary>
    public GameGroupData GameGroup { get { return cycleParameters.PlayerData.GameGroup; } }
    public bool IsJumping { get { return isJumping; } }
    /// <summary>
    /// After Awake, every layer except Vehicles, PlaneTransitions, PowerUps and VehicleWalls, so
    /// ground raycasts ignore vehicles, their walls and pickups.
    /// </summary>
    private int ignoreRaycastMask;
    private bool isJumping = false;
    /// <summary>
    /// Engine volume saved while the local player jumps, restored on landing.
    /// </summary>
    private float engineSoundVolume;
    private AudioSource engineSound;
    private Transform myTransform;
    private Transform referenceTransform;

    private void Awake()
    {
        engineSound = (AudioSource)GetComponent(typeof(AudioSource));
        cycleParameters = (CycleParameters)GetComponent(typeof(CycleParameters));
        myTransform = transform;
        // moveCycleDigitally must already be assigned, because its reference object is read here.
        referenceTransform = moveCycleDigitally.ReferenceObject.transform;
        // Sets one bit per layer index; layers 8 and 9, for example, would give 256 + 512 = 768
        // before inversion.
        ignoreRaycastMask = (1 << LayerMask.NameToLayer("Vehicles") |
                             1 << LayerMask.NameToLayer("PlaneTransitions") |
                             1 << LayerMask.NameToLayer("PowerUps") |
                             1 << LayerMask.NameToLayer("VehicleWalls"));
        log.DebugFormat("Checking for layer mask: {0} ({1})", ignoreRaycastMask, LayerMask.NameToLayer("MapInvisible"));

        // Inverted so the mask selects all layers except the four above.
        ignoreRaycastMask = ~ignoreRaycastMask;
    } 

    private void Start()
    {
        // Runs for the life of this component; it only acts while isSaviorMode is set.
        StartCoroutine(SaviorPowerUps());
    }

    /// <summary>
    /// Every check interval, once savior mode has been quiet for saviorModePowerUpTime real
    /// seconds, grants one of each type whose count is zero. Both grants and uses reset the timer,
    /// so refills wait for a pause. With defaults, a use at t=10 delays refills until a check at or
    /// after t=11.
    /// </summary>
    public IEnumerator SaviorPowerUps()
    {
        // Cached once, so the loop keeps serving the player data present at start.
        PlayerData playerData = cycleParameters.PlayerData;
        while (true)
        {
            yield return new WaitForSeconds(saviorModePowerUpCheckTime);

            if (isSaviorMode && Time.realtimeSinceStartup - lastSaviorPowerUpTime >= saviorModePowerUpTime)
            {
                // Walks every enum value, so a newly added type is refilled too.
                foreach (PowerUp.PowerUpType type in System.Enum.GetValues(typeof(PowerUp.PowerUpType)))
                {
                    if (playerData.PowerUpCount(type) == 0)
                    {
                        playerData.AddPowerUp(type);
                        // Resets on each grant, but the loop still finishes granting the remaining
                        // empty types in this pass.
                        ResetSaviorPowerUpTime();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every consumption path ends here, so using any power-up also postpones savior refills.
    /// </summary>
    public void UsePowerUp(PowerUp.PowerUpType type)
    {
        log.InfoFormat("{0} uses {1}", cycleParameters.PlayerData.PlayerName, type);
        cycleParameters.PlayerData.UsePowerUp(type);
        ResetSaviorPowerUpTime();
    }

    /// <summary>
    /// Types without a case are ignored; SlowDown and SpeedUp share one handler that tells them
    /// apart.
    /// </summary>
    public void ActivatePowerUp(PowerUp.PowerUpType type)
    {
        switch (type)
        {
            case PowerUp.PowerUpType.DropWall:
                DropWall();
                break;

            case PowerUp.PowerUpType.Jump:
                Jump();
                break;

            case PowerUp.PowerUpType.Map:
                ShowMap();
                break;
                
            case PowerUp.PowerUpType.ShootWall:
                ShootWall();
                break;

            case PowerUp.PowerUpType.SloMo:
                StartBulletTime();
                break;

            case PowerUp.PowerUpType.Smoke:
                StartSmoke();
                break;

            case PowerUp.PowerUpType.SlowDown:
            case PowerUp.PowerUpType.SpeedUp:
                ChangeSpeed(type);
                break;
        }
    }

    public void ResetSaviorPowerUpTime()
    {
        lastSaviorPowerUpTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Without a network it consumes the charge and starts bullet time through the group's
    /// TimeManager. A networked client only asks the server. A standalone server does nothing here.
    /// </summary>
    public void StartBulletTime()
    {
        if (cycleParameters.PlayerData.PowerUpCount(PowerUp.PowerUpType.SloMo) > 0)
        {
            if (!NetworkManager.Instance.IsNetworkActive)
            {
                RPCBulletTimeUsed();
                StartCoroutine(cycleParameters.PlayerData.GameGroup.TimeManager.RPCServerStartBulletTime());
            }
            else if (!NetworkManager.Instance.IsStandaloneServer)
            {
                // Nothing is consumed locally on this path.
                networkView.RPC("RPCStartBulletTimeServer", RPCMode.Server);
            }
        }
    }

    [RPC]
    public void RPCStartBulletTimeServer(NetworkMessageInfo info)
    {
    }

    [RPC]
    public void RPCBulletTimeUsed()
    {
        UsePowerUp(PowerUp.PowerUpType.SloMo);
    }

    /// <summary>
    /// Offline the stock check is left to RPCRemoveWalls; online the count is checked before the
    /// server is asked.
    /// </summary>
    public void DropWall()
    {
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive)
        {
            if (cycleParameters.PlayerData.PowerUpCount(PowerUp.PowerUpType.DropWall) > 0)
            {
                networkView.RPC("RPCRemoveWallsServer", RPCMode.Server);
            }
        }
        else
        {
            RPCRemoveWalls();
        }
    }

    [RPC]
    public void RPCRemoveWallsServer(NetworkMessageInfo info)
    {
    }

    [RPC]
    public void RPCRemoveWalls()
    {
        // Checked again because this method can run as an RPC, independent of the caller's check.
        if (cycleParameters.PlayerData.PowerUpCount(PowerUp.PowerUpType.DropWall) > 0)
        {
            UsePowerUp(PowerUp.PowerUpType.DropWall);

            moveCycleDigitally.RemoveWalls(false, true);
        }
    }

    /// <summary>
    /// Offline it spends the charge and acknowledges at once; online only the server request is
    /// sent.
    /// </summary>
    public void ShowMap()
    {
        if (cycleParameters.PlayerData.PowerUpCount(PowerUp.PowerUpType.Map) > 0)
        {
            if (NetworkManager.Instance.IsNetworkActive)
            {
                networkView.RPC("RPCShowMapUsedServer", RPCMode.Server);
            }
            else
            {
                RPCShowMapUsed();
                RPCShowMapServerAcknowledged(true);
            }
        }

    }

    [RPC]
    public void RPCShowMapUsedServer(NetworkMessageInfo info)
    {
    }

    [RPC]
    public void RPCShowMapServerAcknowledged(bool isAcknowledged)
    {
        // The acknowledgement flag both shows and hides the map camera.
        CameraManager.Instance.CameraMap.gameObject.active = isAcknowledged;
        MapCamController camCtrl = (MapCamController)CameraManager.Instance.CameraMap.GetComponent(typeof(MapCamController));
        // Points the map camera at this vehicle's camera reference.
        camCtrl.target = cycleParameters.cameraReference;
    }

    [RPC] 
    public void RPCShowMapUsed()
    {
        UsePowerUp(PowerUp.PowerUpType.Map);        
    }

    /// <summary>
    /// Refuses when there is no stock or IsSpeedChangeAllowed fails. Offline it spends the charge
    /// and runs the timed change locally.
    /// </summary>
    public void ChangeSpeed(PowerUp.PowerUpType speedChange)
    {
        if (cycleParameters.PlayerData.PowerUpCount(speedChange) > 0)
        {
            if (!IsSpeedChangeAllowed(speedChange))
                return;

            if (NetworkManager.Instance.IsNetworkActive)
            {
                networkView.RPC("RPCChangeSpeedServer", RPCMode.Server, (int)speedChange);
            }
            else
            {
                RPCUseChangeSpeedPowerUp((int)speedChange);
                StartCoroutine(ChangeSpeedServer(speedChange));
            }
        }
    }

    [RPC]
    public void RPCUseChangeSpeedPowerUp(int speedChangePowerUpType)
    {
        PowerUp.PowerUpType speedChange = (PowerUp.PowerUpType)speedChangePowerUpType;
        UsePowerUp(speedChange);
    }

    [RPC]
    public void RPCChangeSpeedServer(int speedChangePowerUpType, NetworkMessageInfo info)
    {
    }

    /// <summary>
    /// With velocity 40, a speed-up gives 48 ≤ 80 and is allowed; at 75 it would give 83 and is
    /// refused. A slow-down at 16 is refused because 16 &lt; 15 + 2.
    /// </summary>
    private bool IsSpeedChangeAllowed(PowerUp.PowerUpType speedChange)
    {
        if (speedChange == PowerUp.PowerUpType.SlowDown && moveCycleDigitally.CurrentVelocity < (this.slowDownAmount + 2.0f))
        {
            return false;
        }

        if (speedChange == PowerUp.PowerUpType.SpeedUp && moveCycleDigitally.CurrentVelocity + this.speedUpAmount > this.maxSpeed)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Converts the type into a signed velocity change and a duration. Any other type leaves both
    /// at zero.
    /// </summary>
    public IEnumerator ChangeSpeedServer(PowerUp.PowerUpType speedChange)
    {
        float changeAmount = 0.0f;
        float timeActive = 0.0f;
        switch (speedChange)
        {
            case PowerUp.PowerUpType.SpeedUp:
                changeAmount = speedUpAmount;
                timeActive = speedUpTime;
                break;

            case PowerUp.PowerUpType.SlowDown:
                changeAmount = -slowDownAmount;
                timeActive = slowDownTime;
                break;
        }

        RPCChangeSpeedStart(changeAmount);

        // Waits in session time; the inner enumerator is stepped by hand so each of its yields is
        // passed on to Unity.
        IEnumerator sessionTimer = GameGroup.TimeManager.WaitForSecondsSessionTime(timeActive);
        while (sessionTimer.MoveNext())
        {
            yield return sessionTimer.Current;
        }

        // Subtracts the same signed amount that was added at the start.
        RPCChangeSpeedEnd(changeAmount);
    }

    [RPC]
    public void RPCChangeSpeedStart(float changeAmount)
    {
        // For SlowDown the amount is negative, so this lowers velocity.
        moveCycleDigitally.CurrentVelocity += changeAmount;

        pitches.Push(engineSound.pitch);
        // A slow-down of 15 lowers pitch by 0.15.
        engineSound.pitch += changeAmount * 0.01f;
        log.DebugFormat("{0} rides at {1}", gameObject.name, moveCycleDigitally.CurrentVelocity);
    }

    [RPC]
    public void RPCChangeSpeedEnd(float changeAmount)
    {
        moveCycleDigitally.CurrentVelocity -= changeAmount;

        // Restores the pitch pushed by the matching start call.
        engineSound.pitch = pitches.Pop();
        log.DebugFormat("{0} rides at {1} again", gameObject.name, moveCycleDigitally.CurrentVelocity);
    }

    /// <summary>
    /// Online, server motion is ignored for a second, the jump runs locally at once, and the server
    /// is told the same start position.
    /// </summary>
    public void Jump()
    {
        if (cycleParameters.PlayerData.PowerUpCount(PowerUp.PowerUpType.Jump) > 0)
        {
            if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive)
            {
                moveCycleDigitally.IgnoreServerMotion += 1;
                StartCoroutine(CountdownServerMotion());
                // A default NetworkMessageInfo marks a local call; only remote calls take the
                // latency branch in RPCJump.
                RPCJump(myTransform.position, 0.0f, false, new NetworkMessageInfo());
                networkView.RPC("RPCJumpServer", RPCMode.Server, myTransform.position, false);
            }
            else
            {
                RPCJump(myTransform.position, 0.0f, false, new NetworkMessageInfo());
            }
        }
    }

    /// <summary>
    /// IgnoreServerMotion is a counter, so overlapping jumps each hold it raised for their own
    /// second.
    /// </summary>
    IEnumerator CountdownServerMotion()
    {
        yield return new WaitForSeconds(1.0f);
        moveCycleDigitally.IgnoreServerMotion -= 1;
    }

    /// <summary>
    /// Same flow as Jump but with justFall set, so no power-up is needed or spent.
    /// </summary>
    private void StartFalling()
    {
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive)
        {
            moveCycleDigitally.IgnoreServerMotion += 1;
            StartCoroutine(CountdownServerMotion());
            RPCJump(myTransform.position, 0.0f, true, new NetworkMessageInfo());
            networkView.RPC("RPCJumpServer", RPCMode.Server, myTransform.position, true);
        }
        else
        {
            RPCJump(myTransform.position, 0.0f, true, new NetworkMessageInfo());
        }
    }

    [RPC]
    public void RPCJumpServer(Vector3 positionAtJump, bool justFall, NetworkMessageInfo info)
    {
    }

    /// <summary>
    /// A real jump needs and spends a Jump charge, and without one it returns early. A fall skips
    /// the check.
    /// </summary>
    [RPC]
    public void RPCJump(Vector3 positionAtJump, float serverTimeDelta, bool justFall, NetworkMessageInfo info)
    {
        if (cycleParameters.PlayerData.PowerUpCount(PowerUp.PowerUpType.Jump) > 0 && !justFall)
        {
            UsePowerUp(PowerUp.PowerUpType.Jump);
        }
        else if (!justFall)
        {
            return;
        }

        // Snaps to the position sent with the call, so all copies start the arc from the same
        // point.
        myTransform.position = positionAtJump;

        moveCycleDigitally.UpdateWallSize(true);

        moveCycleDigitally.RPCHandleTurn(referenceTransform.position, referenceTransform.rotation, false);

        // A fall gets a small upward velocity of 3 rather than the full impulse.
        moveCycleDigitally.CurrentVelocityUp = !justFall ? jumpImpulse : 3.0f;
        moveCycleDigitally.CurrentVelocity -= jumpSlowDown;

        isJumping = true;
        jumpTrail.emit = true;

        // For the local player, music drops to 0.3 and the engine to 0.01. The previous volumes
        // are saved for RPCJumpLanded to restore.
        if (GameManager.Instance != null && GameManager.Instance.PlayerSelfData.Equals(cycleParameters.PlayerData))
        {
            LevelData levelData = cycleParameters.PlayerData.GameGroup.CurrentLevel;
            LevelStatus level = LevelStatus.GetLevelByData(levelData);
            AudioSource musicSource = level.audio;
            // A level without its own audio falls back to the music manager's current track.
            if (musicSource == null)
            {
                musicSource = MusicManager.Instance.CurrentTrackAudioSource;
            }
            SoundManager.Instance.musicVolume = musicSource.volume;
            musicSource.volume = 0.3f;
            engineSoundVolume = engineSound.volume;
            engineSound.volume = 0.01f;
            SoundManager.Instance.PlayEffect(jumpSound);
        }
        else if (NetworkManager.Instance.IsNetworkActive)
        {
            // put me forward as much as I traveled... and half gravity effect
            double timeDelta = (Network.time - info.timestamp)* GameGroup.TimeManager.TimeScale + serverTimeDelta;
            // Remote copies are moved forward by the elapsed time, with half the gravity applied
            // before and half after the move. For example, with gravity 15, a delta of 0.1 and
            // upward speed 20, the speed becomes 19.25, the move is 1.925 up, and the final speed
            // is 18.5.
            moveCycleDigitally.CurrentVelocityUp -= gravity * (float)timeDelta * 0.5f;
            double movementUp = moveCycleDigitally.CurrentVelocityUp * timeDelta;
            double movement = moveCycleDigitally.CurrentVelocity * timeDelta;
            myTransform.Translate(0.0f, (float)movementUp, (float)movement);
            moveCycleDigitally.CurrentVelocityUp -= gravity * (float)timeDelta * 0.5f;
        }
    }

    /// <summary>
    /// Only runs outside a jump and outside plane transitions. It casts 0.3 downward from 0.1 above
    /// the origin, so a fall starts when nothing solid lies within 0.2 below the vehicle.
    /// </summary>
    public void CheckIsFalling()
    {
        if (!isJumping && !moveCycleDigitally.cycleCollisions.WasInPlaneTransition)
        {
            float minDist = 0.3f;
            if (!Physics.Raycast(transform.position + transform.up * 0.1f, -transform.up, minDist, ignoreRaycastMask))
            {
                log.WarnFormat("{0} starts to fall!", gameObject.name);
                StartFalling();
            }
        }
    }

    /// <summary>
    /// Called with the vertical velocity by reference. Ground is only searched while moving down,
    /// then gravity is applied.
    /// </summary>
    public void HandleJump(float myDeltaTime, ref float currentVelocityUp)
    {
        if (currentVelocityUp < 0)
        {
            // A fall faster than speedExplosionVelocity is a crash rather than a landing; the
            // early return skips gravity.
            if (currentVelocityUp < -speedExplosionVelocity)
            {
                CycleCollisions cycleCollisions = (CycleCollisions)GetComponent(typeof(CycleCollisions));
                // The crash is only applied offline or on a standalone server.
                if (NetworkManager.Instance == null || !NetworkManager.Instance.IsNetworkActive || NetworkManager.Instance.IsStandaloneServer)
                {
                    cycleCollisions.CycleCrashed(collider, null, true);
                }
                return;
            }
            else
            {
                RaycastHit raycastHit;
                // Probes twice this step's fall; at -20 with a 0.02 step, that is 0.8.
                float distance = 2.0f * myDeltaTime * Mathf.Abs(currentVelocityUp);

                // Draws a ray 40 times longer than the probe for debugging; it turns red when it
                // hits.
                if (log.IsDebugEnabled)
                {
                    Color color = new Color(1.0f, 1.0f, 1.0f);
                    if (Physics.Raycast(transform.position, -transform.up, out raycastHit, 40 * distance, ignoreRaycastMask))
                    {
                        color = new Color(1.0f, 0.0f, 0.0f);
                    }
                    Debug.DrawRay(transform.position, -transform.up * 40 * distance, color);
                }

                if (Physics.Raycast(transform.position, -transform.up, out raycastHit, distance, ignoreRaycastMask))
                {
                    // A landing also needs ground 3 units ahead, so the vehicle does not touch
                    // down on a ledge it is about to leave.
                    if (raycastHit.distance < distance &&
                        Physics.Raycast(transform.position + 3.0f * transform.forward, -transform.up, distance, ignoreRaycastMask))
                    {
                        // hit ground
                        log.DebugFormat("Hit {0}, which has layer mask {1} (Default is: {2}, this is: {3})", raycastHit.collider.gameObject.name, raycastHit.collider.gameObject.layer, LayerMask.NameToLayer("Default"), LayerMask.LayerToName(raycastHit.collider.gameObject.layer));
                        RPCJumpLanded(myTransform.position, raycastHit.distance);
                        // Offline, the turn is re-applied here after landing.
                        if (NetworkManager.Instance != null && !NetworkManager.Instance.IsNetworkActive)
                        {
                            moveCycleDigitally.RPCHandleTurn(referenceTransform.position, referenceTransform.rotation, true);
                        }
                    }
                    else if (!CheckSolidGround(collider))
                    {
                        // maybe just over the edge and not yet falling... check me again...
                        log.DebugFormat("{0} is not solid ground... {1}, ignoreRaycastMask = {2}; {3}", collider.gameObject.name, LayerMask.LayerToName(collider.gameObject.layer), ignoreRaycastMask, ignoreRaycastMask & 1 << collider.gameObject.layer);
                    }
                    else
                    {
                        // Hit counted neither as ground nor as non-solid; the vehicle keeps
                        // falling.
                        log.DebugFormat("Hit - but not registering: {0}, which has layer mask {1} (Default is: {2}, this is: {3})", raycastHit.collider.gameObject.name, raycastHit.collider.gameObject.layer, LayerMask.NameToLayer("Default"), LayerMask.LayerToName(raycastHit.collider.gameObject.layer));
                    }
                }
            }
        }

        // Zero means not airborne, so no gravity is applied.
        if (currentVelocityUp != 0)
        {
            currentVelocityUp = currentVelocityUp - gravity * myDeltaTime;
            if (currentVelocityUp == 0)
            {
                // A step that lands exactly on zero is nudged below it, so the jump keeps falling
                // instead of reading as grounded.
                currentVelocityUp = -0.00001f;
            }
        }
    }

    /// <summary>
    /// True only when the collider carries none of the power-up, wall, vehicle or plane-transition
    /// components.
    /// </summary>
    private bool CheckSolidGround(Collider collider)
    {
        return collider.GetComponent(typeof(PowerUp)) == null &&
                collider.GetComponent(typeof(PowerUpCollision)) == null &&
                collider.GetComponent(typeof(WallTimer)) == null &&
                collider.GetComponent(typeof(MoveCycleDigitally)) == null &&
                collider.GetComponent(typeof(PlaneTransition)) == null;
    }

    /// <summary>
    /// Moves to the reported position and down by the hit distance so the vehicle rests on the
    /// ground. Forward speed resets to the standard speed and vertical speed to zero.
    /// </summary>
    [RPC]
    public void RPCJumpLanded(Vector3 lastPosition, float distance)
    {
        myTransform.position = lastPosition;

        moveCycleDigitally.CurrentVelocity = standardGameVelocity;
        moveCycleDigitally.CurrentVelocityUp = 0.0f;
        myTransform.Translate(0.0f, -distance, 0.0f);

        // Restores the music and engine volumes saved in RPCJump, and ends the jump camera for the
        // local player.
        if (GameManager.Instance != null && GameManager.Instance.PlayerSelfData.Equals(cycleParameters.PlayerData))
        {
            SmoothJumpCam smoothJumpCam = (SmoothJumpCam)CameraManager.Instance.CameraJump.GetComponent(typeof(SmoothJumpCam));
            smoothJumpCam.Done();
            LevelData levelData = cycleParameters.PlayerData.GameGroup.CurrentLevel;
            LevelStatus level = LevelStatus.GetLevelByData(levelData);
            AudioSource musicSource = level.audio;
            if (musicSource == null)
            {
                musicSource = MusicManager.Instance.CurrentTrackAudioSource;
            }
            musicSource.volume = SoundManager.Instance.musicVolume;
            engineSound.volume = engineSoundVolume;
        }

        isJumping = false;
        log.DebugFormat("{0} has landed", gameObject.name);
        jumpTrail.emit = false;
    }


    /// <summary>
    /// The smoke runs locally in every case; online, the server is also notified.
    /// </summary>
    public void StartSmoke()
    {
        if (cycleParameters.PlayerData.PowerUpCount(PowerUp.PowerUpType.Smoke) > 0)
        {
            StartCoroutine(Smoker());

            if (NetworkManager.Instance.IsNetworkActive)
            {
                networkView.RPC("RPCSmokerServer", RPCMode.Server);
            }
        }
    }

    [RPC]
    public void RPCSmokerServer(NetworkMessageInfo info)
    {
    }

    /// <summary>
    /// Spends the charge, emits smoke for smokeDuration session seconds, and clears the HUD smoke
    /// flag 5 seconds later.
    /// </summary>
    [RPC]
    public IEnumerator Smoker()
    {
        if (cycleParameters.PlayerData.PowerUpCount(PowerUp.PowerUpType.Smoke) > 0)
        {
            UsePowerUp(PowerUp.PowerUpType.Smoke);

            smokeGenerator.emit = true;
            SoundManager.Instance.PlayEffect(smokeSound);

            // Shaky
            if (!NetworkManager.Instance.IsStandaloneServer)
            {
                // Not set on a standalone server.
                GUIPerformance.Instance.HasSmokeActivated = true;
            }

            IEnumerator sessionTimer = GameGroup.TimeManager.WaitForSecondsSessionTime(smokeDuration);
            while (sessionTimer.MoveNext())
            {
                yield return sessionTimer.Current;
            }

            smokeGenerator.emit = false;
            SoundManager.Instance.Stop(smokeSound);
            log.DebugFormat("{0} stops smoking", gameObject.name);
            // WaitForSeconds uses scaled time, unlike the session timer above.
            yield return new WaitForSeconds(5.0f);

            // Unshaky
            if (!NetworkManager.Instance.IsStandaloneServer)
            {
                GUIPerformance.Instance.HasSmokeActivated = false;
            }
        }
        // Reached on both paths, so the coroutine always yields at least once.
        yield return new WaitForEndOfFrame();
    }



    /// <summary>
    /// Spawns at the front reference point of the CycleAI component, which must be present. A view
    /// ID is allocated only when networked.
    /// </summary>
    public void ShootWall()
    {
        if (cycleParameters.PlayerData.PowerUpCount(PowerUp.PowerUpType.ShootWall) > 0)
        {
            CycleAI ai = (CycleAI)transform.GetComponent(typeof(CycleAI));
            NetworkViewID tempViewId = new NetworkViewID();
            if (NetworkManager.Instance.IsNetworkActive)
            {
                tempViewId = Network.AllocateViewID();
            }
            // Applied locally first; the server then receives the same position, rotation and view
            // ID.
            RPCShootWall(ai.refPointFront2Medium.position, transform.rotation, tempViewId, 0.0f, new NetworkMessageInfo());
            if (NetworkManager.Instance.IsNetworkActive)
            {
                networkView.RPC("RPCShootWallServer", RPCMode.Server, ai.refPointFront2Medium.position, transform.rotation, tempViewId);
            }
        }
    }

    [RPC]
    public void RPCShootWallServer(Vector3 pos, Quaternion rot, NetworkViewID viewID, NetworkMessageInfo info)
    {
    }

    [RPC]
    public void RPCShootWall(Vector3 pos, Quaternion rot, NetworkViewID viewID, float serverTimeDelta, NetworkMessageInfo info)
    {
        if (cycleParameters.PlayerData.PowerUpCount(PowerUp.PowerUpType.ShootWall) > 0)
        {
            UsePowerUp(PowerUp.PowerUpType.ShootWall);

            double timeDelta;
            // Local calls pass a default info with zero timestamp, so only serverTimeDelta is
            // used. Remote calls add the scaled network latency.
            if (info.timestamp > 0.0)
            {
                timeDelta = (Network.time - info.timestamp) * GameGroup.TimeManager.TimeScale + serverTimeDelta;
            }
            else
            {
                timeDelta = serverTimeDelta;
            }

            log.DebugFormat("RPCShootWall(pos={0}, rot={1}, ..., serverTimeDelta={2}, timeDelta={3})", pos, rot, serverTimeDelta, timeDelta);

            Transform newObj = (Transform)Instantiate(projectile, pos, rot);
            // Put to sleep so the projectile keeps still until ShootProjectile moves it.
            newObj.rigidbody.Sleep();
            Projectile proj = (Projectile)newObj.GetComponent(typeof(Projectile));

            PlayerData playerData = cycleParameters.PlayerData;
            // The projectile flies at the shooter's current forward speed, advanced by the
            // computed time delta.
            float projectileSpeed = moveCycleDigitally.CurrentVelocity;
            proj.ShootProjectile(playerData, projectileSpeed, (float)timeDelta);
        }
    }
}
