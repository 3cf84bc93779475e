using UnityEngine;

/// <summary>
/// One live component of type T. instance returns the cached one, else one found in the scene,
/// else a new one added to a new GameObject named after T (subclasses keep protected
/// constructors, so the object is made through AddComponent).
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T m_instance;

	public static T instance
	{
		get
		{
			// A destroyed component compares equal to null, so a stale cache is replaced.
			if (m_instance == null)
			{
				m_instance = (T)FindObjectOfType(typeof(T));
				if (m_instance == null)
				{
					m_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return m_instance;
		}
	}
}
