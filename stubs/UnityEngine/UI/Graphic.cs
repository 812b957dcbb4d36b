// Unity の UnityEngine.UI の Graphic, MaskableGraphic, VertexHelper の代役. 描画はせず色を持つ.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		public void Clear() { }
	}

	public abstract class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		// メッシュは作らない
		protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
	}

	public abstract class MaskableGraphic : Graphic { }
}
