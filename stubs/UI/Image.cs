// A plain stand-in for the Unity engine's UnityEngine.UI.Image, written for this project.
namespace UnityEngine.UI
{
	/// <summary>A UI picture, filled to fillAmount.</summary>
	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		/// <summary>Filled part in [0, 1].</summary>
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}
}
