/// <summary>
/// States a ProtoAnimation can play.
/// </summary>
public enum AnimationState
{
	Idle
}
