// Unity の UnityEngine.EventSystems (UIBehaviour, EventSystem, PointerEventData, RaycastResult) の代役. UI へのレイは何にも当たらない.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		// シーンにある有効な最初の EventSystem
		public static EventSystem current => Host.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<EventSystem>()).FirstOrDefault(s => s.enabled);

		/// <summary>
		/// Leaves the list exactly as passed, whereas Unity's RaycastAll clears it and then fills
		/// it with the hits.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}
}
