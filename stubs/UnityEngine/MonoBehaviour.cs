// Stand-in for the Unity engine's MonoBehaviour: the base of scripts, with coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal bool awoken;
		internal bool started;

		/// <summary>Runs the routine up to its first yield now, the rest frame by frame.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(this, routine);
			coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.routine == routine)
					c.Stop();
			}
		}

		public void StopCoroutine(Coroutine coroutine)
		{
			if (coroutine != null)
				coroutine.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
				c.Stop();
		}
	}
}
