/*
 * Runs a given action once on the next Update and then destroys its own GameObject.
 */
using System;
using UnityEngine;

/// <summary>
/// 次のフレームにメインスレッドで一度だけ処理を実行し、自身のゲームオブジェクトを破棄する
/// </summary>
public class OneActionComponent : MonoBehaviour
{
	private Action action;

	public void SetAction(Action action)
	{
		this.action = action;
	}

	private void Update()
	{
		if (action == null)
		{
			return;
		}
		// The action is cleared before Destroy and the call, so it runs only once.
		var current = action;
		action = null;
		Destroy(gameObject);
		current();
	}
}
