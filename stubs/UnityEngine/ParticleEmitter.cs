// Stand-in for the Unity engine's ParticleEmitter (legacy particles): only the members the game calls.
namespace UnityEngine
{
	/// <summary>Emission settings of a legacy particle system; no particles are simulated.</summary>
	public class ParticleEmitter : Behaviour
	{
		public bool emit = true;
		public float minSize = 0.1f;
		public float maxSize = 0.1f;
		public float minEmission = 50f;
		public float maxEmission = 50f;
	}
}
