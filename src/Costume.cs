/*
 * Exposes the Inspector-assigned headgear pivot Transform to other code as read-only.
 */
using UnityEngine;

public class Costume : MonoBehaviour {
	[SerializeField]
	Transform headgearPivot;
	public Transform HeadgearPivot {
		get { return headgearPivot; }
	}
}
