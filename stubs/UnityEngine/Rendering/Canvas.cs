// Unity の Canvas と CanvasGroup の代役. 値を持つだけ.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}

	public class CanvasGroup : Behaviour
	{
		public bool interactable = true;
	}
}
