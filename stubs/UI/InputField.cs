// A plain stand-in for the Unity engine's UnityEngine.UI.InputField, written for this project.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>A text box. Nothing is typed into it here: the host sets its text.</summary>
	public class InputField : Selectable
	{
		[SerializeField] private string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

		/// <summary>A click would focus the box for typing; with no keyboard here it changes nothing.</summary>
		public void OnPointerClick(PointerEventData eventData)
		{
		}
	}
}
