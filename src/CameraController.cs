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

	private Transform followTarget;
	private bool isCrazyTurn;
	private float crazyTurnAngle;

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
		Quaternion rotation = followTarget.rotation * Quaternion.Euler(0f, crazyTurnAngle, 0f);
		Vector3 wantedPosition = followTarget.position + rotation * new Vector3(0f, height, -distance);
		float deltaTime = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
		transform.position = Vector3.Lerp(transform.position, wantedPosition, damping * deltaTime);
		transform.LookAt(followTarget.position, rotation * Vector3.up);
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
