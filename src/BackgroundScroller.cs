/*
 * Scrolls a row of equal-width sprite tiles leftward each frame and wraps the row so it keeps
 * covering the camera. Awake measures one tile and the wrap distance. LateUpdate advances and
 * wraps the position. For rows of more than two tiles, it then enables only the tile under the
 * camera and the one after it.
 */
using UnityEngine;
using System;

public class BackgroundScroller : MonoBehaviour
{
	[SerializeField] private Transform cameraTransform;
	[SerializeField] private float speed = 1.0f;

	private float sizeX, diff, localPositionX;
	private int count = 2;
	private Action updateActive = ActionExtensions.EmptyAction;
	private int prevActiveIndex = -1;

	private void Awake()
	{
		count = transform.childCount;
		transform.FindChildComponent<SpriteRenderer>(sr =>
		{
			sizeX = sr.bounds.size.x;
		});
		// The wrap distance is every tile but one, e.g. 4 tiles of width 5 give 15.
		diff = sizeX * (count - 1);
		localPositionX = transform.localPosition.x;
		if (count > 2) {
			updateActive = () =>
			{
				// Tile index under the camera, e.g. camera 12 units past the row's start with
				// width 5 gives tile 2, so tiles 2 and 3 stay on.
				int realIndex = (int)((-localPositionX + cameraTransform.position.x) / sizeX);
				if (realIndex != prevActiveIndex) {
					for(int i = 0; i < count; i++) {
						transform.GetChild(i).gameObject.SetActive(i == realIndex || i == (realIndex + 1));
					}
					prevActiveIndex = realIndex;
				}
			};
		}
	}

	private void LateUpdate()
	{
		localPositionX += Time.smoothDeltaTime * -speed;
		if (speed > 0.0f) {
			float posX = cameraTransform.position.x;
			if (localPositionX < (-diff + posX)) {
				localPositionX += diff;
			}
			if (localPositionX >= posX) {
				localPositionX -= diff;
			}
			transform.SetLocalPositionX(localPositionX);
		} else if (localPositionX > 0) {
			localPositionX -= diff;
		}
		transform.SetLocalPositionX(localPositionX);
		updateActive();
	}
}
