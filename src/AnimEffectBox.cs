using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the menu and the tutorial: a box drawn through AnimateBoxEffects, which scales, rotates
/// or slides it for the animation last started with StartAnimation. Progress runs on real time,
/// so the animations also play while the game is slowed down.
/// </summary>
public class AnimEffectBox : MonoBehaviour
{
	public enum AnimType
	{
		FadeIn,
		FadeOut,
		FadeOutIn,
		Bump,
		RotateFadeLeft,
		RotateFadeRight,
		FadeLeft,
		FadeRight
	}

	public AudioSource soundFadeOut;
	public AudioSource soundBump;
	public AudioSource soundRotateLeft;
	/// <summary>
	/// Seconds one animation takes; FadeOutIn takes this twice, once out and once in.
	/// </summary>
	public float animationDuration = 0.5f;

	protected AnimType currentAnimType = AnimType.FadeIn;
	/// <summary>
	/// Starts in the far past, so a new box is shown faded in with no animation running.
	/// </summary>
	private float animationStartTime = float.NegativeInfinity;

	/// <summary>
	/// The shared box; the menu sets itself here in Awake.
	/// </summary>
	public static AnimEffectBox AEBInstance { get; set; }

	/// <summary>
	/// 0 when the current animation starts, 1 once it has run its time.
	/// </summary>
	private float Progress
	{
		get { return Mathf.Clamp((Time.realtimeSinceStartup - animationStartTime) / animationDuration, 0f, 1f); }
	}

	/// <summary>
	/// FadeOutIn counts as running until its fade-in half has finished.
	/// </summary>
	public bool AllAnimationsDone
	{
		get { return Progress >= 1f && currentAnimType != AnimType.FadeOutIn; }
	}

	public bool IsFadedIn
	{
		get { return AllAnimationsDone && currentAnimType != AnimType.FadeOut; }
	}

	public bool IsFadingOutToOff
	{
		get { return currentAnimType == AnimType.FadeOut && !AllAnimationsDone; }
	}

	/// <summary>
	/// True once a FadeOut has finished: the box draws nothing until the next animation.
	/// </summary>
	public bool IsOffOrInvisible
	{
		get { return currentAnimType == AnimType.FadeOut && AllAnimationsDone; }
	}

	/// <summary>
	/// Replaces any running animation. FadeOutIn turns into FadeIn once the box has faded out.
	/// </summary>
	public void StartAnimation(AnimType animType)
	{
		currentAnimType = animType;
		animationStartTime = Time.realtimeSinceStartup;
		if (animType == AnimType.FadeOutIn)
		{
			StartCoroutine(FadeInAfterFadeOut(animationStartTime));
		}
	}

	private IEnumerator FadeInAfterFadeOut(float startTime)
	{
		while (Time.realtimeSinceStartup < startTime + animationDuration)
		{
			yield return null;
		}
		// A later StartAnimation has replaced this one.
		if (animationStartTime == startTime)
		{
			currentAnimType = AnimType.FadeIn;
			animationStartTime = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// Sets GUI.matrix for the current animation around the box. Returns false when the box is
	/// scaled away, so nothing should be drawn.
	/// </summary>
	protected bool AnimateBoxEffects(Rect box)
	{
		float t = Mathfx.Hermite(0f, 1f, Progress);
		Vector2 pivot = new Vector2(box.x + box.width * 0.5f, box.y + box.height * 0.5f);
		Vector2 scale = new Vector2(t, t);
		float angle = 0f;
		switch (currentAnimType)
		{
			case AnimType.FadeOut:
			case AnimType.FadeOutIn:
				scale = new Vector2(1f - t, 1f - t);
				break;
			case AnimType.Bump:
				scale.x = 1f + 0.1f * Mathf.Sin(t * Mathf.PI);
				scale.y = scale.x;
				break;
			case AnimType.RotateFadeLeft:
				angle = -90f * (1f - t);
				break;
			case AnimType.RotateFadeRight:
				angle = 90f * (1f - t);
				break;
			case AnimType.FadeLeft:
				// Unfolds from the right edge, so the new page comes in from the right.
				pivot.x = box.x + box.width;
				scale.y = 1f;
				break;
			case AnimType.FadeRight:
				pivot.x = box.x;
				scale.y = 1f;
				break;
		}
		if (scale.x <= 0f)
		{
			return false;
		}
		GUIUtility.RotateAroundPivot(angle, pivot);
		GUIUtility.ScaleAroundPivot(scale, pivot);
		return true;
	}

	/// <summary>
	/// Started from OnEnable because the subclasses declare their own Awake and Start.
	/// </summary>
	protected void OnEnable()
	{
		StartCoroutine(SetTutorialState());
	}

	/// <summary>
	/// The tutorial's own sequence; the plain box has none.
	/// </summary>
	protected virtual IEnumerator SetTutorialState()
	{
		yield break;
	}
}
