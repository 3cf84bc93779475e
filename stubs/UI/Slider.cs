// A plain stand-in for the Unity engine's UnityEngine.UI.Slider, written for this project.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>A value kept within [minValue, maxValue]; onValueChanged is raised when the value changes.</summary>
	public class Slider : Selectable
	{
		[SerializeField] private float m_MinValue;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private float m_Value;
		private readonly UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
		public UnityEvent<float> onValueChanged { get { return m_OnValueChanged; } }

		public float value
		{
			get { return m_Value; }
			set
			{
				float clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
				if (clamped == m_Value)
					return;
				m_Value = clamped;
				m_OnValueChanged.Invoke(m_Value);
			}
		}
	}
}
