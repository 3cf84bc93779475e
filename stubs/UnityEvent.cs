// A plain stand-in for the Unity engine's UnityEngine.Events.UnityEvent<T0>, written for this project.
namespace UnityEngine.Events
{
	/// <summary>An event with one argument; its listeners run in the order they were added.</summary>
	public class UnityEvent<T0>
	{
		private event UnityAction<T0> m_Calls;

		public void AddListener(UnityAction<T0> call) { m_Calls += call; }

		public void Invoke(T0 arg0)
		{
			if (m_Calls != null)
				m_Calls(arg0);
		}
	}
}
