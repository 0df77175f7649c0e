// Stand-in for the Unity engine's Rigidbody: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Marks an object as a physics body, which lets its triggers fire; no dynamics are simulated.</summary>
	public class Rigidbody : Component
	{
		private bool sleeping;

		public void Sleep()
		{
			sleeping = true;
		}

		public void WakeUp()
		{
			sleeping = false;
		}

		public bool IsSleeping()
		{
			return sleeping;
		}
	}
}
