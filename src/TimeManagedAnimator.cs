/*
 * Keeps this object's Animator in a TimeManager group while enabled, so the group's time scale
 * sets its speed.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TimeManagedAnimator : MonoBehaviour
{
	[SerializeField]
	private TimeGroup group;

	private Animator animator;

	private void OnEnable()
	{
		animator = GetComponent<Animator>();
		SingletonMonoBehaviour<TimeManager>.Instance.Add(group, animator);
	}

	private void OnDisable()
	{
		// Unregistering is skipped when no TimeManager instance exists anymore.
		if (!SingletonMonoBehaviour<TimeManager>.ExistsInstance)
		{
			return;
		}

		SingletonMonoBehaviour<TimeManager>.Instance.Remove(group, animator);
	}
}
