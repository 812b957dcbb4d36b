/*
 * Fires onEnd once the longest constant start lifetime among the found particle systems has passed
 * in the chosen time group, counted from each enable.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// パーティクル終了イベント
/// </summary>
public class TimeManagedParticleEventReceiver : MonoBehaviour
{
	[SerializeField]
	private TimeGroup group;

	[SerializeField]
	private UnityEvent onEnd;
	public UnityEvent OnEnd => onEnd;

	/// <summary>
	/// 待ち時間
	/// </summary>
	private float interval;

	/// <summary>
	/// 現在実行中のコルーチン
	/// </summary>
	private TimeManagedCoroutine coroutine;

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		TransformExtensions.FindComponent<ParticleSystem>(transform, ps =>
		{
			if (ps.main.startLifetime.mode == ParticleSystemCurveMode.Constant)
			{
				// Curve or random lifetimes are ignored. If no constant one is found, interval
				// stays 0 and onEnd fires on the group's next update.
				interval = Mathf.Max(ps.main.startLifetime.constant, interval);
			}
		});
		TransformExtensions.FindAllChildrensComponent<ParticleSystem>(transform, ps =>
		{
			if (ps.main.startLifetime.mode == ParticleSystemCurveMode.Constant)
			{
				interval = Mathf.Max(ps.main.startLifetime.constant, interval);
			}
		});
	}

	/// <summary>
	/// OnEnable
	/// </summary>
	private void OnEnable()
	{
		coroutine = SingletonMonoBehaviour<TimeManager>.Instance.CreateWaitForSeconds(group, interval, ()=>
		{
			onEnd.Invoke();
		});
	}

	/// <summary>
	/// OnDisable
	/// </summary>
	private void OnDisable()
	{
		// StopCoroutine ignores a null handle; otherwise it removes the pending wait so onEnd does
		// not fire after disabling.
		coroutine.StopCoroutine();
	}
}
