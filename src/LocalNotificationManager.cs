/*
 * Logs a daily-bonus reminder scheduled for the next local midnight whenever the app pauses while
 * enabled and allowed by the saved setting, and logs a cancellation on resume.
 */
using System;
using UnityEngine;

/// <summary>
/// ローカル通知。有効なら、アプリが裏に回ったときに次のデイリーボーナスの時刻 (翌日0時) に通知を予約し、
/// 戻ったら取り消す。設定 (Const.LocalNotificationTag) で切られていれば予約しない。
/// 端末の通知の仕組みはないので、予約と取り消しはログに出す。
/// </summary>
public class LocalNotificationManager : SingletonMonoBehaviour<LocalNotificationManager>
{
	private static readonly string DailyBonusMessage = "デイリーボーナスを受け取れます";

	private bool isEnabled;
	/// <summary>
	/// Set only when a schedule is logged, so resuming without one logs nothing.
	/// </summary>
	private bool isScheduled;

	private void Awake()
	{
		if (CheckInstance())
		{
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// 2回目以降の起動時に通知を有効にする
	/// </summary>
	public void Enable()
	{
		isEnabled = true;
	}

	/// <summary>
	/// 初回 (チュートリアル後) に, 設定が許せば通知を登録して有効にする
	/// </summary>
	public void RegisterNotification()
	{
		// With no saved setting, the reminder is treated as allowed.
		if (!DataManager.LoadOrDefault(Const.LocalNotificationTag, true))
		{
			return;
		}
		Debug.Log("LocalNotification: registered");
		Enable();
	}

	private void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			if (isScheduled)
			{
				isScheduled = false;
				Debug.Log("LocalNotification: cancelled");
			}
			return;
		}

		// The setting is re-read on every pause, so turning it off later stops new schedules.
		if (!isEnabled || !DataManager.LoadOrDefault(Const.LocalNotificationTag, true))
		{
			return;
		}
		isScheduled = true;
		Debug.Log(string.Format("LocalNotification: \"{0}\" at {1}", DailyBonusMessage, DateTime.Now.Date.AddDays(1)));
	}
}
