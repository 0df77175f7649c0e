// Stand-in for the Unity engine's Rigidbody: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Marks an object as a physics body, which lets its triggers fire; no dynamics are simulated.</summary>
	public class Rigidbody : Component
	{
		/// <summary>Nothing is simulated, so a body has nothing to stop.</summary>
		public void Sleep()
		{
		}

		public void WakeUp()
		{
		}
	}
}
