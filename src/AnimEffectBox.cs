using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the menu and the tutorial: a box drawn through AnimateBoxEffects, which scales, rotates,
/// slides and fades it for the animation last started with StartAnimation. Progress runs on real
/// time, so the animations also play while the game is slowed down.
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

	/// <summary>
	/// Played by FadeIn, FadeOut and FadeOutIn.
	/// </summary>
	public AudioSource soundFadeOut;
	public AudioSource soundBump;
	/// <summary>
	/// Played by the rotations and the slides.
	/// </summary>
	public AudioSource soundRotateLeft;

	/// <summary>
	/// Seconds each animation takes. FadeOutIn takes fadeOutDuration out and fadeInDuration back
	/// in; a Bump fits between the bumps the tutorial starts 0.25 s apart.
	/// </summary>
	public float fadeInDuration = 0.5f;
	public float fadeOutDuration = 0.5f;
	public float bumpDuration = 0.25f;
	public float rotateDuration = 0.5f;
	public float slideDuration = 0.4f;
	/// <summary>
	/// How much larger the box grows at the height of a Bump.
	/// </summary>
	public float bumpScale = 0.1f;

	protected AnimType currentAnimType = AnimType.FadeIn;
	/// <summary>
	/// Starts in the far past, so a new box is shown faded in with no animation running.
	/// </summary>
	private float animationStartTime = float.NegativeInfinity;

	/// <summary>
	/// The shared box; the menu sets itself here in Awake.
	/// </summary>
	public static AnimEffectBox AEBInstance { get; set; }

	private float Duration
	{
		get
		{
			switch (currentAnimType)
			{
				case AnimType.FadeIn: return fadeInDuration;
				case AnimType.FadeOut:
				case AnimType.FadeOutIn: return fadeOutDuration;
				case AnimType.Bump: return bumpDuration;
				case AnimType.RotateFadeLeft:
				case AnimType.RotateFadeRight: return rotateDuration;
				default: return slideDuration;
			}
		}
	}

	/// <summary>
	/// 0 when the current animation starts, 1 once it has run its time.
	/// </summary>
	private float Progress
	{
		get { return Mathf.Clamp((Time.realtimeSinceStartup - animationStartTime) / Duration, 0f, 1f); }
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
	/// True once a FadeOut has finished: the box is drawn at zero scale until the next animation.
	/// </summary>
	public bool IsOffOrInvisible
	{
		get { return currentAnimType == AnimType.FadeOut && AllAnimationsDone; }
	}

	/// <summary>
	/// Replaces any running animation and plays its sound. FadeOutIn turns into FadeIn once the
	/// box has faded out.
	/// </summary>
	public void StartAnimation(AnimType animType)
	{
		currentAnimType = animType;
		animationStartTime = Time.realtimeSinceStartup;
		if (animType == AnimType.FadeOutIn)
		{
			StartCoroutine(FadeInAfterFadeOut(animationStartTime));
		}
		AudioSource sound = soundFadeOut;
		if (animType == AnimType.Bump)
		{
			sound = soundBump;
		}
		else if (animType != AnimType.FadeIn && animType != AnimType.FadeOut && animType != AnimType.FadeOutIn)
		{
			sound = soundRotateLeft;
		}
		// The tutorial's own box has no sounds; its animations are started on the menu's box.
		if (sound != null)
		{
			SoundManager.Instance.PlayEffect(sound);
		}
	}

	private IEnumerator FadeInAfterFadeOut(float startTime)
	{
		while (Time.realtimeSinceStartup < startTime + fadeOutDuration)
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
	/// Sets GUI.matrix and the alpha of GUI.color for the current animation around the box. Always
	/// true: the box's contents run in every state, so a faded-out page still does its work, and
	/// what it draws at zero scale shows nothing and takes no clicks.
	/// </summary>
	protected bool AnimateBoxEffects(Rect box)
	{
		float t = Mathfx.Hermite(0f, 1f, Progress);
		Vector2 pivot = new Vector2(box.x + box.width * 0.5f, box.y + box.height * 0.5f);
		Vector2 scale = new Vector2(t, t);
		float visibility = t;
		float angle = 0f;
		switch (currentAnimType)
		{
			case AnimType.FadeOut:
			case AnimType.FadeOutIn:
				scale = new Vector2(1f - t, 1f - t);
				visibility = 1f - t;
				break;
			case AnimType.Bump:
				scale.x = 1f + bumpScale * Mathf.Sin(t * Mathf.PI);
				scale.y = scale.x;
				visibility = 1f;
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
		GUIUtility.RotateAroundPivot(angle, pivot);
		GUIUtility.ScaleAroundPivot(scale, pivot);
		Color color = GUI.color;
		color.a *= visibility;
		GUI.color = color;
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
