/*
 * Builds the Pro tutorial as a list of TutorialSteps and then plays it as a coroutine. The
 * greeting and the closing are chosen by MaxAllowedProStep and countAttempts, and a fixed block of
 * key-press challenges sits between them. For each step the loop runs the step's optional init
 * method and then reads nextSpecialOperation. It shows the step's message and waits in real time
 * until CheckContinue releases it. Return, Backspace, allowSkipping and a spawned-cycles jump, all
 * read from lastKeyCode, can change which step comes next. A wrong key on a challenge step either
 * gives a hint or ends the tutorial, setting failedTutorial and raising countAttempts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tutorial state manager.
/// This handles all the interactivity with the player, as well as managing the tutorial artifacts.
/// Tutorials are really just collections of TutorialSteps, which all are displayed in string format
/// one by one, as well as being updated based on a timer or checker function.
/// To skip through these dialogs without altering them, press Return
/// to advance by one step.
/// Note that Backspace is to go BACK one step (like in Word).
/// </summary>
public partial class TutorialStateManager : AnimEffectBox {
	
	#region protected classes
	
	/// <summary>
	/// Tutorial state setter. Advances tutorial per keypress/time.
	/// </summary>
	/// <returns>The coroutine.</returns>
	protected override IEnumerator SetTutorialState()
	{
		// Step indices matter below: the LeftArrow jump counts a fixed offset from the
		// cockpit-view step.
		List<TutorialStep> currentTutorialSteps = new List<TutorialStep>();
		// Depending on different player mindsets, we select different versions of this tutorial.
		if (MaxAllowedProStep == 0) {
			// Wider screens get the longer banner: at a width of 1280 the first string is used, at
			// exactly 1024 the shorter one.
			if (Screen.width > 1024) {
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "~[|\\___/^()~~~|=======|--[__~~^~    Welcome back!    ~^~~__]--|=======|~~~()^\\___/|]~"));
			} else {
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "~[)~~~|=======|--[__~~^~    Welcome back!    ~^~~__]--|=======|~~~(]~"));
			}
			// One earlier attempt gives three lines, two give 'Good luck!!!', and three or more
			// give the capitalised version.
			if (countAttempts > 0) {
				if (countAttempts == 1) {
					currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "I'm glad I didn't scare you, {0}!",PlayerName));
					currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "As this is a Pro Tutorial, it's not meant to be easy"));
					currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "But trust me: It'll be worth going through this!"));
				} else {
					currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Just stay with it, {0} - you'll eventually make it!!!",PlayerName));
					if (countAttempts < 3) {
						currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Good luck!!!"));
					} else {
						currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "GOOD LUCK!!!"));
					}
				}
			}
		} else {
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Hey {0}, I really like that you repeat this!!!",PlayerName));
			// Above 8 the player gets four extra lines, 6 to 8 gives one line, and 1 to 5 gives
			// only the greeting.
			if (MaxAllowedProStep > 8) {
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "If we were still playing the label game, I'd call you a ..."));
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "... veteran of TOI-Tutorial-Action!!!"));
				currentTutorialSteps.Add(new TutorialStep(waitTimeQuick, "But as it is, I just want to thank you for playing!!!"));
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "//~~~~~[_____]~~~~~^^___/^\\___^^~~~~~[_____]~~~~~\\"));
			} else if (MaxAllowedProStep > 5) {
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Honestly: The more you practice, the more fun you'll have!!!"));
			}
		}
		// A first run with MaxAllowedProStep below 2 gets the full explanation, and a higher value
		// gets one line. Any run after a failed attempt gets the 'again' line instead.
		if (countAttempts == 0) {
			if (MaxAllowedProStep < 2) {
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "The Pro-Tutorial is a little bit different ..."));
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "It's kind of like in multiplayer:"));
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Each 'level' in this tutorial is only accessible when you've finished the previous level."));
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "But once you have finished a level, you can choose freely which level you want to play!"));
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "So the further you advance, the more power of choice you get ..."));
				currentTutorialSteps.Add(new TutorialStep(waitTimeLong, "... but just as in physical life: You have to show you're ready first ;-)"));
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "So, {0} - are you really already a TOI-Pro?",PlayerName));
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Let's find out! Get ready for some action!"));
			} else {
				currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "I know you're not an amateur, so let's jump right into the action!"));
			}
		} else {
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "So - again! Concentrate ... and let's PLAY!"));
		}
		// From here on the step order is the same for every variant. The loop stores this step's
		// index in cockpitViewStepIndex when nextSpecialOperation equals DoesntKnowCockpitView
		// after the init method runs.
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.Alpha1, new TutorialStep.TutorialStepInitMethod(SetSpecialOperationDoesntKnowCockpitView), "Go to cockpit view ..."));
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Turn left ..."));
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Turn right ..."));
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Make another left turn ..."));
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.Q, "Now look left!"));
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.E, new TutorialStep.TutorialStepInitMethod(StartAllLeftCycles), "Look right!"));
		currentTutorialSteps.Add(new TutorialStep(waitTimeQuick, new TutorialStep.TutorialStepInitMethod(StartAllLeftCyclesSecond), null, false, "Huh???"));
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.Alpha3, "Switch back to the default camera distance!"));
		// This step has an empty message and calls AllowSkippingNext. Pressing A during its short
		// wait jumps past the following step through the allowSkipping branch.
		currentTutorialSteps.Add(new TutorialStep(waitTimeQuick, new TutorialStep.TutorialStepInitMethod(AllowSkippingNext), null, false, ""));

		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.A, "Now make the camera follow you on the right side. Do you see this?"));
		currentTutorialSteps.Add(new TutorialStep(waitTimeQuick)); // This is "do nothing"
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.Alpha5, new TutorialStep.TutorialStepInitMethod(SetSpecialOperationDoesntKnowOverview), "Interesting ... get an overview of what's going on here!"));
		// This half-second step has no message and is used only to run
		// StartAllLeftCyclesThreeAndFour.
		currentTutorialSteps.Add(new TutorialStep(0.5f, new TutorialStep.TutorialStepInitMethod(StartAllLeftCyclesThreeAndFour), null, false, ""));
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, new TutorialStep.TutorialStepInitMethod(AllowSkippingNext), null, false, "Whoa - look at THAT! I think this is an invitation ..."));
		// This is cockpitViewStepIndex + 14, where the LeftArrow jump lands. Adding or removing
		// steps between the cockpit-view step and this one breaks that offset.
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "These are just AIs, so ... no one will really get hurt when you turn left now!"));
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, new TutorialStep.TutorialStepInitMethod(ResetCyclesSpawned), null, false, "BAM!!!"));
		currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "You know those were not sentient beings, don't you?"));
		currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "In this game, you never harm anything that's alive!"));
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, new TutorialStep.TutorialStepInitMethod(ShowComputerCode), null, false, "All you just did was giving purpose to *this* computer code..."));
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.Alpha2, new TutorialStep.TutorialStepInitMethod(SetSpecialOperationDoesntKnowCloseCameraDistance), "So {0}, one more challenge: Look close! Do you remember how?",PlayerName));
		// This step is built separately so InitMethod can be set after construction. The retry
		// check accepts either Y or Z through KeyCode and AlternativeKeyCode.
		TutorialStep lockBehindStep = new TutorialStep(waitTimeLong, KeyCode.Y, KeyCode.Z, "Now lock the camera behind your cycle - you might use this a lot during the Pro tutorial!");
		lockBehindStep.InitMethod = new TutorialStep.TutorialStepInitMethod(SetSpecialOperationDoesntKnowLockingBehind);
		currentTutorialSteps.Add(lockBehindStep);
		currentTutorialSteps.Add(new TutorialStep(waitTimeLong, KeyCode.Alpha3, "And back to the default camera distance!"));
		// Below 2 the player gets the long closing. It includes the AlmostFailed step, whose
		// message is replaced after any earlier key failure.
		if (MaxAllowedProStep < 2) {
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(SetSpecialOperationAlmostFailed), null, false, "YEAH! I'm really talking to a TOI-Pro here!"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(InitHighLightTutorialNavigation), null, false, "I know you know you can now skip this with the tutorial navigation!"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Soon, you'll be able to jump to any power-up tutorial at will!"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Here's two little secret keys you probably did not know before:"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "The 'Return' (or 'Enter')-key moves to the next step in one section"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "And backspace immediately jumps to the previous step"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "You can try this right now, by hitting backspace, and then return :-)"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "And you can even step through the different sections with TAB (next section) and SHIFT TAB (previous section) - but don't do this now ;-)"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeLong, "So, anyways, thank you for going through this little action-fun-test for true TOI-Pros!"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeLong, "I know this was difficult - and I appreciate your not giving up on it!"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "So now, {0}, as I know I'm talking to a Pro - let's learn about power-ups!",PlayerName));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Power-ups do just what their name says: They power you up!"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "They give you powers!"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Use those powers wisely and you'll have a *lot* of fun in this game!"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeQuick, "But now: Up to the power-ups!"));
		} else {
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(InitHighLightTutorialNavigation), null, false, "Well done, {0} - let me repeat the tutorial navigation:",PlayerName));
			currentTutorialSteps.Add(new TutorialStep(waitTimeQuick, "Step back and forth in tutorial sections:"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeUsual, "Return (next step), Backspace (previous step)"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeLong, "Navigate tutorial sections: TAB (next section), SHIFT TAB (previous section)"));
			currentTutorialSteps.Add(new TutorialStep(waitTimeQuick, "So let's move right on!"));
		}
		// currentSubStepCount and currentSubStep expose the list size and the running index
		// outside this coroutine.
		currentSubStepCount = currentTutorialSteps.Count;

		cyclesSpawned = false;
		// This counter covers the whole run, not one step. A hint on one challenge makes the next
		// wrong key on another challenge a failure, and any value above 0 triggers the
		// AlmostFailed message.
		int timesFailedKeyCode = 0;
		int cockpitViewStepIndex = 0;
		float waitTime;
		IEnumerator waitEnumerator;
		// The condition is rechecked before each step, so clearing continueStep or doContinue
		// stops the run before the next init method is called.
		for (int i = 0; (i < currentTutorialSteps.Count) && (continueStep && doContinue); i++) {
			currentSubStep = i;
			if ((currentTutorialSteps[i].InitMethod != null) && (continueStep && doContinue)) {
				currentTutorialSteps[i].InitMethod();
			}
			if (nextSpecialOperation == SpecialOperation.DoesntKnowCockpitView) {
				cockpitViewStepIndex = i;
			}
			int repeatCount = 0;
			// This is cleared per step so a key pressed during an earlier step cannot satisfy this
			// one.
			lastKeyCode = null;
			// A step may repeat. CheckContinue receives repeatCount, which rises by one on each
			// pass.
			while (CheckContinue(currentTutorialSteps[i], repeatCount)) {
				if ((currentTutorialSteps[i].Message != null) && (continueStep && doContinue)) {
					// The replacement message is shown once. Setting NoOp right away means a
					// repeat of this step shows its own message.
					if ((nextSpecialOperation == SpecialOperation.AlmostFailed) && (timesFailedKeyCode > 0)) {
						ShowMessage("Hm... I'll let you continue, but maybe you should do Tutorial 2 (again) and come back after that ;-)");
						nextSpecialOperation = SpecialOperation.NoOp;
					} else {
						ShowMessage(currentTutorialSteps[i].Message);
					}
				}

				// The enumerator is advanced by hand instead of being yielded whole. That way the
				// wait ends early on Return, on Backspace, or when CheckContinue turns false.
				waitTime = GetWaitTime (currentTutorialSteps [i], true);
				waitEnumerator = TimeManager.WaitForSecondsRealtime (waitTime);
				while (waitEnumerator.MoveNext () && (lastKeyCode != KeyCode.Return) && (lastKeyCode != KeyCode.Backspace) && CheckContinue (currentTutorialSteps [i], repeatCount)) {
					yield return waitEnumerator.Current;
				}

				// Return only cuts the wait short. It is cleared so the checks below don't compare
				// it with step key codes.
				if (lastKeyCode.HasValue && lastKeyCode.Value == KeyCode.Return) {
					lastKeyCode = null;
				}

				if (lastKeyCode.HasValue && lastKeyCode.Value == KeyCode.Backspace) {
					// Together with the for-loop increment, this re-enters the previous step. For
					// example, step 3 becomes 1 here and then 2. Values below -1 are set to -1, so
					// step 0 repeats.
					i -= 2;
					if (i < -1) {
						i = -1;
					}
					break;
				}
				
				// If the player already pressed the following step's key, the index moves onto
				// that step, and the for-loop increment later goes beyond it. The permission is
				// then spent.
				if (allowSkipping) {
					if (lastKeyCode == currentTutorialSteps [i + 1].KeyCode) {
						i++;
						allowSkipping = false;
					}
				}
				
				// While the AI cycles are spawned, LeftArrow ends waiting for the action and sets
				// the index to the 'turn left' step. Once this step's loop ends, the for-loop
				// increment moves to the BAM step.
				if (cyclesSpawned) {
					if (lastKeyCode.HasValue) {
						if (lastKeyCode == KeyCode.LeftArrow) {
							waitForAction = false;
							isGoingLeft = true;
							i = cockpitViewStepIndex + 14;
						}
					}
				}
				if (nextSpecialOperation != SpecialOperation.NoOp) {
					// Here only KeyCode counts as the right key. AlternativeKeyCode is checked
					// only after the extra wait below.
					if (lastKeyCode != currentTutorialSteps [i].KeyCode) {
						if ((continueStep && doContinue)) {
							// A wrong key on the cockpit-view step ends the tutorial at once.
							// Overview and close camera give a hint while timesFailedKeyCode is 0
							// and exit after that. Locking behind never exits; it only changes the
							// hint.
							if (nextSpecialOperation == SpecialOperation.DoesntKnowCockpitView) {
								ShowMessage("If you were a TOI-Pro, you would know how to activate cockpit view! Please do Tutorial 2 for Amateurs first and then come back!");
								countAttempts ++;
								failedTutorial = true;
								ExitTutorial();
							} else if (nextSpecialOperation == SpecialOperation.DoesntKnowOverview) {
								if (timesFailedKeyCode == 0) {
									ShowMessage ("The overview was on 5, so press 5 and concentrate!");
								} else {
									ShowMessage ("Hello? Are you still there??? Sorry, but to keep you from harm, I'll have to ask you to do tutorial 2 before trying this again!");
									countAttempts ++;
									failedTutorial = true;
									ExitTutorial();
								}
							} else if (nextSpecialOperation == SpecialOperation.DoesntKnowCloseCameraDistance) {
								if (timesFailedKeyCode == 0) {
									ShowMessage ("Close camera distance was on 2");
								} else {
									ShowMessage ("You can learn about camera control in Tutorial 2, my Amateur-friend!");
									countAttempts ++;
									failedTutorial = true;
									ExitTutorial();
								}
							} else if (nextSpecialOperation == SpecialOperation.DoesntKnowLockingBehind) {
								if (timesFailedKeyCode == 0) {
									ShowMessage ("You can lock the camera both with Y and Z");
								} else {
									ShowMessage ("Use Y or Z to lock the camera - and consider repeating Tutorial 2, my friend!");
								}
							}
						}
		
						// After the first failure the extra wait uses waitTimeLong, so the player
						// has more time to press the key.
						waitEnumerator = TimeManager.WaitForSecondsRealtime (timesFailedKeyCode != 0 ? waitTimeLong : waitTimeUsual);
						while (waitEnumerator.MoveNext () && CheckContinue (currentTutorialSteps [i], repeatCount)) {
							yield return waitEnumerator.Current;
						}
						// If neither accepted key came during the extra wait, the index drops by
						// two, as in the Backspace branch. The while loop is not left, so the
						// checks that follow and CheckContinue use the step two places earlier.
						if ((lastKeyCode != currentTutorialSteps [i].KeyCode) &&
							(lastKeyCode != currentTutorialSteps[i].AlternativeKeyCode)) {
							i -= 2;
						}
						timesFailedKeyCode ++;
					}
				}
				repeatCount++;
			}
			// Both are reset after every step, so a skip permission or special operation never
			// carries into the next step.
			allowSkipping = false;
			nextSpecialOperation = SpecialOperation.NoOp;
		}
	}
	
	
    #endregion
}
