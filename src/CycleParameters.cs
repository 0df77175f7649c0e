/*
 * Manages a light cycle's setup: who owns it, its team, which detail model shows, its
 * wall-transition effect and its colors. Ownership comes either from Awake, when startImmediately
 * builds test player data, or later from RPCPullCycleInformation, which links player and cycle
 * both ways, colors the meshes and wakes the rigidbody. Start caches the wall transition's
 * original scale, position and light intensity for SetWallTransitionFade, then starts the
 * CheckQuality coroutine unless running as a standalone server. CheckQuality polls every
 * reactionTime seconds and swaps the hi and lo models when the quality level changes. Equality and
 * hashing go by the player's UniqueID.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NetworkView))]
[AddComponentMenu("TRaceON Cycles/Cycle Parameters")]
public class CycleParameters : MonoBehaviour
{

	#region Member

		private static readonly JCsLogger log = new JCsLogger(typeof(CycleParameters));
		
		// data synced with other players in that session: use this object to access game internal data (tron jump, ...)
		private PlayerData playerData;
		/// <summary>
		/// Gets or sets the PlayerData object, that stores all user-data that is unaffected by the level/session
		/// </summary>
		/// <value>
		/// The PlayerData instance.
		/// </value>
		public PlayerData PlayerData
		{
			// With no data set, a placeholder with UniqueID int.MinValue, name "ERROR" and white
			// color is built and kept, so later reads return that same object. Methods that read
			// the playerData field directly instead of this property get no such fallback.
			get
			{
				if(playerData == null) 
				{
					log.Warn("CycleParameters.PlayerData accessed before it was being set!!!");
					Debug.LogWarning("CycleParameters.PlayerData accessed before it was being set!!!");
					playerData = new PlayerData(int.MinValue, "ERROR", new Color(1f, 1f, 1f, 1f));
					playerData.CycleParameters = this;
					if(isPlayer) playerData.IsUserControlled = true;
				}
				return playerData; 
			}
			set { playerData = value; }
		}
		
		public bool isPlayer = false;
		public Transform cameraReference;
		public TRaceONTeam team;
		public VoiceCommand voiceCommand = new VoiceCommand();
		
		public bool startImmediately = false;
		
		// ref to the collision-detection script, attached to the cycle
		public MoveCycleDigitally moveCycleDigitally;
		/// <summary>
		/// Gets the MoveCycleDigitally instance.
		/// </summary>
		/// <value>
		/// The MoveCycleDigitally instance.
		/// </value>
		public MoveCycleDigitally MoveCycleDigitally { get { return moveCycleDigitally; } }
		
		
		// drag&drop the different model refs here
		public GameObject cycleModelHi;
		public GameObject cycleModelLo;
		
		public GameObject wallTransition;
		/// <summary>
		/// Captured in Start. SetWallTransitionFade scales these by the fade fraction, so they must
		/// be read before any fade runs.
		/// </summary>
		private float origScaleZ;
		private float origScaleY;
		private float origPosZ;
		private float origPosY;
		
		public Light wallTransitionLight;
		/// <summary>
		/// Overwritten in Start with the light's own intensity.
		/// </summary>
		public float origIntensity;
		
		// notice that some cycles may have none at all
		public GameObject[] cycleMeshesColorHi;
		// notice that some cycles may have none at all
		public GameObject[] cycleMeshesColorLo;
		/// <summary>
		/// Material slot per mesh, matched by position with both cycleMeshesColorHi and
		/// cycleMeshesColorLo, so it needs as many entries as the longer mesh array.
		/// </summary>
		public int[] cycleColorIndexes;
		/// <summary>
		/// A value below zero leaves that mesh out of the savior recoloring.
		/// </summary>
		public int[] cycleSaviorColorIndexes;
		public ParticleEmitter saviorParticles;
	
	#endregion
	
	#region Unique Member

		/// <summary>
		/// The hi model shows when the current quality is at or above the threshold. The local
		/// player's cycle uses minPlayerHiLevel and every other cycle uses minOthersHiLevel.
		/// </summary>
		public QualityLevel minPlayerHiLevel = QualityLevel.Fast;
		public QualityLevel minOthersHiLevel = QualityLevel.Good;
		public IEnumerator CheckQuality()
		{
			// qualityChanged starts true, so the first pass picks a model even if the current
			// level is already Fantastic.
			QualityLevel oldQL = QualityLevel.Fantastic;
			bool qualityChanged = true;
			for (;;) 
			{
				yield return new WaitForSeconds(reactionTime);
				
				// Until the player data is handed over, whose cycle this is stays open, so the check
				// waits for the next pass.
				if((qualityChanged || oldQL != QualitySettings.currentLevel) && (playerData != null || GameManager.Instance == null))
				{
					// With no GameManager, the cycle counts as the local player's. The
					// short-circuit keeps a null playerData from being dereferenced in that case.
					if(GameManager.Instance == null || playerData.Equals(GameManager.Instance.PlayerSelfData)) // if invoked by Instance.PlayerSelf.PlayerCycle
					{
						// Enum CompareTo compares underlying values. For example, with a Fast
						// threshold and Good quality, Fast is at most Good, so the hi model shows.
						if(minPlayerHiLevel.CompareTo(QualitySettings.currentLevel) <= 0)
						{
							cycleModelHi.SetActiveRecursively(true);
							cycleModelLo.SetActiveRecursively(false);
						}
						else
						{
							cycleModelHi.SetActiveRecursively(false);
							cycleModelLo.SetActiveRecursively(true);
						}
					}
					else // if other player
					{
						if(minOthersHiLevel.CompareTo(QualitySettings.currentLevel) <= 0)
						{
							cycleModelHi.SetActiveRecursively(true);
							cycleModelLo.SetActiveRecursively(false);
						}
						else
						{
							cycleModelHi.SetActiveRecursively(false);
							cycleModelLo.SetActiveRecursively(true);
						}
					}
					// Remembering the level lets later passes skip work until the setting changes
					// again.
					oldQL = QualitySettings.currentLevel;
					log.DebugFormat("{0}: {1} model at {2}", name, cycleModelHi.active ? "hi" : "lo", oldQL);
					qualityChanged = false;
				}
			}
		}

	#endregion

	#region Final Initialization

		/// <summary>
		/// Awake is called when the script instance is being loaded.
		/// </summary>
		void Awake ()
		{
			// The body stays asleep until RPCPullCycleInformation wakes it.
			rigidbody.Sleep();
			if(startImmediately)
			{
				log.Info("Initializing PlayerData because cycleParameters.startImmediately");
				// Test data uses id 0. AI cycles take their levels from the inspector fields
				// difficultyLevel and proactiveLevel.
				playerData = new PlayerData(0, "TestUser", new Color(1f, 0f, 0f, 1f));
				playerData.IsAlive = true;
				if(isPlayer)
				{
					playerData.IsUserControlled = true;
				}
				else
				{
					playerData.IsPlayerAI = true;
					playerData.DifficultyLevel = difficultyLevel;
					playerData.ProactiveLevel = proactiveLevel;
				}
			}
			// A simplified standalone server shows neither model.
			if(NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer && NetworkManager.Instance.isServerSimplified)
			{
				cycleModelHi.SetActiveRecursively(false);
				cycleModelLo.SetActiveRecursively(false);
			}
		}
		
		/// <summary>
		/// frac runs from 0, collapsed, white and fully lit, to 1, the full wall with the light
		/// off. For a red channel of 0.2 at frac 0.5, red becomes 1 - 0.8 * 0.5 = 0.6. For y, with
		/// origPosY 1 and origScaleY 2, 0.5 - 2 * 0.5 gives -0.5.
		/// </summary>
		public void SetWallTransitionFade(float frac)
		{
			// The light is switched off only at exactly 1.
			wallTransitionLight.gameObject.active = !(frac == 1f);
			wallTransitionLight.intensity = (1f - frac) * origIntensity;

			Color wallColor = playerData.WallColor;
			wallColor.r = 1f - (1f - wallColor.r) * frac;
			wallColor.g = 1f - (1f - wallColor.g) * frac;
			wallColor.b = 1f - (1f - wallColor.b) * frac;
			wallTransition.renderer.material.color = wallColor;
			Vector3 localPos = wallTransition.transform.localPosition;
			localPos.z = origPosZ * frac;
			localPos.y = origPosY * frac - (origScaleY) * (1f - frac);
			wallTransition.transform.localPosition = localPos;
			Vector3 localScale = wallTransition.transform.localScale;
			localScale.z = origScaleZ * frac;
			localScale.y = origScaleY * frac;
			wallTransition.transform.localScale = localScale;
		}
		
		/// <summary>
		/// Share of the way toward black for the body tint. A wall color of (1,0,0) at 0.6 gives
		/// (0.4,0,0).
		/// </summary>
		public float colorToBlackFade = 0.6f;
		public void ShowWallTransition(bool doShow)
		{
			// On a standalone server the wall transition's active state stays unchanged.
			if(NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer)
			{
				wallTransition.gameObject.SetActiveRecursively(doShow);
				log.DebugFormat("{0}.active set to {1}, now is: {2}", wallTransition.name, doShow, wallTransition.gameObject.active);
			}
		}
		
		void Start()
		{
			// Runs after Awake, so anything set up in Awake is already in place.
			moveCycleDigitally = (MoveCycleDigitally) transform.GetComponent(typeof(MoveCycleDigitally));
			origScaleZ = wallTransition.transform.localScale.z;
			origScaleY = wallTransition.transform.localScale.y;
			origPosZ = wallTransition.transform.localPosition.z;
			origPosY = wallTransition.transform.localPosition.y;
			origIntensity = wallTransitionLight.intensity;
			ShowWallTransition(false);
			// The light is switched off separately because ShowWallTransition may skip the change
			// on a server.
			wallTransitionLight.gameObject.active = false;
			if(NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer)
			{
				StartCoroutine(CheckQuality());
			}
		}
		
		/// <summary>
		/// Start the engine immediately.
		/// </summary>
		public void StartEngine()
		{
			startImmediately = true;
			moveCycleDigitally.StartEngine();
			ShowWallTransition(true);
		}
	
		/// <summary>
		/// Colors the cycle model to the cycle color.
		/// </summary>
		public void PullColorFromPlayer()
		{
			if(cycleMeshesColorHi != null && cycleMeshesColorHi.Length > 0)
			{
				for(int i = 0; i < cycleMeshesColorHi.Length; i++)
				{
					if(cycleMeshesColorHi[i] != null)
					{
						// Both the hi and lo loops look up slots through cycleColorIndexes[i].
						cycleMeshesColorHi[i].renderer.materials[cycleColorIndexes[i]].color = Color.Lerp(playerData.WallColor, Color.black, colorToBlackFade);
					}
				}
			}
			if(cycleMeshesColorLo != null && cycleMeshesColorLo.Length > 0)
			{
				for(int i = 0; i < cycleMeshesColorLo.Length; i++)
				{
					if(cycleMeshesColorLo[i] != null)
					{
						cycleMeshesColorLo[i].renderer.materials[cycleColorIndexes[i]].color = Color.Lerp(playerData.WallColor, Color.black, colorToBlackFade);
					}
				}
			}
			if(wallTransition != null)
			{
				wallTransition.renderer.material.color = playerData.WallColor;
			}
			if(moveCycleDigitally.turnIndicator != null)
			{
				Material m = moveCycleDigitally.turnIndicator.renderer.material;
				// Takes the wall's RGB but keeps the alpha of the wall transition material.
				Color c = new Color(playerData.WallColor.r, playerData.WallColor.g, playerData.WallColor.b, wallTransition.renderer.material.color.a);
				m.color = c;
			}
		}
		
		public void CycleSaviorColors()
		{
			// Each call picks a new color with red 0 to 0.3, green 0 to 1 and blue 0.5 to 1, which
			// leans toward blue and cyan. Only a mesh set whose first entry is active gets
			// recolored.
			Color col = new Color(Random.RandomRange(0f, 0.3f), Random.RandomRange(0f, 1f), Random.RandomRange(0.5f, 1f));
			if(cycleMeshesColorHi != null && cycleMeshesColorHi.Length > 0 && cycleMeshesColorHi[0].active)
			{
				for(int i = 0; i < cycleMeshesColorHi.Length; i++)
				{
					if(cycleMeshesColorHi[i] != null && cycleSaviorColorIndexes[i] > -1)
					{
						cycleMeshesColorHi[i].renderer.materials[cycleSaviorColorIndexes[i]].color = col;
					}
				}
			}
			if(cycleMeshesColorLo != null && cycleMeshesColorLo.Length > 0 && cycleMeshesColorLo[0].active)
			{
				for(int i = 0; i < cycleMeshesColorLo.Length; i++)
				{
					if(cycleMeshesColorLo[i] != null && cycleSaviorColorIndexes[i] > -1)
					{
						cycleMeshesColorLo[i].renderer.materials[cycleSaviorColorIndexes[i]].color = col;
					}
				}
			}
		}
		
		public void ToggleSaviorParticles(bool switchOn)
		{
			if(saviorParticles != null)
				saviorParticles.emit = switchOn;
		}

	#endregion

	#region Internal Helper Methods

		/// <summary>
		/// Runs over the NetworkView. Finds team and player by group, team and member index, then
		/// parents this cycle under the team. playerData must be set before PullColorFromPlayer,
		/// which reads WallColor. The rigidbody wake and collision readiness come last, once the
		/// cycle is fully linked.
		/// </summary>
		[RPC]
		public void RPCPullCycleInformation(int gameGroupID, int teamIndex, int cycleIndex)
		{
			log.DebugFormat("RPC-Call started: RPCPullCycleInformation(teamIndex={0}, cycleIndex={1})", teamIndex, cycleIndex);
			GameGroupData gameGroup = GameManager.Instance.GetGameGroup(gameGroupID);
			team = gameGroup.GetTeamByIndex(teamIndex).TRaceONTeam;
			transform.parent = team.transform;  // connect this cycle to the team
			PlayerData pd = gameGroup.GetTeamByIndex(teamIndex).TeamMembers[cycleIndex];
			// Every call counts one more session in the player's stats.
			pd.Stats.AddSession();
			playerData = pd; // connect the cycle to the player
			pd.CycleParameters = this;
			name = "Cycle: "+pd.PlayerName;
			
			team.teamMembers.Add(this);
			PullColorFromPlayer();
			// Reference comparison. Only the local player's data defines the player cycle. Others
			// become network-controlled only while networking is active.
			if(pd == GameManager.Instance.PlayerSelfData)
			{
				log.DebugFormat("Defining self as player: {0}", pd.PlayerName);
				pd.GameGroup.DefinePlayer(this);
			}
			else
			{
				log.DebugFormat("Defining {0} as network player", pd.PlayerName);
				if(NetworkManager.Instance.IsNetworkActive)
				{
					playerData.IsNetworkControlled = true;
				}
			}
			rigidbody.WakeUp();
			moveCycleDigitally.cycleCollisions.SetReady();
			log.DebugFormat("RPC-Call finished: RPCPullCycleInformation(teamIndex={0}, cycleIndex={1})", teamIndex, cycleIndex);
		}
		
		/// <summary>
		/// Copied into test PlayerData by Awake for AI cycles.
		/// </summary>
		public int proactiveLevel = 1; // minimum ln = 1
		public int difficultyLevel = 10; // minimum = 0
		
		/// <summary>
		/// Seconds between CheckQuality passes.
		/// </summary>
		public float reactionTime = 0.1f;

	#endregion
	
	#region Operator Overloads
	
		public override string ToString ()
		{
			// "uc" means user controlled and "nuc" means not. This reads the field, not the
			// property.
			return string.Format ("{0} {1} [{2}]", playerData.PlayerName, playerData.IsUserControlled ? "uc" : "nuc", playerData.UniqueID);
		}
	
		public override bool Equals (object o)
		{
			if(o is CycleParameters)
			{
				// Goes through the property, so cycles lacking data each get a placeholder with
				// int.MinValue and compare equal.
				return ((CycleParameters)o).PlayerData.UniqueID.Equals(this.PlayerData.UniqueID);
			}
			return false;
		}
		
		public override int GetHashCode ()
		{
			// Uses the same UniqueID as Equals, so equal cycles hash alike.
			return this.PlayerData.UniqueID.GetHashCode();
		}
		
	#endregion
}
