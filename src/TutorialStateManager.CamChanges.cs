/*
 * Holds the camera-control chapters of the tutorial. Each Step method builds an ordered list of
 * TutorialStep entries, which carry a wait time, optionally one or two KeyCodes, an optional
 * action and a text. The method stores the list length in currentSubStepCount, then runs the list
 * through ExecuteSteps and passes on each value it yields. StepLeftAndRight also hooks in
 * InitStepCycleSpawn, which starts StepCycleSpawn on its own coroutine. That coroutine shares the
 * cyclesSpawned and waitForAction flags with the rest of the class and moves ahead only when
 * waitForAction is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TutorialStateManager : AnimEffectBox
{
	/// <summary>
	/// Goes through the camera distances in the order 5, 4, 3, 2, 1 and ends on 3. Entries that
	/// carry a KeyCode use waitTimeLong, and text-only entries use waitTimeUsual or WaitForMusic.
	/// </summary>
	private IEnumerator StepPerspective()
	{
		var stepsDisplayList = new List<TutorialStep>
		{
			new TutorialStep(WaitForMusic, "There's five different camera distances available in Traces of Illumination."),
			new TutorialStep(waitTimeUsual, "Put your left hand on the keyboard..."),
			new TutorialStep(waitTimeLong, KeyCode.Alpha5, "Let's start with the overview: Press 5."),
			new TutorialStep(WaitForMusic, "Ok, this gives you an overview."),
			new TutorialStep(waitTimeUsual, "But: It's quite far, so be careful when using this ..."),
			new TutorialStep(waitTimeUsual, "... Objects may be closer than they appear to be ;-) "),
			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "When you do turns, the camera takes a long time to turn with you ... make a left turn ..."),
			new TutorialStep(waitTimeUsual, "... wait and see ..."),
			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Again (turn left) ... you see what I mean?"),
			new TutorialStep(waitTimeUsual, "... veeerrryy sloohohow ..."),
			new TutorialStep(waitTimeLong, KeyCode.Alpha4, "The far distance is on 4 – give it a try. Press 4!"),
			new TutorialStep(waitTimeUsual, "This still lets you see a lot, but is a bit closer. Try turns – the camera now reacts a bit faster."),
			new TutorialStep(waitTimeLong, KeyCode.Alpha3, "You already know 3 – let's return to this, which is the default."),
			new TutorialStep(waitTimeUsual, "Good!"),
			new TutorialStep(waitTimeUsual, "It's a good compromise between seeing a large area and the camera reacting quickly."),
			new TutorialStep(waitTimeLong, KeyCode.Alpha2, "For a more action oriented view, try 2, which is the close distance!"),
			new TutorialStep(waitTimeUsual, "See how quickly the camera reacts now when you do turns?"),
			new TutorialStep(waitTimeUsual, "Finally - this one's for really cool people:"),
			new TutorialStep(waitTimeLong, KeyCode.Alpha1, "Cockpit view! Press 1!"),
			new TutorialStep(waitTimeUsual, "YEAH!!!"),
			new TutorialStep(waitTimeLong, "Play with this for a moment - and remember: You're safe in the tutorial!"),
			new TutorialStep(waitTimeLong, KeyCode.Alpha3, "Finally, let's return to the default view: Press 3!"),
		};

		// Adds the extra lines only when MaxAllowedProStep is greater than the step after the
		// current one. With CurrentStep 4, a MaxAllowedProStep of 5 gives 5 > 5, which is false,
		// while 6 gives true. The new entries go after the closing "Press 3" entry, so they play
		// last.
		if (MaxAllowedProStep > CurrentStep + 1)
		{
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "Oh ... wait a minute ..."));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "You're repeating this!"));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "You have already finished the Pro-Tutorial and are beyond labels!"));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "Thank you for checking in the Amateur-Tutorial again ..."));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "So, let me give you some secret ;-)"));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "Remember that cool scene when you turn left in the beginning of the Pro-Tutorial?"));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "That's also available to you now!"));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "It's on the zero-keys: 0!"));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "And this works both on the alphanumeric keyboard (as the others) ..."));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "... as well as on the numeric keypad (if you have one)!"));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "The numeric keypad is cool because that way you can activate this with your right little finger ;-)"));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "So now you can easily check if there's anybody following you."));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "You switch this on and off by pressing the key."));
			stepsDisplayList.Add(new TutorialStep(waitTimeUsual, "Just like when you're locking you're camera behind your tracer ..."));
		}

		// The count is taken after the optional lines are added, so it is 22 for the base list and
		// 36 with the 14 extra entries.
		currentSubStepCount = stepsDisplayList.Count;
		// Moves ExecuteSteps forward by hand and yields every value it produces, so this method
		// ends only after the whole list has run.
		IEnumerator executeSteps = ExecuteSteps(stepsDisplayList);
		while (executeSteps.MoveNext())
		{
			yield return executeSteps.Current;
		}
	}

	/// <summary>
	/// Teaches how turning moves the camera to one side and how A and D switch it. The "{0}"
	/// entries take PlayerName as their format argument.
	/// </summary>
	private IEnumerator StepLeftRightViews()
	{
		var stepsDisplayList = new List<TutorialStep>
		{
			new TutorialStep(waitTimeUsual, "Ok, {0}, now to give you some more control...", PlayerName),

			new TutorialStep(waitTimeLong, KeyCode.RightArrow, "First, make a right turn."),
			new TutorialStep(waitTimeUsual, "You see, the camera is looking at you from the right side..."),

			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Now make a left turn!"),
			new TutorialStep(waitTimeUsual, "The camera is now left of your vehicle."),

			new TutorialStep(waitTimeLong, KeyCode.A, "You can change that: Press A!"),
			new TutorialStep(waitTimeUsual, "You see how it switched?"),

			new TutorialStep(waitTimeLong, KeyCode.D, "Want to go back? Press D!"),
			new TutorialStep(waitTimeUsual, "Back you are, just like after the left turn."),

			new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Now make a right turn"),
			new TutorialStep(waitTimeLong, KeyCode.D, "And press D"),
			new TutorialStep(waitTimeLong, KeyCode.A, "And A to get back!"),
			new TutorialStep(waitTimeUsual, "Very nice!"),

			new TutorialStep(waitTimeQuick, "So you see, {0}: You have a lot of control!", PlayerName),
		};

		currentSubStepCount = stepsDisplayList.Count;
		IEnumerator executeSteps = ExecuteSteps(stepsDisplayList);
		while (executeSteps.MoveNext())
		{
			yield return executeSteps.Current;
		}
	}

	/// <summary>
	/// The entry after the Q prompt carries InitStepCycleSpawn as its action. The two zero-wait
	/// entries carry StopWaitingForAction with no text and sit right after the "And right!" and
	/// "And left!" prompts.
	/// </summary>
	private IEnumerator StepLeftAndRight()
	{
		var stepsDisplayList = new List<TutorialStep>
		{
			new TutorialStep(waitTimeUsual, "What about looking left or right?"),
			new TutorialStep(waitTimeLong, KeyCode.Alpha1, "Ok, go to cockpit view (Press 1)!"),
			new TutorialStep(waitTimeUsual),
			new TutorialStep(waitTimeLong, KeyCode.Q, "Now, to look to your left side, press and hold Q!"),
			new TutorialStep(waitTimeUsual, InitStepCycleSpawn, null, false, "Well done, right on!!!"),
			new TutorialStep(waitTimeLong, KeyCode.E, "To look to you right side, press and hold E!"),
			new TutorialStep(waitTimeQuick, "Perfect!"),
			new TutorialStep(waitTimeLong, KeyCode.Alpha2, "This also works in the close view: Press 2"),
			new TutorialStep(waitTimeLong, KeyCode.E, "Now look right (E)!"),
			new TutorialStep(waitTimeLong, KeyCode.Q, "And left (Q)!"),
			new TutorialStep(waitTimeLong, KeyCode.E, "And right!"),
			new TutorialStep(0, StopWaitingForAction, null, false),
			new TutorialStep(waitTimeLong, KeyCode.Q, "And left! Let's dance!!!"),
			new TutorialStep(0, StopWaitingForAction, null, false),
			new TutorialStep(waitTimeUsual, "Yeah! Electric Explosions! Sounds and looks cool and one gets hurt!"),
			new TutorialStep(waitTimeUsual, "Be aware, however, that the more distance the camera has ..."),
			new TutorialStep(waitTimeLong, KeyCode.Alpha5, "... try it in the overview for an extreme example ... (Press 5!)"),
			new TutorialStep(waitTimeUsual, "... the slower you look ..."),
			new TutorialStep(waitTimeLong, KeyCode.E, "Try looking right again (E)"),
			new TutorialStep(waitTimeUsual, "... you'll have to be patient ..."),
			new TutorialStep(waitTimeQuick, "But ..."),
			new TutorialStep(waitTimeLong, KeyCode.Alpha2, "Go to the close view: 2"),
			new TutorialStep(waitTimeLong, KeyCode.E, "Now look right (E)"),
			new TutorialStep(waitTimeLong, KeyCode.Alpha5, "Now go to the overview, pressing 5 while you still hold E!"),
			new TutorialStep(waitTimeLong, KeyCode.D, "And keep left-side view with D!"),

			new TutorialStep(waitTimeQuick, "So you see, {0}: Camera control is an Art!", PlayerName),
		};

		currentSubStepCount = stepsDisplayList.Count;
		IEnumerator executeSteps = ExecuteSteps(stepsDisplayList);
		while (executeSteps.MoveNext())
		{
			yield return executeSteps.Current;
		}
	}

	/// <summary>
	/// Starts the two demo cycles of StepLeftAndRight, which its StopWaitingForAction steps crash.
	/// </summary>
	private void InitStepCycleSpawn()
	{
		// Starts no second spawn coroutine while cyclesSpawned is set, for example if this step
		// list is repeated before the earlier sequence has finished.
		if (!cyclesSpawned)
		{
			StartCoroutine(StepCycleSpawn());
		}
	}

	private IEnumerator StepCycleSpawn()
	{
		// The flag is set before the first yield, so any InitStepCycleSpawn call during the
		// half-second delays is already ignored. StartWaitingForAction comes before spawning so
		// that the loop below has something to wait on.
		cyclesSpawned = true;
		StartWaitingForAction();
		yield return new WaitForSeconds(0.5f);

		CycleParameters playerCycle = GameManager.Instance.PlayerSelfData.CycleParameters;
		// Places each cycle leftRightDistance to the side of the player along the player's right
		// axis, facing the same way. For a player at the origin facing +z with a distance of 5,
		// the left cycle sits at (-5,0,0) and the right one at (5,0,0).
		var leftCyclePos = playerCycle.transform.position - playerCycle.transform.right*leftRightDistance;
		// The left cycle is opaque red and the right one opaque green. Their spawns are half a
		// second apart.
		var leftCycle = SpawnCycle("Leftie", new Color(1, 0, 0, 1), leftCyclePos, playerCycle.transform.rotation);
		yield return new WaitForSeconds(0.5f);

		var rightCyclePos = playerCycle.transform.position + playerCycle.transform.right*leftRightDistance;
		var rightCycle = SpawnCycle("Rightie", new Color(0, 1, 0, 1), rightCyclePos, playerCycle.transform.rotation);

		// Checks waitForAction once per frame. Nothing in this coroutine clears it, so the
		// sequence is held here until another part of the class does.
		while (waitForAction)
		{
			yield return new WaitForEndOfFrame();
		}

		// Waiting is switched on again before the first crash, so the next loop blocks until
		// waitForAction is cleared a second time.
		StartWaitingForAction();
		yield return new WaitForSeconds(0.5f);
		// The right cycle crashes first, half a second after the first wait ends. Its own collider
		// is passed, and null is the second argument.
		rightCycle.moveCycleDigitally.CycleCollisions.CycleCrashed(rightCycle.collider, null);

		while (waitForAction)
		{
			yield return new WaitForEndOfFrame();
		}

		// No StartWaitingForAction comes before this crash, so the left cycle crashes half a
		// second after the second wait ends.
		yield return new WaitForSeconds(0.5f);
		leftCycle.moveCycleDigitally.CycleCollisions.CycleCrashed(leftCycle.collider, null);

		// The flag is reset only after both crashes, so a new pair cannot be spawned while this
		// sequence is still running.
		ResetCyclesSpawned();
	}

	/// <summary>
	/// Entries with two KeyCodes, here Y and Z, are used for locking the camera and for unlocking
	/// it. The two entries with only waitTimeQuick and no text act as short pauses in the flow.
	/// </summary>
	private IEnumerator StepLockedView()
	{
		var stepsDisplayList = new List<TutorialStep>
		{
			new TutorialStep(waitTimeUsual, "If you prefer the camera locked behind ..."),
			new TutorialStep(waitTimeUsual, "... as my brother does ..."),
			new TutorialStep(waitTimeUsual, "... this is also possible ..."),
			new TutorialStep(waitTimeLong, KeyCode.Alpha3, "Make sure you are in the default distance: Press 3!"),
			new TutorialStep(waitTimeLong, KeyCode.Y, KeyCode.Z, "Now, to lock the camera, press Z or Y!"),
			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Make a left turn"),
			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "And another one"),
			new TutorialStep(waitTimeLong, KeyCode.RightArrow, "And turn right..."),
			new TutorialStep(waitTimeUsual, "Very good!"),
			new TutorialStep(waitTimeUsual, "In some levels, this will help you a lot!"),
			new TutorialStep(waitTimeUsual, "But be aware ..."),
			new TutorialStep(waitTimeLong, KeyCode.Alpha5, "... as usual, the farther your camera is (Press 5 for overview)"),
			new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Turn left!"),
			new TutorialStep(waitTimeLong, KeyCode.Alpha3, "The slower it reacts (Press 3)"),
			new TutorialStep(waitTimeQuick, "And ..."),
			new TutorialStep(waitTimeUsual, "... to switch this wonderful feature off ..."),
			new TutorialStep(waitTimeLong, KeyCode.Y, KeyCode.Z, "... you probably guessed it: Just press Y (or Z) again!"),
			new TutorialStep(waitTimeQuick),
			new TutorialStep(waitTimeQuick, "So you see, {0}: This game is *so* coooool!", PlayerName)
		};

		// Same count-then-forward pattern as the other chapters: the count covers every entry,
		// including the text-less pause entry.
		currentSubStepCount = stepsDisplayList.Count;
		IEnumerator executeSteps = ExecuteSteps(stepsDisplayList);
		while (executeSteps.MoveNext())
		{
			yield return executeSteps.Current;
		}
	}
}
