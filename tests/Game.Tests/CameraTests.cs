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

		TestEngine.Run("key 5\nframes 400\n");
		Assert.Equal(20f, view.position.x, 0);
		Assert.Equal(45f, view.position.y, 0);
		Assert.Equal(-60f, view.position.z, 0);

		TestEngine.Run("key d\nframes 400\n");
		Assert.Equal(-20f, view.position.x, 0);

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
		Assert.Equal(-250f, mapObject.transform.localPosition.z, 0);
		TestEngine.Run("key 7\nframes 200\n");
		Assert.Equal(-150f, mapObject.transform.localPosition.z, 0);
		TestEngine.Run("key 9\nframes 200\n");
		Assert.Equal(-350f, mapObject.transform.localPosition.z, 0);

		Assert.False(sync.disableRotation);
		TestEngine.Run("key 6\nframes 1\n");
		Assert.True(sync.disableRotation);
		cycle.rotation = Quaternion.Euler(0f, 90f, 0f);
		TestEngine.Run("frames 100\n");
		Assert.True(rig.transform.forward.z > 0.99f);
		TestEngine.Run("key 6\nframes 300\n");
		Assert.True(rig.transform.forward.x > 0.99f);
	}
}
