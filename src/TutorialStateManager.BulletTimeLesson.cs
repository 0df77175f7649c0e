/*
 * Runs the bullet-time tutorial lesson as a coroutine and spawns that lesson's power-ups in time
 * with the music. The lesson coroutine builds step lists whose text depends on FirstTime and on
 * whether MaxAllowedProStep is still below CurrentStep+1. It then drives the lists through
 * ExecuteStepsWithBranch in two phases: main steps guarded by HasNotCheated, then follow-up steps
 * guarded by HasNotCrashedYet. It shares the fields hasCheated, checkForCheats, doExit, doContinue
 * and MaxAllowedProStep with the rest of the class. The spawn coroutine places power-ups one after
 * another at bar and beat boundaries and stops placing them once keepSpawning is cleared during
 * its waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TutorialStateManager : AnimEffectBox
{
	/// <summary>
	/// MaxAllowedProStep is only written at the end of this method, so the repeated test
	/// MaxAllowedProStep &lt; CurrentStep+1 gives the same answer in every branch below. For
	/// example, with CurrentStep 11 and MaxAllowedProStep 11, 11 &lt; 12 holds and the full
	/// instructions are used; after a win sets it to 12, 12 &lt; 12 fails and the short version is
	/// used.
	/// </summary>
	IEnumerator TutorialSteps_PowerUpBulletTime()
	{
		// The clips fetched here are only used by the full-version ending in the follow-up list.
		AudioFileManager maleVoiceAnnouncer = AudioFileManager.GetInstanceByName("VoiceFiles_09");

		var mainSteps = new List<TutorialStep>();

		// Clearing FirstTime means the long introduction shows only once; later visits before
		// completion get the shorter "you've been here before" lines instead.
		if(FirstTime && MaxAllowedProStep < CurrentStep+1)
		{
			FirstTime = false;
			mainSteps.Add(new TutorialStep(waitTimeUsual, "{0}, I wasn't expecting this to happen in the tutorial - but ...", PlayerName));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "... it seems as if your first 'cycle' is coming to completion."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "You might think I'm a little crazy when you read this ..."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "... but I got sincere tears of joy in my eyes while I write this!"));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "So I can only hope that when you're seeing this any time ..."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "... it fills your heart with as much joy as mine"));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "(and I know this doesn't rhyme ;-) )"));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "But now, it just did."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "This last power-up I want to introduce you to is also about making things work that one wouldn't expect to work."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "This power-up simply is my personal favorite!"));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "So, {0}! Get ready for Bullet-Time!!!", PlayerName));
			mainSteps.Add(new TutorialStep(waitTimeQuick, "Instructions (this is for TOI-Pros - take your time to practice):"));
		}
		else if(MaxAllowedProStep < CurrentStep+1)
		{
			mainSteps.Add(new TutorialStep(waitTimeUsual, "You've been here before, so you just get the instructions."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "You can skip any line by hitting the enter key."));
		}

		if(MaxAllowedProStep < CurrentStep+1)
		{
			mainSteps.Add(new TutorialStep(waitTimeQuick, "Pick up all the power-ups (they're on their way):"));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "- You'll get 30 seconds Bullet-Time, twice (and you'll need that - use T to start it, usually, it's only 20 seconds!!)"));
			mainSteps.Add(new TutorialStep(waitTimeQuick, "- 5 speed-up power-ups."));
			mainSteps.Add(new TutorialStep(waitTimeQuick, "- Two shoot-trace-wall power-ups."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "Wait for the four AI cycles, enter the corridor they create."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "Don't make a turn until you're in between their trace-walls!"));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "These AIs are here to help you learn how to use the bullet-time power-up."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "Be prepared - they will challenge you!"));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "In the beginning, this will be much like when you learned to use Slow Down ..."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "... only that now, instead of slowing down yourself, you slow down time!"));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "That way, it should be easy to follow the corridor into the larger space."));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "And there, you'll need to shoot two trace-walls - which requires excellent timing!"));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "Finally, {0}, you can use your speed power-ups to escape.", PlayerName));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "As you have slowed down time, speeding up won't make things too hard!"));
			mainSteps.Add(new TutorialStep(waitTimeUsual, "Keep in mind that you'll have bullet time twice!"));
			mainSteps.Add(new TutorialStep(waitTimeLong, "This is your final test, so when you crash, you have to repeat!"));
		}
		else
		{
			// Taken once the step is already unlocked, so only reminders are shown instead of
			// instructions.
			mainSteps.Add(new TutorialStep(waitTimeLong, "Remember that you'll only see the end of this step when you don't crash your cycle!"));
			mainSteps.Add(new TutorialStep(waitTimeLong, "... but, a little hint: This is activated *after* you've collected your power-ups!"));
			mainSteps.Add(new TutorialStep(waitTimeLong, "So while you still collect power-ups, you can crash as much as you like ;-)"));
		}

		// In this constructor form the second argument is a callback run by the step and the third
		// is a check callback; the power-up spawn starts here.
		mainSteps.Add(new TutorialStep(waitTimeLong, InitSpawnPowerUpsBulletTime, null, false, "Ok, {0} - here's the power-ups, get an overview, you might have to backtrack a little!", PlayerName));
		mainSteps.Add(new TutorialStep(waitTimeLong, null, CheckAllBulletTimePowerUpsNotCollected, true, "Collect them all! Use TraceOFF is you need to ..."));
		mainSteps.Add(new TutorialStep(waitTimeUsual, "Good!"));
		mainSteps.Add(new TutorialStep(waitTimeQuick, InitSpawnCyclesForBulletTime, null, false, "Now your trainer-AIs are coming - trust them, they have no emotions! ;-)"));
		// This check step and the StopWaitingForAction step further down bracket the Space prompt,
		// so the waiting state is begun and then ended around it.
		mainSteps.Add(new TutorialStep(waitTimeLong, null, CheckWaitingForAction, true, ""));
		mainSteps.Add(new TutorialStep(waitTimeUsual, KeyCode.Space, "Press Space to continue ;-)"));

		var followUpSteps = new List<TutorialStep>();

		// The near-zero wait makes the stop run right after the Space step instead of adding a
		// visible pause.
		mainSteps.Add(new TutorialStep (0.001f, StopWaitingForAction, null, false, ""));
		if(MaxAllowedProStep < CurrentStep+1)
		{
			// Each keyed step names the key the player is told to press; the order follows the
			// path through the corridor built by the trainer AIs.
			followUpSteps.Add(new TutorialStep(waitTimeLong, KeyCode.T, "Press T!!!"));
			followUpSteps.Add(new TutorialStep(waitTimeLong, KeyCode.RightArrow, "May the force be with you... First, turn right!"));
			followUpSteps.Add(new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Follow the white rabbit, ehm, blue cycle ;-) - right again ..."));
			followUpSteps.Add(new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Next turn is a left"));
			followUpSteps.Add(new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "And another left turn"));
			followUpSteps.Add(new TutorialStep(waitTimeLong, KeyCode.X, "Now shoot that trace-wall ahead of you with X!"));
			followUpSteps.Add(new TutorialStep(waitTimeLong, KeyCode.X, "You need to 'wait' long enough before shooting the second wall (do random turns)!"));
			followUpSteps.Add(new TutorialStep(waitTimeLong, "Now make sure to get in the right position, close to the left cycle"));
			// Both the arrow key and W are passed, so either accelerate key counts for each of the
			// three speed-ups.
			followUpSteps.Add(new TutorialStep(waitTimeLong, KeyCode.UpArrow, KeyCode.W, "Triple speed UP!"));
			followUpSteps.Add(new TutorialStep(waitTimeLong, KeyCode.UpArrow, KeyCode.W, "2"));
			followUpSteps.Add(new TutorialStep(waitTimeLong, KeyCode.UpArrow, KeyCode.W, "3"));
			followUpSteps.Add(new TutorialStep(waitTimeLong, "Now concentrate, you're almost done!"));
		}
		else
		{
			followUpSteps.Add(new TutorialStep(waitTimeLong, "I know you know how to do this - good luck!"));
		}
		// Both check steps carry empty text, so they act as silent gates between the turn
		// instructions and the ending.
		followUpSteps.Add(new TutorialStep(waitTimeLong, null, AreCyclesStillSpawned, true, ""));
		followUpSteps.Add(new TutorialStep(waitTimeLong, null, IsBulletTimeActive, true, ""));

		if(MaxAllowedProStep < CurrentStep+1)
		{
			// The music is lowered first so the voice clips that follow can be heard; each clip
			// step carries its own wait length instead of a standard wait. The clip indexes run 0
			// to 9 and then 11 to 16.
			followUpSteps.Add(new TutorialStep(0.01f, FadeMusicToLow, null, false, ""));
			followUpSteps.Add(new TutorialStep(7.5f, maleVoiceAnnouncer.GetFile(0), "YEAH! You did it!!! Congratulations!"));
			followUpSteps.Add(new TutorialStep(6.5f, maleVoiceAnnouncer.GetFile(1), "Well, {0} - thus ends our first encounter.", PlayerName));
			followUpSteps.Add(new TutorialStep(8f, maleVoiceAnnouncer.GetFile(2), "You are no longer a TOI-Pro!"));
			followUpSteps.Add(new TutorialStep(waitTimeLong, maleVoiceAnnouncer.GetFile(3), "So what are you then?"));
			followUpSteps.Add(new TutorialStep(5.5f, maleVoiceAnnouncer.GetFile(4), "Well - no more labels to identify with!"));
			followUpSteps.Add(new TutorialStep(5.1f, maleVoiceAnnouncer.GetFile(5), "A game cannot tell you who you are."));
			followUpSteps.Add(new TutorialStep(2.5f, maleVoiceAnnouncer.GetFile(6), "But ..."));
			followUpSteps.Add(new TutorialStep(3.9f, maleVoiceAnnouncer.GetFile(7), "... I know that if we meet again ..."));
			followUpSteps.Add(new TutorialStep(2.5f, maleVoiceAnnouncer.GetFile(8), "... you will have ..."));
			followUpSteps.Add(new TutorialStep(10f, maleVoiceAnnouncer.GetFile(9), "... Experienced (a little) of the Unexpected!"));
			followUpSteps.Add(new TutorialStep(4.9f, maleVoiceAnnouncer.GetFile(11), "So now I'll finish this ..."));
			followUpSteps.Add(new TutorialStep(5.9f, maleVoiceAnnouncer.GetFile(12), "... and when you read these lines and hear those words ..."));
			followUpSteps.Add(new TutorialStep(6.5f, maleVoiceAnnouncer.GetFile(13), "... the decision is all yours."));
			followUpSteps.Add(new TutorialStep(5.5f, maleVoiceAnnouncer.GetFile(14), "Only you can answer that question:"));
			followUpSteps.Add(new TutorialStep(9.5f, maleVoiceAnnouncer.GetFile(15), "How far do you wish to go down the rabbit hole?"));
			followUpSteps.Add(new TutorialStep(3.5f, maleVoiceAnnouncer.GetFile(16), "All I could do was open this door ..."));
		// InitEndSequence is only reached on the full-version path, after the last voice line.
		followUpSteps.Add(new TutorialStep(waitTimeUsual, InitEndSequence, null, false, ""));
		}
		else
		{
			followUpSteps.Add(new TutorialStep(waitTimeUsual, "You did it again!!! Congratulations!"));
			followUpSteps.Add(new TutorialStep(waitTimeUsual, "And by the way: If you want to reset the tutorial ..."));
			followUpSteps.Add(new TutorialStep(waitTimeUsual, "... you can do that ..."));
			followUpSteps.Add(new TutorialStep(waitTimeUsual, "... but it means you may have to finish each Pro tutorial section again!"));
			followUpSteps.Add(new TutorialStep(waitTimeUsual, "If you *really* want that (to see all the original messages again):"));
			followUpSteps.Add(new TutorialStep(waitTimeUsual, "In the first tutorial, press ctrl+R (for restart) ..."));
			followUpSteps.Add(new TutorialStep(waitTimeUsual, "... might be useful to discover a few things you hadn't seen before."));
		}

		// Records the total number of sub-steps across both phases, because the follow-up indexes
		// continue after the main ones.
		currentSubStepCount = mainSteps.Count + followUpSteps.Count;

		// Drive the states of the Tutorial with the individual Step lists
		// ===========================================================
		var failedSteps = new List<TutorialStep>();

		// The failure branch ends with RepeatCurrentStep, so a failed check restarts this lesson
		// rather than ending it.
		failedSteps.Add(new TutorialStep(waitTimeUsual, "{0}! You can't make right or left turns until you're in the corridor!", PlayerName));
		failedSteps.Add(new TutorialStep(waitTimeUsual, "Just relax, go straight, and wait for further instructions ;-)"));
		failedSteps.Add(new TutorialStep(waitTimeQuick, RepeatCurrentStep, null, false, "Here's your next chance, {0} ;-)", PlayerName));
		
		var failedStepsEnd = new List<TutorialStep>();

		failedStepsEnd.Add(new TutorialStep(waitTimeUsual, "Well, {0}, this really isn't easy!", PlayerName));
		failedStepsEnd.Add(new TutorialStep(waitTimeQuick, RepeatCurrentStep, null, false, "Good luck for next time!"));

		// Both cheat flags are reset before the run so that a value left from an earlier attempt
		// cannot end this one.
		checkForCheats = false;
		hasCheated = false;

		// The inner enumerator is stepped by hand and each yielded value is passed on, so Unity
		// still honours the waits the inner steps yield.
		IEnumerator stepsExec = ExecuteStepsWithBranch(mainSteps, 0, HasNotCheated, failedSteps, true);
		while(stepsExec.MoveNext())
		{
			yield return stepsExec.Current;
		}

		// The lesson promises 30 seconds of bullet time instead of the usual 20, so the longer
		// duration is set only for the follow-up phase.
		GameManager.Instance.CurrentGameGroup.TimeManager.bulletTimeDurationSeconds = 30f;

		if(!hasCheated)
		{
			// If condition fails, it means the next steps are not to be executed! (indexes are absolute, not relative)
			stepsExec = ExecuteStepsWithBranch(followUpSteps, mainSteps.Count, HasNotCrashedYet, failedStepsEnd, true);
			while(stepsExec.MoveNext())
			{
				yield return stepsExec.Current;
			}
			// Completion needs all four conditions at once: no crash, no cheat, no exit requested
			// and continuation allowed.
			if(HasNotCrashedYet() && !hasCheated && !doExit && doContinue)
			{
				// Raising the limit to 12 switches every later visit to the shorter texts, since
				// 12 < CurrentStep+1 no longer holds when CurrentStep is 11 or less.
				MaxAllowedProStep = 12;

				// WebAccess-registration on Finish the first part
				this.finishedLastStep = true;
				WebAccess.Instance.RegisterPlaySessionStatus(1, LevelTime);
			}

		}
		else
		{
			log.Warn("Stopping due to cheat!");
		}

		// Runs after both the cheat and the normal branch, so the 30-second duration does not
		// outlast the lesson when the coroutine runs to its end.
		GameManager.Instance.CurrentGameGroup.TimeManager.bulletTimeDurationSeconds = 20f;
	}
	
	IEnumerator SpawnPowerUpsBulletTimeToMusic ()
	{
		// Set once at the start; the later checks, which come after waits, let other code stop
		// further spawns by clearing it in between.
		keepSpawning = true;
		CycleParameters playerCycleParameters = GameManager.Instance.PlayerSelfData.CycleParameters;
		if (keepSpawning)
		{
			// Type 0 and a fixed world position are used here, unlike the speed-ups below, which
			// are placed relative to the player.
			int powerUpTypeNum = 0;
			Vector3 powerUpPos = new Vector3(0,100f,150f);
			StartCoroutine (SpawnPowerUp ((PowerUp.PowerUpType)powerUpTypeNum, powerUpPos));
		}

		// Each spawn waits for the next bar or beat from MusicManager, so the power-ups arrive in
		// step with the music.
		yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
		if (keepSpawning)
		{
			StartCoroutine (SpawnPowerUp (PowerUp.PowerUpType.ShootWall, powerUpPositionMap));
		}
		// Waits 0.5 s first, then until the next bar boundary measured from that later moment.
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
		if (keepSpawning)
		{
			StartCoroutine (SpawnPowerUp (PowerUp.PowerUpType.ShootWall, powerUpPositionMap));
		}
		yield return new WaitForSeconds(0.1f);

		yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
		
		// Reads powerUpInitVelocityBTSpeedUps at the same index as the positions, so the velocity
		// array must be at least as long as the position array.
		for (int i = 0; i < powerUpPositionsBTSpeedUps.Length && keepSpawning; i++)
		{
			// Converts a player-local offset (x right, y up, z forward) to world space; a player
			// at the origin facing world +z with offset (2, 0, 10) gives position (2, 0, 10). The
			// loop has no yield, so every speed-up is placed from the same player pose.
			Vector3 powerUpPos = playerCycleParameters.transform.position + playerCycleParameters.transform.forward * powerUpPositionsBTSpeedUps[i].z 
				+ playerCycleParameters.transform.up * powerUpPositionsBTSpeedUps[i].y
				+ playerCycleParameters.transform.right * powerUpPositionsBTSpeedUps[i].x;
			Vector3 powerUpInitVelocityRelative = playerCycleParameters.transform.forward * powerUpInitVelocityBTSpeedUps[i].z 
				+ playerCycleParameters.transform.up * powerUpInitVelocityBTSpeedUps[i].y
				+ playerCycleParameters.transform.right * powerUpInitVelocityBTSpeedUps[i].x;
			SpawnPowerUp (PowerUp.PowerUpType.SpeedUp, powerUpPos, jumpingPowerups);
			// Velocities are appended in the same order as the spawns in this loop, keeping each
			// one matched to its power-up by position in the list.
			this.jumpingPowerupsVelocities.Add (powerUpInitVelocityRelative);
		}
		yield return new WaitForSeconds(0.1f);
		yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
		
		if (keepSpawning)
		{
			// Needs at least two entries in powerUpPositionSlowDown; both slow-down power-ups are
			// started on the same beat.
			StartCoroutine (SpawnPowerUp (PowerUp.PowerUpType.SloMo, powerUpPositionSlowDown[0]));
			StartCoroutine (SpawnPowerUp (PowerUp.PowerUpType.SloMo, powerUpPositionSlowDown[1]));
		}
	}
}
