// A plain stand-in for the Unity engine's Physics, written for this project.
namespace UnityEngine
{
	/// <summary>Ray casts against the world bounds of the colliders on active objects.</summary>
	public static class Physics
	{
		/// <summary>The nearest hit; colliders the ray starts inside are not hit, as in Unity.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = float.PositiveInfinity;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				Bounds b = c.bounds;
				float d;
				if (b.Contains(ray.origin) || !b.IntersectRay(ray, out d) || d >= nearest)
					continue;
				nearest = d;
				hitInfo.m_Collider = c;
			}
			return hitInfo.m_Collider != null;
		}
	}
}
