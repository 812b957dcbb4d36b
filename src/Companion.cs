/*
 * Fires a homing CompanionBullet at a fixed interval while the player can act, with the interval
 * scaled by a changeable multiplier. Initialize sets id, power and base interval. UpdatePower
 * changes the damage for later shots.
 */
using UnityEngine;

public class Companion : MonoBehaviour
{
	[SerializeField] private CompanionBullet bulletPrefab;
	[SerializeField] private string shotSEName;
	[SerializeField] private Animator animator;
	private float shotInterval = 2.0f;
	private float shotTimer;
	private int id;
	private InfiniteFloat power;
	private float shotIntervalMagnification = 1.0f;

	public float ShotInterval {
		get {
			return shotInterval;
		}
	}

	public int ID {
		get {
			return id;
		}
	}

	public InfiniteFloat Power {
		get {
			return power;
		}
	}

	public void ChangeShotIntervalMagnification(float shotIntervalMagnification)
	{
		this.shotIntervalMagnification = shotIntervalMagnification;
	}

	public void Initialize(int id, InfiniteFloat power, float shotInterval)
	{
		this.id = id;
		this.power = power;
		this.shotInterval = shotInterval;
	}

	public void UpdatePower(InfiniteFloat power)
	{
		this.power = power;
	}

	private void Update()
	{
		// The timer pauses while the player cannot act.
		if (!Player.Instance.IsActionable) {
			return;
		}
		shotTimer += Time.deltaTime;
		if (shotTimer >= shotInterval * shotIntervalMagnification) {
			// Subtracting rather than zeroing keeps leftover time, e.g. interval 2 with multiplier
			// 0.5 fires once per second without drift.
			shotTimer -= shotInterval * shotIntervalMagnification;
			Shot();
		}
	}

	private void Shot()
	{
		SoundManager.Instance.PlaySE(shotSEName, 0);
		CompanionBullet bullet = BulletManager.Instance.CreateCompanionBullet(bulletPrefab, transform.position);
		bullet.Initialize(power);
		animator.SetTrigger("Shot");
	}
}
