// Stand-in for the Unity engine's Material: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Surface settings of a renderer; only the main colour is kept.</summary>
	public class Material : Object
	{
		public Color color = new Color(1f, 1f, 1f, 1f);

		internal Renderer owner;

		/// <summary>A white material.</summary>
		public Material()
		{
		}

		/// <summary>A copy of source.</summary>
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
		}
	}
}
