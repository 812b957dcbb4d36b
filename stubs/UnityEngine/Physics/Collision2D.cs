// Unity の Collision2D の代役. 衝突はホストが OnCollision*2D に渡すときに作る.
namespace UnityEngine
{
	public class Collision2D
	{
		public Collision2D(GameObject gameObject) { this.gameObject = gameObject; }

		public GameObject gameObject { get; }
	}
}
