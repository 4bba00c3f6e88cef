// Stand-in for UnityEngine.Camera and Screen: orthographic cameras looking down their local +z,
// projecting world points onto the screen's pixels and back. The host sets the screen size (Screen.SetResolution).
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public class Camera : Behaviour
	{
		static List<Camera> _cameras = new List<Camera>();

		public Camera() { _cameras.Add(this); }

		public static Camera[] allCameras {
			get {
				_cameras.RemoveAll(c => c == null);
				return _cameras.FindAll(c => c._gameObject != null && c.isActiveAndEnabled).ToArray();
			}
		}

		public int cullingMask { get; set; } = -1;
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = transform.InverseTransformPoint(position);
			return new Vector3(
				(local.x / (orthographicSize * aspect) + 1f) * 0.5f * pixelWidth + rect.x * Screen.width,
				(local.y / orthographicSize + 1f) * 0.5f * pixelHeight + rect.y * Screen.height,
				local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var local = new Vector3(
				((position.x - rect.x * Screen.width) / pixelWidth * 2f - 1f) * orthographicSize * aspect,
				((position.y - rect.y * Screen.height) / pixelHeight * 2f - 1f) * orthographicSize,
				position.z);
			return transform.TransformPoint(local);
		}
	}
}
