// Unity の Renderer と SpriteRenderer の代役. 描画はしない. スプライトは 1x1 ユニットの置き物として大きさを返す.
namespace UnityEngine
{
	public class Renderer : Component
	{
		internal virtual Vector3 LocalSize => Vector3.zero;

		public Bounds bounds => new Bounds(transform.position, Vector3.Scale(LocalSize, transform.localScale));
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		internal override Vector3 LocalSize => sprite != null ? new Vector3(1f, 1f, 0f) : Vector3.zero;
	}
}
