// A plain stand-in for the Unity engine's UnityEngine.UI.Selectable, written for this project.
namespace UnityEngine.UI
{
	/// <summary>Base of the UI's controls.</summary>
	public class Selectable : MonoBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}
}
