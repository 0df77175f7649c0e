/*
 * Runs the later sections of the tutorial as Unity coroutines and holds the small helpers those
 * sections call: spawning pickups, cycles and scene structures, gating steps, and fading out. Each
 * ExecuteProSteps coroutine sets up a scene, then waits in a loop until waitForAction is cleared
 * by StopWaitingForAction or a fired-item handler, then tidies up. Most finish by setting
 * doContinue true and continueStep false, the flags CheckContinue reads. Demo sub-steps run
 * through ExecuteStepsWithBranch, which stops them early once a break predicate fails. The
 * structure spawners share one pattern: find a named scene object, place it relative to the
 * player's cycle, store it in structure and set liftStructure.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public partial class TutorialStateManager : AnimEffectBox
{

    /// <summary>
    /// Draws codeTexture at codePos at its natural size, faded by codeOpacity, but only while
    /// AnimateBoxEffects over the whole screen returns true.
    /// </summary>
    private void DrawCodeTexture()
    {
        Rect imagePosition = new Rect(codePos.x, codePos.y, codeTexture.width, codeTexture.height);
        Vector2 pivot = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        Color transparentColor = new Color(1f, 1f, 1f, codeOpacity);

        GUI.color = transparentColor;

        Rect completeScreen = new Rect(0, 0, Screen.width, Screen.height);

        // The box animation runs over the whole screen rect, and the texture is drawn only on
        // frames where it reports true.
        if (AnimateBoxEffects(completeScreen))
        {
            if (AllAnimationsDone)
            {
                // ScaleAroundPivot and RotateAroundPivot change GUI.matrix, so the label drawn
                // next is stretched and turned about the screen centre. This happens only once
                // every box animation has finished.
                GUIUtility.ScaleAroundPivot(codeStretch, pivot);
                GUIUtility.RotateAroundPivot(codeRotation, pivot);
            }
            GUI.Label(imagePosition, codeTexture);
        }

        // GUI.color is global to the OnGUI pass, so it is reset here; otherwise later GUI draws
        // would inherit codeOpacity.
        GUI.color = Color.white;
    }

    private IEnumerator SpawnCyclesForLeftTurnDisaster()
    {
		// The sub-steps of "disaster-left" run from its BreakAt offset with music-synced waits.
		// They are cut off as soon as bullet time is active, and no follow-up steps run after the
		// break.
		yield return StartCoroutine(ExecuteStepsWithBranch(((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["disaster-left"].SubSteps,
		    ((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["disaster-left"].BreakAt,
		    delegate
		    {
		        return !GameManager.Instance.CurrentGameGroup.TimeManager.IsBulletTime;
		    },
		    null,
		    true
		));
    }

    public IEnumerator ExecuteProSteps2()
    {
		// Restores the camera and normal time inside EffectMonitor.CallMonitored before the demo
		// structure is lowered.
		EffectMonitor.CallMonitored(delegate()
		{
			CameraManager.Instance.SetCameraBackToLastForTutorial();
			GameManager.Instance.CurrentGameGroup.TimeManager.setNormalTime();
		});

        DestroyCameraAutomationStructure();

        yield return new WaitForSeconds(waitTimeUsual);

        // CheckContinue needs both continueStep and doContinue to be true, so this pair lets the
        // step loop go on only once continueStep is set true again.
        doContinue = true;
        continueStep = false;

        yield return new WaitForSeconds(waitTimeUsual);

		// The new cycle sits at the world origin with no rotation. The next line assumes it is
		// AllCycles[0].
		SpawnCycle("Napoleon", Color.red, Vector3.zero, Quaternion.identity);

        AiManager.Instance.AllCycles[0].CurrentBrainState = Brain.BrainState.AvoidWall;
        yield return new WaitForSeconds(waitTimeQuick);

        // Subtracting (135, -90, -200) puts the camera 135 units toward -x, 90 up and 200 toward
        // +z of the cycle. The aim point sits 25 units back on each axis from the cycle.
        Vector3 camTargetPosition = AiManager.Instance.AllCycles[0].transform.position - new Vector3(135, -90, -200);
        Vector3 camAimPosition = AiManager.Instance.AllCycles[0].transform.position - new Vector3(25, 25, 25);

        EffectMonitor.CallMonitored(delegate()
        {
			CameraManager.Instance.SetNewCameraMapPositionForTutorial(camTargetPosition, camAimPosition);
			// The slow motion starts together with the camera move, so the player sees the new
			// camera angle at reduced speed.
			GameManager.Instance.CurrentGameGroup.TimeManager.setSloMo(70f);
		});
    }

    /// <summary>
    /// Returns true while the player holds no Map pickup. It serves as a step check that keeps a
    /// step waiting until a Map has been collected.
    /// </summary>
    private bool CheckPowerUpMapNotCollected()
    {
        PlayerData player = GameManager.Instance.PlayerSelfData;

        if (player.PowerUpCount(PowerUp.PowerUpType.Map) < 1)
        {
            return true;
        }
        return false;
    }

    private void InitSpawnPowerUpMap()
    {
        StartCoroutine(SpawnPowerUpRelativeToCycle(powerUpPositionMap, PowerUp.PowerUpType.Map));
    }

    /// <summary>
    /// Instantiates powerUpPrefab at the given world position, sets its type, activates it and adds
    /// it to PowerUpsOnField. Later steps read that list by index, such as PowerUpsOnField[0]. The
    /// coroutine yields one frame at the end, so a caller doing yield return StartCoroutine(...)
    /// resumes on the following frame.
    /// </summary>
    private IEnumerator SpawnPowerUp(PowerUp.PowerUpType type, Vector3 powerUpPosition)
    {
        Transform powerUpTransform = (Transform)Instantiate(powerUpPrefab);

        powerUpTransform.position = powerUpPosition;

        PowerUp powerUp = (PowerUp)powerUpTransform.GetComponent(typeof(PowerUp));
        powerUp.powerUpType = type;
        powerUp.Activate();

        GameManager.Instance.CurrentGameGroup.PowerUpsOnField.Add(powerUpTransform);

        // The pitch of the falling sound is picked from 0.93 to 1.08, so pickups spawned close
        // together don't sound identical.
        powerUp.powerUpFalling.pitch = UnityEngine.Random.RandomRange(0.93f, 1.08f);
		SoundManager.Instance.PlayEffect(powerUp.powerUpFalling);

        yield return null;
    }

    /// <summary>
    /// Runs two wait-for-action phases. The first points at the marker child on the first AI cycle.
    /// After clearing the player's power-ups, the second points at the marker child on the first
    /// pickup on the field. Finally the minimap is hidden, the camera restored and the cycles
    /// removed.
    /// </summary>
    public IEnumerator ExecuteProSteps3()
    {
		EffectMonitor.CallMonitored(delegate()
		{
			GameManager.Instance.CurrentGameGroup.TimeManager.setNormalTime();
		});

        // The pointer's Beep is played before Activate, so the sound and the highlight start in
        // the same frame.
        SoundManager.Instance.PlayEffect(AiManager.Instance.AllCycles[0].transform.FindChild("MapCollected_Target_0").GetComponent<GUITutorialPointer>().Beep);
        AiManager.Instance.AllCycles[0].transform.FindChild("MapCollected_Target_0").GetComponent<GUITutorialPointer>().Activate();

        NavigationManager.Instance.ActivateArrow();

        waitForAction = true;

        // Polls once per frame. Only StopWaitingForAction or a fired-item handler clears
        // waitForAction, so the coroutine stays here until one of them runs.
        while (waitForAction)
        {
            yield return new WaitForEndOfFrame();
        }

        AiManager.Instance.AllCycles[0].CurrentBrainState = Brain.BrainState.AvoidWall;

        yield return new WaitForSeconds(waitTimeQuick);

        // The Map collected in the previous phase is taken away here, so the next collection
        // starts from zero.
        GameManager.Instance.PlayerSelfData.ClearPowerUps();

        SoundManager.Instance.PlayEffect(GameManager.Instance.CurrentGameGroup.PowerUpsOnField[0].transform.FindChild("MapToCollect_Target_1").GetComponent<GUITutorialPointer>().Beep);
        GameManager.Instance.CurrentGameGroup.PowerUpsOnField[0].transform.FindChild("MapToCollect_Target_1").GetComponent<GUITutorialPointer>().Activate();

        RemovePowerUpsFromScene();

        waitForAction = true;

        while (waitForAction)
        {
            yield return new WaitForEndOfFrame();
        }

        AiManager.Instance.AllCycles[0].CurrentBrainState = Brain.BrainState.AvoidWall;
        NavigationManager.Instance.HideMinimap();

        EffectMonitor.CallMonitored(delegate()
        {
		    CameraManager.Instance.SetCameraBackToLastForTutorial();
        });

        yield return new WaitForSeconds(waitTimeUsual);

        DestroyAllCycles();

        doContinue = true;
        continueStep = false;
    }

    /// <summary>
    /// Returns true until the player holds three Jump pickups, for example with 2 held it stays
    /// true.
    /// </summary>
    private bool CheckPowerUpsJumpNotCollected()
    {
        PlayerData player = GameManager.Instance.PlayerSelfData;

        if (player.PowerUpCount(PowerUp.PowerUpType.Jump) < 3)
        {
            return true;
        }
        return false;
    }

    private void InitSpawnPowerUpsJump()
    {
        StartCoroutine(SpawnPowerUpsJumpAroundCycle(true));
    }

    private void InitSpawnPowerUpJump()
    {
        StartCoroutine(SpawnPowerUpsJumpAroundCycle(false));
    }

    /// <summary>
    /// With all set, spawns three Jump pickups at fixed world offsets with waitTimeUsual between
    /// them. Otherwise it spawns a single one at the index equal to the Jump count the player holds
    /// now, so holding 1 places it at (10, 2, 10).
    /// </summary>
    private IEnumerator SpawnPowerUpsJump(bool all)
    {
		Vector3[] powerUpPositionJump = new[] { new Vector3(0, 2, 5), new Vector3(10, 2, 10), new Vector3(-10, 2, 10) };

        if (all)
        {
            int maxPowerUps = 3;
            for (int i = 0; i < maxPowerUps; i++)
            {
                yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.Jump, powerUpPositionJump[i]));
                yield return new WaitForSeconds(waitTimeUsual);
            }
        }
        else
        {
            // The index follows collection progress: the next pickup appears at the next position
            // in the array.
            yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.Jump, powerUpPositionJump[GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.Jump)]));
        }
        yield return null;
    }

    private void InitSpawnCyclesForJumpTest()
    {
        if (!cyclesSpawned)
        {
            StartCoroutine(CyclesMoveDigitallyWhileJumping());
        }
    }

    /// <summary>
    /// Runs the "jump-answer" sub-steps without music sync for as long as the player has neither
    /// hit a wall nor made a plane transition. When that check fails, it runs the two steps at
    /// indices 3 and 4 of the same list as the branch.
    /// </summary>
    private IEnumerator SpawnCyclesForJumpTest()
    {
		yield return StartCoroutine(ExecuteStepsWithBranch(((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["jump-answer"].SubSteps,
		    ((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["jump-answer"].BreakAt,
		    delegate
		    {
		        return WallOrFloorOrRollConnected();
		    },
		    ((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["jump-answer"].SubSteps.GetRange(3, 2),
		    false
		));
    }


    /// <summary>
    /// Clears the field, shows the on-screen type of navigation arrow and waits for the player's
    /// action. It then hides the arrow, restores the camera and lowers the camera demo structure.
    /// </summary>
    public IEnumerator ExecuteProSteps4()
    {
		EffectMonitor.CallMonitored(delegate()
		{
			CameraManager.Instance.SetCameraBackToLastForTutorial();
			GameManager.Instance.CurrentGameGroup.TimeManager.setNormalTime();
		});

        // One end-of-frame yield lets the monitored camera and time reset take effect before the
        // cycles are destroyed.
        yield return new WaitForEndOfFrame();

        DestroyAllCycles();

        EffectMonitor.CallMonitored(delegate()
        {
		    NavigationManager.Instance.ActivateArrow(NavigationManager.ArrowPointingType.Screen);
        });

        waitForAction = true;

        while (waitForAction)
        {
            yield return new WaitForEndOfFrame();
        }

        NavigationManager.Instance.HideArrow();

        EffectMonitor.CallMonitored(delegate()
        {
		    CameraManager.Instance.SetCameraBackToLastForTutorial();
        });

        DestroyCameraAutomationStructure();

        yield return new WaitForSeconds(waitTimeUsual);

        doContinue = true;
        continueStep = false;
    }

    private void InitSpawnPowerUpSmoke()
    {
        StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.Smoke, powerUpPositionMap));
    }

    private void InitSpawnCycleForSmoke()
    {
        if (!cyclesSpawned)
        {
            StartCoroutine(SpawnSmokingCycle());
        }
    }

    /// <summary>
    /// Spawns one AI cycle, gives the player a single smoke charge aimed at it, and waits first
    /// until the charge is used and then until the smoke effect ends. The AI cycle is then recorded
    /// as game over and removed, and control goes back to the player.
    /// </summary>
    private IEnumerator SpawnCycleForSmoke()
    {
        AiManager.Instance.CyclesInGame = 1;
        AiManager.Instance.AllowAiRematch = true;

		TRaceDiagnostics.LogEvent("SpawnCycleForSmoke()");

        // Setting cyclesSpawned here makes the !cyclesSpawned guards in the Init methods skip a
        // second spawn while this one runs. ResetCyclesSpawned clears it.
        cyclesSpawned = true;

        Spawner.Instance.SpawnNewLevelCycle();

        // SpawnNewLevelCycle doesn't return the cycle, so the code polls each frame until
        // AiManager lists one.
        while (AiManager.Instance.AllCycles.Count < 1)
        {
            yield return new WaitForEndOfFrame();
        }

        GameObject smokeTargetMarker = MarkSmokeTarget();

        bool minimapOpened = false;

        // SmokeOne counts the charge MarkSmokeTarget granted. The loop ends once it drops to zero,
        // which means the player has fired it.
        while (GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.SmokeOne) > 0)
        {
            // minimapOpened makes the info sound play only on the first frame the minimap is seen
            // open, not on every frame it stays open.
            if (NavigationManager.Instance.IsOpen && !minimapOpened)
            {
                minimapOpened = true;
				SoundManager.Instance.PlayEffect(NavigationManager.Instance.InfoSound);
            }

            yield return new WaitForEndOfFrame();
        }

        smokeTargetMarker.SetActive(false);

        // After the charge is fired, waits until no Smoke effect is still active before the AI
        // cycle is counted as beaten.
        while (GameManager.Instance.PlayerSelfData.PowerUpActiveCount(PowerUp.PowerUpType.Smoke) > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        // The first AI cycle's data goes into GameOverCycles before the AI cycles are destroyed,
        // while it can still be read.
        CoreCycleData.Instance.GameOverCycles.Add(AiManager.Instance.AllCycles[0].PlayerData);

		AmmunitionManager.Instance.clearAll();

        AiManager.Instance.DestroyAllAiCycles();
        AddControlls(Brain.BrainState.Idle);

        yield return new WaitForSeconds(waitTimeQuick);

        doContinue = true;
        continueStep = false;
    }

    /// <summary>
    /// Hides the minimap if it is open, starts the speed-up section, then runs the "speedup-answer"
    /// sub-steps from offset 0 without music sync. Which of those sub-steps run depends on the
    /// Skipped flags that SpawnCyclesSpeedUp sets.
    /// </summary>
    public IEnumerator ExecuteProSteps5()
    {
		EffectMonitor.CallMonitored(delegate()
		{
			if (NavigationManager.Instance.IsOpen)
			{
				NavigationManager.Instance.HideMinimap();
			}
		});

        yield return new WaitForEndOfFrame();

        TutorialStateManager.Instance.StartSpeedUpSectionPart1();

        yield return new WaitForSeconds(waitTimeUsual);

        // If rematches are still allowed from an earlier section, they are turned off and leftover
        // AI cycles removed before the answer steps begin.
        if (AiManager.Instance.AllowAiRematch)
        {
            AiManager.Instance.AllowAiRematch = false;
            AiManager.Instance.DestroyAllAiCycles();
            yield return new WaitForSeconds(waitTimeUsual);
        }

        yield return StartCoroutine(ExecuteSteps(((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["speedup-answer"].SubSteps, 0, false));
    }

    /// <summary>
    /// Moves currentStep back by one. Nothing here checks the lower end.
    /// </summary>
    public void RepeatCurrentStep()
    {
        currentStep--;
    }

    public void InitSpawnPowerUpRemoveOwnWall()
    {
        StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.DropWall, powerUpPositionDropWall));
    }

    /// <summary>
    /// The three coroutines start in the same frame and run side by side. None waits for the
    /// others.
    /// </summary>
    public void InitSpawnCyclesRemoveOwnWall()
    {
        if (!cyclesSpawned)
        {
            StartCoroutine(SpawnCrashWallRemoveOwnWall());
            StartCoroutine(InitSpawnPowerUpsSlowDown(0, null));
            StartCoroutine(InitSpawnPowerUpsSpeedUp(0));
        }
    }

    /// <summary>
    /// Waits waitTimeLong, then places the crash wall at the player's cycle using its current pose.
    /// </summary>
    private IEnumerator SpawnCrashWallLeft()
    {
        yield return new WaitForSeconds(waitTimeLong);
        SpawnBackWall(GameManager.Instance.PlayerSelfData.CycleParameters);
    }

    private IEnumerator SpawnCyclesRemoveOwnWallLeft()
    {
		yield return StartCoroutine(ExecuteStepsWithBranch(((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["remove-wall-left"].SubSteps,
		    ((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["remove-wall-left"].BreakAt,
		    delegate
		    {
		        return !GameManager.Instance.CurrentGameGroup.TimeManager.IsBulletTime;
            },
		    null,
		    true
		));
    }

    /// <summary>
    /// Same as the left variant but with the "remove-wall-right" sub-steps. It also breaks as soon
    /// as bullet time starts.
    /// </summary>
    private IEnumerator SpawnCyclesRemoveOwnWallRight()
    {
		yield return StartCoroutine(ExecuteStepsWithBranch(((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["remove-wall-right"].SubSteps,
		    ((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["remove-wall-right"].BreakAt,
		    delegate
		    {
		        return !GameManager.Instance.CurrentGameGroup.TimeManager.IsBulletTime;
		    },
		    null,
		    true
		));
    }

    /// <summary>
    /// Points at the first two pickups on the field, which InitSpawnPowerUpsSlowDown provides, and
    /// waits for the player's action. It then clears the cycles, ammunition and pickups.
    /// </summary>
    public IEnumerator ExecuteProSteps6()
    {
        yield return new WaitForEndOfFrame();

        EffectMonitor.CallMonitored(delegate()
        {
		    CameraManager.Instance.SetCameraBackToLastForTutorial();
        });

        // PowerUpsOnField[0] and [1] are read by position, so this step needs at least two pickups
        // on the field in spawn order.
        SoundManager.Instance.PlayEffect(GameManager.Instance.CurrentGameGroup.PowerUpsOnField[0].transform.FindChild("SlowDown_Target_1").GetComponent<GUITutorialPointer>().Beep);

        GameManager.Instance.CurrentGameGroup.PowerUpsOnField[0].transform.FindChild("SlowDown_Target_1").GetComponent<GUITutorialPointer>().Activate();
        SoundManager.Instance.PlayEffect(GameManager.Instance.CurrentGameGroup.PowerUpsOnField[1].transform.FindChild("SlowDown_Target_2").GetComponent<GUITutorialPointer>().Beep);
        GameManager.Instance.CurrentGameGroup.PowerUpsOnField[1].transform.FindChild("SlowDown_Target_2").GetComponent<GUITutorialPointer>().Activate();

        NavigationManager.Instance.ActivateArrow();
        GUISystemMessages.Instance.HideHUDIconFlash(HUDIcon.ExtraInfo);

        waitForAction = true;

        while (waitForAction)
        {
            yield return new WaitForEndOfFrame();
        }

        NavigationManager.Instance.HideArrow();

        DestroyAllCycles();

		AmmunitionManager.Instance.clearAll();

        RemovePowerUpsFromScene();

        doContinue = true;
        continueStep = false;
    }

    /// <summary>
    /// Sets liftStructureDown and starts music transition 0 in the same call.
    /// </summary>
    private void InitTransitionSound()
    {
        liftStructureDown = true;
        MusicManager.Instance.PlayTransition(0);
    }

    public void InitSpawnPowerUpsSlowDown()
    {
        StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.SlowDown, powerUpPositionSlowDown[0]));
        StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.SlowDown, powerUpPositionSlowDown[1]));
    }

    /// <summary>
    /// Moves the scene object "Tutorial_SlowDownMaze" in front of the player by
    /// slowDownMazeDistance along the cycle's own forward, up and right axes, turned to match the
    /// cycle.
    /// </summary>
    private void SpawnSlowDownMaze()
    {
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        Vector3 structurePosition = player.transform.position + player.transform.forward * slowDownMazeDistance.z + player.transform.up * slowDownMazeDistance.y + player.transform.right * slowDownMazeDistance.x;

        // x and y are snapped to the nearest multiple of 10. For example 47.3 becomes round(4.73)
        // = 5, times 10 = 50. z keeps its exact value.
        structurePosition.x = Mathf.RoundToInt(structurePosition.x * 0.1f) * 10;
        structurePosition.y = Mathf.RoundToInt(structurePosition.y * 0.1f) * 10;

        // The maze is an object already placed in the tutorial level, not an instance. It is only
        // moved and raised, so a second call moves the same object again.
        GameObject prefabSlowDownMaze = GameObject.Find("Tutorial_SlowDownMaze");

		if (prefabSlowDownMaze == null)
		{
			log.Fatal("Cannot find Tutorial_SlowDownMaze!!! - was it renamed? Should be in tutorial level!!!");
		}
		else
		{
			SoundManager.Instance.PlayEffect(prefabSlowDownMaze.audio);
			structure = prefabSlowDownMaze.transform;
			structure.position = (structurePosition);
			structure.rotation = (player.transform.rotation);
			liftStructure = true;
		}
    }

    /// <summary>
    /// Marks the first three AI cycles with blinking pointers and waits for the player's action. It
    /// then destroys the first player object, removes the cycles, turns on Cycle.autoPull and
    /// spawns the slow-down maze.
    /// </summary>
    public IEnumerator ExecuteProSteps7()
    {
        yield return new WaitForEndOfFrame();

        RemovePowerUpsFromScene();

        for (int i = 0; i < 3; i++)
        {
            // Each marker sits 5 units ahead of and 5 units above its cycle. The loop reads
            // AllCycles[0] to [2], so three AI cycles must exist.
            Vector3 markerPosition = AiManager.Instance.AllCycles[i].transform.position + AiManager.Instance.AllCycles[i].transform.forward * 5 + AiManager.Instance.AllCycles[i].transform.up * 5;
            // Markers are instantiated without a parent, so they stay where they were placed while
            // the cycles move on.
            GameObject marker = (GameObject)Instantiate(GameManager.Instance.powerUpBlinkMarker, markerPosition, Quaternion.identity);
            marker.transform.FindChild("Blinking_Marker").GetComponent<GUITutorialPointer>().isPowerUp = true;
            marker.transform.FindChild("Blinking_Marker").GetComponent<GUITutorialPointer>().Activate();
        }

        waitForAction = true;

        while (waitForAction)
        {
            yield return new WaitForEndOfFrame();
        }

        GameObject.Destroy(GameManager.Instance.player[0]);

        yield return new WaitForSeconds(waitTimeUsual);

        DestroyAllCycles();

        Cycle.autoPull = true;

        yield return new WaitForSeconds(waitTimeUsual);

        SpawnSlowDownMaze();
    }

    private void InitHarshFadeOut()
    {
        StartCoroutine(HarshFadeOutStart(false));
    }

    private void InitHarshFadeOutWithFadeToWhite()
    {
        StartCoroutine(HarshFadeOutStart(true));
    }

    /// <summary>
    /// The short initial wait lets the current frame finish before the fade starts. Both branches
    /// take 1.5 seconds before ZippFadeOut runs.
    /// </summary>
    public IEnumerator HarshFadeOutStart(bool withFadeToWhite)
    {
        yield return new WaitForSeconds(0.01f);

        if (withFadeToWhite)
        {
            // The white fade is a screen shader lasting 1.5 seconds, matched by the wait after it.
            GUISystemMessages.Instance.SetScreenShader(ScreenEffect.FadeToWhite, 1.5f, true);
            yield return new WaitForSeconds(1.5f);
        }
        else
        {
			// Without the white fade, the camera fades out and, after 1.5 seconds, fades back
			// before the final fade in ZippFadeOut.
			CameraManager.Instance.ExecuteCameraFade();
            yield return new WaitForSeconds(1.5f);
            EffectMonitor.CallMonitored(delegate()
            {
			    CameraManager.Instance.ExecuteCameraFadeBack();
            });
        }

        yield return StartCoroutine(ZippFadeOut());
    }

    /// <summary>
    /// Fades the music and camera, stops the level's own audio, and waits for the ambient sound to
    /// reach zero over GameManager.volumeFadeTime. It then caps ambient volume at 0, resumes
    /// ambient mixing and brings effect volume back up.
    /// </summary>
    public IEnumerator ZippFadeOut()
    {
		MusicManager.Instance.FadeToZero(0);
        EffectMonitor.CallMonitored(delegate()
        {
		    CameraManager.Instance.ExecuteCameraFade();
        });

        StopLocalMusicAudio();

        // Only this ambient fade is awaited, so the music and camera fades run alongside it.
        yield return StartCoroutine(AmbientSoundController.Instance.FadeTo(0.0f, GameManager.Instance.volumeFadeTime));

		// SetMax(0) comes before ResumeAmbientSoundMixing, so the mixing that resumes is capped at
		// zero.
		AmbientSoundController.Instance.SetMax(0);
		AmbientSoundController.Instance.ResumeAmbientSoundMixing();

		SoundManager.Instance.FadeEffectsBackUp();
    }

    public void InitSpawnPowerUpSpeedUp()
    {
        StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.SpeedUp, powerUpPositionMap));
    }

    /// <summary>
    /// Returns true while the player holds no SpeedUp pickup.
    /// </summary>
    private bool CheckPowerUpSpeedUpNotCollected()
    {
        PlayerData player = GameManager.Instance.PlayerSelfData;

        if (player.PowerUpCount(PowerUp.PowerUpType.SpeedUp) < 1)
        {
            return true;
        }
        return false;
    }

    public void InitSpawnCyclesSpeedUp()
    {
        if (!cyclesSpawned)
        {
            StartCoroutine(SpawnPlayersForShootWall());
        }
    }

    /// <summary>
    /// Runs the "speedup-demo" sub-steps while the player still holds a SpeedUp and at least one AI
    /// cycle is alive. It then clears the cycles and returns control.
    /// </summary>
    private IEnumerator SpawnCyclesSpeedUp()
    {
		AiManager.Instance.AllowAiRematch = true;

		yield return StartCoroutine(ExecuteStepsWithBranch(((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["speedup-demo"].SubSteps,
		    ((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["speedup-demo"].BreakAt,
		    delegate
		    {
		        // The demo breaks once the SpeedUp is used up or no AI cycle remains.
		        return GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.SpeedUp) <= 0 || AiManager.Instance.AllCycles.Count <= 0;
		    },
			null,
			true
        ));

        DestroyAllCycles();
        AddControlls();

        // If the player still holds a SpeedUp after the demo, answer sub-step 2 is enabled and
        // sub-step 3 skipped, which decides the branch ExecuteProSteps5 runs.
        if (!CheckPowerUpSpeedUpNotCollected())
        {
            ((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["speedup-answer"].SubSteps[2].Skipped = false;
            ((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["speedup-answer"].SubSteps[3].Skipped = true;
        }
    }

    /// <summary>
    /// Highlights the first speed-up effect if any exists, shows the arrow and waits for the
    /// player's action. It then restores the camera and normal time and clears the player's
    /// power-ups.
    /// </summary>
    public IEnumerator ExecuteProSteps8()
    {
        EffectMonitor.CallMonitored(delegate()
        {
		    GameManager.Instance.CurrentGameGroup.TimeManager.setNormalTime();
        });

        yield return new WaitForEndOfFrame();

        // The pointer is only activated when at least one speed-up effect exists, so the wait
        // below also runs when none exists.
        if (Cycle.SpeedUpCount() > 0)
        {
            SoundManager.Instance.PlayEffect(Cycle.FindSpeedUpEffects()[0].transform.FindChild("SpeedUp_Target").GetComponent<GUITutorialPointer>().Beep);
            Cycle.FindSpeedUpEffects()[0].transform.FindChild("SpeedUp_Target").GetComponent<GUITutorialPointer>().Activate();
        }

        NavigationManager.Instance.ActivateArrow();

        waitForAction = true;

        while (waitForAction)
        {
            yield return new WaitForEndOfFrame();
        }

        NavigationManager.Instance.HideArrow();

        yield return new WaitForSeconds(waitTimeUsual);

        EffectMonitor.CallMonitored(delegate()
        {
		    CameraManager.Instance.SetCameraBackToLastForTutorial();
		    GameManager.Instance.CurrentGameGroup.TimeManager.setNormalTime();
        });

        GameManager.Instance.PlayerSelfData.ClearPowerUps();

        doContinue = true;
        continueStep = false;
    }

    private void InitSpawnPowerUpsShootWall()
    {
        StartCoroutine(SpawnPowerUpsShootWall());
    }

	/// <summary>
	/// Waits until neither the Glitter nor the Strangler timer is running, then spawns pickups
	/// based on what the player held when the coroutine started. glitterFired and stranglerFired
	/// are subscribed for the whole run and removed at the end.
	/// </summary>
	private IEnumerator SpawnPowerUpsGlitterStrangler()
	{

		GlitterExit.OnChange += glitterFired;
		DeathSphere.OnChange += stranglerFired;

		Vector3[] powerUpPositionShootWall = new[] {
            new Vector3(10, 0, 5), 
            new Vector3(-10, 0, 5),
			new Vector3(5, 0, -5),
			new Vector3(10, 5, 10),
			new Vector3(-10, 5, 10),
			new Vector3(0, 5, 0)
        };

		// The ternary binds looser than +, so each line adds a flag when the summed counts are
		// above zero. Having Glitter sets bit 0x01, Strangler 0x02, Map 0x04.
		int heldItems = GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.GlitterExtra)
			+ GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.GlitterI) > 0 ? 1 : 0;
		// Each line adds its flag independently. For example holding only a Strangler gives
		// heldItems = 2, and holding Glitter and Map gives 1 + 4 = 5.
		heldItems += GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.StranglerExtra)
			+ GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.StranglerI) > 0 ? 2 : 0;
		heldItems += GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.MapExtra)
			+ GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.Map) > 0 ? 4 : 0;

		// Both timers must reach zero before any pickup spawns, so nothing appears while either
		// item is still in effect.
		while (GlitterExit.Time > 0 || DeathSphere.Time > 0)
		{
			yield return new WaitForEndOfFrame();
		}

		// One bit per item: an item the player lacks spawns as its extra.
		if ((heldItems & 0x01) == 0)
		{
			yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.GlitterExtra, powerUpPositionShootWall[0]));
		}

		if ((heldItems & 0x02) == 0)
		{
			yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.StranglerExtra, powerUpPositionShootWall[1]));
		}

		if ((heldItems & 0x04) == 0)
		{
			yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.MapExtra, powerUpPositionShootWall[2]));
		}

		// The second row of pickups, three to five units up, appears for an item the player held
		// or when the matching ammunition count is above zero. For example heldItems = 1 spawns
		// GlitterExtra? No: it spawns StranglerExtra, MapExtra and GlitterI, plus StranglerI and
		// Map only if their counts are positive.
		if (((heldItems & 0x01) != 0) || (AmmunitionManager.Instance.numFourCount() > 0))
		{
			yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.GlitterI, powerUpPositionShootWall[3]));
		}

		if (((heldItems & 0x02) != 0) || (AmmunitionManager.Instance.numSixCount() > 0))
		{
			yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.StranglerI, powerUpPositionShootWall[4]));
		}

		if (((heldItems & 0x04) != 0) || (AmmunitionManager.Instance.numFiveCount() > 0))
		{
			yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.Map, powerUpPositionShootWall[5]));
		}

		// Unsubscribing here keeps the handlers from clearing waitForAction in later steps.
		GlitterExit.OnChange -= glitterFired;
		DeathSphere.OnChange -= stranglerFired;

	}

    public void InitSpawnCyclesForShootWall()
    {
        if (!cyclesSpawned)
        {
            StartCoroutine(SpawnSpeedUpCycleRows(null));
        }
	}

    /// <summary>
    /// Spawns the player-named cycle at the origin, allows AI rematches, and runs the
    /// "shoot-wall-demo" sub-steps. It then stops the sounds in use, clears the cycles, returns
    /// control and lets the step loop continue.
    /// </summary>
    private IEnumerator SpawnCyclesForShootWall()
    {
        yield return new WaitForSeconds(waitTimeUsual);

		SoundManager.Instance.StopAllInUse();
		SoundManager.Instance.StopAllInUse();
		SoundManager.Instance.StopAllInUse();
		SoundManager.Instance.StopAllInUse();

		SpawnCycle(PlayerName, Color.red, Vector3.zero, Quaternion.identity);

        // One AI cycle at a time is set here, with rematches allowed, so the demo can keep an
        // opponent on the field.
        AiManager.Instance.CyclesInGame = 1;
        AiManager.Instance.AllowAiRematch = true;

		yield return StartCoroutine(ExecuteStepsWithBranch(((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["shoot-wall-demo"].SubSteps,
		    ((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["shoot-wall-demo"].BreakAt,
		    delegate
		    {
		        // The demo breaks once the player has no ShootWall left, has one active, or no AI
		        // cycle remains.
		        return GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.ShootWall) < 1 || GameManager.Instance.PlayerSelfData.PowerUpActiveCount(PowerUp.PowerUpType.ShootWall) > 0 || AiManager.Instance.AllCycles.Count <= 0;
		    },
			null,
			true
        ));

		SoundManager.Instance.StopAllInUse();

        DestroyAllCycles();
        AddControlls();

        yield return new WaitForSeconds(waitTimeQuick);

        doContinue = true;
        continueStep = false;
    }

    public bool AreCyclesStillSpawned()
    {
        return cyclesSpawned;
    }

    /// <summary>
    /// Issues one right turn per frame until number turns are done. For example number = 3 turns on
    /// three frames in a row, and number = 0 exits on the first pass without turning.
    /// </summary>
    private IEnumerator DoRightTurns(CycleParameters cycle, int number)
    {
        int count = 0;

        while (true)
        {
            if (count < number)
            {
                EffectMonitor.CallMonitored(delegate()
                {
				    // The delegate captures cycle, so each monitored call turns the same cycle.
				    cycle.moveCycleDigitally.ExecuteConfirmedAction(AiControllerStates.ControllerState.turnCyclesRight);
                });
                count++;
            }
            else
            {
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Same marker-and-wait sequence as ExecuteProSteps7 but without the maze, and it lets the step
    /// loop continue at the end. The camera reset here is not wrapped in EffectMonitor.
    /// </summary>
    public IEnumerator ExecuteProSteps9()
    {
        CameraManager.Instance.SetCameraBackToLastForTutorial();

        for (int i = 0; i < 3; i++)
        {
            Vector3 markerPosition = AiManager.Instance.AllCycles[i].transform.position + AiManager.Instance.AllCycles[i].transform.forward * 5 + AiManager.Instance.AllCycles[i].transform.up * 5;
            GameObject marker = (GameObject)Instantiate(GameManager.Instance.powerUpBlinkMarker, markerPosition, Quaternion.identity);
            marker.transform.FindChild("Blinking_Marker").GetComponent<GUITutorialPointer>().isPowerUp = true;
            marker.transform.FindChild("Blinking_Marker").GetComponent<GUITutorialPointer>().Activate();
        }

        waitForAction = true;

        while (waitForAction)
        {
            yield return new WaitForEndOfFrame();
        }

        GameObject.Destroy(GameManager.Instance.player[0]);

        yield return new WaitForSeconds(waitTimeUsual);

        DestroyAllCycles();

        Cycle.autoPull = true;

        yield return new WaitForSeconds(waitTimeUsual);

        doContinue = true;
        continueStep = false;
    }

    private bool IsBulletTimeActive()
    {
        return GameManager.Instance.CurrentGameGroup.TimeManager.IsBulletTime;
    }

    private void FadeMusicToLow()
    {
        MusicManager.Instance.FadeLow();
        SoundManager.Instance.FadeEffectsToLow();
    }

    public void InitEndSequence()
    {
		SoundManager.Instance.FadeEffectsBackUp();
        StartCoroutine(ZippFadeOut());
    }

    /// <summary>
    /// With checkForCheats on, a last key of LeftArrow or RightArrow counts as a cheat. hasCheated
    /// is latched true, is not reset here, and the method returns false. With checks off it returns
    /// true for any key.
    /// </summary>
    private bool HasNotCheated()
    {
        if (checkForCheats)
        {
            if (lastKeyCode == KeyCode.LeftArrow || lastKeyCode == KeyCode.RightArrow)
            {
				log.Warn("Found a cheat!!!");
                hasCheated = true;
            }
        }

        return !checkForCheats || lastKeyCode != KeyCode.LeftArrow && lastKeyCode != KeyCode.RightArrow;
    }

    private void InitSpawnPowerUpsBulletTime()
    {
        StartCoroutine(SpawnPowerUpsBulletTimeToMusic());
    }

    /// <summary>
    /// Builds a three-bit mask of what the player holds and spawns only the missing types. For
    /// example holding just a SpeedUp gives heldItems = 2, so SloMo and ShootWall spawn.
    /// </summary>
    private IEnumerator SpawnPowerUpsBulletTime()
    {
		Vector3[] powerUpPositionBulletTime = new[] { new Vector3(0, 2, 5), new Vector3(10, 2, 10), new Vector3(-10, 2, 10), new Vector3(-20, 2, 0), new Vector3(20, 2, 0) };

        // bitmask for all 3 power ups for easy check
        int heldItems = ((GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.Slomo)
            + GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.SloMo) > 0) ? 1 : 0);
        // The SloMo bit counts both the Slomo and the SloMo types, but a missing one is always
        // spawned as SloMo.
        heldItems += ((GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.SpeedUp) > 0) ? (1 << 1) : 0);
        heldItems += ((GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.ShootWall) > 0) ? (1 << 2) : 0);

        if ((heldItems & 0x01) == 0)
        {
            // Clone returns a new array each time, so indexing it reads the same value as the
            // original array would.
            yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.SloMo, ((Vector3[])powerUpPositionBulletTime.Clone())[0]));
        }

        if ((heldItems & 0x02) == 0)
        {
            yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.SpeedUp, ((Vector3[])powerUpPositionBulletTime.Clone())[1]));
        }

        if ((heldItems & 0x04) == 0)
        {
            yield return StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.ShootWall, ((Vector3[])powerUpPositionBulletTime.Clone())[2]));
        }
        yield return null;
    }

    /// <summary>
    /// Returns true until the player holds at least 2 SloMo, 5 SpeedUp and 2 ShootWall. Falling
    /// short on any one keeps it true.
    /// </summary>
    private bool CheckAllBulletTimePowerUpsNotCollected()
    {
        PlayerData player = GameManager.Instance.PlayerSelfData;

        if (player.PowerUpCount(PowerUp.PowerUpType.SloMo) < 2 || player.PowerUpCount(PowerUp.PowerUpType.SpeedUp) < 5 || player.PowerUpCount(PowerUp.PowerUpType.ShootWall) < 2)
        {
            return true;
        }
        return false;
    }

    private void InitSpawnCyclesForBulletTime()
    {
        // Cheat checking is turned on before the cycles start, so arrow presses during the whole
        // bullet-time demo count.
        checkForCheats = true;
        StartCoroutine(InitCycles());
    }

    /// <summary>
    /// Returns true once waitForAction has been cleared. It serves as a step check for steps that
    /// wait on the player's action.
    /// </summary>
    private bool CheckWaitingForAction()
    {
        return !waitForAction;
    }

    /// <summary>
    /// The "bullettime-demo" sub-steps continue only while the player has at least one active
    /// power-up. If none is active when it starts, no main step runs.
    /// </summary>
    private IEnumerator SpawnCyclesForBulletTime()
    {
		yield return StartCoroutine(ExecuteStepsWithBranch(((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["bullettime-demo"].SubSteps,
		    ((GUITutorialMain)GUITutorialMain.Instance).CurrentSubSteps["bullettime-demo"].BreakAt,
		    delegate
		    {
		        return GameManager.Instance.PlayerSelfData.ActivePowerUps.Count > 0;
		    },
			null,
			true
        ));
    }

    /// <summary>
    /// Places "Tutorial_CrashWall" at the cycle's position shifted by crashWallDistance along its
    /// up and right axes, with no forward offset. The wall is then turned 90 degrees about its
    /// local y axis, across the cycle's heading.
    /// </summary>
    public void SpawnBackWall(CycleParameters player)
    {
        Vector3 wallPosition = player.transform.position - player.transform.forward * 0f + player.transform.up * crashWallDistance.y + player.transform.right * crashWallDistance.x;

        GameObject prefabCrashWall = GameObject.Find("Tutorial_CrashWall");

		if (prefabCrashWall == null)
		{
			log.Fatal("Cannot find Tutorial_CrashWall!!! - was it renamed? Should be in tutorial level!!!");
		}
		else
		{
			structure = prefabCrashWall.transform;
			structure.position = (wallPosition);
			structure.rotation = (player.transform.rotation);
			structure.Rotate(0, 90, 0);
			liftStructure = true;
		}
	}

    /// <summary>
    /// Runs steps while breakCheck holds (HasNotCrashedYet, HasNotCheated). Once it fails, at the
    /// start or between two frames of the steps, the rest of them is dropped and only
    /// stepsAfterBreak run (if given). Offsets after the break count past the main steps, so
    /// numbering carries on from them.
    /// </summary>
    public IEnumerator ExecuteStepsWithBranch(List<TutorialStep> steps, int currentSubStepOffset, TutorialStep.TutorialStepCheckContinue breakCheck, List<TutorialStep> stepsAfterBreak, bool syncTimeToMusic)
    {
		// Steps the ExecuteSteps enumerator by hand, so breakCheck is tested before every
		// MoveNext. Each value it yields, including nested coroutines, is passed up for Unity to
		// wait on.
		IEnumerator mainSteps = ExecuteSteps(steps, currentSubStepOffset, syncTimeToMusic);
		while ((breakCheck == null || breakCheck()) && mainSteps.MoveNext())
		{
			yield return mainSteps.Current;
		}

		// breakCheck is asked once more after the loop, so steps that finish while it still holds
		// take no branch. For example with 5 main steps and offset 2, the branch steps are
		// numbered from 7.
		if (breakCheck != null && !breakCheck())
		{
			// The ExtraInfo HUD flash is hidden on a break even when no branch steps are given.
			EffectMonitor.CallMonitored(delegate() { GUISystemMessages.Instance.HideHUDIconFlash(HUDIcon.ExtraInfo); });
			if (stepsAfterBreak != null)
			{
				yield return StartCoroutine(ExecuteSteps(stepsAfterBreak, currentSubStepOffset + steps.Count, syncTimeToMusic));
			}
		}
	}

	/// <summary>
	/// Returns step.WaitTime unchanged unless it equals WaitForMusic, or music sync is on and it
	/// equals one of waitTimeLong, waitTimeUsual or waitTimeQuick. In those cases the wait is moved
	/// to end 0.5 seconds before the next music cycle, shifted by bars or beats into a band.
	/// </summary>
	private float GetWaitTime(TutorialStep step, bool syncTimeToMusic)
	{
        float waitTime = step.WaitTime;

		if (step.WaitTime == WaitForMusic)
		{
			log.DebugFormat("Waiting {0} for music!", MusicManager.Instance.TimeToNextLoopStart - 0.5f);
			// For example 1.2 seconds to the next cycle gives 0.7. That is under 1.5, so one full
			// cycle is added; with an 8-second cycle the wait is 8.7.
			waitTime = MusicManager.Instance.TimeToNextCycle - 0.5f;

			if (waitTime < 1.5f)
			{
				waitTime += MusicManager.Instance.DurationCycle;
			}
		}
        else if (syncTimeToMusic)
		{
			if (waitTime == waitTimeLong)
            {
				// The long wait is pushed out two bars at a time until it reaches at least 6. For
				// example 2.5 with 2-second bars becomes 6.5.
				waitTime = MusicManager.Instance.TimeToNextCycle - 0.5f;

				while(waitTime < 6)
				{
					waitTime = waitTime + 2 * MusicManager.Instance.DurationBar;
				}
			}
			else if (waitTime == waitTimeUsual)
			{
				// The usual wait is pulled down one bar at a time while over 6, then pushed up one
				// bar at a time while under 3, landing between 3 and 6 when a bar is at most 3
				// seconds. For example 7.5 with 2-second bars becomes 5.5.
				waitTime = MusicManager.Instance.TimeToNextCycle - 0.5f;

				while(waitTime > 6)
				{
					waitTime -= MusicManager.Instance.DurationBar;
				}

				while(waitTime < 3)
				{
					waitTime = waitTime + MusicManager.Instance.DurationBar;
				}
			}
            else if (waitTime == waitTimeQuick)
			{
				// The quick wait steps by two beats into the band from 0.75 to 3. For example 3.5
				// with half-second beats drops to 2.5.
				waitTime = MusicManager.Instance.TimeToNextCycle - 0.5f;

				while(waitTime > 3)
				{
					waitTime = waitTime - 2 * MusicManager.Instance.DurationBeat;
				}

				while(waitTime < 0.75)
				{
					waitTime = waitTime + 2 * MusicManager.Instance.DurationBeat;
				}
			}
        }

        return waitTime;
    }

    /// <summary>
    /// Returns false at once when the last key pressed matches the step's KeyCode or
    /// AlternativeKeyCode. Otherwise a step repeats only if DoRepeat is set, it has a KeyCode, or
    /// this is the first pass (counter 0), and only while its CheckRoutine passes and both
    /// continueStep and doContinue are true.
    /// </summary>
    private bool CheckContinue(TutorialStep step, int counter)
    {
        if (step.KeyCode != null && lastKeyCode == step.KeyCode)
        {
            return false;
        }

        if (step.AlternativeKeyCode != null && lastKeyCode == step.AlternativeKeyCode)
        {
            return false;
        }

        return (step.DoRepeat || step.KeyCode != null || counter == 0) && (step.CheckRoutine == null || step.CheckRoutine()) && continueStep && doContinue;
    }

	/// <summary>
	/// args are applied with string.Format. A null or empty format shows nothing.
	/// </summary>
	private void ShowMessage(string format, params object[] args)
	{
		if (!string.IsNullOrEmpty(format))
		{
			GUISystemMessages.Instance.ShowGameMessage(string.Format(format, args));
		}
	}

    private void ResetCyclesSpawned()
    {
        cyclesSpawned = false;
    }

    private void InitCrashRegistered()
    {
        crashRegistered = false;
    }

    private bool HasNotCrashedYet()
    {
        return !crashRegistered;
    }

    private void StartWaitingForAction()
    {
        waitForAction = true;
    }

    private void StopWaitingForAction()
    {
        waitForAction = false;
    }

    private void InitLiftStructureDown()
    {
        liftStructureDown = true;
    }

    /// <summary>
    /// Same placement as SpawnSlowDownMaze, but with crashWallDistance and the scene object
    /// "Tutorial_CrashWall": x and y snap to multiples of 10, z stays exact.
    /// </summary>
    private void SpawnCrashWall()
    {
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        Vector3 structurePosition = player.transform.position + player.transform.forward * crashWallDistance.z + player.transform.up * crashWallDistance.y + player.transform.right * crashWallDistance.x;

        structurePosition.x = Mathf.RoundToInt(structurePosition.x * 0.1f) * 10;
        structurePosition.y = Mathf.RoundToInt(structurePosition.y * 0.1f) * 10;

        GameObject prefabCrashWall = GameObject.Find("Tutorial_CrashWall");

		if (prefabCrashWall == null)
		{
			log.Fatal("Cannot find Tutorial_CrashWall!!! - was it renamed? Should be in tutorial level!!!");
		}
		else
		{
			structure = prefabCrashWall.transform;
			structure.position = (structurePosition);
			structure.rotation = (player.transform.rotation);
			liftStructure = true;
		}
    }

    /// <summary>
    /// Takes the first three types left in the player's power-up list after the first Other entry
    /// is removed, and drops them in three rings at increasing distance. The list needs at least
    /// three entries after the removal.
    /// </summary>
    private IEnumerator SpawnPowerUps()
    {
        List<PowerUp.PowerUpType> powerUps = GameManager.Instance.PlayerSelfData.PowerUpList;
        powerUps.Remove(PowerUp.PowerUpType.Other);
        PowerUp.PowerUpType[] powerUpTypes = new[] {powerUps[0], powerUps[1], powerUps[2]};

        // The rings sit at 15/20/20, 25/30/30 and 35/40/40 units along +x, -x and +z, and each
        // ring uses the types in the same order.
        Vector3[] powerUpPosition0 = new[] { new Vector3(15, 0, 0), new Vector3(-20, 0, 0), new Vector3(0, 0, 20) };
        Vector3[] powerUpPosition1 = new[] { new Vector3(25, 0, 0), new Vector3(-30, 0, 0), new Vector3(0, 0, 30) };
        Vector3[] powerUpPosition2 = new[] { new Vector3(35, 0, 0), new Vector3(-40, 0, 0), new Vector3(0, 0, 40) };

        yield return StartCoroutine(SpawnPowerUp(powerUpTypes[0], powerUpPosition0[0]));
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SpawnPowerUp(powerUpTypes[1], powerUpPosition0[1]));
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SpawnPowerUp(powerUpTypes[2], powerUpPosition0[2]));
        yield return new WaitForSeconds(waitTimeQuick);

        yield return StartCoroutine(SpawnPowerUp(powerUpTypes[0], powerUpPosition1[0]));
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SpawnPowerUp(powerUpTypes[1], powerUpPosition1[1]));
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SpawnPowerUp(powerUpTypes[2], powerUpPosition1[2]));
        yield return new WaitForSeconds(waitTimeQuick);

        yield return StartCoroutine(SpawnPowerUp(powerUpTypes[0], powerUpPosition2[0]));
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SpawnPowerUp(powerUpTypes[1], powerUpPosition2[1]));
        yield return new WaitForSeconds(waitTimeQuick);
        yield return StartCoroutine(SpawnPowerUp(powerUpTypes[2], powerUpPosition2[2]));
        yield return new WaitForSeconds(waitTimeQuick);
        yield return null;
    }

    private CycleParameters SpawnCycle(string name, Color color, Vector3 position, Quaternion rotation)
    {
        return SpawnCycle(name, color, position, rotation, false);
    }

	/// <summary>
	/// Instantiates the V10 cycle prefab, attaches a fresh PlayerData with the next ID from
	/// cycleID, and starts its engine. useAI false marks the cycle as network controlled, and it is
	/// never user controlled.
	/// </summary>
	public static CycleParameters SpawnCycle(string name, Color color, Vector3 position, Quaternion rotation, bool useAI)
	{
		Transform newCycle = (Transform)Instantiate(PlayerData.GetPrefabFromVehicleType(PlayerData.VehicleType.TRaceONCycleV10), position, rotation);
		CycleParameters newCycleParameters = (CycleParameters)newCycle.GetComponent(typeof(CycleParameters));
		GameGroupData gameGroup = GameManager.Instance.CurrentGameGroup;


		// cycleID-- hands out the current value and then lowers it, so successive cycles get IDs
		// counting down.
		PlayerData newCyclePlayerData = new PlayerData(cycleID--, name, color);
		newCyclePlayerData.CycleParameters = newCycleParameters;
		newCycleParameters.PlayerData = newCyclePlayerData;

		newCycleParameters.PlayerData.ProactiveLevel = 0;

		newCycleParameters.PlayerData.DifficultyLevel = 2;

		newCycleParameters.PlayerData.GameGroup = gameGroup;
		newCycleParameters.PlayerData.IsUserControlled = false;
        newCycleParameters.PlayerData.IsNetworkControlled = !useAI;

		// The colour is pulled from PlayerData after it is attached, so the cycle shows the colour
		// passed in.
		newCycleParameters.PullColorFromPlayer();
		newCycleParameters.name = string.Format("Cycle: {0}", newCyclePlayerData.PlayerName);
		newCycleParameters.rigidbody.WakeUp();
		newCycleParameters.moveCycleDigitally.cycleCollisions.SetReady();
		newCycleParameters.MoveCycleDigitally.PowerUpHandler.isSaviorMode = false;
		newCycleParameters.StartEngine();

		return newCycleParameters;
	}

	/// <summary>
	/// Plays a hint, waits, slows time, restores normal time and pauses again, for one or two
	/// rounds.
	/// </summary>
	private IEnumerator ProTestBulletTime()
	{
		// Random.Range with ints excludes the maximum, so this gives 10 to 28. Integer division by
		// 10 then yields 1 for 10 to 19 and 2 for 20 to 28.
		int rounds = UnityEngine.Random.Range(10, 29) / 10;
		for (int i = 0; i < rounds; ++i)
		{

			// give a hint on next slowdown
			SoundManager.Instance.PlayEffect(SoundManager.Instance.IngameBonus(NavigationManager.NAVIGATION_BONIES.BULLETTIME));

			// wait between 2 and 3 seconds
			yield return new WaitForSeconds(UnityEngine.Random.Range(20, 30) / 10.0f);

			// The slow-motion strength is a whole number from 60 to 92.
			GameManager.Instance.CurrentGameGroup.TimeManager.setSloMo(UnityEngine.Random.Range(60, 93));

			// Range(40, 70) / 20 gives 2.0 to 3.45 seconds of slow motion, and the pause after it
			// uses the same draw divided by 60, about 0.67 to 1.15 seconds.
			yield return new WaitForSeconds(UnityEngine.Random.Range(40, 70) / 20.0f);

			GameManager.Instance.CurrentGameGroup.TimeManager.setNormalTime();

			// wait again
			yield return new WaitForSeconds(UnityEngine.Random.Range(40, 70) / 60.0f);
		}
	}

	/// <summary>
	/// Same spawn as the coroutine overload but synchronous, and it records the pickup in the given
	/// list instead of PowerUpsOnField.
	/// </summary>
	private void SpawnPowerUp(PowerUp.PowerUpType type, Vector3 position, List<Transform> listToAddTo)
	{
		Transform powerUpTransform = (Transform)Instantiate(powerUpPrefab);

		powerUpTransform.position = position;

		PowerUp powerUp = (PowerUp)powerUpTransform.GetComponent(typeof(PowerUp));
		powerUp.powerUpType = type;
		powerUp.Activate();

		listToAddTo.Add(powerUpTransform);

		powerUp.powerUpFalling.pitch = UnityEngine.Random.RandomRange(0.93f, 1.08f);

		SoundManager.Instance.PlayEffect(powerUp.powerUpFalling);
	}

    /// <summary>
    /// Sets up the speed-up section: the SpeedUp pickup and the cycles of the speed-up demo.
    /// </summary>
    public void StartSpeedUpSectionPart1()
    {
        // Both calls start coroutines and return at once. The cycles spawn only while
        // cyclesSpawned is false.
        InitSpawnPowerUpSpeedUp();
        InitSpawnCyclesSpeedUp();
    }

    /// <summary>
    /// Removes the AI cycles and every other cycle but the player's.
    /// </summary>
    private void DestroyAllCycles()
    {
        AiManager.Instance.DestroyAllAiCycles();
        // AI cycles are removed through AiManager first. Any CycleParameters left in the scene
        // whose PlayerData is not the player's own is then destroyed, which covers cycles created
        // by SpawnCycle.
        foreach (CycleParameters cycle in FindObjectsOfType(typeof(CycleParameters)))
        {
            if (cycle.PlayerData != GameManager.Instance.PlayerSelfData)
            {
                Destroy(cycle.gameObject);
            }
        }
    }

    /// <summary>
    /// Crashes every cycle but the player's.
    /// </summary>
    private void KillThem()
    {
        foreach (CycleParameters cycle in FindObjectsOfType(typeof(CycleParameters)))
        {
            if (cycle.PlayerData != GameManager.Instance.PlayerSelfData)
            {
                // Each crash goes through the cycle's own collision handler with its own collider
                // and null as the second argument.
                cycle.MoveCycleDigitally.CycleCollisions.CycleCrashed(cycle.collider, null);
            }
        }
    }

    /// <summary>
    /// Gives the player back the control of the cycle after a demo.
    /// </summary>
    private void AddControlls()
    {
        GameManager.Instance.PlayerSelfData.IsUserControlled = true;
    }

    /// <summary>
    /// Gives control back and sets the remaining AI cycles to brainState.
    /// </summary>
    private void AddControlls(Brain.BrainState brainState)
    {
        // The brain state is applied to whatever AllCycles holds at this moment, before the player
        // is given control.
        for (int i = 0; i < AiManager.Instance.AllCycles.Count; i++)
        {
            AiManager.Instance.AllCycles[i].CurrentBrainState = brainState;
        }
        AddControlls();
    }

    /// <summary>
    /// True once the player's cycle has hit a wall or rolled onto another plane.
    /// </summary>
    private bool WallOrFloorOrRollConnected()
    {
        // crashRegistered is cleared by InitCrashRegistered, so this reports a crash or a plane
        // transition that happened since then.
        return crashRegistered || GameManager.Instance.PlayerSelfData.CycleParameters.MoveCycleDigitally.CycleCollisions.WasInPlaneTransition;
    }

    /// <summary>
    /// Stops only the audio source on the player's LevelStatus object.
    /// </summary>
    private void StopLocalMusicAudio()
    {
        GameManager.Instance.PlayerSelfData.LevelStatus.audio.Stop();
    }

    /// <summary>
    /// Gives the player one smoke charge and marks the first AI cycle as its target; returns the
    /// marker, which follows the cycle.
    /// </summary>
    private GameObject MarkSmokeTarget()
    {
        Transform target = AiManager.Instance.AllCycles[0].transform;
        GameObject marker = (GameObject)Instantiate(GameManager.Instance.powerUpBlinkMarker, target.position + target.up * 5, Quaternion.identity);
        // Parenting the marker to the cycle keeps it 5 units above the cycle as it moves.
        marker.transform.parent = target;
        marker.transform.FindChild("Blinking_Marker").GetComponent<GUITutorialPointer>().Activate();
        GameManager.Instance.PlayerSelfData.AddPowerUp(PowerUp.PowerUpType.SmokeOne);
        return marker;
    }

    /// <summary>
    /// A fired Glitter or Strangler counts as the action the step waits for.
    /// </summary>
    private void glitterFired()
    {
        StopWaitingForAction();
    }

    private void stranglerFired()
    {
        StopWaitingForAction();
    }

    #region exceptions

    private void SpawnJumpPlatform01()
    {
        SpawnJumpPlatform(1);
    }

    private void SpawnJumpPlatform02()
    {
        SpawnJumpPlatform(2);
    }

    /// <summary>
    /// Moves the scene object "Tutorial_JumpFloor_0" followed by number, placed
    /// jumpPlatformDistance from the cycle along its own axes. Unlike the maze and crash wall, the
    /// position is not snapped to multiples of 10.
    /// </summary>
    private void SpawnJumpPlatform(int number)
    {
        CycleParameters playerCycle = GameManager.Instance.PlayerSelfData.CycleParameters;
        Vector3 structurePosition = playerCycle.transform.position +
                                    playerCycle.transform.forward * jumpPlatformDistance.z +
                                    playerCycle.transform.up * jumpPlatformDistance.y +
                                    playerCycle.transform.right * jumpPlatformDistance.x;

        String prefabJumpPlatformName = "Tutorial_JumpFloor_0" + number;
        GameObject prefabJumpPlatform = GameObject.Find(prefabJumpPlatformName);

        if (prefabJumpPlatform == null)
        {
            log.FatalFormat("Cannot find {0}!!! - was it renamed? Should be in tutorial level!!!", prefabJumpPlatformName);
        }
        else
        {
            structure = prefabJumpPlatform.transform;

            structure.position = (structurePosition);
            structure.rotation = (playerCycle.transform.rotation);
            liftStructure = true;
        }
    }

    /// <summary>
    /// Raises MaxAllowedProStep to currentStep + 1 and never lowers it. For example currentStep 4
    /// with a maximum of 3 sets it to 5, while a maximum of 6 stays 6.
    /// </summary>
    public void IncreaseAllowedLevel()
    {
        if(MaxAllowedProStep < currentStep + 1)
        {
            MaxAllowedProStep = currentStep + 1;
        }
    }

    /// <summary>
    /// Places "Tutorial_CameraDemo" at structureDistance from the player's cycle along its own
    /// axes, plays the object's sound and sets liftStructure.
    /// </summary>
    private void SpawnCameraAutomationStructure()
    {
        CycleParameters playerCycle = GameManager.Instance.PlayerSelfData.CycleParameters;
        Vector3 structurePosition = playerCycle.transform.position +
                                    playerCycle.transform.forward * structureDistance.z +
                                    playerCycle.transform.up * structureDistance.y +
                                    playerCycle.transform.right * structureDistance.x;

        GameObject prefabCameraDemo = GameObject.Find("Tutorial_CameraDemo");

		if (prefabCameraDemo == null)
		{
			log.Fatal("Cannot find Tutorial_CameraDemo!!! - was it renamed? Should be in tutorial level!!!");
		}
		else
		{
			SoundManager.Instance.PlayEffect(prefabCameraDemo.audio);
			structure = prefabCameraDemo.transform;
			structure.position = (structurePosition);
			structure.rotation = (playerCycle.transform.rotation);
			liftStructure = true;
		}
    }

    /// <summary>
    /// Acts only when a structure has been placed. It plays the demo object's sound and sets
    /// liftStructureDown, and the lowering itself is left to whatever reads that flag.
    /// </summary>
    private void DestroyCameraAutomationStructure()
    {
        GameObject prefabCameraDemo = GameObject.Find("Tutorial_CameraDemo");

        if (structure != null)
        {
            SoundManager.Instance.PlayEffect(prefabCameraDemo.audio);
            liftStructureDown = true;
        }
    }

    private void InitHighLightTutorialNavigation()
    {
        StartCoroutine(HighLightTutorialNavigation());
    }

    /// <summary>
    /// Shows the tutorial-page arrow, waits waitTimeQuick, then waits for the player's action
    /// before hiding it.
    /// </summary>
    private IEnumerator HighLightTutorialNavigation()
    {
        EffectMonitor.CallMonitored(delegate()
        {
		    NavigationManager.Instance.ActivateArowTutorialPage();
        });

        yield return new WaitForSeconds(waitTimeQuick);

        waitForAction = true;

        while (waitForAction)
        {
            yield return new WaitForEndOfFrame();
        }

        EffectMonitor.CallMonitored(delegate()
        {
		    NavigationManager.Instance.HideArowTutorialPage();
        });
    }

    /// <summary>
    /// The {0} in the message is filled with PlayerName by ShowMessage.
    /// </summary>
    public void InstantKarma()
    {
        ShowMessage("I TOLD YOU NOT TO DO THAT! ;-) ... " +
            "well, even if they are only AIs, you shouldn't try shooting them, {0} " +
            "... sorry about that, but you'll have to start over, " +
            "I call this 'instant karma'! ;-)", PlayerName);
    }

    #endregion exceptions
}
