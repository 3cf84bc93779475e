// A plain stand-in for the Unity engine's Transform and Space, written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>The frame a translation is given in.</summary>
	public enum Space
	{
		World = 0,
		Self = 1
	}

	/// <summary>Position, rotation and scale of an object, relative to its parent; world values go through the parent chain.</summary>
	public class Transform : Component
	{
		internal readonly List<Transform> m_children = new List<Transform>();
		private Transform m_parent;
		private Vector3 m_localPosition = Vector3.zero;
		private Quaternion m_localRotation = Quaternion.identity;
		private Vector3 m_localScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		/// <summary>World scale, ignoring rotation between the levels.</summary>
		internal Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = m_localRotation * Vector3.Scale(m_localScale, point) + m_localPosition;
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = m_parent == null ? point : m_parent.InverseTransformPoint(point);
			p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
			return new Vector3(Divide(p.x, m_localScale.x), Divide(p.y, m_localScale.y), Divide(p.z, m_localScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		/// <summary>Re-parents; with worldPositionStays the local values are recomputed so the world ones stay.
		/// Moving under an inactive parent (or out of one) runs OnDisable/OnEnable.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_parent)
				return;
			for (Transform p = parent; p != null; p = p.m_parent)
			{
				if (p == this)
					return;
			}
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			if (m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = parent;
			if (parent != null)
				parent.m_children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				m_localScale = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
			}
			if (wasActive != gameObject.activeInHierarchy)
				gameObject.PropagateActive(!wasActive);
		}

		/// <summary>Moves by translation, along the object's own axes unless relativeTo is World.</summary>
		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		/// <summary>Turns the forward axis toward worldPosition.</summary>
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f)
				rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public int childCount { get { return m_children.Count; } }

		public Transform GetChild(int index)
		{
			return m_children[index];
		}

		/// <summary>A RectTransform taking the place of this transform: same values, parent and children.</summary>
		internal void TakeOver(Transform old)
		{
			m_localPosition = old.m_localPosition;
			m_localRotation = old.m_localRotation;
			m_localScale = old.m_localScale;
			m_parent = old.m_parent;
			if (m_parent != null)
				m_parent.m_children[m_parent.m_children.IndexOf(old)] = this;
			m_children.AddRange(old.m_children);
			foreach (Transform child in m_children)
				child.m_parent = this;
			old.m_children.Clear();
			old.m_parent = null;
		}

		/// <summary>Cuts this transform from its parent without any callbacks (destroy).</summary>
		internal void Detach()
		{
			if (m_parent != null)
				m_parent.m_children.Remove(this);
			m_parent = null;
		}

		/// <summary>Copies local values (Instantiate).</summary>
		internal virtual void CopyFrom(Transform other)
		{
			m_localPosition = other.m_localPosition;
			m_localRotation = other.m_localRotation;
			m_localScale = other.m_localScale;
		}

		/// <summary>Adds a child without keeping world values (Instantiate, asset building).</summary>
		internal void AddChildRaw(Transform child)
		{
			child.m_parent = this;
			m_children.Add(child);
		}

		private static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}
}
