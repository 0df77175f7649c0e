// Stand-in for the Unity engine's Object: identity, destruction, lookup and Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int nextInstanceID = 1;
		private readonly int instanceID = nextInstanceID++;
		private string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceID;
		}

		public override string ToString()
		{
			return string.Format("{0} ({1})", name, GetType().Name);
		}

		/// <summary>A destroyed object equals null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		/// <summary>Done at the end of the frame, or after the delay.</summary>
		public static void Destroy(Object obj, float t)
		{
			if (obj != null)
				EngineHost.ScheduleDestroy(obj, Time.time + t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = EngineHost.GameObjectOf(target);
			if (go != null)
				go.transform.Root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return EngineHost.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return EngineHost.Clone(original, position, rotation);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>Active scene objects of the type; the array's element type is that type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineHost.FindAll(type, false);
		}

		/// <summary>Also inactive objects and assets.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return EngineHost.FindAll(type, true);
		}
	}
}
