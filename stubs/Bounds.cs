// A plain stand-in for the Unity engine's Bounds, written for this project.
using System;

namespace UnityEngine
{
	/// <summary>An axis-aligned box.</summary>
	[Serializable]
	public struct Bounds
	{
		[SerializeField] private Vector3 m_Center;
		[SerializeField] private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } }
		public Vector3 size { get { return m_Extents * 2f; } }
		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		/// <summary>Grows the box to take in point.</summary>
		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = Vector3.Min(min, point), hi = Vector3.Max(max, point);
			m_Extents = (hi - lo) * 0.5f;
			m_Center = lo + m_Extents;
		}

		/// <summary>Slab test; distance is 0 when the ray starts inside.</summary>
		public bool IntersectRay(Ray ray, out float distance)
		{
			float tmin = 0f, tmax = float.PositiveInfinity;
			Vector3 lo = min, hi = max;
			for (int i = 0; i < 3; i++)
			{
				float o = i == 0 ? ray.origin.x : (i == 1 ? ray.origin.y : ray.origin.z);
				float d = i == 0 ? ray.direction.x : (i == 1 ? ray.direction.y : ray.direction.z);
				float a = i == 0 ? lo.x : (i == 1 ? lo.y : lo.z);
				float b = i == 0 ? hi.x : (i == 1 ? hi.y : hi.z);
				if (Math.Abs(d) < 1e-12f)
				{
					if (o < a || o > b) { distance = 0f; return false; }
					continue;
				}
				float t1 = (a - o) / d, t2 = (b - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) { distance = 0f; return false; }
			}
			distance = tmin;
			return true;
		}

		/// <summary>The world box around a local box (center, size) under a transform.</summary>
		internal static Bounds FromLocalBox(Transform t, Vector3 center, Vector3 size)
		{
			Bounds result = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				result.Encapsulate(t.TransformPoint(center + Vector3.Scale(size, corner)));
			}
			return result;
		}
	}
}
