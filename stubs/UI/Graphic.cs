// A plain stand-in for the Unity engine's UnityEngine.UI.Graphic, written for this project.
namespace UnityEngine.UI
{
	/// <summary>Base of the UI's drawn elements: a colour.</summary>
	public class Graphic : MonoBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;

		public Color color { get { return m_Color; } set { m_Color = value; } }
	}
}
