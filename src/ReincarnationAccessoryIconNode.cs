/*
 * Sets an accessory icon and tints it black when the item is not held.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReincarnationAccessoryIconNode : MonoBehaviour {

	[SerializeField]
	private Image icon;

    public void Initialize(Sprite iconSprite, bool hasItem) {
		icon.sprite = iconSprite;
		if(!hasItem) {
			icon.color = Color.black;
		}
    }
}
