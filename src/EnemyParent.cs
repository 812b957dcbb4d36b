/*
 * Base enemy that owns HP and death. Initialize sets type, HP and callbacks and parks the enemy 10
 * units below the origin. AddDamage subtracts HP or kills the enemy and reports through
 * hitCallback. Dead fires the death callback once and triggers child animators. OnBeginDeadEffect
 * fires the destroy callback once and spawns the dead effect.
 */
using UnityEngine;
using System;

public abstract class EnemyParent : MonoBehaviour
{
	[SerializeField] protected ParticleEventReceiver deadEffectPrefab;
	[SerializeField] private string deadSEName;
	protected InfiniteFloat maxHp;
	protected InfiniteFloat hpCounter;
	private Action deadCallback;
	private Action destroyCallback;
	private bool isDead;
	protected int level;
	private EnemyType enemyType;
	protected bool isInvincible;

	public bool IsDead {
		get {
			return isDead;
		}
	}

	public EnemyType EnemyType {
		get {
			return enemyType;
		}
	}

	public bool IsBoss {
		get {
			return enemyType.IsBoss();
		}
	}

	public void Initialize(EnemyType enemyType, InfiniteFloat hp, Action deadCallback, Action destroyCallback)
	{
		this.enemyType = enemyType;
		maxHp = hp;
		hpCounter = hp;
		this.deadCallback = deadCallback;
		this.destroyCallback = destroyCallback;
		transform.position = -Vector3.up * 10f;
	}

	public virtual void ChangeHP(float magnification)
	{
		hpCounter *= magnification;
	}

	public virtual bool AddDamage(InfiniteFloat damage, Action<bool, bool> hitCallback, bool isBomb = false)
	{
		// Damage is ignored entirely during reincarnation, even from bombs.
		if (GameManager.Instance.IsReincarnationing) {
			return false;
		}
		if (!isBomb) {
			if (Player.Instance.IsDead || isInvincible || StageManager.Instance.IsRetreating) {
				return false;
			}
		}
		if (enemyType != EnemyType.Companion) {
			SoundManager.Instance.PlaySE("Sounds/SE/se_38_damage_reaction");
		}
		StatisticsManager.Instance.AddStatistics(StatisticsCategory.Damage, damage);
		// Overkill is capped to the remaining HP for the point reward, e.g. 80 damage on 50 HP
		// counts 50; the statistics above already took the full 80.
		if (hpCounter > damage) {
			hpCounter -= damage;
			// The callback receives whether the hit killed the enemy and whether it was a
			// companion.
			hitCallback(false, enemyType == EnemyType.Companion);
		} else {
			damage = hpCounter;
			hpCounter = InfiniteFloat.Zero;
			Dead();
			hitCallback(true, enemyType == EnemyType.Companion);
		}
		if (Player.Instance.IsUsingSkillPointUp) {
			PointEffectManager.Instance.AddPoint(transform.position, GameLogic.EnemyDamagePoint(StageManager.Instance.StageCount, enemyType, damage), true);
		}
		return true;
	}

	protected virtual void Dead()
	{
		SoundManager.Instance.PlaySE(deadSEName);
		isDead = true;
		deadCallback();
		// Replacing the callback after firing means a repeated Dead does not fire it again.
		deadCallback = ActionExtensions.EmptyAction;
		if (enemyType != EnemyType.Companion) {
			transform.FindAllChildComponent<Animator>(animator =>
			{
				animator.SetTrigger("Dead");
			});
		}
	}

	public void OnBeginDeadEffect()
	{
		destroyCallback();
		destroyCallback = ActionExtensions.EmptyAction;
		// Companions spawn no dead effect here.
		if (enemyType != EnemyType.Companion) {
			InstantiateDeadEffect();
		}
	}

	public virtual void InstantiateDeadEffect()
	{
		HitEffectManager.Instance.CreateEffect(deadEffectPrefab, transform.position);
	}

	public virtual void OnEndAppear()
	{
		EnemyManager.Instance.EndAppear(this);
	}

	public abstract void AddSubEnemyBombDamage();
}
