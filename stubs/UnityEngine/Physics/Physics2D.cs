// Unity の Physics2D と RaycastHit2D の代役. 物理は動かない. レイは画面の奥へのものとして, 始点を範囲に含む有効なコライダーのうち手前のものに当たる.
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider;

		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics2D
	{
		/// <summary>
		/// The direction is ignored, whereas Unity casts along it.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D
		{
			collider = Host.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Collider2D>()).Where(c => c.enabled && Contains(c.bounds, origin))
				.OrderBy(c => c.transform.position.z).FirstOrDefault()
		};

		static bool Contains(Bounds b, Vector2 p) => p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y;
	}
}
