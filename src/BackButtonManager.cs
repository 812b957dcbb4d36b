/*
 * Handles the back key as a stack. Dialogs push handlers with SetAction, and each Escape press
 * runs and removes only the newest one. When the stack is empty, the single generic handler runs
 * instead. ClearActions empties the stack without running anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バックキーの処理。ダイアログが積んだ処理を上から実行し、無ければ既定の処理を実行する。
/// </summary>
public class BackButtonManager : SingletonMonoBehaviour<BackButtonManager>
{
	Action genericAction;
	readonly List<Action> actionList = new List<Action>();

	public void SetGenericAction(Action action)
	{
		genericAction = action;
	}

	public void SetAction(Action action)
	{
		actionList.Add(action);
	}

	/// <summary>
	/// 一番上の処理を取り出して実行する。
	/// </summary>
	public void PopAction()
	{
		if (actionList.Count == 0)
		{
			return;
		}
		// The handler is removed before it runs, so if it pushes or pops again, it sees a stack
		// that no longer contains itself.
		var action = actionList[actionList.Count - 1];
		DestroyOneAction();
		action();
	}

	/// <summary>
	/// 一番上の処理を実行せずに捨てる。
	/// </summary>
	public void DestroyOneAction()
	{
		if (actionList.Count > 0)
		{
			actionList.RemoveAt(actionList.Count - 1);
		}
	}

	public void ClearActions()
	{
		actionList.Clear();
	}

	void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}
		if (actionList.Count > 0)
		{
			PopAction();
		}
		else if (genericAction != null)
		{
			genericAction();
		}
	}
}
