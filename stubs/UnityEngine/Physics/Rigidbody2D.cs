// Unity の Rigidbody2D の代役. 速度を持つだけで動かさない.
namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
	}
}
