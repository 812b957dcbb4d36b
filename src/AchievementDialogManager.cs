/*
 * Builds the achievement list with one row per achievement category. Each row shows the first
 * unreceived achievement in that category, or the last one if all have been received, and every
 * row is mirrored into two content containers. Progress comes from StatisticsManager, except total
 * play time, which is the time elapsed since the stored start of play. Claiming a bonus rebuilds
 * the whole list and marks the claimed row as completed. ShowDialog loads the dialog scene
 * additively and OnClosed unloads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AchievementDialogManager : DialogManagerParent {
    [SerializeField]
    private AchievementNode achievementNodePrefab;

    [SerializeField]
    private RectTransform[] contentArray;

    /// <summary>
    /// Position in the display order of the row whose bonus was last claimed. The value -1 means
    /// none, so no row starts with its completed mark. It outlives each rebuild so the new row at
    /// that position can show the mark.
    /// </summary>
    private int completedIndex = -1;

    private void Awake()
    {
        CreateScroll();
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    private void CreateScroll()
    {
        // 初期化
        for(int i = 0; i < 2; ++i){
            var content = contentArray[i];
            while(content.childCount > 0){
                DestroyImmediate(content.GetChild(0).gameObject);
            }
        }

        var gameData = GameDataManager.GameData;
        var achievementDataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<AchievementData>(Const.AchievementDataSheet);
        var categoryGroup = achievementDataList.GroupBy((data) => data.category);
        // Each tuple holds the rank (index within its category), the achievement to show, and
        // whether it has already been received.
        var rankedAchievementList = new List<Tuple<int, AchievementData, bool>>();   
        foreach(var group in categoryGroup)
        {
            var list = group.ToList();
            // Finds the first achievement in sheet order whose id is not yet received. With three
            // achievements where only the first is received, the second is chosen with rank 1. If
            // all three are received, data is null and the last one is shown with rank 2, marked
            // received.
            var data = list.Find((d) => !gameData.receivedAchievementIdList.Exists((id) => id == d.id));
            // 全て受け取っている場合
            if(data == null)
            {
                data = group.Last();
                rankedAchievementList.Add(Tuple.Create(list.IndexOf(data), data, true));
            }else
            {
                rankedAchievementList.Add(Tuple.Create(list.IndexOf(data), data, false));
            }
        }
        var bonusDataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<BonusData>(Const.BonusDataSheet);
        int index = 0;
        var statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;

        foreach(var tuple in rankedAchievementList)
        {
            if(tuple.Item2.Category != StatisticsCategory.TotalPlayTime)
            {
                var count = statisticsManager.GetStatistics(tuple.Item2.category);
                InstantiateNode(index, tuple.Item1, tuple.Item2, bonusDataList.Find(data => data.id == tuple.Item2.bonusDataId), tuple.Item3, count);
            }else
            {
                // Play time is not read from statistics. It is the number of seconds between now
                // and the stored start time, decoded from its binary DateTime form.
                var count = InfiniteFloat.CreateInstance((float)(DateTime.UtcNow - DateTime.FromBinary(gameData.beginPlayTime)).TotalSeconds);
                InstantiateNode(index, tuple.Item1, tuple.Item2, bonusDataList.Find(data => data.id == tuple.Item2.bonusDataId), tuple.Item3, count);
            }

            // index counts rows in display order, which is what completedIndex is compared
            // against.
            ++index;
        }
    }

    private void InstantiateNode(int index, int rank, AchievementData data, BonusData bonusData, bool isReceived, InfiniteFloat count)
    {
        for(int i = 0; i < 2; ++i)
        {
            // The click callback claims the bonus, records this row's position and rebuilds the
            // list, so the pressed node is destroyed and replaced. The final argument lets only
            // the replacement at that position show its completed mark.
            Instantiate(achievementNodePrefab, contentArray[i]).Initialize(rank, data, bonusData, isReceived, count, () =>
            {
                SingletonMonoBehaviour<AchievementManager>.Instance.ReceiveBonus(data.id);
                completedIndex = index;
                CreateScroll();
            },  completedIndex == index);
        }
    }

    public void OnClose()
    {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    protected override void Hide()
    {
        base.Hide();
        // After hiding, the pending achievement notification is reset.
        SingletonMonoBehaviour<GameManager>.Instance.ResetAchievementNotification();
    }

    public void OnClosed()
    {
        // Hiding and unloading wait one frame. The scene name must match the one loaded in
        // ShowDialog.
        this.CallWaitForOneFrame(() =>
        {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("AchievementDialog");
        });
    }

    public static void ShowDialog()
    {
        DialogManager.ShowDialog(() =>
        {
            // トラブル回避のためロード時点で更新する。
            SingletonMonoBehaviour<StatisticsManager>.Instance.UpdateStatistics();
            // 連続しての表示はないだろうが有り得る。その場合、現状は多重ロードして片方dontDestroyとなる。
            SceneManager.LoadSceneAsync("AchievementDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
