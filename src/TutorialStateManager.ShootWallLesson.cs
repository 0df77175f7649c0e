/*
 * Builds and runs the tutorial's shoot-wall lesson as coroutines on the partial
 * TutorialStateManager. ExecuteStep_08 assembles a list of TutorialStep entries and picks between
 * longer and shorter text by comparing MaxAllowedProStep with CurrentStep + 1. It then drives
 * ExecuteSteps over that list, and some entries carry init callbacks or a continue check.
 * SpawnPowerUpsShootWall places ShootWall power-ups around the player, one per music beat, while
 * keepSpawning stays true. SpawnPlayersForShootWall spawns two cycles that turn in time with the
 * music while currentStep is 6, crashes whichever remain once the step has changed, and clears the
 * spawned flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/** @ingroup GameController
 *  @ingroup Tutorial
 */
/*! \brief StateManager for the game state of the tutorial section
 * 
 *  It contains all event listeners responsable for
 *  spawning cycles + commands and powerups, as well
 *  as their movement and art style, and ensures that 
 *  the player follows the tutorial as we expect him to.
 *  
 *  All of this is done by using the AnimEffectBox and it's
 *  TutorialStep implementation.
 * 
 */
public partial class TutorialStateManager : AnimEffectBox
{
	// let's grab all those powerups at the beginning
	protected IEnumerator ExecuteStep_08 (int previousStep) {
		// sound setup
		AudioFileManager voiceAudio = AudioFileManager.GetInstanceByName("VoiceFiles_08");
		
		// tutorial steps
		List<TutorialStep> tutorialSteps = new List<TutorialStep>();
		
		// The longer introduction plays only when MaxAllowedProStep < CurrentStep + 1. For
		// example, MaxAllowedProStep 7 with CurrentStep 7 gives 7 < 8, so the full text runs,
		// while MaxAllowedProStep 8 selects the short repeat text.
		if(MaxAllowedProStep < CurrentStep + 1) {
			tutorialSteps.Add(new TutorialStep(waitTimeLong, "Relax, and take a deep breath, {0}!", PlayerName));
			tutorialSteps.Add(new TutorialStep(waitTimeLong, "Experience the unexpected, right?"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Right! That's what this game really is about!"));
			// This step uses a fixed 8.1 second wait instead of one of the shared wait times,
			// paired with voice clip 0 from VoiceFiles_08; the next step uses clip 1.
			tutorialSteps.Add(new TutorialStep(8.1f, voiceAudio.GetFile(0), "A true master expects nothing, but is prepared for everything ..."));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, voiceAudio.GetFile(1), "... which is one of the keys to seeing what's going on below the surface!"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "I just had to get that straight before giving you shooting powers ;-)"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "So, it's time to learn about shooting trace-walls, {0}", PlayerName));
			// Both branches end on a step whose init method is InitSpawnPowerUpsShootWall, so the
			// power-up spawn happens on either path.
			tutorialSteps.Add(new TutorialStep(waitTimeQuick,
			new TutorialStep.TutorialStepInitMethod(InitSpawnPowerUpsShootWall), null, false, "So let me give you something to play with ..."));
		} else {
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Ah - you like to repeat shooting trace-walls, {0} - good idea!", PlayerName));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Remember: You only shoot trace-walls, and *not* other players!"));
			tutorialSteps.Add(new TutorialStep(waitTimeQuick,
			new TutorialStep.TutorialStepInitMethod(InitSpawnPowerUpsShootWall), null, false, "And don't forget: Generosity rules!"));
		}
			
			// The steps from here on are added on both paths.
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, ";-)"));
			tutorialSteps.Add(new TutorialStep(waitTimeLong, "Collect as many as you wish, {0}, these come for free, no strings attached ...", PlayerName));
			tutorialSteps.Add(new TutorialStep(waitTimeLong, "And get ready for some shooting fun ..."));
			tutorialSteps.Add(new TutorialStep(waitTimeLong, "And notice, that the counter has a limit at 9 - but you can still collect and use more than that!"));
			tutorialSteps.Add(new TutorialStep(waitTimeLong, ":-)"));
			tutorialSteps.Add(new TutorialStep(waitTimeLong, ";-)"));
			// This is the only step here given a KeyCode, X, which is the same key its text names
			// for shooting.
			tutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.X, "Have you already collected all of them? Shoot your own trace-wall, when you have - use X to shoot!"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Good - that's one thing you could do if you don't have a TraceOFF power-up"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Be very careful: It takes a moment before the trace-wall disappears after you shot it."));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Did you notice that when you shot your own trace-wall? But don't worry: Tutorial-Safe-Mode activated ;-)"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "So now let me give you a little challenge to practice this ..."));
			// This step carries InitSpawnCyclesForShootWall as its init method and is followed by
			// filler text while the challenge runs.
			tutorialSteps.Add(new TutorialStep(waitTimeLong,
			new TutorialStep.TutorialStepInitMethod(InitSpawnCyclesForShootWall), null, false, "Relax, take a deep breath - and just watch this (remember to use full camera control!)"));
			
			// This uses the same condition as the introduction and only chooses which filler text
			// plays during the challenge.
			if(MaxAllowedProStep < CurrentStep + 1) {
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "It took me weeks to program this, it was SO difficult!"));
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Just kidding ;-) with all the groundwork done, this was just another sunny Sunday noon."));
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Keep in mind: This is almost the last step in the tutorials"));
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "So when I got here - just like you, {0} - I had all the hard work already done ;-)", PlayerName));
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "IMPORTANT: If you feel you're getting too close to shoot - just do a left/left/right/right or right/right/left/left combination"));
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "That'll give you some extra time ..."));
				tutorialSteps.Add(new TutorialStep(waitTimeLong, ":-)"));
			} else {
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Let me tell you a story:"));
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "There was once a boy who dreamt of creating computers games"));
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "This boy later cultivated a habit of typing a lot"));
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Some people don't like to read all that"));
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "But for those who don't like to read a lot, but still like to play the tutorials this guy creates, you know, since he's a really nice guy, he added a nice feature to skip stuff:"));
				tutorialSteps.Add(new TutorialStep(waitTimeUsual, "You can skip this stuff by pressing ENTER aka the RETURN key"));
			}
			
			// This is the only step in the list with a continue check, AreCyclesStillSpawned, and
			// the only one passing true as its last flag. It sits after the filler so that the
			// praise that follows comes after it.
			tutorialSteps.Add(new TutorialStep(waitTimeLong, null,
			new TutorialStep.TutorialStepCheckContinue(AreCyclesStillSpawned), true, ";-)"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Whatever you did, {0} - well done ;-)", PlayerName));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Remember that you can easily repeat this by using the tutorial navigation, and:"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "You can really try many different ways of handling the other cycles in this section - be creative!"));
			// The last step uses InitHarshFadeOutWithFadeToWhite as its init method to lead out of
			// the lesson.
			tutorialSteps.Add(new TutorialStep(waitTimeUsual,
			new TutorialStep.TutorialStepInitMethod(InitHarshFadeOutWithFadeToWhite), null, false, "So, {0} - now comes the final power-up: Bullet-Time!", PlayerName));
		
		// Execute all prepared TutorialSteps
		currentSubStepCount = tutorialSteps.Count;
		// ExecuteSteps starts at index 0. The loop forwards every value it yields, so this
		// coroutine lasts exactly as long as the whole step list.
		IEnumerator runSteps = ExecuteSteps(tutorialSteps, 0, true);
		while(runSteps.MoveNext ()) yield return runSteps.Current;
	}
	
	// helper function for spawning the players for the ShootWall step
	protected IEnumerator SpawnPlayersForShootWall() {
		// Each turn, wait and spawn action below is guarded by comparing currentStep with 6, so
		// once the tutorial leaves that step the remaining choreography is skipped.
		int thisStep = 6;
		CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
		
		// This flag stays true until ResetCyclesSpawned runs at the end of this coroutine.
		cyclesSpawned = true;
		// get rid of walls (cosmetic)
		player.MoveCycleDigitally.RemoveWalls(false, true, false);
		
		// The offset in powerUpSpeedUpCycle[0] is read in the player's local axes. For example,
		// (2, 0, 10) places the cycle 2 units to the player's right and 10 units ahead, whichever
		// way the player faces.
		Vector3 spawnPositionOne = player.transform.position +
			player.transform.right * powerUpSpeedUpCycle[0].x +
			player.transform.up * powerUpSpeedUpCycle[0].y +
			player.transform.forward * powerUpSpeedUpCycle[0].z;
		
		// Spawn Cycle 1
		CycleParameters cycleOne = SpawnCycle("Mr. Mean", new Color(.2f, .2f, .2f, 1f),
			spawnPositionOne, player.transform.rotation);
		
		// The second cycle uses offset index 1, and both cycles take the player's rotation, so all
		// three start facing the same way.
		Vector3 spawnPositionTwo = player.transform.position +
			player.transform.right * powerUpSpeedUpCycle[1].x +
			player.transform.up * powerUpSpeedUpCycle[1].y +
			player.transform.forward * powerUpSpeedUpCycle[1].z;
		
		// Spawn Cycle 2
		CycleParameters cycleTwo = SpawnCycle("Dr. Evil", new Color(.1f, .1f, .4f, 1f),
			spawnPositionTwo, player.transform.rotation);
		
		// This makes two passes 0.25 s apart, each giving both cycles a SpeedUp power-up and
		// applying the speed change. It ends early if the step changes.
		for(int i = 0; i < 2 && currentStep == thisStep; i++) {
			yield return new WaitForSeconds(.25f);
			
			// gather some speed-up powerups
			cycleOne.PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
			cycleOne.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
			
			cycleTwo.PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
			cycleTwo.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
		}
		
		if(currentStep == thisStep)
			yield return new WaitForSeconds(3f);
		
		// some left/right combination
		if(cycleOne != null && currentStep == thisStep)
			cycleOne.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
		
		if(cycleTwo != null && currentStep == thisStep)
			cycleTwo.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
		
		// Unlike the other waits, this 0.65 s pause is not guarded. Together with the 0.05 s pause
		// below, it makes the cycles turn in mirrored order: left/right, then right/left.
		yield return new WaitForSeconds(.65f);
		
		if(cycleOne != null && currentStep == thisStep)
			cycleOne.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
		
		yield return new WaitForSeconds(.05f);
		
		if(cycleTwo != null && currentStep == thisStep)
			cycleTwo.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
		
		// Waiting for MusicManager's TimeToNextBar lines the turns up with the music.
		if(currentStep == thisStep)
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
		
		// now swap it
		while(cycleOne != null && cycleTwo != null && currentStep == thisStep) {
			if(cycleOne != null && currentStep == thisStep)
				cycleOne.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
			
			if(cycleTwo != null && currentStep == thisStep)
				cycleTwo.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
			
			// The short 0.1 s gap keeps each cycle's two opposite turns close together.
			yield return new WaitForSeconds(.1f);
			
			if(cycleOne != null && currentStep == thisStep)
				cycleOne.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
			
			if(cycleTwo != null && currentStep == thisStep)
				cycleTwo.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
			
			if(currentStep == thisStep)
				yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
		}
		
		// After the loop, cycle one alone turns right three times, with a bar between turns.
		if(cycleOne != null && currentStep == thisStep)
			cycleOne.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
		
		if(cycleOne != null && currentStep == thisStep)
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
		
		if(cycleOne != null && currentStep == thisStep)
			cycleOne.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
		
		if(cycleOne != null && currentStep == thisStep)
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
		
		if(cycleOne != null && currentStep == thisStep)
			cycleOne.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
		
		// more swapping
		if(cycleTwo != null && currentStep == thisStep)
			cycleTwo.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
		
		if(cycleTwo != null && currentStep == thisStep)
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
		
		if(cycleTwo != null && currentStep == thisStep)
			cycleTwo.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
		
		if(cycleTwo != null && currentStep == thisStep)
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
		
		if(cycleTwo != null && currentStep == thisStep)
			cycleTwo.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
		
		// only destroy them AFTER the tutorial is complete
		if(cycleTwo != null && currentStep != thisStep)
			cycleTwo.MoveCycleDigitally.CycleCollisions.CycleCrashed(cycleTwo.collider, null);
		
		if(cycleOne != null && currentStep != thisStep)
			cycleOne.MoveCycleDigitally.CycleCollisions.CycleCrashed(cycleOne.collider, null);
		
		// This runs when the coroutine reaches its end, whichever guards fired above.
		ResetCyclesSpawned();
	}
	
	// helper function for spawning the ShootWall power-ups: first jumping ones, then falling ones
	protected IEnumerator SpawnPowerUpsShootWall() {
		// The first wait aligns the first spawn with the next music beat.
		yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
		
		CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
		// Both loops test keepSpawning every iteration, so clearing it elsewhere stops spawning at
		// the next beat.
		keepSpawning = true;
		
		// Index i pairs powerUpPositionsShootWall[i] with powerUpInitVelocityShootWall[i], so the
		// velocity array must be at least as long as the position array.
		for(int i = 0; i < powerUpPositionsShootWall.Length && keepSpawning; i++) {
			Vector3 spawnPosition = player.transform.position +
				player.transform.forward * powerUpPositionsShootWall[i].z +
				player.transform.up * powerUpPositionsShootWall[i].y +
				player.transform.right * powerUpPositionsShootWall[i].x;
			
			// The velocity is rotated into the player's frame the same way as the position, so a
			// local (0, 5, 3) means upward and forward relative to the player.
			Vector3 initVelocity = player.transform.forward * powerUpInitVelocityShootWall[i].z +
				player.transform.up * powerUpInitVelocityShootWall[i].y +
				player.transform.right * powerUpInitVelocityShootWall[i].x;
			
			// The velocity is appended straight after each spawn into jumpingPowerups, so
			// jumpingPowerupsVelocities grows by one per spawn call.
			SpawnPowerUp(PowerUp.PowerUpType.ShootWall, spawnPosition, jumpingPowerups);
			jumpingPowerupsVelocities.Add(initVelocity);
			
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
		}
		
		// The second pass reuses the x and z offsets but puts each power-up 100 units up along the
		// player's up axis. It uses the player's current transform, which has moved since the
		// first pass.
		for(int i = 0; i < powerUpPositionsShootWall.Length && keepSpawning; i++) {
			Vector3 spawnPosition = player.transform.position +
				player.transform.forward * powerUpPositionsShootWall[i].z +
				player.transform.up * 100f +
				player.transform.right * powerUpPositionsShootWall[i].x;
			
			// Falling power-ups go into fallingPowerups and get no stored velocity.
			SpawnPowerUp(PowerUp.PowerUpType.ShootWall, spawnPosition, fallingPowerups);
			
			yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
		}
	}
}
