// A plain stand-in for the Unity engine's UnityEngine.EventSystems.EventSystem, written for this project.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>Routes UI input. The first one enabled becomes current.</summary>
	public class EventSystem : MonoBehaviour
	{
		private GameObject m_Selected;

		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get { return m_Selected; } }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { m_Selected = selected; }

		/// <summary>There is no UI layout here, so nothing is ever under the pointer: results end empty.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}

		private void OnEnable()
		{
			if (current == null)
				current = this;
		}

		private void OnDisable()
		{
			if (ReferenceEquals(current, this))
				current = null;
		}
	}
}
