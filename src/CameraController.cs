using UnityEngine;

/// <summary>
/// The follow camera: stays behind and above its target in the game group's time.
/// </summary>
public class CameraController : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(CameraController));

	/// <summary>
	/// The followed cycle's movement; null while following something else.
	/// </summary>
	public MoveCycleDigitally moveCycleDigitally;
	public float distance = 12f;
	public float height = 4f;
	public float damping = 5f;
	public float explosionDistance = 40f;
	public float explosionHeight = 20f;
	/// <summary>
	/// Degrees per real second that the crazy tutorial turn circles the target.
	/// </summary>
	public float crazyTurnSpeed = 90f;

	/// <summary>
	/// The views on the keys 1 to 5: cockpit, close, default, far and overview. Closer views react
	/// faster (higher damping).
	/// </summary>
	public float[] viewDistances = new float[] { 0f, 7f, 12f, 25f, 60f };
	public float[] viewHeights = new float[] { 1.5f, 2.5f, 4f, 10f, 45f };
	public float[] viewDampings = new float[] { 20f, 9f, 5f, 3f, 1f };
	/// <summary>
	/// How far each view sits beside the cycle, on the side of the last turn or of A (right) and
	/// D (left); none while locked behind (Y or Z).
	/// </summary>
	public float[] viewSideOffsets = new float[] { 0f, 3f, 5f, 9f, 20f };
	/// <summary>
	/// How far ahead of the cycle each view looks; the cockpit looks ahead, the others at the cycle.
	/// </summary>
	public float[] viewLookAheads = new float[] { 30f, 0f, 0f, 0f, 0f };
	/// <summary>
	/// Degrees the view turns while Q (left) or E (right) is held.
	/// </summary>
	public float lookSideAngle = 90f;

	private Transform followTarget;
	private bool isCrazyTurn;
	private float crazyTurnAngle;
	private int currentView = 2;
	private float side = 1f;
	private bool isLockedBehind;
	private float lookAngle;
	private bool hasTargetDirection;
	private Vector3 lastTargetForward;
	private Vector3 lastTargetRight;

	public Transform target
	{
		get { return followTarget; }
		set { followTarget = value; }
	}

	void LateUpdate()
	{
		if (followTarget == null)
		{
			return;
		}
		if (isCrazyTurn)
		{
			crazyTurnAngle += crazyTurnSpeed * Time.deltaTime;
		}
		Quaternion rotation = followTarget.rotation * Quaternion.Euler(0f, crazyTurnAngle + lookAngle, 0f);
		float sideOffset = isLockedBehind ? 0f : side * viewSideOffsets[currentView];
		Vector3 wantedPosition = followTarget.position + rotation * new Vector3(sideOffset, height, -distance);
		float deltaTime = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
		if (isLockedBehind)
		{
			transform.position = wantedPosition;
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, wantedPosition, damping * deltaTime);
		}
		transform.LookAt(followTarget.position + rotation * Vector3.forward * viewLookAheads[currentView], rotation * Vector3.up);
	}

	void Update()
	{
		if (followTarget == null)
		{
			return;
		}
		CheckCameraKeys();
	}

	/// <summary>
	/// The view keys as the tutorial names them, and the side following the cycle's turns.
	/// </summary>
	private void CheckCameraKeys()
	{
		for (int view = 0; view < viewDistances.Length; view++)
		{
			if (Input.GetKeyDown((view + 1).ToString()))
			{
				log.DebugFormat("View {0}", view + 1);
				currentView = view;
				distance = viewDistances[view];
				height = viewHeights[view];
				damping = viewDampings[view];
			}
		}
		if (moveCycleDigitally != null)
		{
			// A turn of 90 degrees puts the camera on the side the cycle turned to.
			if (hasTargetDirection && Vector3.Dot(followTarget.forward, lastTargetForward) < 0.5f)
			{
				side = Vector3.Dot(followTarget.forward, lastTargetRight) > 0f ? 1f : -1f;
				log.DebugFormat("Turn: camera on the {0} side", side > 0f ? "right" : "left");
			}
			lastTargetForward = followTarget.forward;
			lastTargetRight = followTarget.right;
			hasTargetDirection = true;
		}
		if (Input.GetKeyDown("a"))
		{
			log.Debug("Camera on the right side");
			side = 1f;
		}
		if (Input.GetKeyDown("d"))
		{
			log.Debug("Camera on the left side");
			side = -1f;
		}
		if (Input.GetKeyDown("y") || Input.GetKeyDown("z"))
		{
			isLockedBehind = !isLockedBehind;
			log.DebugFormat("Locked behind: {0}", isLockedBehind);
		}
		if (Input.GetKeyDown("q") || Input.GetKeyDown("e"))
		{
			log.DebugFormat("Looking {0}", Input.GetKeyDown("q") ? "left" : "right");
		}
		lookAngle = 0f;
		if (Input.GetKey("q"))
		{
			lookAngle -= lookSideAngle;
		}
		if (Input.GetKey("e"))
		{
			lookAngle += lookSideAngle;
		}
	}

	/// <summary>
	/// Pulls back far enough to watch an explosion.
	/// </summary>
	public void ExplosionCameraScale()
	{
		log.Debug("Explosion camera scale");
		distance = explosionDistance;
		height = explosionHeight;
	}

	/// <summary>
	/// Starts circling the target.
	/// </summary>
	public void StartCrazyTutorialTurn()
	{
		isCrazyTurn = true;
	}

	/// <summary>
	/// Stops circling and returns behind the target.
	/// </summary>
	public void EndCrazyTutorialTurn()
	{
		isCrazyTurn = false;
		crazyTurnAngle = 0f;
	}
}
