// A plain stand-in for the Unity engine's UnityEngine.UI.InputField, written for this project.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>A text box. No typing reaches it here: its text is set in code.</summary>
	public class InputField : Selectable
	{
		[SerializeField] private string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

		/// <summary>In Unity a click focuses the box for typing; with no typing here it changes nothing.</summary>
		public void OnPointerClick(PointerEventData eventData)
		{
		}
	}
}
