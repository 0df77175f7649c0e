/*
 * Keeps a map camera following a target through a LerpSyncTransforms that this component drives by
 * hand. Each LateUpdate feeds it the target, steps it, and eases the camera's local z toward the
 * negated height of the chosen scale. The three scale methods set that height, the culling mask
 * and whether rotation is followed. Number keys offer debug height and rotation switches.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow Map")]
public class MapCamController : MonoBehaviour
{
	public Transform target;

	public LerpSyncTransforms lerpSyncTransforms;

	private float height;

	private float currentHeight;

	public float fartherHeight = 350f;

	public float farHeight = 250f;

	public float mediumHeight = 150f;

	public float heightDamping = 4f;

	public float closeHeight = 100f;
public float veryFarHeight = 600f;

	private static readonly JCsLogger log = new JCsLogger(typeof(MapCamController));

	private void Awake()
	{
		// LerpSyncTransforms is driven from LateUpdate by calling its Start and Update directly,
		// so its own callbacks are turned off.
		this.lerpSyncTransforms.enabled = false;
		if (NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer)
		{
			base.enabled = false;
			base.gameObject.active = false;
		}
	}

	private void Start()
	{
		if (GameManager.Instance != null)
		{
			this.lerpSyncTransforms.timeManager = GameManager.Instance.CurrentGameGroup.TimeManager;
		}
	}

	private void LateUpdate()
	{
		if (this.target == null || this.lerpSyncTransforms == null)
		{
			return;
		}
		this.lerpSyncTransforms.source = this.target;
		// A height of 0 marks the first frame with a target. It picks the far scale and jumps
		// straight to its height instead of easing up from zero.
		if (this.height == 0f)
		{
			this.FarCameraScale();
			this.currentHeight = this.height;
			this.lerpSyncTransforms.Start();
		}
		this.lerpSyncTransforms.Update();
		float deltaTime = GameManager.Instance != null ? GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime : Time.deltaTime;
		// With heightDamping 4 and deltaTime 0.05 the step is 0.2, so going from 250 toward 100
		// gives 220.
		this.currentHeight = Mathf.Lerp(this.currentHeight, this.height, this.heightDamping * deltaTime);
		Vector3 localPosition = base.transform.localPosition;
		localPosition.z = -this.currentHeight;
		base.transform.localPosition = localPosition;
		this.CheckCameraKeys();
	}

	private void CheckCameraKeys()
	{
		// Key 6 toggles the rotation lock, and keys 7 to 9 choose the medium, far and farther
		// heights.
		if (Input.GetKeyDown("6"))
		{
			this.lerpSyncTransforms.disableRotation = !this.lerpSyncTransforms.disableRotation;
		}
		if (Input.GetKeyDown("7"))
		{
			this.height = this.mediumHeight;
		}
		if (Input.GetKeyDown("8"))
		{
			this.height = this.farHeight;
		}
		if (Input.GetKeyDown("9"))
		{
			this.height = this.fartherHeight;
		}
		if (Input.GetKeyDown("6") || Input.GetKeyDown("7") || Input.GetKeyDown("8") || Input.GetKeyDown("9"))
		{
			log.DebugFormat("Map height {0}, rotation {1}", this.height, this.lerpSyncTransforms.disableRotation ? "fixed" : "with the cycle");
		}
	}

	public void FarCameraScale()
	{
		log.Debug("Initializing far camera scale");
		this.height = this.farHeight;
		// The far view renders only the Default and MapOnly layers and follows the target's
		// rotation.
		base.camera.cullingMask = ((1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("MapOnly")));
		this.lerpSyncTransforms.disableRotation = false;
	}

	public void CloseCameraScale()
	{
		log.Debug("Initializing close camera scale");
		this.height = this.closeHeight;
		// The close view renders every layer except MapOnly and keeps rotation fixed.
		base.camera.cullingMask = ~(1 << LayerMask.NameToLayer("MapOnly"));
		this.lerpSyncTransforms.disableRotation = true;
	}

	public void VeryFarCameraScale()
	{
		log.Debug("Initializing very far camera scale");
		this.height = this.veryFarHeight;
		// Snaps to the new height instead of easing.
		this.currentHeight = this.height;
		base.camera.cullingMask = ~(1 << LayerMask.NameToLayer("MapOnly"));
		this.lerpSyncTransforms.disableRotation = true;
	}
}
