// A plain stand-in for the Unity engine's Physics, written for this project.
namespace UnityEngine
{
	/// <summary>Ray casts against the world bounds of the enabled colliders on active objects.</summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity);
		}

		/// <summary>The nearest hit within maxDistance; colliders the ray starts inside are not hit, as in Unity.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled)
					continue;
				Bounds b = c.bounds;
				float d;
				if (b.Contains(ray.origin) || !b.IntersectRay(ray, out d) || d > maxDistance)
					continue;
				if (!found || d < hitInfo.m_Distance)
				{
					found = true;
					hitInfo.m_Collider = c;
					hitInfo.m_Distance = d;
					hitInfo.m_Point = ray.GetPoint(d);
				}
			}
			return found;
		}
	}
}
