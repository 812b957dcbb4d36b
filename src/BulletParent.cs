/*
 * Shared hit handling for bullets. Hit plays a sound and an effect, then either animates the hit
 * and disables the collider, or, for penetrating bullets, briefly freezes chosen time groups.
 * OnReturn re-enables the collider and fires the return callback once. While frozen, a penetrating
 * bullet refuses further hits, except within the same physics step as its last hit. That step is
 * tracked by comparing frameCount with a counter that FixedUpdate advances.
 */
using UnityEngine;
using System;

public class BulletParent : MonoBehaviour
{
	[SerializeField] private ParticleEventReceiver hitEffectPrefab;
	[SerializeField] private string hitSEName;
	[SerializeField] private bool isThrowedBullet;
	[SerializeField] protected TimeGroup timeGroup;
	[SerializeField] private BulletOwner bulletOwner;
	[SerializeField] private bool isPenetrate;
	[SerializeField] private float hitInterval = 0.1f;

	protected InfiniteFloat power;
	protected bool isCritical;

	private bool isHittable = true;
	private Action returnCallbackAction;

	public BulletOwner BulletOwner {
		get {
			return bulletOwner;
		}
	}

	public bool IsPenetrate {
		get {
			return isPenetrate;
		}
	}

	public InfiniteFloat Power {
		get {
			return power;
		}
	}

	private uint frameCounter;
	private uint frameCount;
	public bool IsHittable {
		get {
			// Stays true during the same fixed step as the last penetrating hit, so one step can
			// hit several enemies.
			return isHittable || frameCount == frameCounter;
		}
	}

	public bool IsCritical {
		get {
			return isCritical;
		}
	}

	protected bool isHaveHit;
	public bool IsHaveHit {
		get {
			return isHaveHit;
		}
	}

	public void SetReturnCallback(Action returnCallback)
	{
		returnCallbackAction = returnCallback;
	}

	private void OnEnable()
	{
		isHittable = true;
		isHaveHit = false;
	}

	private void FixedUpdate()
	{
		frameCounter++;
	}

	public void Hit()
	{
		Hit(transform.position);
	}

	public void Hit(Vector3 hitPosition)
	{
		if (!IsHittable) {
			return;
		}
		if (hitSEName.Length > 0) {
			SoundManager.Instance.PlaySE(hitSEName);
		}
		HitEffectManager.Instance.CreateEffect(hitEffectPrefab, hitPosition);
		// Bullets with an AnimationEventReceiver animate their hit. Others return or penetrate at
		// once.
		bool isAnimation = transform.FindComponent<AnimationEventReceiver>(aer =>
		{
			if (!isPenetrate) {
				Animator animator = GetComponent<Animator>();
				if (isCritical) {
					animator.SetTrigger("HitCritical");
					GameManager.Instance.CameraAnimator.SetTrigger("Critical");
				} else {
					if (isThrowedBullet) {
						animator.SetInteger("Random", UnityEngine.Random.Range(0, 4));
					}
					animator.SetTrigger("Hit");
				}
				GetComponent<Collider2D>().enabled = false;
			} else {
				PenetrateHit();
			}
		});
		if (!isAnimation) {
			if (isPenetrate) {
				PenetrateHit();
			} else {
				OnReturn();
			}
		}
		isHaveHit = true;
	}

	private void PenetrateHit()
	{
		isHittable = false;
		// Only the first hit in a step freezes time; later hits in that step just record the step.
		if (frameCount != frameCounter) {
			TimeGroup[] groups;
			// Cutter bullets freeze only the enemy groups. Other penetrating bullets also freeze
			// the player position and shake the camera on their first hit.
			if (timeGroup == TimeGroup.CutterBullet) {
				groups = new [] {
					TimeGroup.Enemy,
					TimeGroup.EnemyPosition
				};
			} else {
				if (!isHaveHit) {
					GameManager.Instance.CameraAnimator.SetTrigger("Critical");
				}
				groups = new [] {
					TimeGroup.PlayerPosition,
					TimeGroup.Enemy,
					TimeGroup.EnemyPosition
				};
			}
			TimeManager.Instance.ChangeTimeScale(0.0f, groups);
			// Waits hitInterval real seconds (0.1 by default), then restores the same groups and
			// allows hits again.
			this.CallWaitForRealTimeSeconds(hitInterval, () =>
			{
				TimeManager.Instance.ChangeTimeScale(1.0f, groups);
				isHittable = true;
			});
		}
		frameCount = frameCounter;
	}

	public virtual void OnReturn()
	{
		transform.FindComponent<AnimationEventReceiver>(aer =>
		{
			if (!isPenetrate) {
				GetComponent<Collider2D>().enabled = true;
			}
		});
		// The callback is replaced after firing, so a second OnReturn does not repeat it.
		returnCallbackAction();
		returnCallbackAction = ActionExtensions.EmptyAction;
	}

	public virtual bool CheckTarget(EnemyParent enemy)
	{
		return true;
	}
}
