/*
 * Applies bullet damage to one enemy while a bullet's collider stays in this 2D trigger. A bullet
 * that targets the enemy deals its Power times magnification through AddDamage, whose callback
 * sets a hit animation trigger, tells the bullet where it hit and records the damage by owner.
 * Penetrating bullets hit only while IsHittable and report the point on the collider's bounds
 * nearest this trigger. Other bullets call Hit with no point, and their damage is shown at the
 * bullet.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DamageTrigger : MonoBehaviour {
	[SerializeField]
	EnemyParent enemy;
	[SerializeField]
	Animator spriteAnimator;
	[SerializeField]
	float magnification = 1f;

	private void OnTriggerStay2D (Collider2D collider) {
		if (enemy.IsDead) {
			return;
		}
		collider.transform.FindComponent<BulletParent>(bullet => {
			if (bullet.CheckTarget(enemy)) {
				Hit(collider, bullet);
			}
		});
	}
	// ヒットしたタグにより処理を分ける
	private void Hit (Collider2D collider, BulletParent bullet) {
		// A bullet at or above the sprite's y plays Hit, and one below it plays HitBottom. A
		// critical bullet plays HitCritical either way.
		bool isHitTop = bullet.transform.position.y >= spriteAnimator.transform.position.y;
		InfiniteFloat damage = bullet.Power * magnification;
		if (bullet.IsPenetrate) {
			// 貫通弾の加算判定を1フレーム1回に限定
			// 当たり判定の範囲の座標を弾が通過しているか
			if (bullet.IsHittable) {
				enemy.AddDamage(damage, (isDead, isCompanion) => {
					// 敵が生存していて、自動登録弾（コンパニオン所有）ではないか
					if (!isDead || isCompanion) {
						// ヒット演出
						if (bullet.IsCritical) {
							spriteAnimator.SetTrigger("HitCritical");
						} else if (isHitTop) {
							spriteAnimator.SetTrigger("Hit");
						} else {
							spriteAnimator.SetTrigger("HitBottom");
						}
					}
					// エフェクト発生位置取得
					Vector3 start = transform.position;
					Vector3 end = transform.position;
					float min = float.MaxValue;
					var positionList = new List<Vector3>();
					// These four calls cover the bottom, left, top and right edges of the bounds.
					// The landed projection with the smallest MagnitudeNotSqrt from this trigger
					// wins; if none land, end stays at this trigger's position.
					FindPositionOnABLine(start, collider.bounds.min, collider.bounds.min.SetX(collider.bounds.max.x), (p) => {
						positionList.Add(p);
					});
					FindPositionOnABLine(start, collider.bounds.min, collider.bounds.min.SetY(collider.bounds.max.y), (p) => {
						positionList.Add(p);
					});
					FindPositionOnABLine(start, collider.bounds.min.SetY(collider.bounds.max.y), collider.bounds.max, (p) => {
						positionList.Add(p);
					});
					FindPositionOnABLine(start, collider.bounds.min.SetX(collider.bounds.max.x), collider.bounds.max, (p) => {
						positionList.Add(p);
					});
					foreach(var pos in positionList) {
						var distance = (start - pos).MagnitudeNotSqrt();
						if (distance < min) {
							min = distance;
							end = pos;
						}
					}
					bullet.Hit(end);
					// ダメージ量の計上
					Damage(bullet, damage, transform.position);
				});
			}
		} else {
			enemy.AddDamage(damage, (isDead, isCompanion) => {
				// 敵が生存していて、自動登録弾（コンパニオン所有）ではないか
				if (!isDead || isCompanion) {
					// ヒット演出
					if (bullet.IsCritical) {
						spriteAnimator.SetTrigger("HitCritical");
					} else if (isHitTop) {
						spriteAnimator.SetTrigger("Hit");
					} else {
						spriteAnimator.SetTrigger("HitBottom");
					}
				}
				bullet.Hit();
				// ダメージ量の計上
				Damage(bullet, damage, bullet.transform.position);
			});
		}
	}
	/// <summary>
	/// Projects p onto segment AB and passes the foot of the perpendicular only when it lies on the
	/// segment. With a = (0,0), b = (4,0) and p = (1,3), t is 1 and (1,0) is passed. With p =
	/// (5,2), t is 5, which exceeds 4, so nothing is passed.
	/// </summary>
	private void FindPositionOnABLine (Vector3 p, Vector3 a, Vector3 b, Action<Vector3> action) {
		var ab = b - a;
		// abベクトルを単位ベクトルにしたもの
		var abNormalized = ab.normalized;
		//　内積とは2つのベクトルの類似度を求められる計算方法です
		//　内積の計算結果が大きいほど2つのベクトルの向きが近くなります
		var t = Vector3.Dot(abNormalized, p - a);   // Vector AB と Vector AP の内積
		// 垂線が直線ABが存在する場合にpを代入
		if (t >= 0f && t <= ab.magnitude) {
			action.Invoke(a + abNormalized * t);
		}
	}
	private void Damage (BulletParent bullet, InfiniteFloat damage, Vector3 position) {
		// Player bullets show a damage number and add to the player's total. Companion bullets
		// only add to the companion's total, and any other owner records nothing.
		switch (bullet.BulletOwner) {
			case BulletOwner.Player:
				SingletonMonoBehaviour<DamageEffectManager>.Instance.AddEffect(damage, position, bullet.IsCritical);
				SingletonMonoBehaviour<StatusManager>.Instance.AddPlayerDamage(damage);
				break;
			case BulletOwner.Companion:
				SingletonMonoBehaviour<StatusManager>.Instance.AddCompanionDamage(damage);
				break;
		}
	}
}
