// Part of the plain stand-in for the Unity engine, not Unity itself.

namespace UnityEngine
{
	// An orthographic camera looking down +z; its rotation is ignored.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public int pixelWidth { get { return 1280; } }
		public int pixelHeight { get { return 720; } }

		// The camera on the active GameObject tagged MainCamera, or null.
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindWithTag("MainCamera");
				if (go == null)
					return null;
				return go.GetComponent<Camera>();
			}
		}

		float UnitsPerPixel { get { return 2f * orthographicSize / pixelHeight; } }

		// Screen (0,0) is the bottom left corner; z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float u = UnitsPerPixel;
			return new Vector3(c.x + (position.x - pixelWidth * 0.5f) * u, c.y + (position.y - pixelHeight * 0.5f) * u, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float u = UnitsPerPixel;
			return new Vector3((position.x - c.x) / u + pixelWidth * 0.5f, (position.y - c.y) / u + pixelHeight * 0.5f, position.z - c.z);
		}
	}
}
