// Stand-in for Unity's Camera: settings kept, and real projection math between world, viewport and screen
// (Unity's conventions: screen origin bottom-left, z = distance along the view) (plain C#, not Unity's code).
using System;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float? m_Aspect;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }

		// The enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get { return Component.Live<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}

		// The enabled cameras on active objects.
		public static Camera[] allCameras
		{
			get { return Component.Live<Camera>().ToArray(); }
		}

		// Width over height of the view, unless set.
		public float aspect
		{
			get
			{
				if (m_Aspect.HasValue)
				{
					return m_Aspect.Value;
				}
				return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
			}
			set { m_Aspect = value; }
		}

		// The target texture's size, else the screen's.
		public int pixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		public int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		// Half the view's height at distance 1 (perspective) or its half height (orthographic).
		float HalfHeight(float distance)
		{
			if (orthographic)
			{
				return orthographicSize;
			}
			return (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0) * distance;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float hh = HalfHeight(local.z);
			float hw = hh * aspect;
			return new Vector3(0.5f + 0.5f * local.x / hw, 0.5f + 0.5f * local.y / hh, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hh = HalfHeight(position.z);
			float hw = hh * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * hw, (position.y * 2f - 1f) * hh, position.z);
			return transform.position + transform.rotation * local;
		}

		// A ray from the near plane through the viewport point.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * new Vector3(0f, 0f, 1f) : (near - transform.position).normalized;
			return new Ray(near, dir);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewport(position));
		}

		Vector3 ScreenToViewport(Vector3 position)
		{
			float w = Math.Max(1, pixelWidth), h = Math.Max(1, pixelHeight);
			return new Vector3(position.x / w, position.y / h, position.z);
		}
	}
}
