/*
 * A per-target set of remaining-time gauges. It registers with the EnhancementManager while
 * enabled and unregisters when disabled. That manager then pushes UpdateGauge and EndEnhancement
 * by category; a gauge shows when updated and hides when its enhancement ends.
 */
using UnityEngine;

/// <summary>
/// 対象 (プレイヤー, コンパニオン, 敵) にかかっている強化の残り時間ゲージ. 自分で EnhancementManager に登録する.
/// </summary>
public class EnhancementGaugeManager : MonoBehaviour
{
	[SerializeField] private EnhancementTarget target;
	// EnhancementCategory の値の順 (値 - 1 が添字)
	[SerializeField] private GaugeY[] gaugeArray;

	private void OnEnable()
	{
		SingletonMonoBehaviour<EnhancementManager>.Instance.AddGaugeManager(this);
	}

	private void OnDisable()
	{
		// OnDisable also runs during teardown, so the manager is touched only while its instance
		// still exists.
		if (SingletonMonoBehaviour<EnhancementManager>.ExistsInstance)
		{
			SingletonMonoBehaviour<EnhancementManager>.Instance.RemoveGaugeManager(this);
		}
	}

	public void UpdateGauge(EnhancementCategory category, float magnification)
	{
		var gauge = GetGauge(category);
		if (gauge == null)
		{
			return;
		}
		gauge.gameObject.SetActive(true);
		gauge.UpdateGauge(magnification);
	}

	public void EndEnhancement(EnhancementCategory category)
	{
		var gauge = GetGauge(category);
		if (gauge != null)
		{
			gauge.gameObject.SetActive(false);
		}
	}

	private GaugeY GetGauge(EnhancementCategory category)
	{
		// Category value 1 maps to index 0. A category that does not apply to this target, or has
		// no gauge, gives null, and both callers ignore it.
		var index = (int)category - 1;
		if (!category.CheckTarget(target) || index >= gaugeArray.Length)
		{
			return null;
		}
		return gaugeArray[index];
	}
}
