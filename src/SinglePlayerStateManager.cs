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

	private bool isGameComplete;
	private bool isNextLevel;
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
	/// The last level has been played.
	/// </summary>
	public bool IsGameComplete
	{
		get { return isGameComplete; }
	}

	/// <summary>
	/// Between a won level and the next one.
	/// </summary>
	public bool IsNextLevel
	{
		get { return isNextLevel; }
	}

	/// <summary>
	/// A new single-player session starts at the first level.
	/// </summary>
	public void StartSession()
	{
		log.Debug("Starting single player session");
		isGameComplete = false;
		isNextLevel = false;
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
