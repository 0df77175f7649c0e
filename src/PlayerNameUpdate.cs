/*
 * Keeps a floating label facing the main camera and refreshes its text every second from the
 * cycle's player data, showing either the player name or the team name. Start turns the component
 * off on a standalone server, caches the renderer and text components, then starts the refresh
 * coroutine; LateUpdate copies the camera rotation each frame.
 */
using System.Collections;
using UnityEngine;

public class PlayerNameUpdate : MonoBehaviour
{

	public Camera cameraMain;
	public CycleParameters cycleParameters;
	public bool isTeamName;
	private MeshRenderer meshRenderer;
	private TextMesh textMesh;

	public Camera CameraMain
	{
		set { cameraMain = value; }
	}

	private void Start()
	{
		if (NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer)
		{
			//Off.
			enabled = false;
			return;
		}

		meshRenderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));
		// Visibility follows the digital-move flag and is rechecked on every refresh.
		meshRenderer.enabled = cycleParameters.moveCycleDigitally.enabled;

		textMesh = (TextMesh)GetComponent(typeof(TextMesh));

		//Grab camera, as is set from CameraManager in Start() function.
		cameraMain = CameraManager.Instance.CameraMain;

		//Begin updating name.
		StartCoroutine(DoUpdatePlayerName());
	}

	private void LateUpdate()
	{
		// Skips until a camera has been assigned.
		if (cameraMain == null
		    || (NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer)) return;

		//Always rotate it first.
		transform.rotation = cameraMain.transform.rotation;
	}

	private static readonly JCsLogger log = new JCsLogger(typeof(PlayerNameUpdate));

	public IEnumerator DoUpdatePlayerName()
	{
		while (true)
		{
			meshRenderer.enabled = cycleParameters.moveCycleDigitally.enabled;

			//The player's own label is not shown.
			if (cycleParameters.PlayerData.Equals(GameManager.Instance.PlayerSelfData))
			{
				// For the local player the label is hidden and the loop breaks, so the coroutine
				// stops for good.
				gameObject.active = false;

				enabled = false;

				log.DebugFormat("Ignoring PlayerNameUpdate for {0}", gameObject.name);
				break;
			}

			//Only show if in a team... no NULL names!
			if (isTeamName)
			{
				if (cycleParameters.PlayerData.Team != null)
				{
					textMesh.text = cycleParameters.PlayerData.Team.TeamName;
					log.DebugFormat("Updating team-name for {0} to {1}", gameObject.name, textMesh.text);
				}
				else
				{
					// Clearing the text stops a previous team's name from lingering.
					textMesh.text = "";
				}
			}
			else
			{
				textMesh.text = cycleParameters.PlayerData.PlayerName;
				log.DebugFormat("Updating player-name for {0} to {1}", gameObject.name, textMesh.text);
			}

			// Polls once per second rather than every frame.
			yield return new WaitForSeconds(1.0f);
		}
	}
}
