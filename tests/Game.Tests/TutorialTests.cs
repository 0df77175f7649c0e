using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial parts, started as the menu's tutorial buttons start them and played with keys.
/// </summary>
public class TutorialTests
{
	private static TutorialStateManager Tutorial
	{
		get { return TutorialStateManager.Instance; }
	}

	private static GameGroupData Group
	{
		get { return GameManager.Instance.CurrentGameGroup; }
	}

	/// <summary>
	/// What the menu's "Start Tutorial Part" button does, after the test client's start has run;
	/// returns once the part's first text shows.
	/// </summary>
	private static void StartPart(TutorialStateManager.TutorialLevel level, int maxAllowedProStep)
	{
		BeginPart(level, maxAllowedProStep);
		TestEngine.RunUntil(delegate { return Tutorial.CurrentSubStepCount > 0; }, 600);
	}

	/// <summary>
	/// The same, returning once the part is active, before its first step starts.
	/// </summary>
	private static void BeginPart(TutorialStateManager.TutorialLevel level, int maxAllowedProStep)
	{
		TestEngine.Start("frames 130\n");
		if (Group.IsPlaying)
		{
			Group.GameFinished();
		}
		GUIMainConfig.Instance.selectedGameType = GUIMainConfig.GameType.Tutorial;
		Tutorial.CurrentTutorialLevel = level;
		Tutorial.MaxAllowedProStep = maxAllowedProStep;
		Group.StartTutorialLevel();
		Tutorial.StartSession();
		TestEngine.RunUntil(delegate { return Tutorial.IsActive; }, 600);
	}

	/// <summary>
	/// Leaves the part as the tutorial's exit does and waits for the menu.
	/// </summary>
	private static void ExitPart()
	{
		Tutorial.ExitTutorial();
		TestEngine.RunUntil(delegate { return !Tutorial.IsActive && Application.loadedLevelName == Scenes.StartupLevel; }, 600);
		TestEngine.Run("frames 150\n");
	}

	private static string Keys(params string[] keys)
	{
		string commands = "";
		foreach (string key in keys)
		{
			commands += "key " + key + "\nframes 20\n";
		}
		return TestEngine.Run(commands + "screen\n");
	}

	[Theory]
	[InlineData(TutorialStateManager.TutorialLevel.Newbie, "Now, to make a left turn", "RightArrow", "LeftArrow", "Well done!!! Try it again!")]
	[InlineData(TutorialStateManager.TutorialLevel.Amateur, "Make a right turn!", "LeftArrow", "RightArrow", "And a left turn!")]
	[InlineData(TutorialStateManager.TutorialLevel.Pro, "Go to cockpit view ...", "2", "1", "Turn left ...")]
	public void EachPartStartsAndAdvancesOnTheKeyItAsksFor(TutorialStateManager.TutorialLevel level, string prompt, string otherKey, string key, string next)
	{
		StartPart(level, 0);
		try
		{
			// Return cuts the texts before the prompt short (the Newbie prompt is in step 2).
			for (int i = 0; i < 100 && !TestEngine.Run("screen\n").Contains(prompt); i++)
			{
				Keys("Return");
			}
			int subStep = Tutorial.CurrentSubStepHuman;
			Assert.DoesNotContain(next, Keys(otherKey));
			Assert.Equal(subStep, Tutorial.CurrentSubStepHuman);
			string screen = Keys(key);
			Assert.Contains(next, screen);
			Assert.Equal(subStep + 1, Tutorial.CurrentSubStepHuman);
			Assert.Contains(string.Format("Step {0}/{1}", Tutorial.CurrentStepHuman, Tutorial.CurrentStepCount), screen);
		}
		finally
		{
			ExitPart();
		}
	}

	/// <summary>
	/// An exit before the first step starts ends the part; the step does not start and wait for
	/// its key.
	/// </summary>
	[Fact]
	public void AnExitBeforeTheFirstStepEndsThePart()
	{
		BeginPart(TutorialStateManager.TutorialLevel.Amateur, 0);
		Assert.Equal(0, Tutorial.CurrentSubStepCount);
		ExitPart();
	}

	[Fact]
	public void ACrashRepeatsTheProTraceOffStep()
	{
		StartPart(TutorialStateManager.TutorialLevel.Pro, 9);
		try
		{
			Keys("Tab", "Tab", "Tab", "Tab");
			TestEngine.RunUntil(delegate { return Tutorial.CurrentStepName == "TraceOFF" && TestEngine.Run("screen\n").Contains("Do you remember when to use TraceOFF?"); }, 1200);

			// Into the arena's north wall and back out, as the cycle's turn message puts it.
			MoveCycleDigitally cycle = GameManager.Instance.PlayerSelfData.CycleParameters.MoveCycleDigitally;
			cycle.RPCHandleTurn(new Vector3(0f, 0f, TutorialScenes.TutorialArenaSize * 0.5f - 0.3f), Quaternion.identity, true);
			TestEngine.Run("frames 2\n");
			cycle.RPCHandleTurn(Vector3.zero, Quaternion.Euler(0f, 180f, 0f), true);

			TestEngine.RunUntil(delegate { return TestEngine.Run("screen\n").Contains("Sorry - you didn't make it!"); }, 100);
			Keys("Return", "Return", "Return", "Return");
			TestEngine.RunUntil(delegate { return TestEngine.Run("screen\n").Contains("So let's repeat this ..."); }, 400);
			// RepeatCurrentStep stepped back; the end of the step brings the same step again.
			TestEngine.RunUntil(delegate { return Tutorial.CurrentStep == 3; }, 400);
			TestEngine.RunUntil(delegate { return Tutorial.CurrentStepName == "TraceOFF" && Tutorial.CurrentSubStepHuman == 1; }, 1200);
			Assert.Contains("Get ready for some action, and don't run into any walls!", Keys("Return"));
		}
		finally
		{
			ExitPart();
		}
	}

	/// <summary>
	/// A shoot-wall pickup destroyed in its jump leaves the jumping pickups with its velocity, so the
	/// next one jumps with its own.
	/// </summary>
	[Fact]
	public void APickupDestroyedInItsJumpLetsTheNextOneJump()
	{
		StartPart(TutorialStateManager.TutorialLevel.Pro, 9);
		try
		{
			Keys("Tab", "Tab", "Tab", "Tab", "Tab", "Tab", "Tab");
			TestEngine.RunUntil(delegate { return Tutorial.CurrentStepName == "Shoot Trace-Walls"; }, 1200);
			Func<PowerUp, PowerUp> other = delegate(PowerUp known)
			{
				foreach (PowerUp powerUp in (PowerUp[])UnityEngine.Object.FindObjectsOfType(typeof(PowerUp)))
				{
					if (powerUp.powerUpType == PowerUp.PowerUpType.ShootWall && powerUp != known)
					{
						return powerUp;
					}
				}
				return null;
			};
			TestEngine.RunUntil(delegate { return other(null) != null; }, 1200);
			PowerUp first = other(null);
			UnityEngine.Object.Destroy(first.gameObject);
			TestEngine.RunUntil(delegate { return other(first) != null; }, 100);
			Transform next = other(first).transform;
			float height = next.position.y;
			TestEngine.RunUntil(delegate { return next.position.y > height + 1f; }, 20);
		}
		finally
		{
			ExitPart();
		}
	}

	/// <summary>
	/// The bullet-time trainers ride 195 units out to the sides before they turn ahead, so their walls
	/// make a corridor; after Space each rides its first scripted leg before it turns again.
	/// </summary>
	[Fact]
	public void BulletTimeTrainersMakeTheirCorridorAndRideTheirLegs()
	{
		StartPart(TutorialStateManager.TutorialLevel.Pro, 9);
		try
		{
			Keys("Tab", "Tab", "Tab", "Tab", "Tab", "Tab", "Tab", "Tab");
			TestEngine.RunUntil(delegate { return Tutorial.CurrentStepName == "Bullet-Time" && Tutorial.CurrentSubStepHuman > 1; }, 1200);
			PlayerData player = GameManager.Instance.PlayerSelfData;
			foreach (PowerUp.PowerUpType type in new PowerUp.PowerUpType[] { PowerUp.PowerUpType.SloMo, PowerUp.PowerUpType.SloMo, PowerUp.PowerUpType.ShootWall, PowerUp.PowerUpType.ShootWall, PowerUp.PowerUpType.SpeedUp, PowerUp.PowerUpType.SpeedUp, PowerUp.PowerUpType.SpeedUp, PowerUp.PowerUpType.SpeedUp, PowerUp.PowerUpType.SpeedUp })
			{
				player.AddPowerUp(type);
			}
			for (int i = 0; i < 10 && !TestEngine.Run("screen\n").Contains("Now your trainer-AIs are coming"); i++)
			{
				Keys("Return");
			}
			Transform cycle = player.CycleParameters.transform;
			List<Transform> trainers = new List<Transform>();
			foreach (CycleParameters other in (CycleParameters[])UnityEngine.Object.FindObjectsOfType(typeof(CycleParameters)))
			{
				if (other != player.CycleParameters && Vector3.Distance(other.transform.position, cycle.position) < 1000f)
				{
					trainers.Add(other.transform);
				}
			}
			Assert.Equal(4, trainers.Count);
			Transform blue = trainers.Find(delegate(Transform t) { return Vector3.Dot(t.position - cycle.position, cycle.right) > 40f; });
			TestEngine.RunUntil(delegate { return Vector3.Dot(blue.forward, cycle.right) > 0.99f; }, 100);
			TestEngine.RunUntil(delegate { return Vector3.Dot(blue.forward, cycle.forward) > 0.99f; }, 600);
			foreach (Transform trainer in trainers)
			{
				Assert.True(Mathf.Abs(Vector3.Dot(trainer.position - cycle.position, cycle.right)) > 195f);
			}

			// Space once the player has come abreast of the corridor's mouth (the back wall rises then).
			Vector3 mouth = blue.position;
			TestEngine.RunUntil(delegate { return Vector3.Dot(cycle.position - mouth, cycle.forward) > 10f && TestEngine.Run("screen\n").Contains("Press Space to continue"); }, 1200);
			Vector3 start = blue.position;
			Keys("Space");
			TestEngine.RunUntil(delegate { return Vector3.Dot(blue.forward, cycle.forward) < 0.99f; }, 600);
			Assert.True(Vector3.Distance(start, blue.position) > 55f);
		}
		finally
		{
			ExitPart();
		}
	}

	[Fact]
	public void TabShiftTabAndCtrlRNavigateAndReset()
	{
		StartPart(TutorialStateManager.TutorialLevel.Newbie, 5);
		try
		{
			Keys("Tab");
			TestEngine.RunUntil(delegate { return Tutorial.CurrentStep == 1 && TestEngine.Run("screen\n").Contains("put your right hand on the arrow key block"); }, 800);

			TestEngine.Run("hold LeftShift\nframes 1\n");
			Keys("Tab");
			TestEngine.Run("release LeftShift\nframes 1\n");
			TestEngine.RunUntil(delegate { return Tutorial.CurrentStep == 0 && TestEngine.Run("screen\n").Contains("Welcome to Traces of Illumination"); }, 800);

			TestEngine.Run("hold left ctrl\nframes 1\n");
			string screen = Keys("r");
			TestEngine.Run("release left ctrl\nframes 1\n");
			Assert.Contains("Tutorial reset to initial state!", screen);
			Assert.Equal(0, Tutorial.MaxAllowedProStep);
		}
		finally
		{
			ExitPart();
		}
	}
}
