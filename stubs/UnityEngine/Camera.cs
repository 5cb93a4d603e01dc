// Stand-in for Unity's Camera (orthographic; conversions from its transform, size and the screen's size).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Always orthographic and full-screen in this stub; Unity's Camera can also be perspective or
	/// use a partial viewport rect.
	/// </summary>
	public class Camera : Behaviour
	{
		static readonly List<Camera> enabledCameras = new List<Camera>();

		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				return enabledCameras.Find(c => c.gameObject.tag == "MainCamera");
			}
		}

		float HalfWidth => orthographicSize * Screen.width / Screen.height;

		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			return new Vector3((l.x / HalfWidth + 1f) / 2f, (l.y / orthographicSize + 1f) / 2f, l.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 v = WorldToViewportPoint(world);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			var l = new Vector3((screen.x / Screen.width * 2f - 1f) * HalfWidth, (screen.y / Screen.height * 2f - 1f) * orthographicSize, screen.z);
			return transform.position + transform.rotation * l;
		}

		public Ray ScreenPointToRay(Vector3 screen)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f)), transform.rotation * Vector3.forward);
		}

		void OnEnable() { enabledCameras.Add(this); }

		void OnDisable() { enabledCameras.Remove(this); }
	}
}
