/// <summary>
/// Network level prefixes.
/// </summary>
public static class NetworkPrefixes
{
	/// <summary>
	/// Added to a level's levelID for the prefix of a game group playing it.
	/// </summary>
	public const int ACTIVE_GAMEGROUP_START = 100;
}
