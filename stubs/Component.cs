// A plain stand-in for the Unity engine's Component, written for this project.
using System;

namespace UnityEngine
{
	/// <summary>Something attached to a GameObject; forwards the object's members.</summary>
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return m_gameObject.transform; } }

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		/// <summary>The old shortcut to the object's Renderer.</summary>
		public Renderer renderer { get { return m_gameObject.renderer; } }

		internal override string GetName() { return m_gameObject.name; }
		internal override void SetName(string value) { m_gameObject.name = value; }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }

		public void SendMessage(string methodName, object value = null) { m_gameObject.SendMessage(methodName, value); }
	}
}
