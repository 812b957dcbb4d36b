// Unity の UnityEngine.UI.ScrollRect の代役. 中身とスクロール位置 (0..1) を持つ.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public float horizontalNormalizedPosition, verticalNormalizedPosition;
	}
}
