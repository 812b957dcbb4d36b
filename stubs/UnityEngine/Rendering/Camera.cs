// Unity の Camera の代役. 回転しない正射影カメラとして画面座標とワールド座標を変換する.
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Camera.main here is the first enabled camera of any kind, whereas Unity's needs the
	/// MainCamera tag.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		// シーンにある有効な最初のカメラ
		public static Camera main => Host.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Camera>()).FirstOrDefault(c => c.enabled);

		float UnitsPerPixel => 2f * orthographicSize / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var c = transform.position;
			return new Vector3(c.x + (position.x - Screen.width * 0.5f) * UnitsPerPixel, c.y + (position.y - Screen.height * 0.5f) * UnitsPerPixel, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var c = transform.position;
			return new Vector3((position.x - c.x) / UnitsPerPixel + Screen.width * 0.5f, (position.y - c.y) / UnitsPerPixel + Screen.height * 0.5f, position.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), Vector3.forward);
	}
}
