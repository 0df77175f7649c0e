/// <summary>
/// Kinds of game sound, used to choose how an effect is played.
/// </summary>
public enum AudioType
{
	Level
}
