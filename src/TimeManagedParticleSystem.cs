/*
 * Keeps this object's ParticleSystem in a TimeManager group while enabled, so the group's time
 * scale sets its simulation speed.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class TimeManagedParticleSystem : MonoBehaviour
{
	[SerializeField]
	private TimeGroup group;

	private ParticleSystem particle;

	private void OnEnable()
	{
		particle = GetComponent<ParticleSystem>();
		SingletonMonoBehaviour<TimeManager>.Instance.Add(group, particle);
	}

	private void OnDisable()
	{
		// Unregistering is skipped when no TimeManager instance exists anymore.
		if (!SingletonMonoBehaviour<TimeManager>.ExistsInstance)
		{
			return;
		}
		SingletonMonoBehaviour<TimeManager>.Instance.Remove(group, particle);
	}
}
