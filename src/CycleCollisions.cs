/*
 * Handles a light cycle's trigger contacts: power-up pickups and power-up areas, plane transitions
 * into the next game group, and crashes into walls, cycles, projectiles or the level. Offline,
 * OnTriggerEnter calls CycleCrashed at once. In a network game a locally controlled cycle marks a
 * crash pending, freezes motion through the IgnoreLocalMotion and IgnoreServerMotion counters and
 * asks the server through RPCCycleCrashed. A network-controlled cycle only holds that freeze until
 * DelayedCancelCrash lifts it. CycleCrashed picks a chat message and stats entry, spawns the
 * explosion and camera effects, removes walls and usually disables the cycle. Nothing in
 * OnTriggerEnter or CycleCrashed counts until SetReady has set isReady.
 */
using System.Collections;
using System.Threading;
using UnityEngine;
using GameType = GUIMainConfig.GameType;

[AddComponentMenu("TRaceON Cycles/Cycle Collisions")]
[RequireComponent(typeof(CycleParameters))]
[RequireComponent(typeof(MoveCycleDigitally))]
[RequireComponent(typeof(NetworkView))]
public class CycleCollisions : MonoBehaviour
{
	public enum ExitReason
	{
		GameOver,
		CrashedOwnWall,
		CrashedTeamMateWall,
		CrashedOtherPlayerWall,
		CrashedLevelWall,
		CrashedOtherPlayer,
		ShotSelf,
		FellToNothing
	}
	private static readonly JCsLogger log = new JCsLogger(typeof(CycleCollisions));
	/// <summary>
	/// Prefab that CycleCrashed instantiates at the cycle's position and rotation; it is not
	/// network-instantiated.
	/// </summary>
	public Transform explosion;
	/// <summary>
	/// Overwritten with the main camera's transform on each crash that shows effects.
	/// </summary>
	public Transform activeCamera;
	/// <summary>
	/// Set by SetReady and cleared again when a crash disables the cycle, so later triggers and
	/// crashes are ignored.
	/// </summary>
	public bool isReady;
	private MoveCycleDigitally moveCycleDigitally;
	private CycleParameters cycleParameters;
	/// <summary>
	/// True exactly while this component holds one increment on each of the mover's two motion
	/// counters; CancelPendingCrash uses it to undo them only once.
	/// </summary>
	private bool isCrashPending;
	/// <summary>
	/// True while inside a PlaneTransition trigger; while set, OnTriggerEnter treats no contact as
	/// a crash.
	/// </summary>
	private bool isInPlaneTransition;
	/// <summary>
	/// Stays true after leaving a transition until EndIsInPlaneTransition has seen the flag stay
	/// false through a 0.5 s wait.
	/// </summary>
	private bool wasInPlaneTransition;
	public bool IsInPlaneTransition
	{
		get { return isInPlaneTransition; }
		// Entering sets both flags at once; every exit starts its own coroutine, so several may
		// run, and each clears wasInPlaneTransition only after the flag stayed false.
		set
		{
			isInPlaneTransition = value;
			if (value)
			{
				wasInPlaneTransition = true;
			}
			else
			{
				StartCoroutine(EndIsInPlaneTransition());
			}
		}
	}

	public bool WasInPlaneTransition {
		get { return wasInPlaneTransition; }
	}

	/// <summary>
	/// Polls every 0.1 s while still in a transition, then waits 0.5 s and loops again if a new
	/// transition began meanwhile. Example: leaving at 0 s and re-entering at 0.3 s keeps the flag
	/// set until 0.5 s after the final exit.
	/// </summary>
	IEnumerator EndIsInPlaneTransition()
	{
		do
		{
			while (isInPlaneTransition) yield return new WaitForSeconds(0.1f);
			yield return new WaitForSeconds(0.5f);
		} while (isInPlaneTransition);
		wasInPlaneTransition = false;
	}

	public void SetReady()
	{
		isReady = true;
	}

	void Awake()
	{
		// RequireComponent guarantees both components exist, so these casts do not yield null.
		moveCycleDigitally = (MoveCycleDigitally)GetComponent(typeof (MoveCycleDigitally));
		cycleParameters = (CycleParameters)GetComponent(typeof (CycleParameters));
	}

	void Start()
	{
		if (NetworkManager.Instance != null)
		{
			// Puts this cycle's network view into the current level's group, so its RPCs belong to
			// that level.
			networkView.group = NetworkManager.Instance.CurrentLevelGroup;
		}
	}

	/// <summary>
	/// Unlike OnTriggerEnter, this is not gated by isReady, so leaving areas is always reported.
	/// </summary>
	void OnTriggerExit(Collider col)
	{
		if (col.GetComponent(typeof (PlaneTransition)))
		{
			IsInPlaneTransition = false;
		}

		if (col.GetComponent(typeof(PowerUp)))
		{
			PowerUp pu = (PowerUp)col.GetComponent(typeof(PowerUp));
			if (pu.IsPowerUpArea)
			{
				// The player data is updated before the power-up is told, passing whether the
				// player is user-controlled.
				cycleParameters.PlayerData.PowerUpAreaLeft(pu.powerUpType);
				pu.OnPowerUpAreaLeft(cycleParameters.PlayerData.IsUserControlled);
			}
		}

	}

	void OnTriggerStay(Collider col)
	{
		// not needed anymore
		if (!isReady) return;
	}

	void OnTriggerEnter(Collider otherCollider)
	{
		// Ignored until SetReady; after a crash, isReady is false again.
		if (!isReady) return;

		log.DebugFormat("{0}: {1} ({2}) triggered on {3} ({4})", 
		                cycleParameters.PlayerData.GameGroup == null ? "No Game Group" : cycleParameters.PlayerData.GameGroup.GameGroupName,
		                otherCollider.name, otherCollider.GetInstanceID(),
		                name, collider.GetInstanceID());

		// Checks run in a fixed order: power-up, then plane transition, then anything else that is
		// neither inside a transition nor a PowerUpCollision.
		if (otherCollider.GetComponent(typeof (PowerUp)) != null)
		{
			// With an active network, pickups arrive through RPCPowerUpCollected instead of here.
			if (NetworkManager.Instance == null || !NetworkManager.Instance.IsNetworkActive)
			{
				PowerUpCollected(otherCollider);
			}
		}
		else if (otherCollider.GetComponent(typeof(PlaneTransition)) != null)
		{
			log.DebugFormat("Recognized PlaneTransition");
			// A pending crash and its motion freeze are dropped before the full up-turn into the
			// next group is applied.
			CancelPendingCrash();
			IsInPlaneTransition = true;

			// THIS IS THE TRANSITION FROM ONE GAME GROUP INTO THE NEXT!
			moveCycleDigitally.HandleFullUpTurn();
		}
		else if (!IsInPlaneTransition && otherCollider.GetComponent(typeof(PowerUpCollision)) == null)
		{
			if (otherCollider.GetComponent(typeof(Projectile)) != null)
			{
				// Only this player's own projectiles go on to the crash logic.
				Projectile projectile = (Projectile)otherCollider.GetComponent(typeof(Projectile));
				if (projectile.Owner != cycleParameters.PlayerData)
				{
					// no crash here, because projectiles of other players just pass through the cycle
					return;
				}
			}

			// Cancelling first keeps the counters from being incremented twice for one pending
			// crash.
			CancelPendingCrash();

			// we collided with something!

			if (NetworkManager.Instance == null || !NetworkManager.Instance.IsNetworkActive)
			{
				CycleCrashed(otherCollider, null);
			}
			else if (!cycleParameters.PlayerData.IsNetworkControlled)
			{
				// locally controlled cycle

				isCrashPending = true;
				// Motion stays frozen until RPCCycleCrashed or a plane transition cancels the
				// pending crash.
				moveCycleDigitally.IgnoreLocalMotion++;
				moveCycleDigitally.IgnoreServerMotion++;
				log.Debug("Sending local crash to server");
				// Sends the other collider's view ID; the server resolves it with
				// NetworkView.Find.
				networkView.RPC("RPCCycleCrashed", RPCMode.Server, otherCollider.networkView.viewID);
			}
			else if (cycleParameters.PlayerData.IsNetworkControlled)
			{
				// network controlled cycle colliding with something that we have
				// or that some other network client may have

				isCrashPending = true;
				moveCycleDigitally.IgnoreLocalMotion++;
				moveCycleDigitally.IgnoreServerMotion++;
				// No crash is applied for a remote cycle here; the freeze lapses after
				// DelayedCancelCrash's wait.
				StartCoroutine(DelayedCancelCrash());
			}
		}
	}

	public IEnumerator DelayedCancelCrash()
	{
		// LastTimeDelta is the mover's last frame time, so this waits about one frame.
		yield return new WaitForSeconds((float)moveCycleDigitally.LastTimeDelta); // wait for one frame

		CancelPendingCrash();
	}

	/// <summary>
	/// Undoes the counter increments made when a crash became pending. The isCrashPending flag
	/// keeps the increments and decrements paired, so calling this repeatedly is harmless.
	/// </summary>
	public void CancelPendingCrash()
	{
		if (isCrashPending)
		{
			log.DebugFormat("Cancelled pending crash for {0}", name);
			isCrashPending = false;
			moveCycleDigitally.IgnoreLocalMotion--;
			moveCycleDigitally.IgnoreServerMotion--;
		}
	}

	[RPC]
	public void RPCPowerUpCollected(NetworkViewID viewID)
	{
		NetworkView nw = NetworkView.Find(viewID);
		// The found view's collider is handled exactly like a local trigger contact.
		PowerUpCollected(nw.collider);
	}

	public void PowerUpCollected(Collider collider)
	{
		PowerUp pu = (PowerUp)collider.GetComponent(typeof(PowerUp));
		// Areas update area state only; plain pickups are added, reported to the game group and
		// announced.
		if (pu.isPowerUpArea)
		{
			cycleParameters.PlayerData.PowerUpAreaEntered(pu.powerUpType);
			pu.OnPowerUpAreaEntered(cycleParameters.PlayerData.IsUserControlled);
		}
		else
		{
			cycleParameters.PlayerData.AddPowerUp(pu.powerUpType);
			if (cycleParameters.PlayerData.GameGroup != null)
			{
				// The game group is given the instance ID and the object of the collected
				// power-up.
				cycleParameters.PlayerData.GameGroup.PowerUpCollected(collider.gameObject.GetInstanceID(), collider.gameObject);
			}
			log.DebugFormat("{0} collected {1}", cycleParameters.PlayerData.PlayerName, pu.powerUpType.ToString());

			// Chat announcements are skipped in the tutorial and are only sent by a standalone
			// server or an offline game, so clients do not duplicate them.
			if (GUIMainConfig.Instance != null && GUIMainConfig.Instance.selectedGameType != GameType.Tutorial &&
			    NetworkManager.Instance != null && GUIChatManager.Instance != null)
			{
				if (NetworkManager.Instance.IsStandaloneServer || !NetworkManager.Instance.IsNetworkActive)
				{
					string message = string.Format("{0} collected {1}",
					                               cycleParameters.PlayerData.PlayerName,
					                               pu.PowerUpName);
					GUIChatManager.Instance.SendGameMessage(cycleParameters.PlayerData.GameGroup, message);
				}			                                
			}
			
			// The power-up is notified last, after stats and chat.
			pu.OnPowerUpCollected();
		}
	}

	// just kept for debugging, as the corresponding RPC could not be changed dynamically
	[RPC]
	public void RPCCycleCrashed(NetworkViewID viewID, NetworkMessageInfo info)
	{
		// Runs on the server; playerSender is always passed as null.
		CancelPendingCrash();

		NetworkView nw = NetworkView.Find(viewID);
		PlayerData playerSender = null;

		CycleCrashed(nw.collider, playerSender);
	}

	public void CycleCrashed(Collider collider, PlayerData playerSender)
	{
		// Overload for ordinary collisions, with fellIntoNothing false.
		CycleCrashed(collider, playerSender, false);
	}

	public void CycleCrashed(Collider collider, PlayerData playerSender, bool fellIntoNothing)
	{
		// A crashed cycle has isReady cleared, so repeated calls return here.
		if (!isReady) return;
		CancelPendingCrash();

		log.Debug("CycleCollisions: Collision detected");

		// log exit reason
		string message = null;

		WallTimer otherTracer = (WallTimer)collider.GetComponent(typeof(WallTimer));
		MoveCycleDigitally otherCycle = (MoveCycleDigitally)collider.GetComponent(typeof(MoveCycleDigitally));
		Projectile otherProjectile = (Projectile)collider.GetComponent(typeof(Projectile));

		// Touching the player's own current or previous wall segment is reported and ignored; only
		// older own segments can crash the cycle.
		if (otherTracer != null && otherTracer.OwnerPlayer.Equals(cycleParameters.PlayerData))
		{
			if (otherTracer.Equals(otherTracer.owner.CurrentWallTimer) ||
			    otherTracer.Equals(otherTracer.owner.PreviousWallTimer))
			{
				message = string.Format("Ignoring {0} colliding with current trace-wall after {1} seconds", 
			  	                        otherTracer.OwnerPlayer.PlayerName, 
			    	                    cycleParameters.PlayerData.GameGroup.TimePlayingInGame.ToString("0"));
				log.Warn(message);

				if (isReady && NetworkManager.Instance != null && GUIChatManager.Instance != null &&
				    (NetworkManager.Instance.IsStandaloneServer || !NetworkManager.Instance.IsNetworkActive))
				{
					GUIChatManager.Instance.SendGameMessage(cycleParameters.PlayerData.GameGroup, message);
				}

				// don't crash for the first tracer segment!
				return;
			}
		}

		// A projectile that has not bounced yet never crashes a cycle.
		if (otherProjectile != null && otherProjectile.LastBouncedPlayer == null)
		{
			// shots could collide with the cycle that shot them off - don't crash there
			return;
		}

		// In the tutorial a bounced own projectile triggers InstantKarma, with no stats or
		// message.
		if (isReady && GUIMainConfig.Instance.selectedGameType == GameType.Tutorial && otherProjectile != null && otherProjectile.LastBouncedPlayer != null)
		{
			TutorialStateManager.Instance.InstantKarma();
		}

		// Messages and stats are skipped in the tutorial unless the cycle fell into nothing.
		if (GUIMainConfig.Instance.selectedGameType != GameType.Tutorial || fellIntoNothing)
		{
			if (fellIntoNothing)
			{
				if (GUIMainConfig.Instance.selectedGameType != GameType.Tutorial)
				{
					message = string.Format("{0} fell to Nirvana after {1} seconds", 
					                        cycleParameters.PlayerData.PlayerName, 
					                        cycleParameters.PlayerData.GameGroup.TimePlayingInGame.ToString("0"));
				
					// A fall counts as a suicide, like crashing into one's own wall.
					cycleParameters.PlayerData.Stats.AddSuicide();
				}
				else
				{
					message = string.Format("Ooops - that should never happen. {0}, please exit the tutorial and file a bug report!",
					                        cycleParameters.PlayerData.PlayerName);
				}
			}
			else if (otherTracer != null)
			{
				string ownerName = otherTracer.OwnerPlayer.PlayerName;
				
				if (otherTracer.OwnerPlayer.Equals(cycleParameters.PlayerData))
				{
					message = string.Format("{0} crashed into his own trace-wall after riding for {1} seconds",
					                        cycleParameters.PlayerData.PlayerName,
					                        cycleParameters.PlayerData.GameGroup.TimePlayingInGame.ToString("0"));
				
					cycleParameters.PlayerData.Stats.AddSuicide();
				}
				else
				{
					// The wall owner is credited with a victim only while still alive.
					if (otherTracer.OwnerPlayer.IsAlive)
					{
						otherTracer.OwnerPlayer.Stats.AddWallVictim();
					}

					message = string.Format("{0} crashed into trace-wall of {1} after riding for {2} seconds",
					                        cycleParameters.PlayerData.PlayerName,
					                        ownerName,
					                        cycleParameters.PlayerData.GameGroup.TimePlayingInGame.ToString("0"));
				}
			}
			else if (otherCycle != null)
			{
				// Hitting another cycle counts a kamikaze crash for this player only.
				cycleParameters.PlayerData.Stats.AddKamikazeCrash();
				
				PlayerData playerData = otherCycle.CycleCollisions.cycleParameters.PlayerData;
				message = string.Format("{0} crashed right into {1} after riding for {2} seconds",
				                        cycleParameters.PlayerData.PlayerName,
				                        playerData.PlayerName,
				                        cycleParameters.PlayerData.GameGroup.TimePlayingInGame.ToString("0"));
			}
			else if (otherProjectile != null)
			{
				if (otherProjectile.LastBouncedPlayer != null)
				{
					cycleParameters.PlayerData.Stats.AddShotSelf();
					message = string.Format("{0} had a taste of instant Karma trying to shoot {1} and has his/her cycle explode running into his hown projectile after {2} seconds",
					                        cycleParameters.PlayerData.PlayerName,
					                        otherProjectile.LastBouncedPlayer.PlayerName,
					                        cycleParameters.PlayerData.GameGroup.TimePlayingInGame.ToString("0"));
				}
				else
				{
					log.ErrorFormat("{0} collided with his own projectile before it hit another tracer (should not happen!)", cycleParameters.PlayerData.PlayerName);
				}
			}
			else
			{
				// Any contact that is neither a wall, a cycle nor a projectile counts as hitting
				// the arena.
				cycleParameters.PlayerData.Stats.AddNoRespectCrash();
				message = string.Format("Poor {0} did not respect the arena walls after riding for {1} seconds",
				                        cycleParameters.PlayerData.PlayerName,
				                        cycleParameters.PlayerData.GameGroup.TimePlayingInGame.ToString("0"));
			}

			log.Info(message);
			if (isReady && NetworkManager.Instance != null && GUIChatManager.Instance != null)
			{
				// The same server-or-offline rule as for power-up messages.
				if (NetworkManager.Instance.IsStandaloneServer || !NetworkManager.Instance.IsNetworkActive)
				{
					GUIChatManager.Instance.SendGameMessage(cycleParameters.PlayerData.GameGroup, message);
				}
			}
		}

		// True only for the user's own tutorial cycle hitting something that is not a projectile,
		// without falling; such a crash keeps the cycle active and its explosion object.
		bool tutorialCrashForSidebar = GUIMainConfig.Instance.selectedGameType == GameType.Tutorial && cycleParameters.PlayerData.IsUserControlled && !fellIntoNothing && otherProjectile == null;

		// handle client-side crash
		if (GUIMainConfig.Instance.selectedGameType != GameType.Tutorial)
		{
			// Outside the tutorial the player is marked dead, and play time is added only if a
			// game group is set.
			cycleParameters.PlayerData.IsAlive = false;

			if (cycleParameters.PlayerData.GameGroup != null)
			{
				cycleParameters.PlayerData.Stats.AddPlayTime(cycleParameters.PlayerData.GameGroup.TimePlayingInGame);
			}
		} // if (!isTutorial)

		// handle explosions
		if (isReady && NetworkManager.Instance != null && !NetworkManager.Instance.IsStandaloneServer)
		{
			// Effects are shown only where a NetworkManager exists and this is not a standalone
			// server.
			activeCamera = CameraManager.Instance.CameraMain.transform;

			// can't do networkInstantiate here, as the explosion may be the result of a bounced shot!
			Transform tmpExplosion = (Transform)Instantiate(explosion, transform.position, transform.rotation);
		
			// dontDestroy is tutorialCrashForSidebar, so that crash does not destroy the game
			// object afterwards.
			StartCoroutine(CheckExplosionActive(tmpExplosion, cycleParameters.PlayerData.IsUserControlled, tutorialCrashForSidebar));

			ExplosionCamera explosionCameraScript = (ExplosionCamera)activeCamera.GetComponent(typeof(ExplosionCamera));

			CameraController cameraControllerLocal = CameraManager.Instance.CameraMainFollowSide;
			if (!cycleParameters.PlayerData.IsUserControlled)
			{
				if (cameraControllerLocal.target == null)
				{
					log.InfoFormat("Ignoring effects, because camera is not active!");
				}
				else
				{
					float distance = Vector3.Distance(cameraControllerLocal.target.transform.position,
					                                  tmpExplosion.transform.position);
					// Volume falls with distance and is clamped: 20 m gives 20/20.1, capped to
					// 0.8; 100 m gives about 0.2; 3000 m hits the 0.01 floor.
					float volumeFactor = Mathf.Clamp((20f/(distance + 0.1f)), 0.01f, 0.8f);
					AudioSource explosionAudio = (AudioSource)tmpExplosion.GetComponent(typeof(AudioSource));
					explosionAudio.volume = volumeFactor;
					explosionAudio.pitch = Random.Range(0.8f, 1.2f);
				
					// Beyond 50 m the factor is 200/(d+0.1) clamped to 0.35–1, e.g. 300 m gives
					// about 0.67; nearer it is 40/(d+0.1) clamped to 1–1.5, e.g. 10 m gives 1.5.
					float distanceEffectFactor = (distance > 50) ? Mathf.Clamp((200f/(distance + 0.1f)), 0.35f, 1f) : Mathf.Clamp((40f/(distance + 0.1f)), 1.0f, 1.5f);
				
					explosionCameraScript.ExplodeOpponent(distanceEffectFactor);

					log.DebugFormat("Distance to explosion {0}, using sound factor {1}, effect factor {2}", distance, volumeFactor, distanceEffectFactor);
				} // if (cameraControllerLocal.target == null), else
			}
			else
			{
				// always use intense version
				explosionCameraScript.ExplodeSelf(true);

				if (GUIMainConfig.Instance.selectedGameType != GameType.Tutorial)
				{
					cameraControllerLocal = CameraManager.Instance.CameraMainFollowSide;

					// Outside the tutorial the side-follow camera targets the explosion and is
					// detached from the mover.
					cameraControllerLocal.target = tmpExplosion;
					cameraControllerLocal.moveCycleDigitally = null;
	
					cameraControllerLocal.ExplosionCameraScale();
 				}
			}
		}
		else if (!isReady)
		{
			// Reached only when isReady was cleared during this call.
			log.WarnFormat("Entered CycleCollisions with isReady = false, {0}!", gameObject.name);
		}

		
		// The second argument is true only for the user's cycle in the tutorial.
		moveCycleDigitally.RemoveWalls(true, GUIMainConfig.Instance.selectedGameType == GameType.Tutorial && cycleParameters.PlayerData.IsUserControlled);

		if (tutorialCrashForSidebar)
		{
			// otherwise, we would get two sounds in network tutorial
			TutorialStateManager.Instance.RegisterCrash();
		}
		else
		{
			// These increments are not undone by CancelPendingCrash, because isCrashPending was
			// already cleared at the start of the crash.
			moveCycleDigitally.IgnoreLocalMotion++;
			moveCycleDigitally.IgnoreServerMessages++;
			moveCycleDigitally.enabled = false;
			isReady = false; // not needed anymore
			enabled = false;
			cycleParameters.cycleModelHi.SetActiveRecursively(false);
			cycleParameters.cycleModelLo.SetActiveRecursively(false);
		}
	}

	// just for debugging/logging
	public void DestroyCycleAfterDelay()
	{
		// Blocks the calling thread for 1000 ms, then destroys this cycle's game object.
		Thread.Sleep(1000); // to see destroyer cycle a little longer
		Destroy(gameObject);
	}

	/// <summary>
	/// Counts the explosion in the performance display while it runs, and flags it as the player's
	/// own if isSelfExplosion.
	/// </summary>
	public IEnumerator CheckExplosionActive(Transform explosionObject, bool isSelfExplosion, bool dontDestroy)
	{
		// update performance info for explosions
		GUIPerformance.Instance.ChangeExplosionCount(true);

		if (isSelfExplosion)
		{
			GUIPerformance.Instance.IsSelfExplosion = isSelfExplosion;
		}

		// Real time is used, so the 4 s limit does not depend on Time.timeScale.
		float timeStarted = Time.realtimeSinceStartup;
		
		// Polls every 0.2 s until the explosion object is destroyed or 4 s have passed.
		while (explosionObject != null && Time.realtimeSinceStartup - timeStarted < 4.0f)
		{
			yield return new WaitForSeconds(0.2f);
		}	
		
		GUIPerformance.Instance.ChangeExplosionCount(false);
		
		if (isSelfExplosion)
		{
			GUIPerformance.Instance.IsSelfExplosion = false;
		}

		// do not destroy self explosion object (used for camera control)
		if (!dontDestroy && gameObject != null)
		{
			// Destroys the game object this component is on, the cycle, not explosionObject.
			Destroy(gameObject);
		}
	}
}
