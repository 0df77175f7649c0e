using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State of a single-player session and the hi-score positions reached; survives level loads.
/// </summary>
public class SinglePlayerStateManager : MonoBehaviour
{
	private static readonly JCsLogger log = new JCsLogger(typeof(SinglePlayerStateManager));

	private static SinglePlayerStateManager instance;

	public static SinglePlayerStateManager Instance
	{
		get { return instance; }
	}

	/// <summary>
	/// Seconds between the end of a level and the next level or the menu.
	/// </summary>
	public float levelFinishedDelay = 3f;
	/// <summary>
	/// The score type codes reported to the web server: per level the level's file name, the whole
	/// session this one.
	/// </summary>
	public string sessionScoreTypeCode = "SinglePlayer";

	private bool isSessionRunning;
	private bool isGameComplete;
	private bool isNextLevel;
	/// <summary>
	/// Seconds taken by the levels won in this session.
	/// </summary>
	private float sessionTime;
	/// <summary>
	/// The level the session started with; the game group is back at it when the session ends.
	/// </summary>
	private LevelData sessionStartLevel;
	/// <summary>
	/// Hi-score position per level name.
	/// </summary>
	private Dictionary<string, int> hiScorePositions = new Dictionary<string, int>();

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The last level has been won; until the menu comes back.
	/// </summary>
	public bool IsGameComplete
	{
		get { return isGameComplete; }
	}

	/// <summary>
	/// From StartSession until a level is lost or the last one is won. The menu's game type cannot
	/// tell, as the test client's start switches it to multiplayer while the session runs.
	/// </summary>
	public bool IsSessionRunning
	{
		get { return isSessionRunning; }
	}

	/// <summary>
	/// Between a won level and the next one.
	/// </summary>
	public bool IsNextLevel
	{
		get { return isNextLevel; }
	}

	/// <summary>
	/// A new single-player session starts with the level the menu has just started; the levels
	/// after it follow in order.
	/// </summary>
	public void StartSession()
	{
		log.Debug("Starting single player session");
		sessionStartLevel = GameManager.Instance.CurrentGameGroup.CurrentLevel;
		isSessionRunning = true;
		isGameComplete = false;
		isNextLevel = false;
		sessionTime = 0f;
	}

	/// <summary>
	/// A level of the session has ended. A won level reports its time as hi-score, then the next
	/// level follows; after the last one the game is complete and the session's time is reported
	/// too. A lost level, or the complete game, returns to the menu.
	/// </summary>
	public void LevelFinished(GameGroupData gameGroup, bool isWon, float levelTime)
	{
		StartCoroutine(FinishLevel(gameGroup, isWon, levelTime));
	}

	private IEnumerator FinishLevel(GameGroupData gameGroup, bool isWon, float levelTime)
	{
		LevelData level = gameGroup.CurrentLevel;
		GUISystemMessages messages = GUISystemMessages.Instance;
		if (isWon)
		{
			sessionTime += levelTime;
			StartCoroutine(WebAccess.Instance.SaveHiScore(this, level.fileName, level.shortName, levelTime));
			if (gameGroup.CurrentLevelIndex + 1 < gameGroup.levels.Length)
			{
				isNextLevel = true;
				LevelData next = gameGroup.levels[gameGroup.CurrentLevelIndex + 1];
				messages.ShowGameMessage(string.Format("You won {0} after {1} seconds - next level: {2}", level.shortName, levelTime.ToString("0"), next.fullName));
				yield return new WaitForSeconds(levelFinishedDelay);
				gameGroup.CurrentLevelIndex++;
				gameGroup.StartGame(true);
				// The HUD stays hidden until the next level's cycles are on their way.
				while (!gameGroup.IsSpawningFinished)
				{
					yield return null;
				}
				isNextLevel = false;
				yield break;
			}
			isSessionRunning = false;
			isGameComplete = true;
			messages.ShowGameMessage(string.Format("Congratulations, you have completed all levels in {0} seconds!", sessionTime.ToString("0")));
			StartCoroutine(WebAccess.Instance.SaveHiScore(this, sessionScoreTypeCode, "All Levels", sessionTime));
		}
		else
		{
			isSessionRunning = false;
			messages.ShowGameMessage(string.Format("Game over in {0} - try again!", level.shortName));
		}
		yield return new WaitForSeconds(levelFinishedDelay);
		isGameComplete = false;
		gameGroup.CurrentLevel = sessionStartLevel;
		Application.LoadLevel(GameManager.Instance.StartupLevel);
	}

	public void SetHiScorePosition(string level, int position)
	{
		hiScorePositions[level] = position;
		GUISystemMessages.Instance.ShowGameMessage(string.Format("Your hi-score for {0} is at position {1}!", level, position));
	}

	public void SavingHiScoreFailed(string error)
	{
		log.WarnFormat("Saving hi-score failed: {0}", error);
		GUISystemMessages.Instance.ShowGameMessage("Sorry, your hi-score could not be saved!");
	}
}
