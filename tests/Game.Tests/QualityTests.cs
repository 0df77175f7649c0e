/*
 * Sets the simulated frame rate through EngineHost.FrameRate and checks QualityManager's
 * measurements and its automatic steps of QualitySettings.currentLevel. Every test that changes
 * the rate puts 50 fps back in a finally block. Standalone objects carrying ExplosionCamera,
 * particle settings and quality switches are created, run for a few frames and checked against the
 * current level and the manager's disable flags. StartWith brings each test to a known starting
 * state.
 */
using System;
using UnityEngine;
using Xunit;

public class QualityTests
{
	/// <summary>
	/// Starts the game past the test client's settings and sets the quality state the test needs.
	/// </summary>
	private static QualityManager StartWith(QualityLevel level, bool autoAdaption)
	{
		// 150 frames take the start past the test client's own quality settings, so the values set
		// below are not changed back.
		TestEngine.Start("frames 150\n");
		QualityManager quality = QualityManager.Instance;
		// Automatic adaption stays off unless the test asks for it, and every explosion effect is
		// turned on.
		quality.DisableAutoAdaption = !autoAdaption;
		quality.DisableAllImageEffects = false;
		quality.DisableExplosionEffects = false;
		quality.DisableSelfExplosionEffects = false;
		QualitySettings.currentLevel = level;
		return quality;
	}

	[Fact]
	public void FrameRateFiguresAreMeasuredOverTheFramesSinceTheReset()
	{
		QualityManager quality = StartWith(QualityLevel.Good, false);
		try
		{
			quality.ResetMinMax();
			TestEngine.Run("frames 10\n");
			EngineHost.FrameRate = 25f;
			TestEngine.Run("frames 10\n");

			// The current and lowest rate are the last 10 frames' 25 fps; the highest is the first
			// 10 frames' 50 fps.
			Assert.Equal(25f, quality.CurrentFPS, 1);
			Assert.Equal(25f, quality.MinFPS, 1);
			Assert.Equal(50f, quality.MaxFPS, 1);
			// 20 frames in 10 x 0.02 s + 10 x 0.04 s.
			Assert.Equal(33.3f, quality.AvgFPS, 1);

			// After a reset, only the new frames count: all five ran at 25 fps.
			quality.ResetMinMax();
			TestEngine.Run("frames 5\n");
			Assert.Equal(25f, quality.MaxFPS, 1);
			Assert.Equal(25f, quality.AvgFPS, 1);
		}
		finally
		{
			EngineHost.FrameRate = 50f;
		}
	}

	[Fact]
	public void AutomaticAdjustmentStepsTheLevelByTheAverageFrameRateWhileOn()
	{
		QualityManager quality = StartWith(QualityLevel.Good, true);
		try
		{
			// At 10 fps, 40 frames (4 s) are enough to step Good down to Simple.
			EngineHost.FrameRate = 10f;
			TestEngine.Run("frames 40\n");
			Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);

			// 50 fps for 200 frames does not step the level back up.
			EngineHost.FrameRate = 50f;
			TestEngine.Run("frames 200\n");
			Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);

			// 100 fps for 350 frames steps it back to Good.
			EngineHost.FrameRate = 100f;
			TestEngine.Run("frames 350\n");
			Assert.Equal(QualityLevel.Good, QualitySettings.currentLevel);

			// With adaption off, the same slow rate no longer changes the level.
			quality.DisableAutoAdaption = true;
			EngineHost.FrameRate = 10f;
			TestEngine.Run("frames 40\n");
			Assert.Equal(QualityLevel.Good, QualitySettings.currentLevel);
		}
		finally
		{
			EngineHost.FrameRate = 50f;
			// Leaves adaption off, as StartWith does by default.
			quality.DisableAutoAdaption = true;
		}
	}

	/// <summary>
	/// Creates a camera object with an ExplosionCamera whose limits, damping and zipp times are
	/// fixed here, so the ranges checked in the tests follow from these numbers.
	/// </summary>
	private static ExplosionCamera ExplosionCameraObject()
	{
		GameObject cameraObject = new GameObject("ExplosionTestCamera");
		cameraObject.AddComponent<Camera>();
		ExplosionCamera explosion = cameraObject.AddComponent<ExplosionCamera>();
		explosion.ownMaxGlowIntensity = 2f;
		explosion.ownMaxMotionBlurAmount = 0.8f;
		explosion.opponentMaxGlowIntensity = 1f;
		explosion.opponentMaxMotionBlurAmount = 0.5f;
		explosion.opponentExpMinDistFactorForBlur = 0.9f;
		explosion.ownExplosionDamping = 5f;
		explosion.opponentExplosionDamping = 5f;
		explosion.switchOffThreshold = 0.05f;
		explosion.zippTimeX = 0.5f;
		explosion.zippTimeY = 1f;
		return explosion;
	}

	[Fact]
	public void ExplosionsObeyTheImageEffectSwitchesAndQualityThresholds()
	{
		QualityManager quality = StartWith(QualityLevel.Good, false);
		ExplosionCamera explosion = ExplosionCameraObject();
		GlowEffect glow = explosion.GetComponent<GlowEffect>();
		MotionBlur blur = explosion.GetComponent<MotionBlur>();

		// With all image effects off, neither kind of explosion turns on the glow.
		quality.DisableAllImageEffects = true;
		explosion.ExplodeSelf(true);
		explosion.ExplodeOpponent(1.5f);
		Assert.False(glow.enabled);
		quality.DisableAllImageEffects = false;

		// Good: opponents glow without blur (blur from Beautiful on), the own explosion blurs.
		explosion.ExplodeOpponent(1.5f);
		TestEngine.Run("frames 1\n");
		Assert.True(glow.enabled);
		Assert.False(blur.enabled);
		Assert.InRange(glow.glowIntensity, 1.2f, 1.5f);
		// Within 100 frames the glow fades out and the explosion component switches itself off.
		TestEngine.Run("frames 100\n");
		Assert.False(glow.enabled);
		Assert.False(explosion.enabled);

		explosion.ExplodeSelf(true);
		Assert.True(blur.enabled);
		// A running own explosion is not cut by an opponent's.
		explosion.ExplodeOpponent(0.35f);
		TestEngine.Run("frames 1\n");
		Assert.InRange(glow.glowIntensity, 1.6f, 2f);
		TestEngine.Run("frames 100\n");

		// At Beautiful, an opponent explosion blurs at 1, above opponentExpMinDistFactorForBlur
		// 0.9, but not at 0.35.
		QualitySettings.currentLevel = QualityLevel.Beautiful;
		explosion.ExplodeOpponent(0.35f);
		Assert.False(blur.enabled);
		explosion.ExplodeOpponent(1f);
		Assert.True(blur.enabled);
		TestEngine.Run("frames 100\n");
		// With explosion effects off, the opponent's explosion still glows but no longer blurs.
		quality.DisableExplosionEffects = true;
		explosion.ExplodeOpponent(1f);
		Assert.True(glow.enabled);
		Assert.False(blur.enabled);
		TestEngine.Run("frames 100\n");

		// At Simple, opponents give no glow, and the own explosion glows without blur.
		QualitySettings.currentLevel = QualityLevel.Simple;
		explosion.ExplodeOpponent(1.5f);
		Assert.False(glow.enabled);
		explosion.ExplodeSelf(true);
		Assert.True(glow.enabled);
		Assert.False(blur.enabled);
		TestEngine.Run("frames 100\n");
		QualitySettings.currentLevel = QualityLevel.Good;
		// With self-explosion effects off, the own explosion does not blur.
		quality.DisableSelfExplosionEffects = true;
		explosion.ExplodeSelf(true);
		Assert.False(blur.enabled);
	}

	[Fact]
	public void FadeToWhiteStaysOnAndZippShrinksTheViewUntilTheCameraIsOff()
	{
		StartWith(QualityLevel.Good, false);
		ExplosionCamera explosion = ExplosionCameraObject();
		GlowEffect glow = explosion.GetComponent<GlowEffect>();

		// FadeToWhite keeps the glow on above 0.5, even after 100 frames.
		explosion.FadeToWhite();
		TestEngine.Run("frames 100\n");
		Assert.True(glow.enabled);
		Assert.True(glow.glowIntensity > 0.5f);

		// After 25 frames (0.5 s, zippTimeX), the width has shrunk to 0.005 while the height is
		// still larger.
		explosion.Zipp();
		TestEngine.Run("frames 25\n");
		Assert.True(explosion.camera.enabled);
		Assert.Equal(0.005f, explosion.camera.rect.width, 3);
		Assert.True(explosion.camera.rect.height > 0.005f);
		// After 51 frames in all (1.02 s, past zippTimeY of 1 s), the camera is switched off.
		TestEngine.Run("frames 26\n");
		Assert.False(explosion.camera.enabled);
	}

	[Fact]
	public void ParticlesAndQualityObjectsFollowTheLevel()
	{
		StartWith(QualityLevel.Fantastic, false);
		GameObject particles = new GameObject("TestParticles");
		particles.AddComponent<ParticleQualitySettings>();
		ParticleEmitter emitter = particles.particleEmitter;
		ParticleRenderer particleRenderer = particles.GetComponent<ParticleRenderer>();
		GameObject detail = new GameObject("TestDetail");
		DisableForQualityLevels disable = new GameObject("TestDisable").AddComponent<DisableForQualityLevels>();
		disable.objectToDisable = detail;
		// Two frames let the new components apply the Fantastic settings.
		TestEngine.Run("frames 2\n");
		Assert.Equal(0.1f, emitter.maxSize, 3);
		Assert.Equal(50f, emitter.maxEmission, 3);
		Assert.True(particleRenderer.castShadows);
		Assert.True(detail.active);

		// After a level change, 12 frames are enough for the objects to follow it.
		QualitySettings.currentLevel = QualityLevel.Fastest;
		TestEngine.Run("frames 12\n");
		Assert.Equal(0.2f, emitter.maxSize, 3);
		Assert.Equal(10f, emitter.minEmission, 3);
		Assert.False(particleRenderer.castShadows);
		Assert.False(detail.active);

		QualitySettings.currentLevel = QualityLevel.Good;
		TestEngine.Run("frames 12\n");
		Assert.Equal(0.14f, emitter.maxSize, 3);
		Assert.Equal(30f, emitter.maxEmission, 3);
		Assert.True(particleRenderer.castShadows);
		Assert.True(detail.active);
	}
	[Fact]
	public void InARoundModelsAndParticlesFollowTheLevelAndANearbyCrashExplodesOnTheMainCamera()
	{
		// Starting at Fast, the player's cycle keeps its high-detail model while the opponent's
		// switches to the low one.
		QualityManager quality = StartWith(QualityLevel.Fast, false);
		TestEngine.StartRound(GUIMainConfig.GameType.Practice);
		GameGroupData group = GameManager.Instance.CurrentGameGroup;
		PlayerData player = GameManager.Instance.PlayerSelfData;
		CycleParameters own = player.CycleParameters;
		CycleParameters opponent = group.GetTeamByIndex(1).TeamMembers[0].CycleParameters;
		TestEngine.Run("frames 12\n");
		Assert.True(own.cycleModelHi.active);
		Assert.False(opponent.cycleModelHi.active);
		Assert.True(opponent.cycleModelLo.active);
		Assert.Equal(0.18f, own.saviorParticles.maxSize, 3);
		// Names over the other cycles, facing the main camera; none over the player's own.
		Transform label = opponent.transform.FindChild("PlayerName");
		Assert.Equal(opponent.PlayerData.PlayerName, ((TextMesh)label.GetComponent(typeof(TextMesh))).text);
		Assert.True(Vector3.Dot(label.forward, CameraManager.Instance.CameraMain.transform.forward) > 0.99f);
		Assert.False(own.transform.FindChild("PlayerName").gameObject.active);

		// At Beautiful, the opponent gets the high-detail model and the savior particles shrink
		// from 0.18 to 0.12.
		QualitySettings.currentLevel = QualityLevel.Beautiful;
		TestEngine.Run("frames 12\n");
		Assert.True(opponent.cycleModelHi.active);
		Assert.False(opponent.cycleModelLo.active);
		Assert.Equal(0.12f, own.saviorParticles.maxSize, 3);

		// The opponent runs into the north wall about 20 units ahead of the player.
		own.MoveCycleDigitally.RPCHandleTurn(new Vector3(10f, 0f, 80f), Quaternion.Euler(0f, 90f, 0f), true);
		opponent.MoveCycleDigitally.RPCHandleTurn(new Vector3(0f, 0f, LevelScenes.ArenaSize * 0.5f - 0.3f), Quaternion.identity, true);
		TestEngine.Run("frames 2\n");
		Camera main = CameraManager.Instance.CameraMain;
		GlowEffect glow = (GlowEffect)main.GetComponent(typeof(GlowEffect));
		Assert.True(glow.enabled);
		Assert.True(((MotionBlur)main.GetComponent(typeof(MotionBlur))).enabled);
		ExplosionCamera explosion = (ExplosionCamera)main.GetComponent(typeof(ExplosionCamera));
		// The nearby crash glows above opponentMaxGlowIntensity on the main camera.
		Assert.True(glow.glowIntensity > explosion.opponentMaxGlowIntensity);
		// Waits up to 400 frames for the round to end and the startup level to load.
		TestEngine.RunUntil(delegate { return Application.loadedLevelName == Scenes.StartupLevel; }, 400);
		QualitySettings.currentLevel = QualityLevel.Good;
	}
	[Fact]
	public void DisableOnServerSwitchesOffOrDestroysOnASimplifiedServer()
	{
		TestEngine.Start("frames 1\n");
		NetworkManager network = NetworkManager.Instance;
		GameObject visual;
		GameObject destroyed;
		// No frame runs with the server flags on: the menu would take them for a server's.
		network.isStandaloneServer = true;
		network.isServerSimplified = true;
		try
		{
			visual = new GameObject("TestVisual");
			// Added while the server flags are on, so it switches the object off.
			visual.AddComponent<DisableOnServer>();
			destroyed = new GameObject("TestDestroyed");
			// The object is inactive while the component is added, so the component does not start
			// before destroyOnServer is set; activating it then starts the component with the flag
			// on.
			destroyed.active = false;
			destroyed.AddComponent<DisableOnServer>().destroyOnServer = true;
			destroyed.active = true;
		}
		finally
		{
			// The finally block turns the flags off before any frame runs, even if the setup
			// throws.
			network.isStandaloneServer = false;
			network.isServerSimplified = false;
		}
		TestEngine.Run("frames 1\n");
		Assert.False(visual.active);
		// The flagged object has been destroyed, and the other still exists but is inactive.
		Assert.True(destroyed == null);
		Assert.True(visual != null);
	}
}
