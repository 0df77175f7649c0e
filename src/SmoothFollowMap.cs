/*
 * Positions a camera at a fixed offset from a target for a map view. Each LateUpdate places it
 * currentDistance behind the target along world z, eases its world y toward the target's y plus
 * the scale's height, and eases the distance toward the chosen value. The scale methods set
 * distance, height and culling mask.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow Map")]
public class SmoothFollowMap : MonoBehaviour
{
	public Transform target;

	private float distance;

	private float height;

	private float currentDistance;

	public float farDistance = 1f;

	public float farHeight = 250f;

	public float distanceDamping = 2f;

	public float heightDamping = 2f;

	public float closeDistance = 10f;

	public float closeHeight = 100f;
public float veryFarDistance = 10f;

	public float veryFarHeight = 1000f;

	private static readonly JCsLogger log = new JCsLogger(typeof(SmoothFollowMap));

	private void Awake()
	{
	}

	private void LateUpdate()
	{
		if (this.target == null)
		{
			return;
		}
		// A distance of 0 marks the first frame with a target. It selects the far scale and starts
		// at its distance without easing.
		if (this.distance == 0f)
		{
			this.FarCameraScale();
			this.currentDistance = this.distance;
		}
		float wantedHeight = this.target.position.y + this.height;
		float currentHeight = base.transform.position.y;
		float deltaTime = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
		this.currentDistance = Mathf.Lerp(this.currentDistance, this.distance, this.distanceDamping * deltaTime);
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, this.heightDamping * deltaTime);
		// The identity rotation places the camera straight behind the target along world z; target
		// z 20 and distance 10 give z 10.
		Quaternion currentRotation = Quaternion.Euler(0f, 0f, 0f);
		base.transform.position = this.target.position;
		base.transform.position -= currentRotation * Vector3.forward * this.currentDistance;
		Vector3 position = base.transform.position;
		// Only y lags behind; x and z follow the target at once.
		position.y = currentHeight;
		base.transform.position = position;
	}

	public void FarCameraScale()
	{
		log.Debug("Initializing far camera scale");
		this.distance = this.farDistance;
		this.height = this.farHeight;
base.camera.cullingMask = ((1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("MapOnly")));
	}

	public void CloseCameraScale()
	{
		log.Debug("Initializing close camera scale");
		this.distance = this.closeDistance;
		this.height = this.closeHeight;
base.camera.cullingMask = ~(1 << LayerMask.NameToLayer("MapOnly"));
	}

	public void VeryFarCameraScale()
	{
		log.Debug("Initializing very far camera scale");
		this.distance = this.veryFarDistance;
		this.height = this.veryFarHeight;
		// Snaps the distance and writes the height into local y. The next LateUpdate still eases
		// world y from there toward the target's y plus the height.
		this.currentDistance = this.distance;
		Vector3 localPosition = base.transform.localPosition;
		localPosition.y = this.height;
		base.transform.localPosition = localPosition;
base.camera.cullingMask = ~(1 << LayerMask.NameToLayer("MapOnly"));
	}
}
