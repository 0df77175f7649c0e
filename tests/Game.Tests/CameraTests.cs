/*
 * Drives the follow camera, the map camera and the in-round cameras with scripted keys and frame
 * counts, then reads the camera transforms. The first two tests build their camera objects by hand
 * around a bare target transform, while the third starts a practice round around the player's own
 * cycle. Positions reached by easing are compared after hundreds of frames and rounded to whole
 * units.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
	private static CameraController FollowCamera(Transform target)
	{
		GameObject cameraObject = new GameObject("FollowTestCamera");
		cameraObject.AddComponent<Camera>();
		CameraController controller = cameraObject.AddComponent<CameraController>();
		controller.target = target;
		return controller;
	}

	[Fact]
	public void ViewKeysSetDistanceSideLookAndLock()
	{
		TestEngine.Start("frames 1\n");
		Transform cycle = new GameObject("TestCycle").transform;
		CameraController controller = FollowCamera(cycle);
		Transform view = controller.transform;

		// Key 5 followed by 400 frames (8 s) lets the eased camera settle; with the target at the
		// origin facing +z, it ends 20 to the side, 45 up and 60 behind.
		TestEngine.Run("key 5\nframes 400\n");
		Assert.Equal(20f, view.position.x, 0);
		Assert.Equal(45f, view.position.y, 0);
		Assert.Equal(-60f, view.position.z, 0);

		TestEngine.Run("key d\nframes 400\n");
		Assert.Equal(-20f, view.position.x, 0);

		// Z centres the camera behind the target within a single frame, so this check can use
		// three decimals.
		TestEngine.Run("key z\nframes 1\n");
		Assert.Equal(0f, view.position.x, 3);
		Assert.Equal(-60f, view.position.z, 3);

		// Cockpit view looks ahead, and to the right while E is held.
		TestEngine.Run("key 1\nframes 1\n");
		Assert.Equal(0f, view.position.z, 3);
		Assert.True(view.forward.z > 0.9f);
		TestEngine.Run("hold e\nframes 1\n");
		Assert.True(view.forward.x > 0.9f);
		TestEngine.Run("release e\nhold q\nframes 1\n");
		Assert.True(view.forward.x < -0.9f);
		TestEngine.Run("release q\nframes 1\n");
		Assert.True(view.forward.z > 0.9f);
	}

	[Fact]
	public void MapKeysChangeTheHeightAndTheRotationLock()
	{
		TestEngine.Start("frames 1\n");
		Transform cycle = new GameObject("TestCycle").transform;
		GameObject rig = new GameObject("MapRig");
		GameObject mapObject = new GameObject("CameraMap");
		mapObject.transform.parent = rig.transform;
		mapObject.AddComponent<Camera>();
		LerpSyncTransforms sync = mapObject.AddComponent<LerpSyncTransforms>();
		sync.target = rig.transform;
		// Awake needs the sync component, as the scene's inspector gives it.
		mapObject.active = false;
		MapCamController map = mapObject.AddComponent<MapCamController>();
		map.lerpSyncTransforms = sync;
		mapObject.active = true;
		map.target = cycle;

		TestEngine.Run("frames 1\n");
		// With no key pressed, the map camera sits 250 back on its local z; key 7 brings it to 150
		// and key 9 takes it to 350, each settled over 200 frames (4 s).
		Assert.Equal(-250f, mapObject.transform.localPosition.z, 0);
		TestEngine.Run("key 7\nframes 200\n");
		Assert.Equal(-150f, mapObject.transform.localPosition.z, 0);
		TestEngine.Run("key 9\nframes 200\n");
		Assert.Equal(-350f, mapObject.transform.localPosition.z, 0);

		Assert.False(sync.disableRotation);
		TestEngine.Run("key 6\nframes 1\n");
		Assert.True(sync.disableRotation);
		// With the lock on, the rig keeps facing +z although the target turns to +x; after key 6
		// unlocks it, the rig follows within 300 frames.
		cycle.rotation = Quaternion.Euler(0f, 90f, 0f);
		TestEngine.Run("frames 100\n");
		Assert.True(rig.transform.forward.z > 0.99f);
		TestEngine.Run("key 6\nframes 300\n");
		Assert.True(rig.transform.forward.x > 0.99f);
	}
	[Fact]
	public void InARoundTheCameraTakesTheTurnsSideAndTheJumpCameraShowsTheJump()
	{
		TestEngine.Start("frames 130\n");
		TestEngine.StartRound(GUIMainConfig.GameType.Practice);
		GameGroupData group = GameManager.Instance.CurrentGameGroup;
		PlayerData player = GameManager.Instance.PlayerSelfData;
		CycleParameters own = player.CycleParameters;
		Transform view = CameraManager.Instance.CameraMain.transform;

		// A left turn (west, off the pickups' lane) puts the camera on the left, A on the right.
		TestEngine.Run("frames 2\n");
		own.MoveCycleDigitally.RPCHandleTurn(new Vector3(80f, 0f, -80f), Quaternion.Euler(0f, -90f, 0f), true);
		TestEngine.Run("frames 50\n");
		// The dot product with the cycle's right axis is the camera's sideways offset, so a value
		// below -3 means more than 3 units to the left.
		Assert.True(Vector3.Dot(view.position - own.transform.position, own.transform.right) < -3f);
		TestEngine.Run("key a\nframes 50\n");
		Assert.True(Vector3.Dot(view.position - own.transform.position, own.transform.right) > 3f);

		// The jump power-up is given directly so that Space triggers a jump; during it the jump
		// camera is on and above the cycle, and 150 frames (3 s) later the jump and that camera
		// are both over.
		player.AddPowerUp(PowerUp.PowerUpType.Jump);
		TestEngine.Run("key Space\nframes 10\n");
		Camera jumpCamera = CameraManager.Instance.CameraJump;
		Assert.True(jumpCamera.enabled);
		Assert.True(jumpCamera.transform.position.y > own.transform.position.y);
		TestEngine.Run("frames 150\n");
		Assert.False(own.MoveCycleDigitally.PowerUpHandler.IsJumping);
		Assert.False(jumpCamera.enabled);

		CycleParameters opponent = group.GetTeamByIndex(1).TeamMembers[0].CycleParameters;
		// The first member of team 1 is placed 0.3 short of half the arena size on z, facing +z;
		// the test then runs at most 400 frames until the startup level is loaded again.
		opponent.MoveCycleDigitally.RPCHandleTurn(new Vector3(0f, 0f, LevelScenes.ArenaSize * 0.5f - 0.3f), Quaternion.identity, true);
		TestEngine.RunUntil(delegate { return Application.loadedLevelName == Scenes.StartupLevel; }, 400);
	}
}
