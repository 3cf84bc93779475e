// A plain stand-in for the Unity engine's Collider and BoxCollider, written for this project.
namespace UnityEngine
{
	/// <summary>A shape Physics.Raycast can hit. Without a shape of its own it takes the Renderer's bounds.</summary>
	public class Collider : Component
	{
		[SerializeField] private bool m_IsTrigger;

		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>The world-space box around the collider.</summary>
		public virtual Bounds bounds
		{
			get
			{
				Renderer r = GetComponent<Renderer>();
				return r != null ? r.bounds : new Bounds(transform.position, Vector3.zero);
			}
		}
	}

	/// <summary>A box given by center and size in the object's local space.</summary>
	public class BoxCollider : Collider
	{
		[SerializeField] private Vector3 m_Center = Vector3.zero;
		[SerializeField] private Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		public override Bounds bounds { get { return Bounds.FromLocalBox(transform, m_Center, m_Size); } }
	}
}
