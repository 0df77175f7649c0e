// Stand-in for the Unity engine's Renderer: only the members the game calls.
namespace UnityEngine
{
	/// <summary>Draws an object; reading its materials gives instances this renderer owns, as in Unity.</summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;

		private Material[] mats = new Material[] { new Material() };

		/// <summary>The first material.</summary>
		public Material material
		{
			get { return materials[0]; }
			set { mats = new Material[] { value }; }
		}

		/// <summary>All materials; any not owned by this renderer (assigned or copied from elsewhere) is replaced by an owned copy.</summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < mats.Length; i++)
				{
					if (mats[i].owner != this)
					{
						mats[i] = new Material(mats[i]);
						mats[i].owner = this;
					}
				}
				return mats;
			}
			set { mats = (Material[])value.Clone(); }
		}
	}
}
