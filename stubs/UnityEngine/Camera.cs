// Stand-in for the Unity engine's API, written from this project's calls: cameras and their projections.
// A render draws nothing: it fills the target with the clear colour and sends OnPostRender.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's cameras with plain perspective and orthographic maths on the transform.
	/// Once a frame, RenderFrame sends visibility messages to renderers and then renders each
	/// enabled camera in depth order.
	/// </summary>
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		[NonSerialized] float m_Aspect = -1f;

		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
		// Enabled cameras on active objects, lowest depth first.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in Engine.FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled) list.Add(c);
				}
				list.Sort((a, b) => a.depth.CompareTo(b.depth));
				return list.ToArray();
			}
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public Rect pixelRect
		{
			get
			{
				float w = (object)targetTexture != null ? targetTexture.width : Screen.width;
				float h = (object)targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}
		public float aspect
		{
			get { return m_Aspect > 0f ? m_Aspect : pixelWidth / pixelHeight; }
			set { m_Aspect = value; }
		}

		// Half the view's height at a distance along the view direction.
		float HalfHeight(float distance)
		{
			return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float nx = v.x * 2f - 1f, ny = v.y * 2f - 1f;
			float h = HalfHeight(v.z), w = h * aspect;
			Transform t = transform;
			return t.position + t.forward * v.z + t.right * (nx * w) + t.up * (ny * h);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Transform t = transform;
			Vector3 d = p - t.position;
			float z = Vector3.Dot(d, t.forward);
			float h = HalfHeight(z), w = h * aspect;
			float x = Vector3.Dot(d, t.right), y = Vector3.Dot(d, t.up);
			if (Mathf.Abs(h) < 1e-6f) h = 1e-6f;
			if (Mathf.Abs(w) < 1e-6f) w = 1e-6f;
			return new Vector3((x / w + 1f) * 0.5f, (y / h + 1f) * 0.5f, z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			return new Ray(near, near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }

		// Whether a world box lies in this camera's view.
		internal bool Sees(Bounds b)
		{
			Vector3 v = WorldToViewportPoint(b.center);
			float margin = 0f;
			Vector3 e = b.extents;
			float h = HalfHeight(Mathf.Max(v.z, nearClipPlane));
			if (h > 1e-6f) margin = Mathf.Max(e.x, Mathf.Max(e.y, e.z)) / h;
			// Tests only the box centre against a viewport widened by the largest extent, rather
			// than testing the bounds against the frustum planes as Unity does, so visibility near
			// the edges may differ.
			return v.z + e.magnitude >= nearClipPlane && v.z - e.magnitude <= farClipPlane
				&& v.x >= -margin && v.x <= 1f + margin && v.y >= -margin && v.y <= 1f + margin;
		}

		public void CopyFrom(Camera other)
		{
			orthographic = other.orthographic; orthographicSize = other.orthographicSize; fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth;
			cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
			rect = other.rect; targetTexture = other.targetTexture; m_Aspect = other.m_Aspect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		public void Render()
		{
			RenderTexture target = targetTexture;
			if ((object)target != null && (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox))
				target.Fill(clearFlags == CameraClearFlags.SolidColor ? backgroundColor : Color.gray);
			Engine.SendMessageTo(gameObject, "OnPostRender", null, false);
		}
		/// <summary>
		/// Does nothing and always returns true, unlike Unity, which renders into the cubemap's
		/// faces.
		/// </summary>
		public bool RenderToCubemap(RenderTexture cubemap, int faceMask) { return true; }

		// Once a frame: which renderers a camera sees (OnBecameVisible/OnBecameInvisible) and OnPostRender.
		internal static void RenderFrame()
		{
			Camera[] cams = allCameras;
			foreach (Object o in Engine.FindObjectsOfType(typeof(Renderer)))
			{
				Renderer r = (Renderer)o;
				bool visible = false;
				if (r.enabled)
				{
					Bounds b = r.bounds;
					foreach (Camera c in cams)
						if ((c.cullingMask & (1 << r.gameObject.layer)) != 0 && c.Sees(b)) { visible = true; break; }
				}
				if (visible != r.wasVisible)
				{
					r.wasVisible = visible;
					Engine.SendMessageTo(r.gameObject, visible ? "OnBecameVisible" : "OnBecameInvisible", null, false);
				}
			}
			foreach (Camera c in cams) c.Render();
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

}
