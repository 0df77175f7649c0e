/// <summary>
/// The bonus word popup shown for achievements.
/// </summary>
public static class BonusWordPopup
{
	/// <summary>
	/// Stops the achievement popup routine; no such routine runs in this build, so there is nothing
	/// to stop.
	/// </summary>
	public static void StopAchievementRoutine()
	{
	}
}
