// Stand-in for Unity's Camera: no picture is drawn; an orthographic camera converts between screen and world over
// the stand-in's fixed screen size.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					var cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}

		public int pixelWidth { get { return Mathf.RoundToInt(Screen.width * rect.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(Screen.height * rect.height); } }
		public float aspect { get { return pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight; } }

		/// <summary>
		/// Always an orthographic projection here; Unity uses the perspective one for a camera that
		/// is not orthographic.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 local = new Vector3((p.x - 0.5f) * 2f * orthographicSize * aspect, (p.y - 0.5f) * 2f * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3((p.x / Screen.width - rect.x) / rect.width, (p.y / Screen.height - rect.y) / rect.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3((p.x * rect.width + rect.x) * Screen.width, (p.y * rect.height + rect.y) * Screen.height, p.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
	}
}
