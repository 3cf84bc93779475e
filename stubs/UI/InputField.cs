// A plain stand-in for the Unity engine's UnityEngine.UI.InputField, written for this project.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>A text box; a click focuses it.</summary>
	public class InputField : Selectable
	{
		[SerializeField] private string m_Text = "";
		private bool m_Focused;

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public bool isFocused { get { return m_Focused; } }

		public void ActivateInputField() { m_Focused = true; }

		public void DeactivateInputField() { m_Focused = false; }

		public void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
	}
}
