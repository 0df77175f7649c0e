/*
 * Drives the slow-down and speed-up tutorial lessons as Unity coroutines. InitSlowDownSteps and
 * InitSpeedUpSteps each build a main list of TutorialStep entries and a two-step branch list. They
 * hand both lists, with HasNotCrashedYet, to ExecuteStepsWithBranch and pass on every value it
 * yields. The other coroutines script single scenes: spawning a computer cycle near the player,
 * steering it with timed turns, showing messages, or fading music and camera. Most waits and
 * actions in the two spawn scenes check HasNotCrashedYet, so a player crash cuts the scene short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial state manager. 
/// </summary>
public partial class TutorialStateManager : AnimEffectBox
{
    /// <summary>
    /// Inits the slow down tutorial step.
    /// </summary>
    /// <param name="stream">Stream.</param>
    /// <param name="actionList">Action list.</param>
	public IEnumerator InitSpawnPowerUpsSlowDown(int stream, List<TutorialStep> actionList) {

        CycleParameters myCycleParams = GameManager.Instance.PlayerSelfData.CycleParameters;
        yield return new WaitForSeconds( MusicManager.Instance.TimeToNextCycle );
        myCycleParams.MoveCycleDigitally.RemoveWalls(false, true, false);

        // The spawn point is powerUpDropWallCycle[0] read in the player's local frame: x along its
        // right, y along its up, z along its forward. For example, (2, 0, 10) places the new cycle
        // 2 units right and 10 ahead, facing the same way as the player.
        Vector3 cyclePosition = myCycleParams.transform.position + myCycleParams.transform.right * powerUpDropWallCycle[0].x
            + myCycleParams.transform.up * powerUpDropWallCycle[0].y + myCycleParams.transform.forward * powerUpDropWallCycle[0].z;
        CycleParameters cycleParams = SpawnCycle("", new Color(0f, 1f, 1f, 1f), cyclePosition, 
                myCycleParams.transform.rotation);

        // Every entry but the last two is a delay before a right turn. With five entries, indices
        // 0 to 2 give three right turns, 3 comes before the left turn and 4 before the crash. The
        // loop ends early once the player crashes.
        for (int i = 0; i < powerUpDrowWallTurnTimesLeft.Length - 2 && HasNotCrashedYet(); i++) {
            if (HasNotCrashedYet() && cycleParams != null) {
                yield return new WaitForSeconds(powerUpDrowWallTurnTimesLeft[i]);
            }
            if (HasNotCrashedYet() && cycleParams != null) {
                cycleParams.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }
        }
        yield return new WaitForSeconds(powerUpDrowWallTurnTimesLeft[powerUpDrowWallTurnTimesLeft.Length - 2]);
        if (cycleParams != null && HasNotCrashedYet()) {
            cycleParams.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
        }
        if (cycleParams != null && HasNotCrashedYet()) {
            yield return new WaitForSeconds(powerUpDrowWallTurnTimesLeft[powerUpDrowWallTurnTimesLeft.Length - 1]);
        }
        // The spawned cycle is crashed whenever it exists, whether or not the player crashed.
        // ResetCyclesSpawned follows in both cases.
        if (cycleParams != null) {
            cycleParams.moveCycleDigitally.CycleCollisions.CycleCrashed(cycleParams.collider, null);
        }
        ResetCyclesSpawned();
        if (HasNotCrashedYet()) {
            yield return new WaitForSeconds(4f);
        }

        // Set regardless of the crash state, unlike the messages that follow.
        liftStructureDown = true;
        if (HasNotCrashedYet()) {
            InitSpawnPowerUpRemoveOwnWall();
            ShowMessage("Here comes the remedy!");
            // The realtime wait is stepped by hand instead of yielded whole, so a crash ends it at
            // the next step rather than after the full 3 seconds.
            IEnumerator realtimeWait = GameManager.Instance.CurrentGameGroup.TimeManager.WaitForSecondsRealtime(3f);
            while (realtimeWait.MoveNext() && HasNotCrashedYet()) {
                yield return realtimeWait.Current;
            }
            // The wording depends on whether the map camera's GameObject is active at this moment.
            if (CameraManager.Instance.CameraMap.gameObject.active) {
                ShowMessage("As you have a Map, you can see");
            }
            else {
                ShowMessage("If you had a Map, you could immediately see");
            }
        }
        // Polls every 0.1 seconds until the player holds at least one DropWall power-up or
        // crashes. With no pickup and no crash, it keeps polling.
        while (GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.DropWall) < 1 && HasNotCrashedYet()) {
            yield return new WaitForSeconds(0.1f);
        }
        if (HasNotCrashedYet()) {
            ShowMessage("And when you feel really desperate: Press R to remove your own trace-wall (Trace OFF)...");
        }
    }

    public IEnumerator InitSpawnPowerUpsSpeedUp(int stream) {

        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);
        CycleParameters myCycleParams = GameManager.Instance.PlayerSelfData.CycleParameters;
        // Entry 0 of powerUpDrowWallTurnTimesRight is the delay before the spawn, which is why the
        // turn loop below starts at index 1.
        yield return new WaitForSeconds(powerUpDrowWallTurnTimesRight[0]);

        Vector3 cyclePosition = myCycleParams.transform.position + myCycleParams.transform.right * powerUpDropWallCycle[1].x 
            + myCycleParams.transform.up * powerUpDropWallCycle[1].y + myCycleParams.transform.forward * powerUpDropWallCycle[1].z;
        // Uses the second offset, powerUpDropWallCycle[1], in the player's local frame, and a
        // yellow color.
        CycleParameters cycleParams = SpawnCycle("", new Color(1f, 1f, 0f, 1f), cyclePosition, myCycleParams.transform.rotation);

        // With five entries, indices 1 and 2 give two right turns, 3 comes before the jump and 4
        // before the crash.
        for (int i = 1; i < powerUpDrowWallTurnTimesRight.Length - 2 && HasNotCrashedYet(); i++) {
            if (cycleParams != null && HasNotCrashedYet()) {
                yield return new WaitForSeconds(powerUpDrowWallTurnTimesRight[i]);
            }
            if (cycleParams != null && HasNotCrashedYet()) {
                cycleParams.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }
        }
        if (cycleParams != null && HasNotCrashedYet()) {
            yield return new WaitForSeconds(powerUpDrowWallTurnTimesRight[powerUpDrowWallTurnTimesRight.Length - 2]);
        }
        if (cycleParams != null && HasNotCrashedYet()) {
            // The Jump power-up is added to the spawned cycle's player data before Jump is
            // triggered on its power-up handler.
            cycleParams.PlayerData.AddPowerUp(PowerUp.PowerUpType.Jump);
            cycleParams.MoveCycleDigitally.PowerUpHandler.Jump();
        }
        if (cycleParams != null && HasNotCrashedYet()) {
            yield return new WaitForSeconds(powerUpDrowWallTurnTimesRight[powerUpDrowWallTurnTimesRight.Length - 1]);
        }
        // As in the slow-down scene, the spawned cycle is crashed whenever it exists, even if the
        // player crashed first.
        if (cycleParams != null) {
            cycleParams.moveCycleDigitally.CycleCollisions.CycleCrashed(cycleParams.collider, null);
        }
        ResetCyclesSpawned();
    }

    /// <summary>
    /// Runs the slow down tutorial steps.
    /// </summary>
    public IEnumerator InitSlowDownSteps() {
        List<TutorialStep> stepList = new List<TutorialStep>();
        stepList.Add(new TutorialStep(waitTimeLong, InitSpawnPowerUpsSlowDown, null, false, "Why would anyone want to slow down in this game?"));
        stepList.Add(new TutorialStep(waitTimeUsual, "Let me give you an advice, {0} - use the camera wisely for this!", PlayerName));
        stepList.Add(new TutorialStep(waitTimeUsual, SpawnSlowDownMaze, null, false, "Because now I will show you! ;-)"));
        stepList.Add(new TutorialStep(waitTimeLong, KeyCode.S, KeyCode.DownArrow, "Slow down is activated by cursor DOWN or S - do this twice a little before that little maze!"));
        stepList.Add(new TutorialStep(waitTimeLong, KeyCode.S, KeyCode.DownArrow, "And again!"));
        stepList.Add(new TutorialStep(waitTimeLong, "Good! Now concentrate!"));
        stepList.Add(new TutorialStep(waitTimeUsual));
        stepList.Add(new TutorialStep(waitTimeUsual, "Very well done, {0}!", PlayerName));
        // The three extra remarks are added only when MaxAllowedProStep is below the next step.
        // Otherwise a single empty step with the same WaitForMusic wait takes their place.
        if (MaxAllowedProStep < CurrentStep + 1) {
            stepList.Add(new TutorialStep(waitTimeUsual, "Sometimes, being slow is the best thing you could do ..."));
            stepList.Add(new TutorialStep(waitTimeUsual, "There was a time when you could even go backwards with this ..."));
            stepList.Add(new TutorialStep(WaitForMusic, "... but that bug has been fixed :-)"));
        }
        else {
            stepList.Add(new TutorialStep(WaitForMusic, ""));
        }
        stepList.Add(new TutorialStep(waitTimeUsual, InitTransitionSound, null, false, "So, {0} - now you might want to try rushing things!", PlayerName));
        // Counted after the conditional steps, so it is 12 when the three remarks are added and 10
        // when the single empty step is.
        currentSubStepCount = stepList.Count;

        // Second list handed to ExecuteStepsWithBranch together with HasNotCrashedYet; its last
        // step runs RepeatCurrentStep.
        List<TutorialStep> branch = new List<TutorialStep>();
        branch.Add(new TutorialStep(waitTimeUsual, InitLiftStructureDown, null, false, "Sorry - you should repeat this ..."));
        branch.Add(new TutorialStep(waitTimeQuick, RepeatCurrentStep, null, false, "Practice using the SlowDown-power-up to make it!"));

        // Called before the step list starts, ahead of the first HasNotCrashedYet check made
        // during the steps.
        InitCrashRegistered();
        IEnumerator steps = ExecuteStepsWithBranch(stepList, 0, HasNotCrashedYet, branch, true);
        // Steps the inner enumerator by hand and re-yields each value, so its waits run inside
        // this coroutine rather than as a separate one.
        while (steps.MoveNext()) {
            yield return steps.Current;
        }
    }

    /// <summary>
    /// Runs the speed up tutorial steps.
    /// </summary>
    public IEnumerator InitSpeedUpSteps() {
        List<TutorialStep> stepList = new List<TutorialStep>();
        stepList.Add(new TutorialStep(WaitForMusic, InitSpawnCyclesSpeedUp, null, false, "{0}! This looks like trouble ...", PlayerName));
        stepList.Add(new TutorialStep(waitTimeLong, InitSpawnPowerUpSpeedUp, CheckPowerUpSpeedUpNotCollected, false, "But here comes the solution!"));
        stepList.Add(new TutorialStep(waitTimeLong, KeyCode.UpArrow, KeyCode.W, "As you may have suspected: Use the UP arrow key, or W, to speed up!"));
        stepList.Add(new TutorialStep(waitTimeUsual, "Good - this just probably saved you!"));
        stepList.Add(new TutorialStep(waitTimeUsual, "You can stack speed-ups and use a couple of them at the same time."));
        stepList.Add(new TutorialStep(WaitForMusic, "But there's a maximum speed cap."));
        stepList.Add(new TutorialStep(waitTimeUsual, InitHarshFadeOut, null, false, "So, {0} - we're ready to move on!", PlayerName));
        // Seven steps are added above, so currentSubStepCount is 7.
        currentSubStepCount = stepList.Count;

        List<TutorialStep> branch = new List<TutorialStep>();
        branch.Add(new TutorialStep(waitTimeUsual, "Hm ... is using speed ups so hard?"));
        branch.Add(new TutorialStep(waitTimeQuick, RepeatCurrentStep, null, false, "Let's repeat this ..."));

        InitCrashRegistered();
        IEnumerator steps = ExecuteStepsWithBranch(stepList, 0, HasNotCrashedYet, branch, true);
        while (steps.MoveNext()) {
            yield return steps.Current;
        }
    }

    public IEnumerator InitHarshFadeOutWithCameraDelay(bool cameraDelay) {
        // The music fade starts after 2 seconds. The follow-side camera fades to white right after
        // it, but only when cameraDelay is true.
        yield return new WaitForSeconds(2f);
        MusicManager.Instance.HarshFadeOut(4f);
        if (cameraDelay) {
            ExplosionCamera explosionCamera = (ExplosionCamera) CameraManager.Instance.CameraMainFollowSide.GetComponent(typeof(ExplosionCamera));
            explosionCamera.FadeToWhite();
        }
    }

    public IEnumerator InitMoveOutWithCameraDelay() {
        yield return new WaitForSeconds(3f);
        // After 3 seconds, the map camera and HUD are switched off before the music fade, the
        // camera's white fade and Zipp begin.
        CameraManager.Instance.CameraMap.enabled = false;
        GUIMainConfig.Instance.DisableHUD = true;
        MusicManager.Instance.HarshFadeOut(1f);
        ExplosionCamera explosionCamera = (ExplosionCamera) CameraManager.Instance.CameraMainFollowSide.GetComponent(typeof(ExplosionCamera));
        explosionCamera.FadeToWhite();
        explosionCamera.Zipp();
        CycleParameters cycleParams = GameManager.Instance.PlayerSelfData.CycleParameters;
        // The player's cycle is made inactive before the transition sound, entry 1 of
        // soundTrackTransitions, plays.
        cycleParams.MoveCycleDigitally.MakeInactive();
        SoundManager.Instance.PlayEffect(MusicManager.Instance.soundTrackTransitions[1]);
        // The particle object is looked up by name when this runs, and its audio is then stopped
        // through SoundManager.
        GameObject go = GameObject.Find("PowerUpAreaParticles");
        SoundManager.Instance.Stop(go.audio);
    }
}
