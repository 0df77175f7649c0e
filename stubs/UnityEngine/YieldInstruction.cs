// Stand-in for the Unity engine's YieldInstruction: what a coroutine may yield to wait.
namespace UnityEngine
{
	public class YieldInstruction
	{
		/// <summary>A coroutine that yielded this resumes once it is false.</summary>
		internal virtual bool KeepWaiting
		{
			get { return false; }
		}
	}
}
