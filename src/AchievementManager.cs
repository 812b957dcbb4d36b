/*
 * Checks the achievement sheet for unclaimed achievements that have reached their targets, and
 * pays each one's bonus only once. CheckAchievement and CheckHasCompleted read the sheet through
 * the spreadsheet manager cached in Awake. Both treat an id found in the saved
 * receivedAchievementIdList as already claimed. ReceiveBonus adds to that list, so a claimed id is
 * skipped on later calls.
 */
using System;
using UnityEngine;

public class AchievementManager : SingletonMonoBehaviour<AchievementManager> {

    private SpreadsheetDataManager spreadsheetDataManager;

    /// <summary>
    /// When CheckInstance returns true the method stops before caching the spreadsheet manager,
    /// which every other method here reads.
    /// </summary>
    private void Awake() {
        if (CheckInstance()) {
            return;
        }

        spreadsheetDataManager = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance;
    }


    /// <summary>
    /// Only rows of the given category are tested. The first unclaimed row whose target is at or
    /// below value raises one notification and ends the scan, so several completions in one call
    /// still notify once.
    /// </summary>
    public void CheckAchievement(StatisticsCategory category, InfiniteFloat value) {
        var gameData = GameDataManager.GameData;

        var achievementDataList = spreadsheetDataManager.GetBaseDataList<AchievementData>(Const.AchievementDataSheet);
        foreach (AchievementData data in achievementDataList) {
            if (data.category != (int)category) {
                continue;
            }

            bool isNotReceived = true;
            foreach (int receivedAchievementId in gameData.receivedAchievementIdList) {
                if (receivedAchievementId == data.id) {
                    isNotReceived = false;
                    break;
                }
            }

            if (isNotReceived && data.Norma <= value) {
                SingletonMonoBehaviour<GameManager>.Instance.SetAchievementNotification();
                break;
            }
        }
    }

    public void ReceiveBonus(int id) {
        var gameData = GameDataManager.GameData;

        bool isReceivedData = gameData.receivedAchievementIdList.Exists(receivedId => receivedId == id);
        if (isReceivedData) {
            return;
        }

        // ボーナスを渡す
        var achievementData = spreadsheetDataManager.GetBaseDataList<AchievementData>(Const.AchievementDataSheet).Find(data => data.id == id);
        var bonusData = spreadsheetDataManager.GetBaseDataList<BonusData>(Const.BonusDataSheet).Find(data => data.id == achievementData.bonusDataId);
        SingletonMonoBehaviour<BonusPresentManager>.Instance.BonusPresent(bonusData);

        // Recording the id after the bonus is handed out is what lets the early return above skip
        // a repeat claim.
        gameData.receivedAchievementIdList.Add(achievementData.id);
    }

    public bool CheckHasCompleted() {
        var gameData = GameDataManager.GameData;

        // 未受け取りのデータを抽出
        var achievementDataList = spreadsheetDataManager.GetBaseDataList<AchievementData>(Const.AchievementDataSheet).FindAll(data => {
            return !gameData.receivedAchievementIdList.Exists(id => id == data.id);
        });

        var statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
        return achievementDataList.Exists(data => {
            // Play-time rows are measured live as seconds since the stored start time, not taken
            // from the statistics manager; e.g. a start 90 s ago meets a target of 60.
            if (data.Category == StatisticsCategory.TotalPlayTime) {
                return data.Norma <= (float)(DateTime.UtcNow - DateTime.FromBinary(gameData.beginPlayTime)).TotalSeconds;
            } else {
                return data.Norma <= statisticsManager.GetStatistics(data.category);
            }
        });
    }
}
