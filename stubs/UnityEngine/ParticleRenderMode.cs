// Stand-in for the Unity engine's ParticleRenderMode: only the members the game calls.
namespace UnityEngine
{
	/// <summary>How legacy particles are drawn.</summary>
	public enum ParticleRenderMode
	{
		Billboard = 0,
		SortedBillboard = 2,
		Stretch = 3,
		HorizontalBillboard = 4,
		VerticalBillboard = 5
	}
}
