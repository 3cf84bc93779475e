// A plain stand-in for the Unity engine's Renderer, MeshRenderer and SkinnedMeshRenderer, written for this project.
namespace UnityEngine
{
	/// <summary>Draws its object with a material. There is no mesh: localBounds (a unit cube unless set) is its shape.</summary>
	public class Renderer : Component
	{
		[SerializeField] private Material m_Material;
		[SerializeField] private Bounds m_LocalBounds = new Bounds(Vector3.zero, Vector3.one);
		/// <summary>The copy this renderer made of its material, as Unity's renderer.material does.</summary>
		private Material m_Instance;

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

		/// <summary>This renderer's own copy of its material ("X (Instance)"), made on first use.</summary>
		public Material material
		{
			get
			{
				if (m_Material != null && !ReferenceEquals(m_Material, m_Instance))
				{
					m_Instance = new Material(m_Material);
					m_Instance.name = m_Material.name + " (Instance)";
					m_Material = m_Instance;
				}
				return m_Material;
			}
			set { m_Material = value; }
		}

		public Bounds localBounds { get { return m_LocalBounds; } set { m_LocalBounds = value; } }

		/// <summary>The world-space box around localBounds.</summary>
		public Bounds bounds { get { return Bounds.FromLocalBox(transform, m_LocalBounds.center, m_LocalBounds.size); } }
	}

	/// <summary>A renderer for a static mesh.</summary>
	public class MeshRenderer : Renderer
	{
	}

	/// <summary>A renderer for an animated (skinned) mesh.</summary>
	public class SkinnedMeshRenderer : Renderer
	{
	}
}
