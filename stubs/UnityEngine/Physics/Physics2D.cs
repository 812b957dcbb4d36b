// Unity の Physics2D と RaycastHit2D の代役. 物理は動かないのでレイは何にも当たらない.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		public Collider2D collider;

		public Transform transform => collider != null ? collider.transform : null;
	}

	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;
	}
}
