/*
 * Runs a tutorial's steps as Unity coroutines. RunCurrentStep sets up the scene for the current
 * step (skybox, water and floor material) and forwards the yields of ExecuteCurrentStep while
 * continueStep stays true. When the step ends, it either closes the tutorial with a fade to white
 * and a music fade, or reports success, restarts the soundtrack and moves to the next step on the
 * music loop. Each SubStepExecution coroutine builds a list of TutorialStep messages, stores its
 * length in currentSubStepCount and forwards the yields of ExecuteSteps. The flags continueStep,
 * doContinue, doExit and finishedLastStep are shared with the rest of the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TutorialStateManager : AnimEffectBox {


	/// <summary>
	/// RunCurrentStep starts this for Pro steps 7 and 8, with lookingLeft true only for step 7. In
	/// that case the opponent explodes first, and the routine waits half a music beat before moving
	/// objects and exploding self. Otherwise objects move and self explodes at once.
	/// </summary>
	IEnumerator CameraBeatExplosion(bool lookingLeft)
	{
		ExplosionCamera ec = (ExplosionCamera)CameraManager.Instance.CameraMainFollowSide.GetComponent(typeof(ExplosionCamera));
		if (lookingLeft) {
			ec.ExplodeOpponent(0.8f);
			yield return new WaitForSeconds(MusicManager.Instance.DurationBeat*0.5f);
		}
		MoveObjects();
		ec.ExplodeSelf(false);
		
	}
	
	/// <summary>
	/// Yields once until the end of the current frame and does nothing else.
	/// </summary>
	IEnumerator EndOfFrame()
	{
		yield return new WaitForEndOfFrame();
	}	



	IEnumerator RunCurrentStep () {
		log.DebugFormat("Now started current step for step: {0}", CurrentStepName);

		GameObject gameContainer = GameObject.Find("AFloor");
		GameObject cameraFollowContainer = GameObject.Find("CameraPlayerFollow");
		Skybox skybox = (Skybox)cameraFollowContainer.GetComponent(typeof(Skybox));
		if (skybox != null) {
			// The skybox is on only for Pro step 8. It is checked again once the step has
			// advanced.
			skybox.enabled = CurrentTutorialLevel == TutorialLevel.Pro && CurrentStep == 8;
		}
		// After the first successful Find the object is cached in the field. If it is never found,
		// the error is logged on every call.
		if (water == null) {
			water = GameObject.Find("JCsNighttimeWater");
		}	
		if (water != null) {
			water.SetActiveRecursively(CurrentTutorialLevel == TutorialLevel.Pro && CurrentStep == 8);
		} else {
			Debug.LogError("Could not find water");
		}
		// Pro steps above 6 use the end material, and every other step uses the usual one.
		if (CurrentTutorialLevel == TutorialLevel.Pro && CurrentStep > 6) {
			gameContainer.renderer.material = materialForEnd;
		} else {
			gameContainer.renderer.material = usualMaterial;
		}
		// The session is registered only while doContinue is set. The start time uses unscaled
		// real time.
		if (doContinue) {
			WebAccess.Instance.RegisterPlaySession(GUIMainConfig.Instance.selectedGameType, currentStep);
			stepStartTime = Time.realtimeSinceStartup;
		}
			
		IEnumerator currentExec = ExecuteCurrentStep();
		// Because && checks MoveNext first, the inner coroutine still advances once after
		// continueStep is cleared, and that yield is dropped. Forwarding Current passes nested
		// waits such as WaitForSeconds on to Unity.
		while (currentExec.MoveNext() && continueStep) {
			yield return currentExec.Current;
		}

		// If the inner coroutine ends with continueStep false and no exit, currentStep is not
		// changed.
		if (continueStep || doExit) {
			// Incrementing tests whether a next step exists. For example, with a count of 3 and
			// step 2, the step becomes 3, equals the count, and is set back to 2.
			currentStep++;
			if (currentStep == CurrentStepCount || doExit) {
				currentStep--;
				if (!finishedLastStep) {
					// The status is 0 for an exit that did not fail, and -1 otherwise. It is
					// skipped when finishedLastStep shows success was already reported.
					WebAccess.Instance.RegisterPlaySessionStatus(doExit && !failedTutorial ? 0 : -1,  LevelTime);
				}
				ExplosionCamera ec = (ExplosionCamera)CameraManager.Instance.CameraMainFollowSide.GetComponent(typeof(ExplosionCamera));
				ec.FadeToWhite();
				// The fade takes 1 second on exit and 5 seconds after the last step, and the wait
				// matches it.
				MusicManager.Instance.FadeOut(doExit ? 1f : 5f);
				yield return new WaitForSeconds(doExit ? 1f : 5f);
				doContinue = false;
				yield return new WaitForSeconds(0.5f);
			} else {
				WebAccess.Instance.RegisterPlaySessionStatus(1,  LevelTime);
				StartCurrentSoundTrack();
				// StartCurrentSoundTrack runs while currentStep already points at the next step.
				// The step is then set back so other code sees the old step until the loop
				// boundary.
				currentStep--;
				// Waits until 0.05 seconds before the next music loop starts.
				yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.05f);
				// The transition animation starts only when no animation is running.
				if (AnimEffectBox.AEBInstance.AllAnimationsDone) {
					AnimEffectBox.AEBInstance.StartAnimation(AnimType.RotateFadeRight);
				}
				currentStep++;
				if (CurrentTutorialLevel == TutorialLevel.Pro) {
					// Records the highest Pro step reached.
					if (MaxAllowedProStep < currentStep){
						MaxAllowedProStep = currentStep;
					}	
					if (CurrentStep == 7 || CurrentStep == 8) {
						StartCoroutine(CameraBeatExplosion(CurrentStep == 7));
					}
				}
				if (skybox != null) {
					skybox.enabled = CurrentTutorialLevel == TutorialLevel.Pro && CurrentStep == 8;
				}
			}
			// Cleared after every advance or finish.
			continueStep = false;
		}	
	}

	IEnumerator SubStepExecutionIntro () {
		List<TutorialStep> steps = new List<TutorialStep> {
			new TutorialStep(waitTimeUsual, "Hello {0}! Welcome to Traces of Illumination (TOI, pronounce like toy) ...", PlayerName),
			new TutorialStep(waitTimeUsual, "... and thank you for doing the tutorial!"),
			new TutorialStep(waitTimeUsual, "This tutorial is designed to get you up and running from noob to pro in a very short time."),
			new TutorialStep(waitTimeQuick, "Take a deep breath and get ready – we'll be starting ..."),
			new TutorialStep(0f, "... now!")
		};
		// Set before ExecuteSteps starts, so the count is ready when it runs.
		currentSubStepCount = steps.Count;
		// The intro passes false as the last argument, while the lessons below pass true.
		IEnumerator stepsExec = ExecuteSteps(steps, 0, false);
		while (stepsExec.MoveNext()) {
			yield return stepsExec.Current;
		}
	}

	IEnumerator SubStepExecutionAmateurFirst () {
		List<TutorialStep> steps = new List<TutorialStep> {
			new TutorialStep(waitTimeUsual, "{0}, put your right hand on the arrow key block.", PlayerName),
			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Now, to make a left turn: Use your index finger to hit the left arrow key ..."),
			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Well done!!! Try it again!"),
			new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Great! Now try making a right turn. Use your ring finger!"),
			new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Perfect! ... and ... make another right turn!"),
			new TutorialStep(WaitForMusic, "Yeah! Now you know how to control your cycle. That was easy, wasn't it?"),
			new TutorialStep(waitTimeUsual, "And keep in mind: Index finger on left arrow."),
			new TutorialStep(waitTimeUsual, "Ring finger on right arrow."),
			new TutorialStep(waitTimeQuick, "And the middle finger rests gently on the up arrow!")	
		};
		currentSubStepCount = steps.Count;
		IEnumerator stepsExec = ExecuteSteps(steps, 0, true);
		while (stepsExec.MoveNext()) {
			yield return stepsExec.Current;
		}
	}

	IEnumerator SubStepExecutionAmateurSecond () {
		// The order of the entries is the order in which ExecuteSteps plays them.
		List<TutorialStep> steps = new List<TutorialStep> {
			new TutorialStep(WaitForMusic, "Alright, {0} - now it's time to learn about the trace-walls and walls...", PlayerName),			
			new TutorialStep(waitTimeUsual, "Your vehicles leaves behind traces in the form of walls."),
			new TutorialStep(waitTimeUsual, "In the actual game, these trace-walls should always be avoided."),
			new TutorialStep(waitTimeUsual, "This is the tutorial, so it's not the actual game."),
			new TutorialStep(waitTimeUsual, "So... let's see what happens ..."),
			new TutorialStep(waitTimeUsual, "... You need to trust me, {0}. You're safe!", PlayerName),
			new TutorialStep(waitTimeUsual, "... simply do what I tell you ..."),
			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Do a first left turn!"),
			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "And a second one - I guess you already know what's next..."),
			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Take a deep breath - do a third left-turn - and ... just watch it happen ..."),
			new TutorialStep(waitTimeLong, InitCrashRegistered, HasNotCrashedYet, false, "Good!"),
			new TutorialStep(WaitForMusic, null, HasNotCrashedYet, true, "Um ... my friend - you are supposed to run into your own trace-wall. Make three turns to see what happens!"),
			new TutorialStep(waitTimeUsual, "Very well done, {0}!", PlayerName),
			new TutorialStep(waitTimeUsual, "If this was an actual game - you'd be out of it. But in the tutorial, you only lose your trace-wall!"),		
			new TutorialStep(waitTimeUsual, "Like vehicle's trace-walls, the levels also have walls - these are also to be avoided!"),
			new TutorialStep(waitTimeUsual, SpawnCrashWall, null, false, "Look to your right!!!"),
			new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Now let's try out this final thing while we're safe: make a right turn!"),
			new TutorialStep(waitTimeLong, InitCrashRegistered, HasNotCrashedYet, false, "Thank you for trusting me!"),
			new TutorialStep(WaitForMusic, null, HasNotCrashedYet, true, "Oh my friend - you are supposed to run into the level wall. Make a right turn to see what happens!"),
			new TutorialStep(waitTimeUsual, InitLiftStructureDown, null, false, "Again: Very well done, {0}!", PlayerName),
			new TutorialStep(WaitForMusic),
			new TutorialStep(waitTimeUsual, "Remember: In the actual game, the game is over when that happens - so be careful!"),
			new TutorialStep(waitTimeUsual, "Thank you - this is all you absolutely need to know for now, so ..."),
			new TutorialStep(waitTimeUsual, "... congratulations! You've just completed the first part of this tutorial!"),
			new TutorialStep(waitTimeUsual, "Feel free to play the game now."),
			new TutorialStep(waitTimeUsual, "Or continue - to learn about the camera in Tutorial 2 for Amateurs!"),
			new TutorialStep(waitTimeQuick, "And hey: Gratz! You're not a newbie anymore, {0}!", PlayerName)
		};
		currentSubStepCount = steps.Count;
		IEnumerator stepsExec = ExecuteSteps(steps, 0, true);
		while (stepsExec.MoveNext()) {
			yield return stepsExec.Current;
		}
		// Only when the lesson was neither exited nor stopped: success is reported here and
		// finishedLastStep is set, so RunCurrentStep skips its final status report.
		if (!doExit && doContinue) {
			finishedLastStep = true;
			WebAccess.Instance.RegisterPlaySessionStatus(1,  LevelTime);
		}
	}

	IEnumerator SubStepExecutionCameraIntro () {
		List<TutorialStep> steps = new List<TutorialStep> {
			new TutorialStep(WaitForMusic, "Welcome back, {0}! Now you’ll learn how to control the camera.", PlayerName),
			new TutorialStep(waitTimeUsual, "But first, let me see if you're not a newbie anymore!"),
			new TutorialStep(waitTimeUsual, KeyCode.RightArrow, "Make a right turn!"),
			new TutorialStep(waitTimeUsual, KeyCode.LeftArrow, "And a left turn!"),
			new TutorialStep(waitTimeUsual, "I bow before you, {0}. You're ready to continue!", PlayerName)
		};
		// Same pattern as the lessons above: count first, then forward each yield of ExecuteSteps.
		currentSubStepCount = steps.Count;
		IEnumerator stepsExec = ExecuteSteps(steps, 0, true);
		while (stepsExec.MoveNext()) {
			yield return stepsExec.Current;
		}
	}


		
}
