using UnityEngine;

/// <summary>
/// The camera shown while the player's cycle jumps: it switches itself on when the jump starts,
/// eases from the main camera's place to behind and above the cycle, and switches off at Done.
/// </summary>
public class SmoothJumpCam : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(SmoothJumpCam));

	public float distance = 20f;
	public float height = 10f;
	public float damping = 3f;

	private bool isShowingJump;

	void Awake()
	{
		camera.enabled = false;
	}

	void LateUpdate()
	{
		if (GameManager.Instance == null || GameManager.Instance.CurrentGameGroup == null)
		{
			return;
		}
		CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
		if (player == null || player.moveCycleDigitally == null)
		{
			return;
		}
		if (!isShowingJump)
		{
			if (!player.moveCycleDigitally.PowerUpHandler.IsJumping)
			{
				return;
			}
			log.DebugFormat("{0} jumps", player.name);
			isShowingJump = true;
			transform.position = CameraManager.Instance.CameraMain.transform.position;
			camera.enabled = true;
		}
		Transform target = player.transform;
		Vector3 wantedPosition = target.position + target.rotation * new Vector3(0f, height, -distance);
		float deltaTime = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
		transform.position = Vector3.Lerp(transform.position, wantedPosition, damping * deltaTime);
		transform.LookAt(target.position);
	}

	/// <summary>
	/// The jump has landed: the jump camera switches off until the next jump.
	/// </summary>
	public void Done()
	{
		isShowingJump = false;
		camera.enabled = false;
	}
}
