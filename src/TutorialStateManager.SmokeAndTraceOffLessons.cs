/*
 * Stages two tutorial lessons, one on the smoke power-up and one on removing your own trace wall,
 * together with coroutines that place power-ups, helper cycles and a wall around the player. The
 * lesson coroutines build lists of TutorialStep, set currentSubStepCount, and then pass on every
 * value yielded by ExecuteSteps or ExecuteStepsWithBranch. The staging coroutines set
 * cyclesSpawned, wait, and read the player's CycleParameters. They then place objects at offsets
 * measured along that cycle's right, up and forward axes. Two of them end with ResetCyclesSpawned.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public partial class TutorialStateManager : AnimEffectBox
{
    /// <summary>
    /// With spawnAll false, only the first entry of powerUpPositionsJump is used; otherwise every
    /// entry is spawned in order. Each offset maps x, y and z onto right, up and forward, so (0, 2,
    /// 10) lands 10 units ahead of the cycle and 2 above it, whichever way it faces.
    /// </summary>
    private IEnumerator SpawnPowerUpsJumpAroundCycle(bool spawnAll)
    {
        yield return new WaitForSeconds(0.1f);

        // Read after the delay, so the positions follow where the player is now rather than where
        // it was when the coroutine started.
        var cycleParameters = GameManager.Instance.PlayerSelfData.CycleParameters;

        for (int i = 0; i < (spawnAll ? this.powerUpPositionsJump.Length : 1); i++)
        {
            Vector3 spawnPosition = cycleParameters.transform.position + cycleParameters.transform.forward * this.powerUpPositionsJump[i].z + cycleParameters.transform.up * this.powerUpPositionsJump[i].y + cycleParameters.transform.right * this.powerUpPositionsJump[i].x;
            // Built from the same axes as the position but without the cycle's position, so it is
            // a direction and speed only.
            Vector3 initVelocity = cycleParameters.transform.forward * this.powerUpInitVelocityJump[i].z + cycleParameters.transform.up * this.powerUpInitVelocityJump[i].y + cycleParameters.transform.right * this.powerUpInitVelocityJump[i].x;
            this.SpawnPowerUp(PowerUp.PowerUpType.Jump, spawnPosition, this.jumpingPowerups);
            // Appended in the same order as the spawns, one velocity per loop pass.
            this.jumpingPowerupsVelocities.Add(initVelocity);
            // Staggers the spawns, so spawning all N entries takes about 0.1 + 0.5·N seconds.
            yield return new WaitForSeconds(0.5f);
        }
    }

    private IEnumerator CyclesMoveDigitallyWhileJumping()
    {
        // Set before the first wait, so the flag is already true during the 5.5-second delay.
        this.cyclesSpawned = true;
        yield return new WaitForSeconds(5.5f);

        var cycleParameters = GameManager.Instance.PlayerSelfData.CycleParameters;
        cycleParameters.MoveCycleDigitally.RemoveWalls(false, true, false);

        // Both helpers use the same axis mapping, with entries 0 and 1 of powerUpJumpCycles, and
        // both take the player's rotation so they start out parallel to it.
        var spawnPositionOnTop1 = cycleParameters.transform.position + cycleParameters.transform.right * this.powerUpJumpCycles[0].x + cycleParameters.transform.up * this.powerUpJumpCycles[0].y + cycleParameters.transform.forward * this.powerUpJumpCycles[0].z;
        var spawnPositionOnTop2 = cycleParameters.transform.position + cycleParameters.transform.right * this.powerUpJumpCycles[1].x + cycleParameters.transform.up * this.powerUpJumpCycles[1].y + cycleParameters.transform.forward * this.powerUpJumpCycles[1].z;

        CycleParameters firstHelperCycle = TutorialStateManager.SpawnCycle(string.Format("Jump over Me, {0}!", this.PlayerName), new Color(1f, 1f, 0f, 1f), spawnPositionOnTop1, cycleParameters.transform.rotation, true);

        yield return new WaitForSeconds(0.1f);

        CycleParameters secondHelperCycle = TutorialStateManager.SpawnCycle(string.Format("Jump over Me, too, {0}!", this.PlayerName), new Color(1f, 0f, 1f, 1f), spawnPositionOnTop2, cycleParameters.transform.rotation, true);

        yield return new WaitForSeconds(2.5f);

        // Opposite turns send the two helpers away from each other after 2.5 seconds of driving
        // straight.
        firstHelperCycle.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
        secondHelperCycle.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);

        // Polls once per frame until waitForAction clears, then allows 4 more seconds before the
        // helpers are removed.
        while (this.waitForAction)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(4.0f);
        // Each helper is crashed only if its reference is not null, and cyclesSpawned is reset
        // after both checks.
        if (firstHelperCycle != null)
        {
            firstHelperCycle.moveCycleDigitally.CycleCollisions.CycleCrashed(firstHelperCycle.collider, null);
        }
        if (secondHelperCycle != null)
        {
            secondHelperCycle.moveCycleDigitally.CycleCollisions.CycleCrashed(secondHelperCycle.collider, null);
        }
        this.ResetCyclesSpawned();
    }

    private IEnumerator TutorialSteps_PowerUpSmoke()
    {
        List<TutorialStep> steps = new List<TutorialStep>();

        // When MaxAllowedProStep is below the next step number, the longer introduction is used;
        // otherwise the short two-line version is used.
        if (this.MaxAllowedProStep < this.CurrentStep + 1)
        {
            steps.Add(new TutorialStep(WaitForMusic, "Do you smoke?"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "I don't ..."));
            steps.Add(new TutorialStep(this.waitTimeUsual, "Smoke power-ups are good for two things:"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "Looking cool and confusing other players."));
            steps.Add(new TutorialStep(this.waitTimeUsual, "It's the only power-up in this game that is designed to be disturbing for others."));
        }
        else
        {
            steps.Add(new TutorialStep(WaitForMusic, "The smoke power-up ;-)"));
            steps.Add(new TutorialStep(this.waitTimeLong, "... when non-smokers have fun with smoking cycles ;-)"));            
        }

        // Steps built with a KeyCode argument name the key the player is told to press, here 5 and
        // later 1 and F.
        steps.Add(new TutorialStep(this.waitTimeUsual, KeyCode.Alpha5, "Let's see this in action - go to the overview camera distance, Press 5!"));
        steps.Add(new TutorialStep(this.waitTimeUsual, this.InitSpawnCycleForSmoke, null, false, "Ok, you're getting company"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "... company that creates smoking clouds ;-)"));

        steps.Add(new TutorialStep(this.waitTimeLong, KeyCode.Alpha1, "But it's not that bad if you switch to cockpit view ;-) - Press 1"));
        steps.Add(new TutorialStep(this.waitTimeLong));
        steps.Add(new TutorialStep(this.waitTimeLong, this.InitSpawnPowerUpSmoke, null, false, "Switch back to whatever camera view you prefer!"));

        steps.Add(new TutorialStep(this.waitTimeUsual, this.InitSpawnPowerUpsJump, null, false, "Ok, let's play looking cool - you see how to activate the smoke?"));
        steps.Add(new TutorialStep(this.waitTimeLong, KeyCode.F, "This one's easy to remember: Smoke does FFFFFFF, so press F to activate this!"));

        steps.Add(new TutorialStep(this.waitTimeUsual, this.InitSpawnPowerUpSmoke, null, false, "By jumping with smoke, you can almost paint the air with this!"));
        steps.Add(new TutorialStep(this.waitTimeLong, "... without side effects!"));

        if (this.MaxAllowedProStep < this.CurrentStep + 1)
        {
            steps.Add(new TutorialStep(this.waitTimeUsual, "Btw, I invented those colored jump trails inspired by the jumping smoke ;-)"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "... no - if you now think what I think you might think ..."));
            steps.Add(new TutorialStep(this.waitTimeUsual, "... that is not the case in this case (do I make sense?)"));
        }

        // Set after every optional step has been added, so the count matches whichever intro and
        // outro branch was taken.
        this.currentSubStepCount = steps.Count;

        // Driving the inner enumerator by hand and yielding its Current values makes this lesson
        // finish exactly when ExecuteSteps finishes.
        var enumerator = this.ExecuteSteps(steps, 0, true);
        while (enumerator.MoveNext())
        {
            yield return enumerator.Current;
        }
        yield break;
    }

    /// <summary>
    /// Timeline from start: 3 seconds before the spawn, 3 seconds before the smoke starts, 7
    /// seconds straight, a right turn, then a left turn 0.5 seconds later, another left turn after
    /// 4 seconds, and a crash 4 seconds after that. That is about 21.5 seconds in all.
    /// </summary>
    private IEnumerator SpawnSmokingCycle()
    {
        this.cyclesSpawned = true;
        yield return new WaitForSeconds(3f);

        var cycleParameters = GameManager.Instance.PlayerSelfData.CycleParameters;
        cycleParameters.MoveCycleDigitally.RemoveWalls(false, true, false);

        // Placed at the powerUpSmokeCycle offset, using the same right, up and forward mapping as
        // the other spawns.
        var spawnPosition = cycleParameters.transform.position + cycleParameters.transform.right * this.powerUpSmokeCycle.x + cycleParameters.transform.up * this.powerUpSmokeCycle.y + cycleParameters.transform.forward * this.powerUpSmokeCycle.z;

        var smokingCycle = TutorialStateManager.SpawnCycle(string.Format("", this.PlayerName), new Color(1f, 1f, 0f, 1f), spawnPosition, cycleParameters.transform.rotation, true);

        yield return new WaitForSeconds(3f);

        // The Smoke power-up is added to the cycle's player data before StartSmoke is called on
        // its handler.
        smokingCycle.PlayerData.AddPowerUp(PowerUp.PowerUpType.Smoke);
        smokingCycle.MoveCycleDigitally.PowerUpHandler.StartSmoke();

        yield return new WaitForSeconds(7f);

        smokingCycle.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
        yield return new WaitForSeconds(0.5f);

        smokingCycle.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
        yield return new WaitForSeconds(4f);

        smokingCycle.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
        yield return new WaitForSeconds(4f);

        // The smoking cycle is crashed on a fixed schedule rather than by waiting on a flag, and
        // cyclesSpawned is then reset.
        smokingCycle.moveCycleDigitally.CycleCollisions.CycleCrashed(smokingCycle.collider, null);
        this.ResetCyclesSpawned();
    }

    private IEnumerator ForCrashDontForgetToRemoveWall()
    {
        List<TutorialStep> steps = new List<TutorialStep>();

        // Picks between two opening lines; both run InitCrashRegistered as their step callback.
        if (this.MaxAllowedProStep < this.CurrentStep + 1)
        {
            steps.Add(new TutorialStep(WaitForMusic, this.InitCrashRegistered, null, false, "Have you ever felt desperately lost in a spiral?"));        
        }
        else
        {
            steps.Add(new TutorialStep(WaitForMusic, this.InitCrashRegistered, null, false, "Do you remember when to use TraceOFF?"));
        }
        steps.Add(new TutorialStep(this.waitTimeLong, this.InitSpawnCyclesRemoveOwnWall, null, false, "Get ready for some action, and don't run into any walls!"));

        steps.Add(new TutorialStep(this.waitTimeLong, "Don't worry - I'm still around ..."));
        steps.Add(new TutorialStep(this.waitTimeUsual, "Just follow that white spiral ... um ... well, you know what I mean???"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "I mean: Do what I say and spiral yourself into desperation, so I can save you ;-)"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "Because if you don't, the tutorial might break (gosh, I was SO lazy on this, and now I need to boss around!)"));
        steps.Add(new TutorialStep(this.waitTimeLong, KeyCode.R, ""));
        // PlayerName is passed as the format argument for the {0} placeholder.
        steps.Add(new TutorialStep(this.waitTimeQuick, "Very well done, {0} - now to the next power-up!", this.PlayerName));

        // Counts only the main steps; the stepsWalls list is not included.
        this.currentSubStepCount = steps.Count;
            
        // The alternate list explains the trace-off move and ends with a step that calls
        // RepeatCurrentStep.
        var stepsWalls = new List<TutorialStep>();
            
        stepsWalls.Add(new TutorialStep(this.waitTimeUsual, "Sorry - you didn't make it!"));
        stepsWalls.Add(new TutorialStep(this.waitTimeUsual, "Go into the spiral, and when the others are gone ..."));
        stepsWalls.Add(new TutorialStep(this.waitTimeUsual, "... then press R to remove your own trace-wall (Trace OFF)"));
        stepsWalls.Add(new TutorialStep(this.waitTimeUsual, "... and of course, don't waste the power-up before!"));
        stepsWalls.Add(new TutorialStep(this.waitTimeQuick, this.RepeatCurrentStep, null, false, "So let's repeat this ..."));

        // Also called directly here, so it has run once before ExecuteStepsWithBranch begins, not
        // only when the first step runs.
        this.InitCrashRegistered();

        // HasNotCrashedYet is passed as the condition that ExecuteStepsWithBranch uses to choose
        // between steps and stepsWalls.
        var enumerator = this.ExecuteStepsWithBranch(steps, 0, this.HasNotCrashedYet, stepsWalls, true);
        while (enumerator.MoveNext())
        {
            yield return enumerator.Current;
        }
        yield break;
    }

    private IEnumerator SpawnCrashWallRemoveOwnWall()
    {
        this.cyclesSpawned = true;
        // The delay comes from GetWaitTime for a quick step rather than from a fixed number of
        // seconds.
        yield return new WaitForSeconds(this.GetWaitTime(new TutorialStep(this.waitTimeQuick), true));

        var cycleParameters = GameManager.Instance.PlayerSelfData.CycleParameters;
        var spawnPositionOnTop = cycleParameters.transform.position + cycleParameters.transform.forward * this.crashWallDropWallDistance.z + cycleParameters.transform.up * this.crashWallDropWallDistance.y + cycleParameters.transform.right * this.crashWallDropWallDistance.x;

        // The wall is an existing scene object found by name; it is moved into place here, not
        // created.
        var whiteWall = GameObject.Find("Tutorial_CrashWall");
        if (whiteWall == null)
        {
            log.Fatal("Cannot find Tutorial_CrashWall!!! - was it renamed? Should be in tutorial level!!!");
            // When the wall is missing, the coroutine ends after logging, so structure and
            // liftStructure are left unchanged.
            yield break;
        }
        this.structure = whiteWall.transform;
        this.structure.position = spawnPositionOnTop;
        this.structure.rotation = cycleParameters.transform.rotation;

        // Set only after structure has been positioned and rotated to match the player's cycle.
        this.liftStructure = true;
        yield break;
    }
}
