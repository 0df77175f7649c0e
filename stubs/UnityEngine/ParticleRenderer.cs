// Stand-in for the Unity engine's ParticleRenderer (legacy particles): only the members the game calls.
namespace UnityEngine
{
	/// <summary>Renderer of a legacy particle system.</summary>
	public class ParticleRenderer : Renderer
	{
		public ParticleRenderMode particleRenderMode = ParticleRenderMode.Billboard;
	}
}
