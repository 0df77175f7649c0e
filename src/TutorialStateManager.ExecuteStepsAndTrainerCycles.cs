/*
 * Runs scripted tutorial sequences as Unity coroutines: a demonstration in which four AI cycles
 * spawn around the player and drive a fixed turn pattern, a step runner that shows messages, waits
 * and reacts to skip and back keys, a timed spawn of power-ups, and a bullet-time turn that eases
 * time scale and music pitch down and back. The coroutines share flags with the rest of the class:
 * hasCheated and crashRegistered cut the cycle demo short, waitForAction is set both by the demo
 * and by the step runner, and lastKeyCode is reset per step and read after each wait.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class TutorialStateManager : AnimEffectBox
{
    /// <summary>
    /// Places four cycles at offsets from powerUpBulletTimeCycle, measured along the player's own
    /// right, up and forward axes, then steers them by travelled distance. It ends by crashing
    /// every cycle still present, setting liftStructureDown and calling ResetCyclesSpawned.
    /// </summary>
    IEnumerator InitCycles ()
    {
        cyclesSpawned = true;

        // Both abort flags are reset before any loop below tests them.
        InitCrashRegistered();
        hasCheated = false;

        CycleParameters playerCycle = GameManager.Instance.PlayerSelfData.CycleParameters;
        playerCycle.MoveCycleDigitally.RemoveWalls( false, true, false );


        CycleParameters[] cycleParameters = new CycleParameters[ 4 ];
        Vector3[] cyclePositions = new Vector3[ cycleParameters.Length ];
        // Testing hasCheated here stops spawning once it is set, leaving the remaining array
        // entries null.
        for ( int ii = 0; ii < cycleParameters.Length && !hasCheated; ++ii )
        {
            cyclePositions[ ii ] = playerCycle.transform.position
                + playerCycle.transform.right * powerUpBulletTimeCycle[ ii ].x
                + playerCycle.transform.up * powerUpBulletTimeCycle[ ii ].y
                + playerCycle.transform.forward * powerUpBulletTimeCycle[ ii ].z;
            // Indices 0 and 1 get colour (0,0,1,1), so they are blue; indices 2 and 3 get
            // (1,0,0,1), so they are red.
            cycleParameters[ ii ] = SpawnCycle( "", new Color( ii <= 1 ? 0.0f : 1.0f, 0.0f, ii <= 1 ? 1.0f : 0.0f, 1.0f ),
                                               cyclePositions[ ii ], playerCycle.transform.rotation );
        }
        if ( !hasCheated )
        {
            // Cycles 0 and 2 turn right while 1 and 3 turn left, so the pairs split apart.
            cycleParameters[ 0 ].MoveCycleDigitally.QueueTurn( MoveCycleDigitally.Direction.Right );
            cycleParameters[ 2 ].MoveCycleDigitally.QueueTurn( MoveCycleDigitally.Direction.Right );
            cycleParameters[ 1 ].MoveCycleDigitally.QueueTurn( MoveCycleDigitally.Direction.Left );
            cycleParameters[ 3 ].MoveCycleDigitally.QueueTurn( MoveCycleDigitally.Direction.Left );
        }

        // Cycle 0 alone sets the timing. Subtracting half a frame's travel makes the turn fire on
        // the frame nearest 195 units; at velocity 100 and deltaTime 0.02 the threshold is 194.
        while ( !hasCheated && Vector3.Distance( cyclePositions[ 0 ], cycleParameters[ 0 ].transform.position ) < 195.0f - cycleParameters[ 0 ].MoveCycleDigitally.CurrentVelocity * Time.deltaTime * 0.5f )
            yield return new WaitForEndOfFrame();

        if ( !hasCheated )
        {
            // The opposite turns restore each cycle's original heading, now offset sideways.
            cycleParameters[ 0 ].MoveCycleDigitally.QueueTurn( MoveCycleDigitally.Direction.Left );
            cycleParameters[ 2 ].MoveCycleDigitally.QueueTurn( MoveCycleDigitally.Direction.Left );
            cycleParameters[ 1 ].MoveCycleDigitally.QueueTurn( MoveCycleDigitally.Direction.Right );
            cycleParameters[ 3 ].MoveCycleDigitally.QueueTurn( MoveCycleDigitally.Direction.Right );
        }

        // pos is a fixed snapshot. The loop polls every 0.1 s while the player keeps getting
        // closer to it and stops once the distance stops shrinking, which is when the back wall
        // spawns. The starting value of 1000 lets the first pass through whenever the player is
        // nearer than that.
        Vector3 pos = cycleParameters[ 0 ].transform.position;
        float wallDistance = 1000f;
        float tmpWallDistance = Vector3.Distance( pos, playerCycle.transform.position );
        while ( wallDistance > tmpWallDistance && !hasCheated && !crashRegistered )
        {
            wallDistance = tmpWallDistance;
            yield return new WaitForSeconds( 0.1f );
            tmpWallDistance = Vector3.Distance( pos, playerCycle.transform.position );
        }
        if ( !hasCheated && !crashRegistered )
            SpawnBackWall( playerCycle );

        // The first loop waits for the flag to be cleared; the second waits until it is set again,
        // for example by the step runner after showing a message.
        waitForAction = true;
        while ( waitForAction && !hasCheated && !crashRegistered )
            yield return new WaitForEndOfFrame();

        while ( !waitForAction && !hasCheated && !crashRegistered )
            yield return new WaitForEndOfFrame();


        // The four arrays are parallel and in cycle order. Entry k of a distances array is the leg
        // length before the turn in entry k of the matching directions array. directionIndex holds
        // each cycle's next turn.
        int[] directionIndex = new int[ 4 ];
        float[][] distances = new float[][] { distancesLeftA, distancesRightA, distancesLeftB, distancesRightB };
        MoveCycleDigitally.Direction[][] actions = new MoveCycleDigitally.Direction[][] { directionsLeftA, directionsRightA, directionsLeftB, directionsRightB };
        // Each cycle's current position becomes the start of its first scripted leg.
        for ( int ii = 0; ii < cycleParameters.Length && !hasCheated && !crashRegistered; ++ii )
        {
            if ( cycleParameters[ ii ] != null )
                cyclePositions[ ii ] = cycleParameters[ ii ].transform.position;
        }

        bool turnsLeft = true;
        while ( turnsLeft && !hasCheated && !crashRegistered )
        {
            try
            {
                for ( int ii = 0; ii < directionIndex.Length; ++ii )
                {
                    // A cycle turns once it has gone past the current leg length, less half a
                    // frame's travel, or as soon as its AI reports a wall ahead. The position is
                    // then re-based, so every distance is measured from the previous turn.
                    if ( cycleParameters[ ii ] != null && directionIndex[ ii ] < distances[ ii ].Length && 
                        ( Vector3.Distance( cyclePositions[ ii ], cycleParameters[ ii ].transform.position ) > distances[ ii ][ directionIndex[ ii ] ] - cycleParameters[ ii ].MoveCycleDigitally.CurrentVelocity * Time.deltaTime * 0.5f
                        || cycleParameters[ ii ].MoveCycleDigitally.CycleAI.IsWallAhead ) )
                    {
                        cycleParameters[ ii ].MoveCycleDigitally.QueueTurn( actions[ ii ][ directionIndex[ ii ] ] );
                        cyclePositions[ ii ] = cycleParameters[ ii ].transform.position;
                        directionIndex[ ii ]++;
                        // Cycle 1 gains a speed-up power-up right after its second scripted turn.
                        if ( ii == 1 && directionIndex[ ii ] == 2 )
                        {
                            cycleParameters[ ii ].PlayerData.AddPowerUp( PowerUp.PowerUpType.SpeedUp );
                            cycleParameters[ ii ].MoveCycleDigitally.PowerUpHandler.ChangeSpeed( PowerUp.PowerUpType.SpeedUp );
                        }
                    }
                }
            }
            catch ( Exception e )
            {
                log.Error( "Caught Exception", e );
            }
            yield return new WaitForEndOfFrame();

            // The loop continues while any cycle still exists and has turns left, and ends when
            // every cycle has finished its list or is gone.
            turnsLeft = false;
            for ( int ii = 0; ii < directionIndex.Length; ++ii )
                turnsLeft |= directionIndex[ ii ] < distances[ ii ].Length && cycleParameters[ ii ] != null;
        }

        // The 5-second pause is skipped when a cheat or crash ended the demo early.
        if ( !hasCheated && !crashRegistered )
            yield return new WaitForSeconds( 5 );

        for ( int ii = 0; ii < cycleParameters.Length; ++ii )
        {
            if ( cycleParameters[ ii ] != null )
                cycleParameters[ ii ].MoveCycleDigitally.CycleCollisions.CycleCrashed( cycleParameters[ ii ].collider, null );
        }
        liftStructureDown = true;
        ResetCyclesSpawned();

        yield break;
    }


    /// <summary>
    /// start only shifts the index reported in currentSubStep. continueKeys is passed through to
    /// GetWaitTime.
    /// </summary>
    IEnumerator ExecuteSteps ( System.Collections.Generic.List<TutorialStep> steps, int start, bool continueKeys )
    {
        for ( int ii = 0; ii < steps.Count; ++ii )
        {
            if ( steps[ ii ].Skipped )
                continue;
            // The reset coroutine finishes before the step's init or message runs.
            if ( steps[ ii ].DoReset && steps[ ii ].ResetRoutine != null )
                yield return StartCoroutine( steps[ ii ].ResetRoutine() );

            currentSubStep = ii + start;
            if ( steps[ ii ].InitMethod != null && continueStep && doContinue )
                steps[ ii ].InitMethod();

            // repeatCount counts passes through the step's loop and goes to CheckContinue, which
            // decides whether the step runs again.
            int repeatCount = 0;
            // Clearing the key stops a press from the previous step from skipping or going back
            // here.
            lastKeyCode = null;
            // The voice plays once per step, before the repeat loop, and only if the step would
            // run at all.
            if ( CheckContinue( steps[ ii ], repeatCount ) && steps[ ii ].AudioSource != null )
                SoundManager.Instance.PlayVoice( steps[ ii ].AudioSource );

            while ( continueStep && doContinue && CheckContinue( steps[ ii ], repeatCount ) )
            {
                if ( steps[ ii ].Message != null && continueStep && doContinue )
                {
                    ShowMessage( steps[ ii ].Message );
                    EffectMonitor.CallMonitored( delegate() { GUISystemMessages.Instance.ShowHUDIconFlash( new[] { HUDIcon.ExtraInfo } ); } );
                }

                if ( steps[ ii ].Message != null )
                {
                    float waitTime = GetWaitTime( steps[ ii ], continueKeys );
                    IEnumerator realtimeWait = TimeManager.WaitForSecondsRealtime( waitTime );
                    // Realtime wait, so slow motion never stretches a step; Return or Backspace
                    // ends the wait early, as does the step ceasing to continue. A cheat ends the
                    // whole list.
                    while ( realtimeWait.MoveNext() && lastKeyCode != KeyCode.Return && lastKeyCode != KeyCode.Backspace && CheckContinue( steps[ ii ], repeatCount ) )
                    {
                        // On a cheat, waiting and the cycles are shut down, the right-turn
                        // coroutine is stopped and the whole step list ends.
                        if ( !HasNotCheated() )
                        {
                            StopWaitingForAction();
                            KillThem();
                            StopCoroutine( rightTurnRoutine );
                            InstantKarma();
                            yield break;
                        }
                        yield return realtimeWait.Current;
                    }
                    // Once shown, the step waits for an action until a later step or the player
                    // clears this; a step without text leaves a clear made by its init standing.
                    waitForAction = true;
                }
                // Any non-null key is checked against the next two steps' KeyCode only;
                // alternative keys are not compared here.
                if ( allowSkipping && lastKeyCode != null )
                {
                    // A pressed key matching the next step skips one step, one matching the step
                    // after skips two; only one skip is allowed until allowSkipping is set again.
                    if ( ( steps.Count > ii + 1 && lastKeyCode == steps[ ii + 1 ].KeyCode ) || ( steps.Count > ii + 2 && lastKeyCode == steps[ ii + 2 ].KeyCode ) )
                    {
                        if ( lastKeyCode == steps[ ii + 1 ].KeyCode )
                            ii++;
                        else if ( steps.Count > ii + 2 && lastKeyCode == steps[ ii + 2 ].KeyCode )
                            ii += 2;
                        allowSkipping = false;
                    }
                }
                // Return has cut the wait short; dropped, so a step that still waits shows its
                // text again and waits anew.
                if ( ( steps[ ii ].KeyCode != KeyCode.Return && steps[ ii ].AlternativeKeyCode != KeyCode.Return ) && lastKeyCode == KeyCode.Return )
                    lastKeyCode = null;

                // Backspace moves back one step: ii drops by two and the loop's ++ii adds one
                // back. From step 0, ii becomes -2, is clamped to -1 and step 0 repeats.
                if ( lastKeyCode == KeyCode.Backspace )
                {
                    ii -= 2;
                    if ( ii < -1 )
                        ii = -1;
                    break;
                }

                // A step whose CheckContinue still passes shows its message and waits again on the
                // next pass.
                repeatCount++;
            }
            // Reached after every step that was not skipped, including after the break taken by
            // Backspace.
            EffectMonitor.CallMonitored( delegate() { GUISystemMessages.Instance.HideHUDIconFlash( HUDIcon.ExtraInfo ); } );
        }
        yield break;
    }

    /// <summary>
    /// Runs the list from index 0 with continueKeys true.
    /// </summary>
    IEnumerator ExecuteSteps ( System.Collections.Generic.List<TutorialStep> steps )
    {
        return ExecuteSteps( steps, 0, true );
    }


    /// <summary>
    /// The loop index is cast to PowerUpType, so position i gets the type whose numeric value is i.
    /// Waits use scaled time: 0.1 s before the first spawn and 0.5 s between spawns.
    /// </summary>
    IEnumerator SpawnPowerUpOfEachType ()
    {
        yield return new WaitForSeconds( 0.1f );

        CycleParameters playerCycle = GameManager.Instance.PlayerSelfData.CycleParameters;
        for ( int ii = 0; ii < powerUpPositions.Length; ++ii )
        {
            Vector3 pos = playerCycle.transform.position + playerCycle.transform.forward * powerUpPositions[ ii ].z
                + playerCycle.transform.up * powerUpPositions[ ii ].y + playerCycle.transform.right * powerUpPositions[ ii ].x;
            SpawnPowerUp( (PowerUp.PowerUpType)ii, pos, fallingPowerups );

            yield return new WaitForSeconds( 0.5f );
        }
        yield break;
    }


    IEnumerator ExecuterCrazyTutorialTurn ()
    {
        // Ramps are measured with realtimeSinceStartup, so they last their stated real length
        // whatever the time scale.
        TimeManager timeManager = GameManager.Instance.CurrentGameGroup.TimeManager;
        timeManager.IsBulletTime = true;

        float progress = 0.0f;
        float startTime = Time.realtimeSinceStartup;

        CameraManager.Instance.CameraMainFollowSide.StartCrazyTutorialTurn();

        while ( Time.realtimeSinceStartup - startTime < 0.2f )
        {
            progress = ( Time.realtimeSinceStartup - startTime ) / 0.2f;
            // Hermite easing runs from normal speed to BulletTimeScale over 0.2 real seconds.
            timeManager.TimeScale = Mathfx.Hermite( 1.0f, timeManager.BulletTimeScale, progress );
            // Pitch falls half as far as the time scale; a scale of 0.2 gives pitch 1 - 0.8/2 =
            // 0.6.
            MusicManager.Instance.CurrentTrackAudioSource.pitch = 1.0f - ( 1.0f - timeManager.TimeScale ) / 2.0f;
            yield return new WaitForEndOfFrame();
        }

        // The loop exits before progress reaches 1, so the end values are set exactly here.
        timeManager.TimeScale = timeManager.BulletTimeScale;
        MusicManager.Instance.CurrentTrackAudioSource.pitch = 1.0f - ( 1.0f - timeManager.TimeScale ) / 2.0f;

        // Bullet time holds for 13 real seconds before the camera and time scale return.
        yield return TimeManager.WaitForSecondsRealtime( 13.0f );

        startTime = Time.realtimeSinceStartup;

        CameraManager.Instance.CameraMainFollowSide.EndCrazyTutorialTurn();


        while ( Time.realtimeSinceStartup - startTime < 2.0f )
        {
            progress = ( Time.realtimeSinceStartup - startTime ) / 2.0f;
            // The return to normal speed eases over 2 real seconds, ten times longer than the
            // slow-down.
            timeManager.TimeScale = Mathfx.Hermite( timeManager.BulletTimeScale, 1.0f, progress );
            MusicManager.Instance.CurrentTrackAudioSource.pitch = 1.0f - ( 1.0f - timeManager.TimeScale ) / 2.0f;
            yield return new WaitForEndOfFrame();
        }

        // Pitch and scale are reset exactly, since the last frame of the loop stops short of 1.
        MusicManager.Instance.CurrentTrackAudioSource.pitch = 1.0f;
        timeManager.TimeScale = 1.0f;
        timeManager.IsBulletTime = false;

        yield break;
    }
}
