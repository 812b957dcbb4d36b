/*
 * Adds HP gauges drawn on the UI camera to an enemy: SetHPGauge supplies cameras and gauges,
 * LateUpdate moves them to the enemy's projected position, and every HP change refreshes their
 * fill. Death removes the gauges and reports the type to EnhancementManager.
 */
using UnityEngine;

/// <summary>
/// サブエネミー. 倒すとその種類の強化が付く. HP ゲージは UI カメラ上で自分の位置を追う.
/// </summary>
public class SubEnemy : EnemyParent
{
	[SerializeField] private SubEnemyType subEnemyType;

	private Camera mainCamera;
	private Camera uiCamera;
	/// <summary>
	/// Empty by default so the gauge loops do nothing before SetHPGauge.
	/// </summary>
	private GaugeX[] hpGaugeArray = new GaugeX[0];

	public SubEnemyType SubEnemyType => subEnemyType;

	public void SetHPGauge(Camera mainCamera, Camera uiCamera, GaugeX[] hpGaugeArray)
	{
		this.mainCamera = mainCamera;
		this.uiCamera = uiCamera;
		this.hpGaugeArray = hpGaugeArray;
		foreach (GaugeX gauge in hpGaugeArray) {
			gauge.Initialize(1.0f);
		}
		UpdateGaugePosition();
	}

	public void HideHP()
	{
		foreach (GaugeX gauge in hpGaugeArray) {
			if (gauge != null) {
				gauge.gameObject.SetActive(false);
			}
		}
	}

	private void LateUpdate()
	{
		// Running after Update places the gauges where the enemy ended this frame.
		UpdateGaugePosition();
	}

	private void UpdateGaugePosition()
	{
		if (mainCamera == null || uiCamera == null) {
			return;
		}
		// Projects the world position to screen pixels with the main camera, then back into the UI
		// camera's world, flattening z to 0.
		var position = uiCamera.ScreenToWorldPoint(mainCamera.WorldToScreenPoint(transform.position)).SetZ(0f);
		foreach (GaugeX gauge in hpGaugeArray) {
			if (gauge != null) {
				gauge.transform.position = position;
			}
		}
	}

	public override void ChangeHP(float magnification)
	{
		base.ChangeHP(magnification);
		UpdateGauge();
	}

	public override bool AddDamage(InfiniteFloat damage, System.Action<bool, bool> hitCallback, bool isBomb = false)
	{
		bool isSuccess = base.AddDamage(damage, hitCallback, isBomb);
		if (isSuccess) {
			UpdateGauge();
		}
		return isSuccess;
	}

	private void UpdateGauge()
	{
		// e.g. 30 of 120 HP fills a quarter of each gauge.
		float rate = (hpCounter / maxHp).ToFloat();
		foreach (GaugeX gauge in hpGaugeArray) {
			if (gauge != null) {
				gauge.UpdateGauge(rate);
			}
		}
	}

	protected override void Dead()
	{
		// The guard keeps a second death call from reporting the kill again.
		if (IsDead) {
			return;
		}
		base.Dead();
		// ゲージは死んだら消す
		foreach (GaugeX gauge in hpGaugeArray) {
			if (gauge != null) {
				Destroy(gauge.gameObject);
			}
		}
		SingletonMonoBehaviour<EnhancementManager>.Instance.DeadSubEnemy(subEnemyType);
	}

	public override void AddSubEnemyBombDamage()
	{
		if (IsDead) {
			return;
		}
		// 最大 HP の半分
		AddDamage(maxHp * 0.5f, (isDead, isCompanion) =>
		{
		}, true);
	}
}
