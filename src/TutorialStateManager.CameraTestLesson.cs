/*
 * Runs a camera test lesson as a Unity coroutine. It builds a main list of timed on-screen steps,
 * where some steps wait for a key and some run a callback such as spawning the camera automation
 * structure, and a shorter list that is passed as the crash branch. Both lists go to
 * ExecuteStepsWithBranch together with the HasNotCrashedYet check. ReplaceMusicSequence steps the
 * soundtrack ahead at loop boundaries for as long as no crash is seen, then sets it back to the
 * current track.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles the initialization, update, progress through the tutorial
/// as well as the behaviour of the tutorial menu
/// </summary>
public partial class TutorialStateManager : AnimEffectBox {
	IEnumerator TutorialStateSequence () {
		List<TutorialStep> guiSteps = new List<TutorialStep>();

		guiSteps.Add(new TutorialStep(waitTimeLong, KeyCode.A, "Alright - now for some funky stuff - make sure the cam is to your right (press A)!"));
		
		guiSteps.Add(new TutorialStep(waitTimeUsual, "You should know:"));
		
		guiSteps.Add(new TutorialStep(waitTimeUsual, "The camera does its best to keep you in sight ..."));
		
		guiSteps.Add(new TutorialStep(waitTimeUsual, "... especially when you're having a rough ride!"));

		guiSteps.Add(new TutorialStep(waitTimeUsual, "So, {0} - get ready for some severe action!", PlayerName));

		guiSteps.Add(new TutorialStep(waitTimeUsual, "Rules are changing: This is a test. Now do *not* crash!"));

		guiSteps.Add(new TutorialStep(waitTimeUsual, "You'll only be a pro when you pass this without crashing!"));

		// This step waits on WaitForMusic instead of a fixed time, and its callback spawns the
		// structure that the branch's first step destroys.
		guiSteps.Add(new TutorialStep(WaitForMusic, SpawnCameraAutomationStructure, null, false, "Look at that!!!"));

		guiSteps.Add(new TutorialStep(waitTimeUsual, InitAmateurSoundTrackChanges, null, false, "Take a deep breath!"));

		guiSteps.Add(new TutorialStep(waitTimeUsual, KeyCode.Alpha5, "Press 5 for overview ... and look at what the camera does ..."));
		
		guiSteps.Add(new TutorialStep(waitTimeUsual, "AND: Make your way through that maze!"));

		guiSteps.Add(new TutorialStep(waitTimeQuick, "May the force be with you, {0}!", PlayerName));

		guiSteps.Add(new TutorialStep(waitTimeQuick, "Don't be scared!"));

		guiSteps.Add(new TutorialStep(waitTimeUsual, "... and remember: It's just a game!"));

		guiSteps.Add(new TutorialStep(waitTimeLong, "3"));

		guiSteps.Add(new TutorialStep(waitTimeLong, "2"));

		guiSteps.Add(new TutorialStep(waitTimeUsual, "1"));

		guiSteps.Add(new TutorialStep(waitTimeUsual, "Yeah! You made it, {0}!!!", PlayerName));

		guiSteps.Add(new TutorialStep(waitTimeUsual, "You're no longer an Amateur!"));

		guiSteps.Add(new TutorialStep(waitTimeUsual, "Congratulations to being a TOI-Pro!!!"));

		guiSteps.Add(new TutorialStep(waitTimeUsual, "Now you should really play!"));

		guiSteps.Add(new TutorialStep(waitTimeUsual, "And later, maybe check out more about power-ups ..."));
		
		guiSteps.Add(new TutorialStep(waitTimeUsual, "... in Tutorial 03 - for TOI-Pros like you!"));

		// Only the main list is counted here, which gives 23 steps; the branch steps are not
		// included.
		currentSubStepCount = guiSteps.Count;

		List<TutorialStep> branchedPartOne = new List<TutorialStep>();
		
		branchedPartOne.Add(new TutorialStep(waitTimeQuick, DestroyCameraAutomationStructure, null, false, "Sorry - you didn't make it!"));

		branchedPartOne.Add(new TutorialStep(waitTimeUsual, "But you can try again..."));

		branchedPartOne.Add(new TutorialStep(waitTimeUsual, InitHighLightTutorialNavigation, null, false,
		                                     "And: You can use the forward button in the tutorial navigation ..."));

		branchedPartOne.Add(new TutorialStep(waitTimeQuick, "... so you don't need to do it all again!"));

		// Called before the steps start, so that every HasNotCrashedYet check that follows reads
		// the state it sets up.
		InitCrashRegistered();

		IEnumerator moveOnIfNotCrashed = ExecuteStepsWithBranch (guiSteps, 0, HasNotCrashedYet, branchedPartOne, true);						
		// Stepping the inner enumerator by hand and yielding each Current passes every wait object
		// up to Unity, so this coroutine ends only after the inner one has finished.
		while (moveOnIfNotCrashed.MoveNext()) {
			yield return moveOnIfNotCrashed.Current;
		}

		// The session is reported as status 1 with LevelTime only when all three checks hold; a
		// crash, an exit or a stopped run reports nothing.
		if (HasNotCrashedYet() && !doExit && doContinue) {
			finishedLastStep = true;
			WebAccess.Instance.RegisterPlaySessionStatus(1, LevelTime);
		}
		yield break;
	}	

	IEnumerator ReplaceMusicSequence(int level) {
		// Waiting TimeToNextLoopStart minus 0.5 and then 1 second lands half a second past a loop
		// start. For example, a loop due in 4 s gives 3.5 + 1 = 4.5 s. Two loops pass before the
		// first track change.
		yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);

		yield return new WaitForSeconds(1.0f);

		yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);

		if (HasNotCrashedYet()) {
			// The offsets are +1, +2, +3 and then +1 again, each added to the current ID. Each
			// block is skipped once a crash has been seen.
			MusicManager.Instance.NextTrack = GetCurrentSoundTrackID() + 1;
			yield return new WaitForSeconds(1.0f);
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);
		}

		if (HasNotCrashedYet()) {
			MusicManager.Instance.NextTrack = GetCurrentSoundTrackID() + 2;
			yield return new WaitForSeconds(1.0f);
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);
		}
		
		if (HasNotCrashedYet()) {
			MusicManager.Instance.NextTrack = GetCurrentSoundTrackID() + 3;
			yield return new WaitForSeconds(1.0f);
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);
		}
		
		if (HasNotCrashedYet()) {
			MusicManager.Instance.NextTrack = GetCurrentSoundTrackID() + 1;
			yield return new WaitForSeconds(1.0f);
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);
		}

		// Runs whether or not a crash happened, so NextTrack always ends as the current ID.
		MusicManager.Instance.NextTrack = GetCurrentSoundTrackID();
	}
}
