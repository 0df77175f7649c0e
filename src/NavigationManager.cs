using UnityEngine;

/// <summary>
/// The tutorial's navigation aids: a pointer arrow (in the world or on the screen), the arrow's
/// help page, and the minimap (the level's map camera).
/// </summary>
public class NavigationManager : MonoBehaviour
{
	public enum ArrowPointingType
	{
		Screen
	}

	public enum NAVIGATION_BONIES
	{
		BULLETTIME
	}

	public static NavigationManager Instance { get; private set; }

	/// <summary>Arrow pointing at the current target in the level.</summary>
	public GameObject arrow;
	/// <summary>Arrow pointing at a spot on the screen.</summary>
	public GameObject screenArrow;
	public GameObject arrowTutorialPage;
	public AudioSource InfoSound;

	/// <summary>Whether the minimap is shown.</summary>
	public bool IsOpen
	{
		get { return CameraManager.Instance.CameraMap.gameObject.active; }
	}

	void Awake()
	{
		Instance = this;
	}

	public void ActivateArrow()
	{
		arrow.SetActiveRecursively(true);
	}

	public void ActivateArrow(ArrowPointingType pointingType)
	{
		screenArrow.SetActiveRecursively(true);
	}

	public void HideArrow()
	{
		arrow.SetActiveRecursively(false);
		screenArrow.SetActiveRecursively(false);
	}

	public void HideMinimap()
	{
		CameraManager.Instance.CameraMap.gameObject.active = false;
	}

	public void ActivateArowTutorialPage()
	{
		arrowTutorialPage.SetActiveRecursively(true);
	}

	public void HideArowTutorialPage()
	{
		arrowTutorialPage.SetActiveRecursively(false);
	}
}
