/*
 * Builds the mission list dialog, which holds two copies of every row, one in each content
 * container. CreateScroll clears both containers and fills them from the saved mission counts and
 * the spreadsheet data. When fewer than the maximum missions exist, it also adds a pair of waiting
 * rows with a countdown. Tapping a finished row reports it and animates both copies away, and the
 * first copy destroyed may add a waiting pair. Opening the dialog, the end of the countdown and a
 * resume from pause all rebuild the list through CreateScroll.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class MissionDialogManager : DialogManagerParent
{
    [SerializeField]
    private MissionNode missionNodePrefab;
    [SerializeField]
    private RectTransform waitingNodePrefab;
    [SerializeField]
    private RectTransform[] contentArray;

    /// <summary>
    /// Timer labels of the current waiting row pair, one per container; each countdown tick writes
    /// to both.
    /// </summary>
    private Text[] remainingTimerTextArray = new Text[2];
    private Coroutine timerCoroutine;
    private bool isPause;

    private void Awake()
    {
        CreateScroll();

        // Hide becomes the back-button action; OnClose pops it again.
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    private void CreateScroll()
    {
        var gameData = GameDataManager.GameData;
        var missionDataArray = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<MissionData>(Const.MissionDataSheet);
        // 作り直す前に前の残り時間のタイマーを止める (作り直した後に待ち枠が無いこともある)
        this.SafeStopCoroutine(timerCoroutine);
        for (int i = 0; i < 2; i++)
        {
            var content = contentArray[i];
            // DestroyImmediate detaches the child at once, so childCount falls on each pass;
            // Destroy would defer the removal to the end of the frame, and this loop would never
            // end.
            while (content.childCount > 0)
            {
                DestroyImmediate(content.GetChild(0).gameObject);
            }
        }

        var bonusDataArray = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<BonusData>(Const.BonusDataSheet);
        foreach (var kvp in gameData.missionDictionary)
        {
            if (kvp.Key < 0)
            {
                continue;
            }
            var data = missionDataArray.Find(d => d.id == kvp.Key);
            // The mission's bonus is found through its bonusDataId, and the dictionary value is
            // the progress count passed to the row.
            InstantiateNode(data, kvp.Value, bonusDataArray.Find(d => d.id == data.bonusDataId));
        }

        if (gameData.MissionCount < Const.MaxMissionCount)
        {
            // A free slot gets a waiting pair without the Show animation, since it is part of the
            // initial build.
            InstantiateWaitingNode(false);
        }
    }

    private void InstantiateNode(MissionData data, int count, BonusData bonusData)
    {
        // Both copies share nodeArray and isFirst through the closures below, so a tap on either
        // copy completes both.
        MissionNode[] nodeArray = new MissionNode[2];
        var isFirst = true;
        for (int i = 0; i < 2; i++)
        {
            nodeArray[i] = Instantiate(missionNodePrefab, contentArray[i]);

            nodeArray[i].Initialize(data, count, bonusData, () =>
            {
                SingletonMonoBehaviour<MissionManager>.Instance.MissionCompleted(data.id);

                // This is read after MissionCompleted. A count now one below the maximum, such as
                // 2 with a maximum of 3, means the list had no waiting row and needs one; a lower
                // count means a waiting row already exists.
                var isAddWaiting = GameDataManager.GameData.MissionCount == Const.MaxMissionCount - 1;
                foreach (var node in nodeArray)
                {
                    // Complete stores this callback to run from the node's OnDestroy; isFirst lets
                    // only the first of the two destroyed copies add the waiting pair.
                    node.Complete(() =>
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            if (isAddWaiting)
                            {
                                InstantiateWaitingNode(true);
                            }
                        }
                    });
                }
            });
        }
    }

    private void InstantiateWaitingNode(bool isNewAdd)
    {
        for (int i = 0; i < 2; i++)
        {
            var instance = Instantiate(waitingNodePrefab, contentArray[i]);
            // Only rows added after a completion play Show, and only the copy that is active in
            // the hierarchy triggers it.
            if (isNewAdd && instance.gameObject.activeInHierarchy)
            {
                instance.GetComponent<Animator>().SetTrigger("Show");
            }
            instance.FindChildComponent<Text>(t => remainingTimerTextArray[i] = t);
        }

        var gameData = GameDataManager.GameData;
        this.SafeStopCoroutine(timerCoroutine);
        // Seconds until nextMissionAddTime, which is stored as a DateTime binary, plus one so the
        // rebuild at the end falls after that time; 60.2 s left gives a 61.2 s countdown.
        var diff = (float)(DateTime.FromBinary(gameData.nextMissionAddTime) - DateTime.UtcNow).TotalSeconds + 1f;
        timerCoroutine = this.CallLerp(diff, t =>
        {
            // t runs from 0 to 1 over diff, so (1 - t) * diff counts down: with diff 61.2 and t
            // 0.5 the labels show 30.6 seconds.
            var remainingTimeStr = SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizedTimerString((1f - t) * diff);
            foreach (var text in remainingTimerTextArray)
            {
                text.text = remainingTimeStr;
            }
        }, () =>
        {
            // When the countdown ends, the list is rebuilt from the saved missions.
            CreateScroll();
        });
    }

    public void OnClose()
    {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    protected override void Hide()
    {
        base.Hide();
        SingletonMonoBehaviour<GameManager>.Instance.ResetMissionNotification();
    }

    public void OnClosed()
    {
        this.CallWaitForOneFrame(() =>
        {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("MissionDialog");
        });
    }

    public static void ShowDialog()
    {
        DialogManager.ShowDialog(() =>
        {
            SceneManager.LoadSceneAsync("MissionDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            isPause = true;
        }
        else
        {
            // A resume rebuilds only after a recorded pause. The rebuild runs one frame later and
            // recomputes the countdown from DateTime.UtcNow, since real time passed while paused.
            if (isPause)
            {
                isPause = false;
                this.CallWaitForOneFrame(() =>
                {
                    CreateScroll();
                });
            }
        }
    }
}
