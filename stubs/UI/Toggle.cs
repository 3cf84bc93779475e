// A plain stand-in for the Unity engine's UnityEngine.UI.Toggle, written for this project.
namespace UnityEngine.UI
{
	/// <summary>A checkbox.</summary>
	public class Toggle : Selectable
	{
		[SerializeField] private bool m_IsOn = true;

		public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }
	}
}
