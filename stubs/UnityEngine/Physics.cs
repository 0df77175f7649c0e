// Stand-in for the Unity engine's Physics: only the members the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Ray and line queries against collider boxes, and trigger messages.</summary>
	public static class Physics
	{
		private static Dictionary<long, Collider[]> contacts = new Dictionary<long, Collider[]>();

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}

		/// <summary>Nearest collider (triggers too) on the ray within distance whose layer is in layerMask.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float length = Length(direction);
			if (length == 0f)
			{
				return false;
			}
			Vector3 dir = direction * (1f / length);
			bool found = false;
			float best = distance;
			foreach (Collider c in ActiveColliders())
			{
				float d;
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.IntersectRay(origin, dir, out d) && d <= best)
				{
					best = d;
					found = true;
					hitInfo = new RaycastHit(c, d, origin + dir * d);
				}
			}
			return found;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		/// <summary>Nearest collider (triggers too) between start and end whose layer is in layerMask.</summary>
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			Vector3 d = end - start;
			return Raycast(start, d, out hitInfo, Length(d), layerMask);
		}

		/// <summary>
		/// One fixed step: sends OnTriggerEnter/Stay/Exit to both objects of each pair of overlapping colliders
		/// where one is a trigger and one object has a Rigidbody.
		/// </summary>
		internal static void Simulate()
		{
			List<Collider> all = ActiveColliders();
			Vector3[] mins = new Vector3[all.Count];
			Vector3[] maxs = new Vector3[all.Count];
			bool[] bodies = new bool[all.Count];
			for (int i = 0; i < all.Count; i++)
			{
				all[i].GetWorldBox(out mins[i], out maxs[i]);
				bodies[i] = all[i].rigidbody != null;
			}
			Dictionary<long, Collider[]> current = new Dictionary<long, Collider[]>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i];
					Collider b = all[j];
					if ((!a.isTrigger && !b.isTrigger) || (!bodies[i] && !bodies[j])
						|| !Overlap(mins[i], maxs[i], mins[j], maxs[j]) || a.gameObject == b.gameObject)
					{
						continue;
					}
					long key = Key(a, b);
					current[key] = new Collider[] { a, b };
					if (!contacts.ContainsKey(key))
					{
						Send("OnTriggerEnter", a, b);
					}
					Send("OnTriggerStay", a, b);
				}
			}
			foreach (KeyValuePair<long, Collider[]> pair in contacts)
			{
				if (!current.ContainsKey(pair.Key))
				{
					Send("OnTriggerExit", pair.Value[0], pair.Value[1]);
				}
			}
			contacts = current;
		}

		private static void Send(string message, Collider a, Collider b)
		{
			if (a != null)
			{
				a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
			}
			if (b != null)
			{
				b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
			}
		}

		private static List<Collider> ActiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled && c.gameObject.active)
				{
					list.Add(c);
				}
			}
			return list;
		}

		/// <summary>
		/// Pairs count as touching when their axis-aligned world boxes overlap, so a sphere,
		/// capsule or rotated box triggers wherever its box reaches in this stub, unlike Unity,
		/// which tests the colliders' actual shapes.
		/// </summary>
		private static bool Overlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB)
		{
			return minA.x <= maxB.x && minB.x <= maxA.x
				&& minA.y <= maxB.y && minB.y <= maxA.y
				&& minA.z <= maxB.z && minB.z <= maxA.z;
		}

		private static long Key(Collider a, Collider b)
		{
			int ia = a.GetInstanceID();
			int ib = b.GetInstanceID();
			return ((long)Math.Min(ia, ib) << 32) | (uint)Math.Max(ia, ib);
		}

		private static float Length(Vector3 v)
		{
			return (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
		}
	}
}
