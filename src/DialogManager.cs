/*
 * Shows one dialog at a time. ShowDialog runs the action at once when nothing is showing;
 * otherwise it queues the action, ordered by DialogCategory. HideDialog clears the flag and starts
 * the first queued dialog. Every shown dialog must call HideDialog when it closes, or the queue
 * never advances.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ダイアログを一度に一つずつ表示する。表示中に頼まれたものは閉じるまで待たせる。
/// </summary>
public static class DialogManager
{
	static bool isShowing;
	static readonly List<KeyValuePair<DialogCategory, Action>> waitingList = new List<KeyValuePair<DialogCategory, Action>>();

	public static void ShowDialog(Action action, DialogCategory category)
	{
		if (isShowing)
		{
			// 同じ種類の中では頼まれた順
			var index = waitingList.FindIndex(pair => pair.Key > category);
			// Inserting before the first entry with a greater category keeps the queue sorted with
			// lower categories first. For example, [A:1, B:2] plus C:1 gives [A:1, C:1, B:2].
			waitingList.Insert(index < 0 ? waitingList.Count : index, new KeyValuePair<DialogCategory, Action>(category, action));
			return;
		}
		isShowing = true;
		action();
	}

	public static void HideDialog()
	{
		isShowing = false;
		if (waitingList.Count == 0)
		{
			return;
		}
		var next = waitingList[0];
		waitingList.RemoveAt(0);
		// isShowing is already false here, so ShowDialog runs the next action immediately.
		ShowDialog(next.Value, next.Key);
	}

	/// <summary>
	/// シーンを読み直す前に、表示中と待ちのダイアログとその戻る処理を忘れる。
	/// </summary>
	public static void ResetAll()
	{
		isShowing = false;
		waitingList.Clear();
		// Assumes the BackButtonManager singleton exists.
		SingletonMonoBehaviour<BackButtonManager>.Instance.ClearActions();
	}
}
