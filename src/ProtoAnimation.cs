using UnityEngine;

/// <summary>
/// A simple animated object that plays one AnimationState at a time.
/// </summary>
public class ProtoAnimation : MonoBehaviour
{
	/// <summary>The state last played.</summary>
	public AnimationState currentState = AnimationState.Idle;

	public void PlayAnim(AnimationState state)
	{
		currentState = state;
	}
}
