/*
 * Runs the scripted Map and Jump power-up lessons and spawns the power-ups and opponent cycles
 * they use around the player's cycle. Each lesson coroutine builds a list of TutorialStep objects,
 * stores its length in currentSubStepCount, and then hands every value yielded by ExecuteSteps
 * back to Unity. The Map lesson picks first-time or repeat wording by comparing MaxAllowedProStep
 * with CurrentStep. SpawnSlowDownCycles shares the flags cyclesSpawned, isGoingLeft and
 * waitForAction with the rest of the class, and the jump lesson clears cyclesSpawned first, which
 * re-arms that coroutine's one-shot guard.
 */
#region using directives
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
#endregion

public partial class TutorialStateManager : AnimEffectBox 
{
	#region IENumerators
	/// <summary>
	/// Waits 0.7 s before reading the player's cycle transform, so the spawn point is based on
	/// where the cycle is after the delay. The offset is in the cycle's local axes: z along
	/// forward, y along up, x along right. For example, offset (2, 0, 20) puts the power-up 20
	/// units ahead of the cycle and 2 units to its right.
	/// </summary>
	private IEnumerator SpawnPowerUpRelativeToCycle(Vector3 offset, PowerUp.PowerUpType powerUpType)
	{
		yield return new WaitForSeconds(0.7f);
		CycleParameters cycleParameters = GameManager.Instance.PlayerSelfData.CycleParameters;
		Vector3 position = cycleParameters.transform.position + cycleParameters.transform.forward*offset.z
					+ cycleParameters.transform.up*offset.y + cycleParameters.transform.right*offset.x;
		SpawnPowerUp(powerUpType, position, fallingPowerups);
	}
		
	/// <summary>
	/// Spawns up to four opponent cycles behind and to the left of the player. It only moves on to
	/// the next spawn after other code clears waitForAction, and it gives up on further spawns once
	/// isGoingLeft is set. Whatever was spawned then gets SlowDown and is crashed 5 s later.
	/// </summary>
	private IEnumerator SpawnSlowDownCycles()
	{
		// cyclesSpawned makes this a one-shot: a second start returns at once until something
		// clears the flag again.
		if(cyclesSpawned)
			yield break;
		// isGoingLeft is cleared before the first wait so that a value left over from earlier
		// cannot cancel the spawns.
		isGoingLeft = false;
		cyclesSpawned = true;
		yield return new WaitForSeconds(0.5f);
		CycleParameters p1 = null, p2 = null, p3 = null, p4 = null;
		CycleParameters c = GameManager.Instance.PlayerSelfData.CycleParameters;
		c.MoveCycleDigitally.RemoveWalls(false, true, false);
		// With leftRightDistance = 10, the first cycle appears 7 units to the left of the player
		// and 23 units behind, facing the same way as the player's cycle.
		Vector3 pos = c.transform.position - c.transform.right*leftRightDistance*0.7f - c.transform.forward*leftRightDistance*2.3f;
		p1 = SpawnCycle ("", new Color(0, 0, 1), pos, c.transform.rotation);
		// Polls once per frame until waitForAction is cleared or isGoingLeft is set. If
		// waitForAction is already false, it does not wait at all.
		while(waitForAction && !isGoingLeft)
			yield return new WaitForEndOfFrame();
		if(!isGoingLeft)
		{
			// Sets waitForAction again so that the next wait loop blocks until the flag is cleared
			// once more.
			waitForAction = true;
			yield return new WaitForSeconds(0.4f);
			// Each later cycle is placed further left and further back: here 14 units left and 27
			// behind for leftRightDistance = 10.
			pos = c.transform.position - c.transform.right*leftRightDistance*1.4f - c.transform.forward*leftRightDistance*2.7f;
			p2 = SpawnCycle ("", new Color(1, 0.6f, 1), pos, c.transform.rotation);
		}
		while(waitForAction && !isGoingLeft)
			yield return new WaitForEndOfFrame();
		if(!isGoingLeft)
		{
			waitForAction = true;
			yield return new WaitForSeconds(0.75f);
			pos = c.transform.position - c.transform.right*leftRightDistance*2.8f - c.transform.forward*leftRightDistance*5;
			p3 = SpawnCycle ("AI-G*", new Color(1, 1, 0, 1), pos, c.transform.rotation);
		}
		// The third and fourth cycles come out 0.25 s apart with no wait for action between them,
		// so one cleared flag releases both.
		if(!isGoingLeft)
		{
			yield return new WaitForSeconds(0.25f);
			pos = c.transform.position - c.transform.right*leftRightDistance*3.5f - c.transform.forward*leftRightDistance*5.5f;
			p4 = SpawnCycle ("Dark AI", new Color(0, 0, 0), pos, c.transform.rotation);
			// The flag is set only after the fourth cycle appears, so the wait loop below holds
			// back the slowdown until it is cleared again.
			waitForAction = true;
		}
		// Once isGoingLeft is set, any remaining spawns are skipped, and those variables stay
		// null.
		while(waitForAction && !isGoingLeft)
			yield return new WaitForEndOfFrame();
		// The null checks cover cycles that were never spawned because isGoingLeft cut the
		// sequence short.
		if(p1 != null)
		{
			// Adds the power-up to the cycle's data and also applies the speed change on its
			// handler directly.
			p1.PlayerData.AddPowerUp(PowerUp.PowerUpType.SlowDown);
			p1.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SlowDown);
		}
		if(p2 != null)
		{
			p2.PlayerData.AddPowerUp(PowerUp.PowerUpType.SlowDown);
			p2.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SlowDown);
		}
		if(p3 != null)
		{
			p3.PlayerData.AddPowerUp(PowerUp.PowerUpType.SlowDown);
			p3.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SlowDown);
		}
		if(p4 != null)
		{
			p4.PlayerData.AddPowerUp(PowerUp.PowerUpType.SlowDown);
			p4.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SlowDown);
		}
		// Clears isGoingLeft now that it has done its job here, so the flag starts out false for
		// later use.
		isGoingLeft = false;
		// The slowed cycles keep driving for 5 s before they are crashed.
		yield return new WaitForSeconds(5);
		if(p1 != null)
		{
			// The crash passes the cycle's own collider and null as the second argument.
			p1.MoveCycleDigitally.CycleCollisions.CycleCrashed(p1.collider, null);//poor guy
		}
		if(p2 != null)
		{
			p2.MoveCycleDigitally.CycleCollisions.CycleCrashed(p2.collider, null);//poor guy
		}
		if(p3 != null)
		{
			p3.MoveCycleDigitally.CycleCollisions.CycleCrashed(p3.collider, null);//poor guy
		}
		if(p4 != null)
		{
			p4.MoveCycleDigitally.CycleCollisions.CycleCrashed(p4.collider, null);//poor guy
		}
	}
	
	/// <summary>
	/// Builds the Map lesson. The test MaxAllowedProStep &lt; CurrentStep + 1 chooses the
	/// first-time wording. For example, with CurrentStep 3 and MaxAllowedProStep 3, the test 3 &lt;
	/// 4 is true, so the long intro is used. With MaxAllowedProStep 4 the test is false, and the
	/// shorter repeat wording is used.
	/// </summary>
	private IEnumerator TutorialSteps_PowerUpMap()
	{
        // Create list of steps!
        List<TutorialStep> tutorialSteps = new List<TutorialStep>();
		if(MaxAllowedProStep < CurrentStep + 1)
		{
			tutorialSteps.Add(new TutorialStep(WaitForMusic, "Let's start with something very simple, but quite useful:"));
			// On the first-time path the Map power-up is spawned by the second step. On the repeat
			// path it is spawned by the first step.
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, InitSpawnPowerUpMap, null, false, "The Map"));
		}
		else
		{
			tutorialSteps.Add(new TutorialStep(WaitForMusic, InitSpawnPowerUpMap, null, false, "Let's repeat how the Map power-up works:"));
		}
		// This step uses CheckPowerUpMapNotCollected as its check and passes true. The lesson
		// cannot be followed past here before the power-up is picked up.
		tutorialSteps.Add(new TutorialStep(waitTimeLong, null, CheckPowerUpMapNotCollected, true, "Drive right through the power-up to collect it!"));
		if(MaxAllowedProStep < CurrentStep + 1)
		{
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "That was easy, wasn't it?"));
			// AllowSkippingNext runs as this step's action, ahead of the key prompt two steps
			// later.
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, AllowSkippingNext, null, false, "Now, {0}, how do you activate this?", PlayerName));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, AllowSkippingNext, null, false, "Look at the power-up icon ..."));
			// This step is tied to KeyCode.M, the key that activates the Map.
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, KeyCode.M, "Can you see the key M in there? That's how you do it - press M!"));
	    	tutorialSteps.Add(new TutorialStep(waitTimeLong, "Very well done, now do a few turns and look at the map"));
		}
		else
		{
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, KeyCode.M, "Remember: Each power-up is activated by pushing the key in the power-up icon; " +
                                                      "M in this case, so push M!"));
		}
		tutorialSteps.Add(new TutorialStep(waitTimeUsual, "The map is obviously most useful when you're in cockpit view or close view."));
		// The extra block depends only on MaxAllowedProStep being above 8, not on CurrentStep. It
		// can therefore appear on both the first-time and the repeat path.
		if(MaxAllowedProStep > 8)
		{
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "You just found an easter-egg ;-)"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "An undocumented feature!"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Available only to those who play the Map tutorial after they have finished the Pro-Tutorial"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "... and to those lucky ones who experiment with the keyboard while the Map is one ;-)"));
			// This step is tied to KeyCode.Alpha6 and is followed by a quick step with no text.
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, KeyCode.Alpha6, "Ok - try 6 and do turns ..."));
	    	tutorialSteps.Add(new TutorialStep(waitTimeQuick));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "You can switch this on and off as often as you wish..."));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "And on 7, 8, 9 - the Map has a good time"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "... and ine and ime still don't really rhyme ;-)"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Well 7 zooms a bit in, and 9 a bit out"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "And 8 is the default"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "7 should be very helpful for small resolutions"));
            tutorialSteps.Add(new TutorialStep(waitTimeUsual, "While 9 should be really nice if you have a very high screen resolution..."));
            tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Now, {0}, you know something, that only few people know", PlayerName));
            tutorialSteps.Add(new TutorialStep(waitTimeUsual, "But you should know: This feature exists due to the lovely support ..."));
            tutorialSteps.Add(new TutorialStep(waitTimeUsual, "... of the folks at the Unity forums: forum.unity3d.com ;-)"));
            tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Who were among the first to ever play Trace on Illumination"));
            tutorialSteps.Add(new TutorialStep(waitTimeUsual, "And provided GRREEEEAT feedback!"));
		}
		tutorialSteps.Add(new TutorialStep(waitTimeUsual, "You keep the map while you're playing in a level."));
		tutorialSteps.Add(new TutorialStep(waitTimeUsual, "This whole Pro tutorial counts as one level."));
		tutorialSteps.Add(new TutorialStep(waitTimeUsual, "You need a new map after you've left any level."));
        tutorialSteps.Add(new TutorialStep(waitTimeUsual, "The power-up itself, however - like all power-ups ..."));
		tutorialSteps.Add(new TutorialStep(waitTimeUsual, "... stays with you between levels."));
		// The same first-time test picks between a short note and a numbered list of the cases
		// where power-ups are removed.
		if(MaxAllowedProStep < CurrentStep + 1)
		{
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "Except for when I use my power to take all power-ups away from you ..."));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "... so you can't do unexpected things in my tutorial ;-)"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "You also lose power-ups when you switch between different game modes " +
																	"(Tutorial, Single Player etc.)"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "And if you play multiplayer (as you should): " +
																	"Also when you leave one and join another game group!"));
		}
		else
		{
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "However, all power-ups are removed in the following situations:"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "1. When changing between game modes (Tutorial, Single Player, Multiplayer etc.)"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "2. In Multiplayer, when joining another game group than the one you had been playing with"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "This is so that everyone starts equal when coming to a new game group..."));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "3. When Rowan was too lazy to think about what could happen if a player entered " +
																	"a step in the tutorial, packed with power-ups"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "... sometimes, I do avoid the unexpected ;-)"));
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "This 3rd situation only applies to the tutorial you're currently playing, so don't worry ;-)"));
		}
		tutorialSteps.Add(new TutorialStep(waitTimeUsual, "So use your map-power-ups carefully and only when the need arises (or you got plenty)!"));
		// The closing hint is only added on the first-time path.
		if(MaxAllowedProStep < CurrentStep + 1)
		{
			tutorialSteps.Add(new TutorialStep(waitTimeUsual, "There's one advanced level where you're really lost without a map ;-)"));
		}

        // The count is taken after all the conditional adds, so it matches the steps actually
        // built for this run.
        currentSubStepCount = tutorialSteps.Count;
		// ExecuteSteps is driven by hand inside this coroutine, so stopping this coroutine also
		// stops the steps.
		IEnumerator stepsExec = ExecuteSteps(tutorialSteps, 0, true);
		while(stepsExec.MoveNext())
			yield return stepsExec.Current;
	}

	/// <summary>
	/// Builds the Jump lesson from a fixed list. In order, it spawns three Jump power-ups, waits
	/// for them to be collected, and prompts for the space bar. It then spawns test cycles and two
	/// platforms, with StartWaitingForAction and StopWaitingForAction bracketing the jump test.
	/// Steps with only a duration add pauses without text.
	/// </summary>
	private IEnumerator TutorialSteps_PowerUpJumpPart1()
	{
        // Create list of steps!
        List<TutorialStep> tutorialSteps = new List<TutorialStep>
        {
            new TutorialStep(WaitForMusic, "Do you like to fly?"),
            new TutorialStep(waitTimeUsual, "I certainly do!"),
            new TutorialStep(waitTimeUsual, "BMX-Freestyle, Snowboarding, Windsurfing ..."),
            new TutorialStep(waitTimeQuick, "... and now, there's Traces of Illumination - with the Jump-power-up!!!"),
            new TutorialStep(waitTimeUsual, ";-)"),
            new TutorialStep(waitTimeUsual, InitSpawnPowerUpsJump, null, false, "Look!"),

            new TutorialStep(waitTimeLong, null, CheckPowerUpsJumpNotCollected, true, "Collect all three, and watch the number on the power-up icon!"),
            new TutorialStep(waitTimeUsual, "Great - do you see that this counted up to three?"),
            new TutorialStep(waitTimeUsual, "You can stack power-ups - which allows power-up farming between levels!!!"),

            new TutorialStep(0.5f, StartWaitingForAction, null, false, "Can you see how to jump?"),
            new TutorialStep(waitTimeUsual, AllowSkippingNext, null, false, ""),
            new TutorialStep(waitTimeLong, KeyCode.Space, "Jump is activated by pushing the space bar on your keyboard. Now try it - once!"),

            new TutorialStep(0.6f),
            new TutorialStep(0.6f),

            new TutorialStep(7.5f, InitSpawnCyclesForJumpTest, null, false, "Cool - isn't it? But also useful ... let's see ..."),

            new TutorialStep(waitTimeLong, KeyCode.Space, "You'll just need to time your jump well, and it will be easy!"),

            new TutorialStep(waitTimeLong, StopWaitingForAction, null, false, "Very well done!"),

            new TutorialStep(waitTimeUsual, SpawnJumpPlatform01, null, false, "Well, {0}, jumping over trace-walls is not the only thing you can do ...", PlayerName),
            new TutorialStep(waitTimeLong, "You can jump on this platform, and then simply ride Over The Edge to get back down!"),

            new TutorialStep(waitTimeLong),

            new TutorialStep(waitTimeUsual, InitSpawnPowerUpJump, null, false, "Now I feel generous - you'll get another Jump-power-up! And I'll show you something!"),

            new TutorialStep(waitTimeUsual, SpawnJumpPlatform02, null, false, "To leave this one without crashing, you'll have to jump Over The Edge!"),
            new TutorialStep(waitTimeUsual, "And you can do that by using the Jump Area up there - something that you'll only see in multiplayer!"),
            new TutorialStep(waitTimeLong, "... and of course, in this tutorial ;-)"),

            new TutorialStep(waitTimeLong),
            
            new TutorialStep(waitTimeLong),
            new TutorialStep(waitTimeQuick, "Oh well, enough airtime for now...")
        };
		
        currentSubStepCount = tutorialSteps.Count;
		// Clears the one-shot guard so SpawnSlowDownCycles can run again during this lesson's
		// cycle test.
		cyclesSpawned = false;
		
		// Starts at index 0 and forwards each yielded value, just as the Map lesson does.
		IEnumerator stepsExec = ExecuteSteps(tutorialSteps, 0, true);
		while(stepsExec.MoveNext())
			yield return stepsExec.Current;
	}
	#endregion
}
