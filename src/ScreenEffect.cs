/// <summary>
/// Full-screen shader effects.
/// </summary>
public enum ScreenEffect
{
	FadeToWhite
}
