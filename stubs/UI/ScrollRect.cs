// A plain stand-in for the Unity engine's UnityEngine.UI.ScrollRect, written for this project.
namespace UnityEngine.UI
{
	/// <summary>A scrolling view; only its sensitivity is kept.</summary>
	public class ScrollRect : MonoBehaviour
	{
		[SerializeField] private float m_ScrollSensitivity = 1f;

		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
	}
}
