// A plain stand-in for the Unity engine's ScriptableObject, written for this project.
using System;

namespace UnityEngine
{
	/// <summary>A data asset not attached to a GameObject.</summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}
	}
}
