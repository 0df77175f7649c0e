using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pointer design's tutorial screen; holds the named step groups the tutorial branches into.
/// </summary>
public class GUITutorialMain : MonoBehaviour
{
	public static MonoBehaviour Instance { get; private set; }

	public Dictionary<string, TutorialSubSteps> CurrentSubSteps = new Dictionary<string, TutorialSubSteps>();

	void Awake()
	{
		Instance = this;
	}
}
