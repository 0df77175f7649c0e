// Stand-in for the Unity engine's player loop: scenes, messages, coroutines, destruction and Instantiate.
// The host program (the start) registers scenes, builds prefab assets and runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class EngineHost
	{
		private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<GameObject> assets = new List<GameObject>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly List<string> sceneNames = new List<string>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		private static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		internal static bool buildingAssets;
		private static bool loading;
		private static string pendingLevel;

		public static bool QuitRequested;

		/// <summary>Registers the builder of the scene that Application.LoadLevel(name) loads.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name))
				sceneNames.Add(name);
			scenes[name] = build;
		}

		internal static bool HasScene(string name)
		{
			return name != null && scenes.ContainsKey(name);
		}

		/// <summary>Builds a prefab: its objects are not in the scene and get no messages until instantiated.</summary>
		public static GameObject BuildAsset(Func<GameObject> build)
		{
			bool was = buildingAssets;
			buildingAssets = true;
			try
			{
				return build();
			}
			finally
			{
				buildingAssets = was;
			}
		}

		/// <summary>Loads the first scene now, as the player does at start.</summary>
		public static void LoadScene(string name)
		{
			Load(name, false);
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
				Frame();
		}

		public static void Frame()
		{
			Time.Advance();
			Input.BeginFrame();
			foreach (MonoBehaviour mb in Running())
			{
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					Invoke(mb, "Start", null);
				}
			}
			Broadcast("FixedUpdate");
			Physics.Simulate();
			Broadcast("Update");
			StepCoroutines(false);
			Broadcast("LateUpdate");
			foreach (Event mouseEvent in GUIHost.TakeMouseEvents())
				GUIPass(mouseEvent, false);
			foreach (KeyCode key in Input.PressedThisFrame.ToArray())
			{
				Event keyEvent = new Event();
				keyEvent.type = EventType.KeyDown;
				keyEvent.keyCode = key;
				keyEvent.character = Input.CharacterOf(key);
				GUIPass(keyEvent, false);
			}
			Event repaint = new Event();
			repaint.type = EventType.Repaint;
			GUIPass(repaint, true);
			StepCoroutines(true);
			ProcessDestroys();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				Load(level, true);
			}
		}

		private static void GUIPass(Event e, bool record)
		{
			Event.current = e;
			GUIHost.BeginPass(record);
			Broadcast("OnGUI");
			GUIHost.EndPass();
		}

		internal static void RequestLoad(string name)
		{
			if (!HasScene(name))
				Debug.LogError(string.Format("Level '{0}' (-1) couldn't be loaded because it has not been added to the build settings.", name));
			else
				pendingLevel = name;
		}

		private static void Load(string name, bool notify)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.destroyed && !go.transform.Root.gameObject.keepOnLoad)
					DestroyNow(go);
			}
			Application.loadedLevelName = name;
			Time.levelLoadTime = Time.time;
			loading = true;
			try
			{
				scenes[name]();
			}
			finally
			{
				loading = false;
			}
			AwakePending();
			foreach (Object source in FindAll(typeof(AudioSource), false))
				((AudioSource)source).Wake();
			ProcessDestroys();
			if (notify)
			{
				foreach (MonoBehaviour mb in Running())
				{
					if (Runs(mb))
						Invoke(mb, "OnLevelWasLoaded", sceneNames.IndexOf(name));
				}
			}
		}

		private static void AwakePending()
		{
			MonoBehaviour[] waiting = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (MonoBehaviour mb in waiting)
			{
				if (!mb.destroyed && mb.owner.active && !mb.awoken)
					Awake(mb);
			}
		}

		internal static void Register(GameObject go)
		{
			(go.isAsset ? assets : objects).Add(go);
		}

		internal static void Added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.owner.isAsset)
				return;
			if (loading)
				pendingAwake.Add(mb);
			else if (c.owner.active)
				Awake(mb);
		}

		private static void Awake(MonoBehaviour mb)
		{
			mb.awoken = true;
			Invoke(mb, "Awake", null);
			if (mb.isEnabled && !mb.destroyed)
				Invoke(mb, "OnEnable", null);
		}

		internal static void ActiveChanged(GameObject go)
		{
			if (go.isAsset)
				return;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
					continue;
				if (go.active && !mb.awoken)
				{
					if (!loading)
						Awake(mb);
				}
				else if (mb.awoken && mb.isEnabled)
				{
					if (!go.active)
						mb.StopAllCoroutines();
					Invoke(mb, go.active ? "OnEnable" : "OnDisable", null);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null && mb.awoken && mb.owner.active && !mb.owner.isAsset)
				Invoke(mb, mb.isEnabled ? "OnEnable" : "OnDisable", null);
		}

		private static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.awoken && mb.isEnabled && mb.owner.active;
		}

		/// <summary>The scene's awoken scripts at this moment.</summary>
		private static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> found = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.active)
					continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && !mb.destroyed)
						found.Add(mb);
				}
			}
			return found;
		}

		private static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Running())
			{
				if (Runs(mb) && mb.started)
					Invoke(mb, message, null);
			}
		}

		private static void StepCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in Running())
			{
				foreach (Coroutine c in mb.coroutines.ToArray())
				{
					if (!mb.destroyed && mb.owner.active && c.Ready(endOfFrame))
						c.Step();
				}
			}
		}

		/// <summary>Calls the named message on the script, if it has one; a returned IEnumerator runs as a coroutine.</summary>
		internal static bool Invoke(Component c, string message, object arg)
		{
			MethodInfo method = FindMethod(c.GetType(), message, arg != null);
			if (method == null)
				return false;
			try
			{
				object[] args = method.GetParameters().Length == 1 ? new object[] { arg } : null;
				IEnumerator routine = method.Invoke(c, args) as IEnumerator;
				if (routine != null)
					((MonoBehaviour)c).StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
			return true;
		}

		private static MethodInfo FindMethod(Type type, string name, bool withArgument)
		{
			string key = type.FullName + ":" + name + ":" + withArgument;
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found))
				return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(AllInstance))
				{
					int count = m.GetParameters().Length;
					if (m.Name == name && (count == 0 || count == 1 && withArgument))
					{
						found = m;
						if (count == (withArgument ? 1 : 0))
							break;
					}
				}
			}
			methodCache[key] = found;
			return found;
		}

		internal static void LogException(Exception e)
		{
			Console.Out.WriteLine("[Exception] " + e);
		}

		internal static void ScheduleDestroy(Object obj, float at)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));
		}

		private static void ProcessDestroys()
		{
			foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
			{
				if (entry.Value > Time.time)
					continue;
				destroyQueue.Remove(entry);
				if (entry.Key.destroyed)
					continue;
				if (entry.Key is GameObject)
					DestroyNow((GameObject)entry.Key);
				else if (entry.Key is Component && !(entry.Key is Transform))
					DestroyComponent((Component)entry.Key);
				else
					entry.Key.destroyed = true;
			}
		}

		private static void DestroyNow(GameObject go)
		{
			foreach (Transform child in go.transform)
				DestroyNow(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is Transform))
					DestroyComponent(c);
			}
			go.destroyed = true;
			go.transform.destroyed = true;
			if (go.transform.parent != null)
				go.transform.parent.children.Remove(go.transform);
			objects.Remove(go);
			assets.Remove(go);
		}

		private static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.awoken)
			{
				if (mb.isEnabled && mb.owner.active)
					Invoke(mb, "OnDisable", null);
				Invoke(mb, "OnDestroy", null);
				mb.StopAllCoroutines();
			}
			c.destroyed = true;
			c.owner.components.Remove(c);
		}

		internal static GameObject GameObjectOf(Object o)
		{
			Component c = o as Component;
			return c != null ? c.owner : o as GameObject;
		}

		internal static GameObject Find(string name)
		{
			foreach (GameObject go in objects)
			{
				if (!go.destroyed && go.active && go.name == name)
					return go;
			}
			return null;
		}

		internal static Object[] FindAll(Type type, bool all)
		{
			List<Object> found = new List<Object>();
			List<GameObject> pool = new List<GameObject>(objects);
			if (all)
				pool.AddRange(assets);
			foreach (GameObject go in pool)
			{
				if (go.destroyed || !all && !go.active)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
						found.Add(c);
				}
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}

		/// <summary>Copies the object's GameObject with its children and components; fields that pointed inside the copied hierarchy point at the copies.</summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = GameObjectOf(original);
			// By reference: a script may override Equals and GetHashCode with its own data.
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool was = buildingAssets;
			buildingAssets = false;
			GameObject copy;
			try
			{
				copy = CopyTree(source.transform, null, map);
			}
			finally
			{
				buildingAssets = was;
			}
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			}
			copy.name = source.name + "(Clone)";
			if (position.HasValue)
			{
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation.Value;
			}
			foreach (Object o in map.Values)
			{
				MonoBehaviour mb = o as MonoBehaviour;
				if (mb != null)
				{
					if (loading)
						pendingAwake.Add(mb);
					else if (mb.owner.active && !mb.destroyed && !mb.awoken)
						Awake(mb);
				}
				AudioSource sound = o as AudioSource;
				if (sound != null && !loading && sound.owner.active)
					sound.Wake();
			}
			return map[original];
		}

		private static GameObject CopyTree(Transform source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.layer = source.gameObject.layer;
			go.active = source.gameObject.active;
			map[source.gameObject] = go;
			map[source] = go.transform;
			go.transform.parent = parent;
			go.transform.localPosition = source.localPosition;
			go.transform.localRotation = source.localRotation;
			go.transform.localScale = source.localScale;
			foreach (Component c in source.gameObject.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.children)
				CopyTree(child, go.transform, map);
			return go;
		}

		/// <summary>The game's serialized (public) fields, and all of an engine component's own state.</summary>
		private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				if (t == typeof(MonoBehaviour))
					continue;
				foreach (FieldInfo f in t.GetFields(AllInstance))
				{
					if (!f.IsNotSerialized && (engine || f.IsPublic && Serialized(f.FieldType)))
						f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		private static bool Serialized(Type type)
		{
			if (type.IsArray)
				return Serialized(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Serialized(type.GetGenericArguments()[0]);
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| type.Assembly == typeof(Object).Assembly || type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type);
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList && value.GetType().IsGenericType)
			{
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in (IList)value)
					list.Add(Remap(item, map));
				return list;
			}
			if (value != null && !value.GetType().IsValueType && !(value is string) && value.GetType().IsSerializable)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
				CopyFields(value, copy, value.GetType(), map);
				return copy;
			}
			return value;
		}
	}
}
