// Stand-in for the Unity engine's WaitForEndOfFrame: resumes after the frame's GUI passes.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
