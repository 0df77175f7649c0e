namespace TSMUnityAddOns
{
	/// <summary>
	/// Hooks the tutorial calls at each of its farewell stages.
	/// </summary>
	public static class TSMAddOns
	{
		/// <summary>
		/// Does nothing: what the hook drove is not part of this code.
		/// </summary>
		public static void PsMove()
		{
		}
	}
}
