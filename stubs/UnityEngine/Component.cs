// Stand-in for the Unity engine's Component: a part of a GameObject, with the legacy shortcuts.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		/// <summary>
		/// Once the component is destroyed this stub still returns its former GameObject, whereas
		/// Unity throws a MissingReferenceException.
		/// </summary>
		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public Component GetComponent(Type type)
		{
			return owner.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return owner.GetComponent<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return owner.GetComponents(type);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			owner.SendMessage(methodName, value, options);
		}

		public Renderer renderer { get { return owner.renderer; } }
		public AudioSource audio { get { return owner.audio; } }
		public Camera camera { get { return owner.camera; } }
		public Light light { get { return owner.light; } }
		public Collider collider { get { return owner.collider; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }
		public NetworkView networkView { get { return owner.networkView; } }
		public ParticleEmitter particleEmitter { get { return owner.particleEmitter; } }
	}
}
