/*
 * Invokes onEnd once per enable, after the longest constant start lifetime among its particle
 * systems has passed in scaled time.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// パーティクル終了イベント (通常の時間で待つ)
/// </summary>
public class ParticleEventReceiver : MonoBehaviour
{
	[SerializeField]
	private UnityEvent onEnd = new UnityEvent();
	public UnityEvent OnEnd => onEnd;

	// 待ち時間 (一番長いパーティクルの寿命)
	private float interval;

	private Coroutine coroutine;

	private void Awake()
	{
		foreach (var ps in gameObject.GetComponentsInChildren<ParticleSystem>(true))
		{
			// Curve lifetimes are ignored; if none are constant, the wait is zero.
			if (ps.main.startLifetime.mode == ParticleSystemCurveMode.Constant)
			{
				interval = Mathf.Max(ps.main.startLifetime.constant, interval);
			}
		}
	}

	private void OnEnable()
	{
		coroutine = this.CallWaitForSeconds(interval, () =>
		{
			onEnd.Invoke();
		});
	}

	private void OnDisable()
	{
		// Disabling cancels a pending end event.
		this.SafeStopCoroutine(coroutine);
	}
}
