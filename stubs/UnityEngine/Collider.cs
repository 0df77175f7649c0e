// Stand-in for the Unity engine's Collider: only the members the game calls.
using System;

namespace UnityEngine
{
	/// <summary>A unit box around the transform; the axis-aligned box around it is used for hits and triggers.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal virtual Vector3 LocalCenter
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		internal virtual Vector3 LocalSize
		{
			get { return new Vector3(1f, 1f, 1f); }
		}

		/// <summary>World axis-aligned box around the rotated and scaled local box.</summary>
		internal void GetWorldBox(out Vector3 min, out Vector3 max)
		{
			Transform t = transform;
			Vector3 c = t.TransformPoint(LocalCenter);
			Vector3 s = t.lossyScale;
			Vector3 h = LocalSize;
			Vector3 ax = t.right * (Math.Abs(s.x * h.x) * 0.5f);
			Vector3 ay = t.up * (Math.Abs(s.y * h.y) * 0.5f);
			Vector3 az = t.forward * (Math.Abs(s.z * h.z) * 0.5f);
			Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			min = c - e;
			max = c + e;
		}

		/// <summary>Distance along dir (unit length) to where the ray enters the box; false if it misses or starts inside.</summary>
		internal bool IntersectRay(Vector3 origin, Vector3 dir, out float distance)
		{
			Vector3 min;
			Vector3 max;
			GetWorldBox(out min, out max);
			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			distance = 0f;
			if (!Slab(origin.x, dir.x, min.x, max.x, ref enter, ref exit)
				|| !Slab(origin.y, dir.y, min.y, max.y, ref enter, ref exit)
				|| !Slab(origin.z, dir.z, min.z, max.z, ref enter, ref exit)
				|| enter < 0f || enter > exit)
			{
				return false;
			}
			distance = enter;
			return true;
		}

		private static bool Slab(float o, float d, float lo, float hi, ref float enter, ref float exit)
		{
			if (Math.Abs(d) < 1e-9f)
			{
				return o >= lo && o <= hi;
			}
			float t1 = (lo - o) / d;
			float t2 = (hi - o) / d;
			enter = Math.Max(enter, Math.Min(t1, t2));
			exit = Math.Min(exit, Math.Max(t1, t2));
			return true;
		}
	}
}
