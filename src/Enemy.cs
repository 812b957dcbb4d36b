/*
 * Adds an HP display to EnemyParent. Initialize fills its gauges and texts, and ChangeHP and
 * successful AddDamage refresh them with the remaining ratio and value. Bomb damage is a tenth of
 * the GameLogic bomb amount for main hits and half of max HP for sub enemies. Both skip the
 * player-dead, invincible and retreating checks. Reincarnation is an empty hook for subclasses.
 */
using UnityEngine;

public class Enemy : EnemyParent
{
	private GaugeX[] hpGaugeArray;
	private TextWithCountUpInfiniteFloatLocalize[] hpTextArray;

	public void Initialize(EnemyType enemyType, InfiniteFloat hp, GaugeX[] hpGaugeArray, TextWithCountUpInfiniteFloatLocalize[] hpTextArray, System.Action deadCallback, System.Action destroyCallback)
	{
		Initialize(enemyType, hp, deadCallback, destroyCallback);
		this.hpGaugeArray = hpGaugeArray;
		this.hpTextArray = hpTextArray;
		foreach(GaugeX gauge in hpGaugeArray) {
			gauge.Initialize(1.0f);
		}
		foreach(TextWithCountUpInfiniteFloatLocalize text in hpTextArray) {
			text.ChangeValue("{0}", hp);
		}
	}

	public override void ChangeHP(float magnification)
	{
		base.ChangeHP(magnification);
		// Ratio for the gauge, e.g. 250 of 1000 HP gives 0.25.
		float rate = (hpCounter / maxHp).ToFloat();
		foreach(GaugeX gauge in hpGaugeArray) {
			gauge.UpdateGauge(rate);
		}
		foreach(TextWithCountUpInfiniteFloatLocalize text in hpTextArray) {
			text.ChangeValue("{0}", hpCounter);
		}
	}

	public override bool AddDamage(InfiniteFloat damage, System.Action<bool, bool> hitCallback, bool isBomb = false)
	{
		bool isSuccess = base.AddDamage(damage, hitCallback, isBomb);
		if (isSuccess) {
			float rate = (hpCounter / maxHp).ToFloat();
			foreach(GaugeX gauge in hpGaugeArray) {
				gauge.UpdateGauge(rate);
			}
			foreach(TextWithCountUpInfiniteFloatLocalize text in hpTextArray) {
				// Damage animates the text count over 0.3 s, whereas ChangeHP sets it at once.
				text.CountUpAnimation("{0}", hpCounter, 0.3f);
			}
		}
		return true;
	}

	public void AddBombDamage()
	{
		if (IsDead) {
			return;
		}
		SoundManager.Instance.PlaySE("Sounds/SE/se_36_hit_effect", 0);
		InfiniteFloat bombDamage = GameLogic.BombAttack(maxHp) * 0.1f;
		AddDamage(bombDamage, (isDead, isCompanion) =>
		{
			DamageEffectManager.Instance.AddEffect(bombDamage, transform.position);
		}, true);
	}

	public override void AddSubEnemyBombDamage()
	{
		if (IsDead) {
			return;
		}
		InfiniteFloat bombDamage = maxHp * 0.5f;
		AddDamage(bombDamage, (isDead, isCompanion) =>
		{
		}, true);
	}

	public virtual void Reincarnation()
	{
	}
}
