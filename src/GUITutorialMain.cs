using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial level's screen: shows which part, step and line the tutorial is at, gives the
/// place of the tutorial host's display and the end points of its lightning, and holds the named
/// step groups the tutorial branches into.
/// </summary>
public class GUITutorialMain : MonoBehaviour
{
	public static MonoBehaviour Instance { get; private set; }

	public Dictionary<string, TutorialSubSteps> CurrentSubSteps = new Dictionary<string, TutorialSubSteps>();

	/// <summary>Where the host's display is drawn, in screen fractions (x, y, width, height).</summary>
	public Rect displayArea = new Rect(0.25f, 0.7f, 0.5f, 0.1f);
	/// <summary>The HUD points the lightning connects, in screen fractions.</summary>
	public Vector2 lightningFrom = new Vector2(0.1f, 0.9f);
	public Vector2 lightningTo = new Vector2(0.9f, 0.9f);

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// The display area in pixels.
	/// </summary>
	public Rect DisplayRect
	{
		get { return new Rect(Screen.width * displayArea.x, Screen.height * displayArea.y, Screen.width * displayArea.width, Screen.height * displayArea.height); }
	}

	public Vector2 LightningFrom
	{
		get { return new Vector2(Screen.width * lightningFrom.x, Screen.height * lightningFrom.y); }
	}

	public Vector2 LightningTo
	{
		get { return new Vector2(Screen.width * lightningTo.x, Screen.height * lightningTo.y); }
	}

	void OnGUI()
	{
		TutorialStateManager tutorial = TutorialStateManager.Instance;
		if (tutorial == null || !tutorial.IsActive || tutorial.CurrentStep < 0)
		{
			return;
		}
		string header = string.Format("{0} - Step {1}/{2}: {3}", GameManager.Instance.CurrentGameGroup.CurrentLevel.fullName,
			tutorial.CurrentStepHuman, tutorial.CurrentStepCount, tutorial.CurrentStepName);
		if (tutorial.CurrentSubStepCount > 0)
		{
			header += string.Format(" ({0}/{1})", tutorial.CurrentSubStepHuman, tutorial.CurrentSubStepCount);
		}
		GUI.Label(new Rect(10, 10, Screen.width * 0.5f, 20), new GUIContent(header));
	}
}
