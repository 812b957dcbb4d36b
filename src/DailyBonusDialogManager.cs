/*
 * Shows the daily bonus dialog as an additively loaded scene. ShowDialog stores a receive flag and
 * a callback. Awake fills the current level's nodes on both layouts and marks the days already
 * received. OnClose then either plays the receive animation on today's node or just pops the back
 * action. OnClosed runs the callback only after a receive, then unloads the dialog scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Wraps one layout's node array so Unity can serialize an array of these per layout, which a plain
/// jagged array would not allow.
/// </summary>
[Serializable]
public class DailyBonusNodeList {
    [SerializeField]
    DailyBonusNode[] nodeList;
    public DailyBonusNode[] NodeList { 
        get { return nodeList; }
    }
}

public class DailyBonusDialogManager : DialogManagerParent {
    private static readonly string ReceiveTag = "Receive";
    private static readonly string CallbackTag = "Callback";
    /// <summary>
    /// Ids of the localized UI words: the level format takes the level number, and the other is the
    /// label used when not receiving.
    /// </summary>
    private static readonly int LevelTextFormatId = 6001;
    private static readonly int ReceivedTextStringId = 6002;
    
    [SerializeField]
    DailyBonusNodeList[] nodeListArray;
    [SerializeField]
    Text[] levelTextArray;
    [SerializeField]
    Text[] buttonTextArray;

    bool isReceive;

    void Awake() {
        

        var gameData = GameDataManager.GameData;
        // Rewards come in levels of 14 days: a count of 20 gives level 2 covering ids 15 to 28.
        // The count wraps over the sheet as the payout does, so with 28 rows a count of 28 is level 1 again.
        var dailyBonusSheet = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<DailyBonusData>(Const.DailyBonusDataSheet);
        var level = ((gameData.dailyBonusCount % dailyBonusSheet.Count) / 14) + 1;
        var firstId = ((level - 1) * 14) + 1;
        var lastId = level * 14;

        var dailyBonusDataList = dailyBonusSheet.FindAll(data => {
            return (data.id >= firstId && data.id <= lastId);
        });

        var bonusDataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<BonusData>(Const.BonusDataSheet);

        // Nodes before this index show as received. For example, a count of 20 over 14 rows gives
        // index 6, so days 1 to 6 are marked. Each node list needs at least as many nodes as the
        // level has rows.
        var receivedNodeIndex = (gameData.dailyBonusCount % dailyBonusDataList.Count);
        for (var i = 0; i < dailyBonusDataList.Count; ++i) {
            var bonusData = bonusDataList.Find(data => data.id == dailyBonusDataList[i].bonusDataId);
            for (var j = 0; j < 2; ++j) {
                nodeListArray[j].NodeList[i].Initialize(bonusData, i + 1, (i < receivedNodeIndex));
            }
        }

        var levelText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(LevelTextFormatId), level);
        foreach(var text in levelTextArray) {
            text.text = levelText;
        }
        
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    private void Start() {
        // When no reward is being received, the button label becomes word 6002 instead.
        if(!LocalCacheManager.Load<bool>(ReceiveTag)) {
            var closeText = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(ReceivedTextStringId);
            foreach(var text in buttonTextArray) {
                text.text = closeText;
            }
        }
    }

    /// <summary>
    /// Receiving sets isClosing and plays Receive on today's node. The back action is popped later
    /// in OnEndReceive. The index uses % 14, which matches Awake's index when the level has 14
    /// rows.
    /// </summary>
    public void OnClose() {
        var gameData = GameDataManager.GameData;
        if(LocalCacheManager.Load<bool>(ReceiveTag)) {
            isReceive = true;
            isClosing = true;
            var receivedNodeIndex = (gameData.dailyBonusCount % 14);
            for (var i = 0; i < 2; ++i) {
                nodeListArray[i].NodeList[receivedNodeIndex].Receive();
            }
		} else {
			SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
		}
    }

    public void OnEndReceive() {
        if (!isReceive) return;
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }


    /// <summary>
    /// The callback runs once and is then removed, and only after a receive. The dialog is hidden
    /// and the scene unloaded one frame later in every case.
    /// </summary>
    public void OnClosed() {
        this.CallWaitForOneFrame(() => {
            if(isReceive) 
			{
                if(LocalCacheManager.Exists(CallbackTag)) {
                    LocalCacheManager.Load<Action>(CallbackTag)();
                    LocalCacheManager.Remove(CallbackTag);
                }
            }
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("DailyBonusDialog");
        });
    }

    public static void ShowDialog(bool receive, Action callback) {
        DialogManager.ShowDialog(() => {
            LocalCacheManager.Save(ReceiveTag, receive);
            LocalCacheManager.Save(CallbackTag, callback);
            SceneManager.LoadSceneAsync("DailyBonusDialog", LoadSceneMode.Additive);
        }, DialogCategory.DailyBonus);
    }
    
    /// <summary>
    /// Each node refreshes its UI after the base class has handled the new orientation.
    /// </summary>
    public override void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation) {
        base.OnChangeDeviceOrientation(deviceOrientation);
        foreach(var node in nodeListArray) {
            foreach(var n in node.NodeList) {
                n.UpdateUI();
            }
        }
    }
}
