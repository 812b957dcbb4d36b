/*
 * Launches a bullet with an offset, velocity and lifetime timer run in its time group. The timer
 * calls OnReturn, which stops that same timer before the base return logic.
 */
using UnityEngine;

public class Bullet : BulletParent
{
	private TimeManagedCoroutine coroutine;

	public void Initialize(InfiniteFloat power, BulletInitializeInfo bulletInitializeInfo, bool isCritical = false)
	{
		this.power = power;
		this.isCritical = isCritical;
		transform.position += bulletInitializeInfo.InstantiatePivot;
		GetComponent<Rigidbody2D>().velocity = bulletInitializeInfo.Velocity;
		coroutine = TimeManager.Instance.CreateWaitForSeconds(timeGroup, bulletInitializeInfo.LifeTime, OnReturn);
	}

	public override void OnReturn()
	{
		coroutine.StopCoroutine();
		base.OnReturn();
	}
}
