/*
 * Bullet that flies right, steers toward the enemy picked by EnemyManager each frame and returns
 * after lifeTime. CheckTarget accepts only that enemy.
 */
using UnityEngine;

public class CompanionBullet : BulletParent
{
	[SerializeField] private float speed = 0.75f;
	[SerializeField] private float angleSpeed = 1;
	[SerializeField] private float lifeTime = 2;

	private Rigidbody2D rigidbody2d;
	private EnemyParent target;

	public void Initialize(InfiniteFloat power)
	{
		this.power = power;
		rigidbody2d = GetComponent<Rigidbody2D>();
		rigidbody2d.velocity = Vector2.right * speed;
		this.CallWaitForSeconds(lifeTime, OnReturn);
	}

	private void LateUpdate()
	{
		target = EnemyManager.Instance.GetAttackableEnemy(transform.position);
		// Without a live target the bullet keeps its current velocity.
		if (target == null || target.IsDead) {
			return;
		}
		float angle = transform.position.ToVector2().ForwardToTargetPositionAngle(rigidbody2d.velocity, target.transform.position);
		// The turn is capped at angleSpeed per second, then scaled by frame time.
		angle = Mathf.Clamp(angle, -angleSpeed, angleSpeed);
		angle *= Time.smoothDeltaTime;
		rigidbody2d.velocity = rigidbody2d.velocity.RotateRad(-angle);
	}

	public override bool CheckTarget(EnemyParent enemy)
	{
		return target == enemy;
	}
}
