// A plain stand-in for the Unity engine's Camera, written for this project.
using System;

namespace UnityEngine
{
	/// <summary>A view into the scene: a plain perspective projection over the Screen.</summary>
	public class Camera : Behaviour
	{
		/// <summary>Vertical field of view in degrees.</summary>
		[SerializeField] private float m_FieldOfView = 60f;
		[SerializeField] private float m_NearClipPlane = 0.3f;

		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					foreach (Camera cam in go.GetComponents<Camera>())
					{
						if (cam.enabled)
							return cam;
					}
				}
				return null;
			}
		}

		/// <summary>The ray from the near plane through a screen pixel (origin bottom left).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = Screen.width > 0 ? position.x / Screen.width * 2f - 1f : 0f;
			float ny = Screen.height > 0 ? position.y / Screen.height * 2f - 1f : 0f;
			Transform t = transform;
			float h = (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f);
			Vector3 dir = new Vector3(nx * h * aspect, ny * h, 1f);
			return new Ray(t.position + t.rotation * (dir * m_NearClipPlane), t.rotation * dir);
		}
	}
}
