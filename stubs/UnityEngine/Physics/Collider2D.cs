// Unity の Collider2D の代役. 物理は動かない. 形は 1x1 ユニットの箱として, 置かれた位置と大きさの範囲を返す.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Bounds bounds => new Bounds(transform.position, Vector3.Scale(new Vector3(1f, 1f, 0f), transform.localScale));
	}
}
