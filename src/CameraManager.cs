using UnityEngine;

/// <summary>
/// The camera rig of one level: main, follow, map and jump cameras.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class CameraManager : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(CameraManager));

	private static CameraManager instance;

	public static CameraManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Carries the ExplosionCamera.
	/// </summary>
	public Camera CameraMain;
	/// <summary>
	/// Carries a MapCamController; its GameObject's active state switches the map.
	/// </summary>
	public Camera CameraMap;
	/// <summary>
	/// Carries a SmoothJumpCam.
	/// </summary>
	public Camera CameraJump;
	public CameraController CameraMainFollowSide;

	private bool hasTutorialMapPosition;
	private bool lastMapActive;
	private Vector3 lastMapPosition;
	private Quaternion lastMapRotation;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The follow camera and the map follow the player's cycle.
	/// </summary>
	public void AttachCamerasToPlayer(CycleParameters player)
	{
		log.DebugFormat("Attaching cameras to {0}", player);
		CameraMainFollowSide.target = player.cameraReference;
		CameraMainFollowSide.moveCycleDigitally = player.moveCycleDigitally;
		MapCamController mapCamController = (MapCamController)CameraMap.GetComponent(typeof(MapCamController));
		mapCamController.target = player.cameraReference;
	}

	/// <summary>
	/// Shows the map camera at a fixed position looking at aim, until
	/// SetCameraBackToLastForTutorial.
	/// </summary>
	public void SetNewCameraMapPositionForTutorial(Vector3 position, Vector3 aim)
	{
		if (!hasTutorialMapPosition)
		{
			lastMapActive = CameraMap.gameObject.active;
			lastMapPosition = CameraMap.transform.position;
			lastMapRotation = CameraMap.transform.rotation;
			hasTutorialMapPosition = true;
		}
		CameraMap.gameObject.active = true;
		((MapCamController)CameraMap.GetComponent(typeof(MapCamController))).enabled = false;
		CameraMap.transform.position = position;
		CameraMap.transform.LookAt(aim);
	}

	/// <summary>
	/// Undoes SetNewCameraMapPositionForTutorial; does nothing otherwise.
	/// </summary>
	public void SetCameraBackToLastForTutorial()
	{
		if (!hasTutorialMapPosition)
		{
			return;
		}
		CameraMap.transform.position = lastMapPosition;
		CameraMap.transform.rotation = lastMapRotation;
		((MapCamController)CameraMap.GetComponent(typeof(MapCamController))).enabled = true;
		CameraMap.gameObject.active = lastMapActive;
		hasTutorialMapPosition = false;
	}

	/// <summary>
	/// Fades the main camera to white.
	/// </summary>
	public void ExecuteCameraFade()
	{
		((ExplosionCamera)CameraMain.GetComponent(typeof(ExplosionCamera))).FadeToWhite();
	}

	/// <summary>
	/// Ends the fade; the ExplosionCamera stops itself once its glow is off.
	/// </summary>
	public void ExecuteCameraFadeBack()
	{
		((GlowEffect)CameraMain.GetComponent(typeof(GlowEffect))).enabled = false;
		((MotionBlur)CameraMain.GetComponent(typeof(MotionBlur))).enabled = false;
	}
}
