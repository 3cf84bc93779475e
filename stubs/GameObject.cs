// A plain stand-in for the Unity engine's GameObject, written for this project.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A named object in the scene holding a Transform and other components.</summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true;
		/// <summary>True for prefab templates: not in the scene, no lifecycle.</summary>
		internal bool m_isAsset;
		private Transform m_transform;
		private string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_isAsset = EngineHost.BuildingAssets;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!m_isAsset)
				EngineHost.AddSceneObject(this);
		}

		public Transform transform { get { return m_transform; } }

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value; }
		}

		public bool activeSelf { get { return m_active; } }

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = m_transform.parent;
				return m_active && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		/// <summary>The old shortcut to the object's Renderer.</summary>
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		/// <summary>Activates or deactivates the object; OnEnable/OnDisable run down the hierarchy.</summary>
		public void SetActive(bool value)
		{
			if (m_active == value)
				return;
			bool was = activeInHierarchy;
			m_active = value;
			if (was != activeInHierarchy)
				PropagateActive(!was);
		}

		/// <summary>Runs Awake/OnEnable or OnDisable on this object and its active children.</summary>
		internal void PropagateActive(bool active)
		{
			if (m_isAsset || m_destroyed)
				return;
			foreach (Component c in m_components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null)
					continue;
				if (active)
					b.Activate();
				else
					b.Deactivate();
			}
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				if (child.gameObject.m_active)
					child.gameObject.PropagateActive(active);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds a component; on an active object its Awake and OnEnable run at once.</summary>
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
				return ReplaceTransform(type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Behaviour b = c as Behaviour;
			if (b != null && !m_isAsset)
			{
				EngineHost.AddBehaviour(b);
				if (activeInHierarchy)
					b.Activate();
			}
			return c;
		}

		/// <summary>Adding a RectTransform replaces the plain Transform, as in Unity.</summary>
		private Component ReplaceTransform(Type type)
		{
			if (type.IsInstanceOfType(m_transform))
				return m_transform;
			Transform old = m_transform;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.m_gameObject = this;
			t.TakeOver(old);
			m_transform = t;
			m_components[0] = t;
			old.m_destroyed = true;
			return t;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		/// <summary>The component whose type (or a base type) has this name.</summary>
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components)
			{
				for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				{
					if (t.Name == type || t.FullName == type)
						return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_components)
			{
				if (c is T)
					found.Add((T)(object)c);
			}
			return found.ToArray();
		}

		/// <summary>Depth first over this object and its children, active objects only.</summary>
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		private void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_components)
			{
				if (c is T)
					found.Add((T)(object)c);
			}
			foreach (Transform child in m_transform.m_children)
				child.gameObject.CollectInChildren(found, includeInactive);
		}

		/// <summary>Calls the named method (public or not) on every MonoBehaviour of the object.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				if (c is MonoBehaviour && !c.m_destroyed)
					received |= EngineHost.CallMethod(c, methodName, value);
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>The first active object with this name.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.SceneObjects)
			{
				if (!go.m_destroyed && go.name == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>Every active object with this tag.</summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineHost.SceneObjects)
			{
				if (!go.m_destroyed && go.m_tag == tag && go.activeInHierarchy)
					found.Add(go);
			}
			return found.ToArray();
		}
	}
}
