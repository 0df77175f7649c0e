using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cycle controller: drives the cycle along its heading, turns it by 90 degrees and lays its
/// trail as wall segments. The user steers with the keys, other local cycles with the CycleAI,
/// network cycles through RPCHandleTurn.
/// </summary>
[AddComponentMenu("TRaceON Cycles/Move Cycle Digitally")]
[RequireComponent(typeof(CycleParameters))]
public class MoveCycleDigitally : MonoBehaviour
{
	public enum Direction
	{
		None,
		Left,
		Right
	}

	private static readonly JCsLogger log = new JCsLogger(typeof(MoveCycleDigitally));

	private static readonly KeyCode[] powerUpKeys = { KeyCode.R, KeyCode.Space, KeyCode.M, KeyCode.X, KeyCode.T,
		KeyCode.F, KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W };
	private static readonly PowerUp.PowerUpType[] powerUpKeyTypes = { PowerUp.PowerUpType.DropWall,
		PowerUp.PowerUpType.Jump, PowerUp.PowerUpType.Map, PowerUp.PowerUpType.ShootWall, PowerUp.PowerUpType.SloMo,
		PowerUp.PowerUpType.Smoke, PowerUp.PowerUpType.SlowDown, PowerUp.PowerUpType.SlowDown,
		PowerUp.PowerUpType.SpeedUp, PowerUp.PowerUpType.SpeedUp };

	public GameObject turnIndicator;
	public CycleCollisions cycleCollisions;
	public float wallHeight = 2.0f;
	public float wallWidth = 0.2f;
	/// <summary>
	/// How far the growing segment stays behind the cycle, so the cycle never touches its own
	/// trail.
	/// </summary>
	public float wallGap = 1.0f;
	/// <summary>
	/// How long the walls of a crashed cycle stay.
	/// </summary>
	public float crashWallRemoveDelay = 1.0f;
	/// <summary>
	/// Game seconds the wall transition takes to grow back after the cycle has turned up onto
	/// another plane.
	/// </summary>
	public float wallTransitionFadeTime = 0.5f;
	/// <summary>
	/// How far ahead a plane transition looks for the plane the cycle turns onto.
	/// </summary>
	public float planeSearchDistance = 5.0f;

	/// <summary>
	/// Counters: while above zero, the cycle ignores motion from the server (a network-controlled
	/// cycle holds still, a turn message keeps the local position), its own motion (it holds still),
	/// or turn messages.
	/// </summary>
	public int IgnoreServerMotion;
	public int IgnoreLocalMotion;
	public int IgnoreServerMessages;

	private CycleParameters cycleParameters;
	private PowerUpHandler powerUpHandler;
	private CycleAI cycleAI;
	private GameObject referenceObject;
	private bool isEngineRunning = false;
	private float currentVelocity;
	private float currentVelocityUp;
	private double lastTimeDelta;
	/// <summary>
	/// Game seconds the engine has run; queued turns are timed on it.
	/// </summary>
	private float gameTime;
	private Queue<TracerTurnCommand> turnQueue = new Queue<TracerTurnCommand>();

	private bool isLayingWall = false;
	private Vector3 wallStart;
	private Quaternion wallRotation;
	private WallTimer currentWallTimer;
	private WallTimer previousWallTimer;
	private List<WallTimer> walls = new List<WallTimer>();

	public CycleCollisions CycleCollisions
	{
		get { return cycleCollisions; }
	}

	public PowerUpHandler PowerUpHandler
	{
		get { return powerUpHandler; }
	}

	public CycleAI CycleAI
	{
		get { return cycleAI; }
	}

	public float CurrentVelocity
	{
		get { return currentVelocity; }
		set { currentVelocity = value; }
	}

	public float CurrentVelocityUp
	{
		get { return currentVelocityUp; }
		set { currentVelocityUp = value; }
	}

	/// <summary>
	/// Length of the last movement step in game seconds.
	/// </summary>
	public double LastTimeDelta
	{
		get { return lastTimeDelta; }
	}

	/// <summary>
	/// The cycle's pose without model effects; a child at the cycle's origin, created on first use.
	/// </summary>
	public GameObject ReferenceObject
	{
		get
		{
			if (referenceObject == null)
			{
				referenceObject = new GameObject("ReferenceObject");
				referenceObject.transform.parent = transform;
				referenceObject.transform.localPosition = Vector3.zero;
				referenceObject.transform.localRotation = Quaternion.identity;
			}
			return referenceObject;
		}
	}

	public WallTimer CurrentWallTimer
	{
		get { return currentWallTimer; }
	}

	public WallTimer PreviousWallTimer
	{
		get { return previousWallTimer; }
	}

	void Awake()
	{
		cycleParameters = (CycleParameters)GetComponent(typeof(CycleParameters));
		powerUpHandler = (PowerUpHandler)GetComponent(typeof(PowerUpHandler));
		cycleAI = (CycleAI)GetComponent(typeof(CycleAI));
		cycleCollisions = (CycleCollisions)GetComponent(typeof(CycleCollisions));
	}

	/// <summary>
	/// Steers (keys, AI or nothing for network and script control), takes the queued turns that are
	/// due and drives forward on the game group's time.
	/// </summary>
	void Update()
	{
		float deltaTime = GameDeltaTime;
		lastTimeDelta = deltaTime;
		PlayerData playerData = cycleParameters.PlayerData;
		if (!isEngineRunning || IgnoreLocalMotion > 0 || (playerData.IsNetworkControlled && IgnoreServerMotion > 0))
		{
			return;
		}
		gameTime += deltaTime;
		if (playerData.IsUserControlled)
		{
			HandleInput();
		}
		else if (!playerData.IsNetworkControlled && !playerData.IsScriptControlled)
		{
			HandleAI();
		}
		while (turnQueue.Count > 0 && gameTime >= turnQueue.Peek().EndTime)
		{
			Turn(turnQueue.Dequeue().Direction);
		}
		ShowTurnIndicator();

		transform.Translate(0f, currentVelocityUp * deltaTime, currentVelocity * deltaTime);
		if (currentVelocityUp != 0f)
		{
			powerUpHandler.HandleJump(deltaTime, ref currentVelocityUp);
		}
		else
		{
			powerUpHandler.CheckIsFalling();
		}
		UpdateWallSize(false);
		if (powerUpHandler.IsSaviorMode)
		{
			cycleParameters.CycleSaviorColors();
		}
	}

	/// <summary>
	/// The frame's delta in the time of the cycle's game group.
	/// </summary>
	private float GameDeltaTime
	{
		get
		{
			GameGroupData gameGroup = cycleParameters.PlayerData.GameGroup;
			return gameGroup != null ? gameGroup.TimeManager.DeltaTime : Time.deltaTime;
		}
	}

	/// <summary>
	/// On the edge between two planes the AI takes only the turn it must; elsewhere it drives
	/// by its probes.
	/// </summary>
	private void HandleAI()
	{
		if (cycleCollisions.IsInPlaneTransition)
		{
			Direction direction = cycleAI.GetRequiredUpTurnDirection();
			if (direction == Direction.Left)
			{
				TurnLeft();
			}
			else if (direction == Direction.Right)
			{
				TurnRight();
			}
		}
		else
		{
			cycleAI.HandleAI(this);
		}
	}

	/// <summary>
	/// The turn indicator shows while a turn waits, on the side it will be taken.
	/// </summary>
	private void ShowTurnIndicator()
	{
		if (turnIndicator == null)
		{
			return;
		}
		bool isTurnWaiting = turnQueue.Count > 0;
		if (turnIndicator.active != isTurnWaiting)
		{
			turnIndicator.active = isTurnWaiting;
		}
		if (isTurnWaiting)
		{
			turnIndicator.transform.localRotation = Quaternion.Euler(0f, turnQueue.Peek().Direction == Direction.Left ? -90f : 90f, 0f);
		}
	}

	/// <summary>
	/// Arrows turn; the power-up keys as the tutorial names them.
	/// </summary>
	private void HandleInput()
	{
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			TurnLeft();
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			TurnRight();
		}
		for (int i = 0; i < powerUpKeys.Length; i++)
		{
			if (Input.GetKeyDown(powerUpKeys[i]))
			{
				powerUpHandler.ActivatePowerUp(powerUpKeyTypes[i]);
			}
		}
	}

	public void StartEngine()
	{
		log.DebugFormat("Starting engine of {0}", name);
		isEngineRunning = true;
		turnQueue.Clear();
		ShowTurnIndicator();
		currentVelocity = powerUpHandler.StandardGameVelocity;
		cycleParameters.ToggleSaviorParticles(powerUpHandler.IsSaviorMode);
		StartNewWall();
	}

	/// <summary>
	/// Stops the cycle and hides its models.
	/// </summary>
	public void MakeInactive()
	{
		isEngineRunning = false;
		UpdateWallSize(true);
		cycleParameters.cycleModelHi.SetActiveRecursively(false);
		cycleParameters.cycleModelLo.SetActiveRecursively(false);
	}

	public void TurnLeft()
	{
		if (powerUpHandler.ImmediateTurns)
		{
			Turn(Direction.Left);
		}
		else
		{
			QueueTurn(Direction.Left);
		}
	}

	public void TurnRight()
	{
		if (powerUpHandler.ImmediateTurns)
		{
			Turn(Direction.Right);
		}
		else
		{
			QueueTurn(Direction.Right);
		}
	}

	/// <summary>
	/// The turn is taken TurnDelaySeconds of game time later.
	/// </summary>
	public void QueueTurn(Direction direction)
	{
		float delay = powerUpHandler.TurnDelaySeconds;
		Vector3 position = transform.position;
		turnQueue.Enqueue(new TracerTurnCommand(position, position + transform.forward * currentVelocity * delay,
			gameTime, gameTime + delay, delay, direction));
	}

	public void ExecuteConfirmedAction(AiControllerStates.ControllerState action)
	{
		if (action == AiControllerStates.ControllerState.turnCyclesRight)
		{
			TurnRight();
		}
	}

	/// <summary>
	/// Turns by 90 degrees now and tells the other peers; no new wall while airborne.
	/// </summary>
	private void Turn(Direction direction)
	{
		if (direction == Direction.None || (powerUpHandler.IsJumping && powerUpHandler.BlockTurnsWhileJumping))
		{
			return;
		}
		Quaternion rotation = transform.rotation * Quaternion.Euler(0f, direction == Direction.Left ? -90f : 90f, 0f);
		log.DebugFormat("{0} turns {1} at ({2}, {3}, {4})", name, direction, transform.position.x.ToString("0.0"), transform.position.y.ToString("0.0"), transform.position.z.ToString("0.0"));
		RPCHandleTurn(transform.position, rotation, !powerUpHandler.IsJumping);
		if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive && !cycleParameters.PlayerData.IsNetworkControlled)
		{
			networkView.RPC("RPCHandleTurn", RPCMode.Others, transform.position, rotation, !powerUpHandler.IsJumping);
		}
	}

	/// <summary>
	/// Climbs onto the next plane at a plane transition: the plane ahead becomes the floor, and the
	/// wall transition grows back from nothing there.
	/// </summary>
	public void HandleFullUpTurn()
	{
		// The plane is what a ground probe would find ahead: no cycle, trace wall, plane transition
		// or power-up. The cycle is put at its foot, on the plane it leaves.
		int planeMask = ~(1 << LayerMask.NameToLayer("Vehicles") | 1 << LayerMask.NameToLayer("PlaneTransitions")
			| 1 << LayerMask.NameToLayer("PowerUps") | 1 << LayerMask.NameToLayer("VehicleWalls"));
		Vector3 position = transform.position;
		RaycastHit hit;
		if (Physics.Raycast(position + transform.up * 0.1f, transform.forward, out hit, planeSearchDistance, planeMask))
		{
			position += transform.forward * hit.distance;
		}
		RPCHandleTurn(position, transform.rotation * Quaternion.Euler(-90f, 0f, 0f), true);
		StartCoroutine(FadeInWallTransition());
	}

	private IEnumerator FadeInWallTransition()
	{
		float elapsed = 0f;
		while (elapsed < wallTransitionFadeTime)
		{
			cycleParameters.SetWallTransitionFade(elapsed / wallTransitionFadeTime);
			yield return null;
			elapsed += GameDeltaTime;
		}
		cycleParameters.SetWallTransitionFade(1f);
	}

	/// <summary>
	/// Puts the cycle at the turn's position (kept where it is while server motion is ignored),
	/// closes the current segment, takes the new heading and starts a new segment there if startWall
	/// is set.
	/// </summary>
	[RPC]
	public void RPCHandleTurn(Vector3 position, Quaternion rotation, bool startWall)
	{
		if (IgnoreServerMessages > 0)
		{
			return;
		}
		if (IgnoreServerMotion == 0)
		{
			transform.position = position;
		}
		UpdateWallSize(true);
		transform.rotation = rotation;
		if (startWall)
		{
			StartNewWall();
		}
	}

	private void StartNewWall()
	{
		wallStart = transform.position;
		wallRotation = transform.rotation;
		isLayingWall = true;
	}

	/// <summary>
	/// Stretches the current segment from its start to wallGap behind the cycle; closing ends it
	/// there.
	/// </summary>
	public void UpdateWallSize(bool closeSegment)
	{
		if (!isLayingWall)
		{
			return;
		}
		Vector3 direction = wallRotation * Vector3.forward;
		float length = Vector3.Dot(transform.position - wallStart, direction) - wallGap;
		if (length > 0f)
		{
			if (currentWallTimer == null)
			{
				currentWallTimer = CreateWall();
			}
			Transform wall = currentWallTimer.transform;
			wall.position = wallStart + direction * (length * 0.5f) + wallRotation * Vector3.up * (wallHeight * 0.5f);
			wall.localScale = new Vector3(wallWidth, wallHeight, length);
		}
		if (closeSegment)
		{
			isLayingWall = false;
			if (currentWallTimer != null)
			{
				previousWallTimer = currentWallTimer;
				currentWallTimer = null;
			}
		}
	}

	private WallTimer CreateWall()
	{
		GameObject wallObject = new GameObject("Wall: " + name);
		wallObject.layer = LayerMask.NameToLayer("VehicleWalls");
		wallObject.transform.rotation = wallRotation;
		BoxCollider box = (BoxCollider)wallObject.AddComponent(typeof(BoxCollider));
		box.isTrigger = true;
		MeshRenderer wallRenderer = (MeshRenderer)wallObject.AddComponent(typeof(MeshRenderer));
		wallRenderer.material.color = cycleParameters.PlayerData.WallColor;
		WallTimer wallTimer = (WallTimer)wallObject.AddComponent(typeof(WallTimer));
		wallTimer.owner = this;
		wallTimer.OwnerPlayer = cycleParameters.PlayerData;
		walls.Add(wallTimer);
		return wallTimer;
	}

	/// <summary>
	/// Removes the trail; delayed (after a crash) lets it stand for crashWallRemoveDelay. With
	/// keepLayingWall the cycle goes on laying a new trail; removeCurrentWall false keeps the
	/// growing segment.
	/// </summary>
	public void RemoveWalls(bool delayed, bool keepLayingWall, bool removeCurrentWall = true)
	{
		WallTimer keptWall = removeCurrentWall ? null : currentWallTimer;
		if (removeCurrentWall)
		{
			UpdateWallSize(true);
		}
		foreach (WallTimer wall in walls)
		{
			if (wall != keptWall)
			{
				Destroy(wall.gameObject, delayed ? crashWallRemoveDelay : 0f);
			}
		}
		walls.Clear();
		if (keptWall != null)
		{
			walls.Add(keptWall);
		}
		previousWallTimer = null;
		if (keepLayingWall && !isLayingWall && !powerUpHandler.IsJumping)
		{
			StartNewWall();
		}
	}

	/// <summary>
	/// Removes one segment after delay (a shot); the growing one is closed first and the trail
	/// goes on from where the cycle is.
	/// </summary>
	public void RemoveWall(WallTimer wall, float delay)
	{
		if (wall == currentWallTimer)
		{
			UpdateWallSize(true);
			StartNewWall();
		}
		walls.Remove(wall);
		Destroy(wall.gameObject, delay);
	}
}
