/*
 * Boss variant whose death removes it through StageManager. It wires its animation events to begin
 * the companion pickup, end it and destroy the object, and make the player glad.
 */
using UnityEngine;

public class EnemyCompanion : Boss
{
	protected override void Dead()
	{
		if (IsDead) {
			return;
		}
		base.Dead();
		StageManager.Instance.DestroyCompanion(this);
		AnimationEventReceiver animationEventReceiver = GetComponent<AnimationEventReceiver>();
		animationEventReceiver.onEvent1.AddListener(() =>
		{
			StageManager.Instance.BeginGetCompanion(this);
		});
		animationEventReceiver.onEvent2.AddListener(() =>
		{
			StageManager.Instance.EndGetCompanion();
			Destroy(gameObject);
		});
		animationEventReceiver.onEvent3.AddListener(() =>
		{
			Player.Instance.AnimationGlad();
		});
	}
}
