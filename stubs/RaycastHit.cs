// A plain stand-in for the Unity engine's RaycastHit, written for this project.
namespace UnityEngine
{
	/// <summary>What Physics.Raycast hit.</summary>
	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Collider collider { get { return m_Collider; } }
	}
}
