// A plain stand-in for the Unity engine's UnityEngine.UI.Toggle, written for this project.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>A checkbox; onValueChanged is raised when it is turned on or off.</summary>
	public class Toggle : Selectable
	{
		[SerializeField] private bool m_IsOn = true;
		private readonly UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

		public UnityEvent<bool> onValueChanged { get { return m_OnValueChanged; } }

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (value == m_IsOn)
					return;
				m_IsOn = value;
				m_OnValueChanged.Invoke(m_IsOn);
			}
		}
	}
}
