// A plain stand-in for the Unity engine's Material, written for this project.
namespace UnityEngine
{
	/// <summary>How a renderer is drawn; only its colour is kept.</summary>
	public class Material : Object
	{
		[SerializeField] private Color m_Color = Color.white;

		public Material()
		{
		}

		/// <summary>A copy of source (same name and colour).</summary>
		public Material(Material source)
		{
			name = source.name;
			m_Color = source.m_Color;
		}

		public Color color { get { return m_Color; } set { m_Color = value; } }
	}
}
