/*
 * Extends Enemy with a timed boss fight. SetBossTimer fills the timer gauges and texts and makes
 * the boss invincible. BeginTimer lifts invincibility and counts the gauges and texts down over
 * GameLogic.BossBattleTime(), and when the countdown finishes Attack runs. Dead, Retreat and
 * Reincarnation stop that countdown coroutine, so Attack does not fire afterwards. IsCleared
 * chooses between two death effect prefabs.
 */
using UnityEngine.UI;
using UnityEngine;

public class Boss : Enemy
{
	public bool IsCleared {
		set {
			isCleared = value;
		}
	}

	[SerializeField] protected ParticleEventReceiver deadFastEffectPrefab;
	private GaugeX[] bossTimerGaugeArray;
	private Text[] bossTimerTextArray;
	private Coroutine bosstimerCoroutine;
	private bool isCleared;

	public void SetBossTimer(GaugeX[] bossTimerGaugeArray, Text[] bossTimerTextArray)
	{
		this.bossTimerGaugeArray = bossTimerGaugeArray;
		this.bossTimerTextArray = bossTimerTextArray;
		foreach (GaugeX gauge in bossTimerGaugeArray) {
			gauge.UpdateGauge(1.0f);
		}
		float battleTime = GameLogic.BossBattleTime();
		foreach (Text text in bossTimerTextArray) {
			text.text = string.Format("{0:F1}", battleTime);
		}
		isInvincible = true;
	}

	public override void OnEndAppear()
	{
		if (IsDead) {
			return;
		}
		base.OnEndAppear();
	}

	public void BeginTimer()
	{
		isInvincible = false;
		float battleTime = GameLogic.BossBattleTime();
		bosstimerCoroutine = this.CallLerp(battleTime, t =>
		{
			foreach (GaugeX gauge in bossTimerGaugeArray) {
				gauge.UpdateGauge(1.0f - t);
			}
			foreach (Text text in bossTimerTextArray) {
				// Remaining seconds to one decimal, e.g. 30 s at t = 0.25 shows 22.5.
				text.text = string.Format("{0:F1}", battleTime - battleTime * t);
			}
		}, Attack);
	}

	private void Attack()
	{
		isInvincible = true;
		StageManager.Instance.BeginBossAttack();
		Animator animator = GetComponent<Animator>();
		InfiniteFloat bombBorder = GameLogic.BombAttack(maxHp);
		// With a bomb in stock and HP below the bomb threshold, a dialog plays the attack and
		// calls Player.DeadPrev. After one second it hides the dialog and passes BombManager a
		// callback that freezes the animator, along with Dead. Otherwise the attack animation
		// simply plays.
		if (GameDataManager.GameData.HasBomb && hpCounter < bombBorder) {
			DialogManager.ShowDialog(() =>
			{
				GameManager.Instance.EventSystem.enabled = false;
				animator.SetTrigger("Attack");
				Player.Instance.DeadPrev();
				this.CallWaitForSeconds(1.0f, () =>
				{
					DialogManager.HideDialog();
					BombManager.Instance.ConfirmUseBomb(() =>
					{
						animator.speed = 0.0f;
					}, Dead, ActionExtensions.EmptyAction);
				});
			}, DialogCategory.Other);
		} else {
			animator.SetTrigger("Attack");
		}
	}

	protected override void Dead()
	{
		if (IsDead) {
			return;
		}
		// Restores animator speed, which the bomb path may have set to zero, so the Dead trigger
		// can play.
		GetComponent<Animator>().speed = 1.0f;
		this.SafeStopCoroutine(bosstimerCoroutine);
		base.Dead();
		GetComponent<Animator>().SetTrigger("Dead");
	}

	public override void InstantiateDeadEffect()
	{
		if (isCleared) {
			HitEffectManager.Instance.CreateEffect(deadFastEffectPrefab, transform.position);
		} else {
			HitEffectManager.Instance.CreateEffect(deadEffectPrefab, transform.position);
		}
	}

	public void Retreat()
	{
		this.SafeStopCoroutine(bosstimerCoroutine);
		GetComponent<Animator>().SetTrigger("Retreat");
	}

	public override void Reincarnation()
	{
		base.Reincarnation();
		this.SafeStopCoroutine(bosstimerCoroutine);
	}
}
