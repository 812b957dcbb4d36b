/*
 * Keeps a capped pool of active missions in the saved game data, adds one new mission per
 * interval, tracks progress and pays rewards. Awake and each resume after a pause call Comeback,
 * which adds the missions the elapsed time should have produced, limited by the free slots, and
 * then starts BeginMissionTimer from the stored nextMissionAddTime. missionDictionary maps a
 * mission id to its progress count. AddMissionCount and AddPlayTime raise that count and raise a
 * notification once it reaches normaCount. MissionCompleted pays the reward, removes the entry and
 * restarts the timer when the count is again just below the cap.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class MissionManager : SingletonMonoBehaviour<MissionManager>
{
	private SpreadsheetDataManager spreadsheetDataManager;
	private Coroutine coroutine;
	private System.Random random;
	private bool isPause;

	private void Awake()
	{
		if (CheckInstance())
			return;

		spreadsheetDataManager = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance;
		random = new System.Random();

		Comeback();
	}

	/// <summary>
	/// isPause makes Comeback run only on a resume that follows a recorded pause.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			isPause = true;
		}
		else
		{
			if (isPause)
			{
				isPause = false;
				Comeback();
			}
		}
	}

	private void Comeback()
	{
		var gameData = GameDataManager.GameData;

		//ミッションが溢れているなら何もしない
		if (gameData.MissionCount >= Const.MaxMissionCount)
			return;

		//次回ミッション追加時刻を過ぎていたら
		var nextMissionAddTime = DateTime.FromBinary(gameData.nextMissionAddTime);
		if (DateTime.UtcNow >= nextMissionAddTime)
		{
			//最大値より少ない数のミッションが追加されるようにする
			//経過時間から追加されるべきだったミッション数(切り捨て)を算出し、アプリ復帰を考慮して1秒経ったとみなすため+1する
			var span = DateTime.UtcNow - nextMissionAddTime;
			// Example: with a 60 s interval, 150 s overdue, 3 missions and a cap of 5,
			// floor(150/60)+1 = 3, which is limited to the 2 free slots. The stored time then
			// moves ahead by whole intervals from the old schedule.
			var delta = Mathf.Min(Mathf.FloorToInt((float)span.TotalSeconds / Const.MissionIntervalTime) + 1, Const.MaxMissionCount - gameData.MissionCount);

			for (int i = 0; i < delta; i++)
			{
				AddMission();
			}

			//ミッションが溢れたなら、コルーチン停止
			if (gameData.MissionCount >= Const.MaxMissionCount)
			{
				// The pool is full, so no next time is written and the timer stays stopped until
				// MissionCompleted restarts it.
				this.SafeStopCoroutine(coroutine);
				return;
			}
			else
			{
				//次回ミッション追加予定日を更新
				gameData.nextMissionAddTime = nextMissionAddTime.AddSeconds(delta * Const.MissionIntervalTime).ToBinary();
			}
		}
		BeginMissionTimer();
	}

	private void BeginMissionTimer()
	{
		// Stopping the earlier coroutine first keeps a single pending timer.
		this.SafeStopCoroutine(coroutine);
		var gameData = GameDataManager.GameData;
		var span = DateTime.FromBinary(gameData.nextMissionAddTime) - DateTime.UtcNow;

		coroutine = this.CallWaitForSeconds((float)span.TotalSeconds, () =>
		{
			AddMission();
			// Once the pool is full the timer does not reschedule, which ends the chain.
			if (gameData.MissionCount >= Const.MaxMissionCount)
			{
				return;
			}
			//こうしないとクライアントによってドリフトする
			gameData.nextMissionAddTime = DateTime.UtcNow.AddSeconds(Const.MissionIntervalTime).ToBinary();
			BeginMissionTimer();
		});
	}

	/// <summary>
	/// 新たにミッションを追加する
	/// </summary>
	private void AddMission()
	{
		var gameData = GameDataManager.GameData;

		//新たに追加できるミッションのうち、振り分け率に応じたミッションを追加する
		var missionDataList = spreadsheetDataManager.GetBaseDataList<MissionData>(Const.MissionDataSheet).FindAll(data => !gameData.missionDictionary.ContainsKey(data.id)
																														&& data.clearStageMin <= gameData.clearedStageCount
																														&& (data.clearStageMax == 0 || data.clearStageMax > gameData.clearedStageCount));

		// 追加できるミッションが無ければ何もしない (次の時刻にまた試す)
		if (missionDataList.Count == 0)
			return;
		// Candidates leave out ids that are already active. They also need clearStageMin <=
		// clearedStageCount < clearStageMax, where a clearStageMax of 0 means no upper limit. For
		// example, min 3 and max 10 allow 3 to 9 cleared stages.
		var addMissionData = missionDataList.RandomChooseRatio(random);
		// Each new mission starts with a progress count of 0.
		gameData.missionDictionary.Add(addMissionData.id, 0);

	}

	public void MissionCompleted(int id)
	{
		var gameData = GameDataManager.GameData;

		// An id that is not active returns without paying anything.
		if (!gameData.missionDictionary.ContainsKey(id))
			return;

		var missionData = spreadsheetDataManager.GetBaseDataList<MissionData>(Const.MissionDataSheet).Find(data => data.id == id);

		//報酬を取ったのでミッション情報から削除する
		var bonusData = spreadsheetDataManager.GetBaseDataList<BonusData>(Const.BonusDataSheet).Find(data => data.id == missionData.bonusDataId);
		SingletonMonoBehaviour<BonusPresentManager>.Instance.BonusPresent(bonusData);

		gameData.missionDictionary.Remove(missionData.id);

		//新しくミッションが追加できるようになったらタイマー発行
		if (gameData.MissionCount >= Const.MaxMissionCount - 1)
		{
			gameData.nextMissionAddTime = DateTime.UtcNow.AddSeconds(Const.MissionIntervalTime).ToBinary();
			BeginMissionTimer();
		}
	}

	public void AddMissionCount(MissionCategory category)
	{
		var gameData = GameDataManager.GameData;

		//カテゴリのミッションが進行中なら進める(ミッションは同時に複数発生することがある)
		var missionDataList = spreadsheetDataManager.GetBaseDataList<MissionData>(Const.MissionDataSheet).FindAll(data => data.category == (int)category && gameData.missionDictionary.ContainsKey(data.id));
		// Several active missions can share a category, and each one is advanced.
		foreach (var missionData in missionDataList)
		{
			//上限より少ないなら
			if (gameData.missionDictionary[missionData.id] < missionData.normaCount)
				gameData.missionDictionary[missionData.id]++;

			//カウントが数値を超えてしまった場合
			if (gameData.missionDictionary[missionData.id] >= missionData.normaCount)
			{
				SingletonMonoBehaviour<GameManager>.Instance.SetMissionNotification();
			}
		}
	}

	public void AddPlayTime(float time)
	{
		var gameData = GameDataManager.GameData;
		var missionDataList = spreadsheetDataManager.GetBaseDataList<MissionData>(Const.MissionDataSheet).FindAll(data => data.category == (int)MissionCategory.ActivePlayTime && gameData.missionDictionary.ContainsKey(data.id));
		foreach (var missionData in missionDataList)
		{
			//上限より少ないなら
			if (gameData.missionDictionary[missionData.id] < missionData.normaCount)
				gameData.missionDictionary[missionData.id] += (int)time;

			//カウントが数値を超えてしまった場合
			if (gameData.missionDictionary[missionData.id] >= missionData.normaCount)
			{
				SingletonMonoBehaviour<GameManager>.Instance.SetMissionNotification();
			}
		}
	}

	/// <summary>
	/// ミッション情報の中に、完了したミッションがあるかをチェックする
	/// </summary>
	public bool CheckHasCompleted()
	{
		var gameData = GameDataManager.GameData;

		var missionDataList = spreadsheetDataManager.GetBaseDataList<MissionData>(Const.MissionDataSheet);
		foreach (var kvp in gameData.missionDictionary)
		{
			//負のIDは表示しない
			if (kvp.Key < 0)
				continue;

			if (kvp.Value >= missionDataList.Find(data => data.id == kvp.Key).normaCount)
			{
				// The method returns on the first entry that has reached its goal.
				return true;
			}
		}

		return false;
	}
}
