// A plain stand-in for the Unity engine's MonoBehaviour, written for this project.
using System.Collections;

namespace UnityEngine
{
	/// <summary>Base of the game's scripts: magic methods found by reflection, coroutines.</summary>
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine at once up to its first yield, then each frame as it asks.
		/// An inactive object cannot start one (logged error, null).</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (m_destroyed || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			EngineHost.AddCoroutine(c);
			c.Advance();
			return c;
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
