/*
 * Runs a roulette that offers a few unowned reincarnation accessories, and the player picks one
 * through ReincarnationAccessoryManager.Trade. Awake starts the roulette when the stored gacha
 * result list holds a negative id; otherwise it shows the stored results. The roulette writes new
 * results into GameData, cycles the slot icons for three seconds, then shows the results through
 * UpdateNode. Each slot's button trades for its accessory and pops the back-button action.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ReincarnationAccessoryTradeDialogManager : DialogManagerParent {
    private static readonly int ExplanationTextFormatId = 27001;

    [SerializeField]
    private Sprite clearDotSprite;

    [SerializeField]
    private ReincarnationAccessoryTradeNodeList[] nodeListArray;

    private string explanationTextFormat;

    private void Awake() {
        explanationTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(ExplanationTextFormatId);
        GameData gameData = GameDataManager.GameData;
        var reincarnationAccessoryLevelDictionary = gameData.reincarnationAccessoryLevelDictionary;
        List<ReincarnationAccessoryData> list = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<ReincarnationAccessoryData>(Const.ReincarnationAccessoryDataSheet);
        list = list.FindAll((data) => {
            return !reincarnationAccessoryLevelDictionary.ContainsKey(data.id);
        });
        if(gameData.reincarnationAccessoryGachaResultIdList.Exists(i => i < 0)) {
            Gacha();
        } else {
            UpdateNode();
        }

        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    private void Gacha() {
        GameData gameData = GameDataManager.GameData;
        var reincarnationAccessoryLevelDictionary = gameData.reincarnationAccessoryLevelDictionary;
        // Candidates are accessories not yet owned whose releaseCount is at most the number owned;
        // for example, with 4 owned, an accessory with releaseCount 5 is left out.
        var currentList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<ReincarnationAccessoryData>(Const.ReincarnationAccessoryDataSheet);
        currentList = currentList.FindAll((data) => {
            return !reincarnationAccessoryLevelDictionary.ContainsKey(data.id) && data.releaseCount <= reincarnationAccessoryLevelDictionary.Count;
        });
        // When the stored results fill the pool, all of them are excluded if at least twice the
        // pool size remains. Otherwise only enough of them are removed to leave exactly the pool
        // size.
        if(gameData.reincarnationAccessoryGachaResultIdList.Count >= Const.ReincarnationAccessoryGachaPoolCount) {
            if(currentList.Count >= Const.ReincarnationAccessoryGachaPoolCount * 2) {
                currentList = currentList.FindAll((data) => {
                    return !(gameData.reincarnationAccessoryGachaResultIdList.Exists((id) => {
                        return id == data.id;
                    }));
                });
            } else {
                // For example, with a pool of 3 and 5 candidates, removeCount is 2, so two stored
                // ids are drawn at random and removed. A draw of a negative id, or of one no
                // longer in the list, is retried.
                for(int i = 0, removeCount = currentList.Count - Const.ReincarnationAccessoryGachaPoolCount; i < removeCount; i++) {
                    bool isRemoved = false;
                    do {
                        int removeId = gameData.reincarnationAccessoryGachaResultIdList.RandomChoose();
                        if(removeId >= 0) {
                            isRemoved = currentList.Remove(currentList.Find(data => data.id == removeId));
                        }
                    } while(!isRemoved);
                }
            }
        }
        // At most the pool size is drawn, and fewer when candidates run short; clearing first
        // means the new draw replaces the stored results.
        int length = Mathf.Min(Const.ReincarnationAccessoryGachaPoolCount, currentList.Count);
        gameData.reincarnationAccessoryGachaResultIdList.Clear();

        // Sprites are taken before the draw removes candidates, so the roulette cycles through
        // every candidate and not just the leftovers.
        List<Sprite> spriteList = currentList.Select(data => data.LoadIcon()).ToList();
        // Each pick is removed from the list, so one roll never offers the same accessory twice.
        for(int i = 0; i < length; i++) {
            var d = currentList.RandomChooseRatio();
            currentList.Remove(d);
            gameData.reincarnationAccessoryGachaResultIdList.Add(d.id);
        }

        foreach(var nodeList in nodeListArray) {
            foreach(var node in nodeList.NodeList) {
                node.ExplanationText.text = string.Empty;
            }
        }

        int counter = 0;
        int size = spriteList.Count;
        // Slot offsets are spaced by size / length so the slots show different icons. For example,
        // 6 sprites and 3 slots give diff 2, so the slots start at 0, 2 and 4 and each moves on by
        // one per update.
        int diff = size / length;

        SingletonMonoBehaviour<SoundManager>.Instance.PlaySELoop("Sounds/SE/se_44_roulette_loop", 1.0f);
        // Each lerp update advances counter by one; the finishing callback stops the loop sound,
        // plays the flash sound and shows the drawn results.
        this.CallLerp(3.0f, (t) => {
            for(int i = 0; i < Const.ReincarnationAccessoryGachaPoolCount; i++) {
                int index = (counter + (i * diff)) % size;
                foreach(var node in nodeListArray[i].NodeList) {
                    node.IconImage.sprite = spriteList[index];
                }
            }
            counter++;
        }, () => {
            SingletonMonoBehaviour<SoundManager>.Instance.StopSELoop("Sounds/SE/se_44_roulette_loop");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_44_roulette_flash", 0, 1.0f, 1.0f);
            UpdateNode();
        });
    }

    private void UpdateNode() {
        GameData gameData = GameDataManager.GameData;
        var reincarnationAccessoryDataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<ReincarnationAccessoryData>(Const.ReincarnationAccessoryDataSheet);
        // Stored ids are mapped back to their spreadsheet data in order, so slot i shows the i-th
        // result.
        var gachaResultList = gameData.reincarnationAccessoryGachaResultIdList.Select(id => 
            reincarnationAccessoryDataList.Find(data => data.id == id)).ToList();

        for(int i = 0; i < Const.ReincarnationAccessoryGachaPoolCount; i++) {
            if(i < gachaResultList.Count) {
                // data is declared inside the loop, so each button's listener captures its own
                // slot's accessory.
                var data = gachaResultList[i];
                InfiniteFloat ownPower = GameLogic.ReincarnationAccessory(data, 1);
                string text = string.Format(explanationTextFormat, SingletonMonoBehaviour<LanguageManager>.Instance.getWord(data.nameId), data.powerUpCategory.ToStatusName(), GameLogic.ToStatusString(ownPower, data.powerUpCategory));
                Sprite sprite = data.LoadIcon();
                // Each slot has two nodes, and both receive the same icon, text and trade
                // listener.
                for(int j = 0; j < 2; j++) {
                    nodeListArray[i].NodeList[j].IconImage.sprite = sprite;
                    nodeListArray[i].NodeList[j].ExplanationText.text = text;
                    nodeListArray[i].NodeList[j].Button.onClick.AddListener(() => {
                        if(isClosing) {
                            return;
                        }
                        SingletonMonoBehaviour<ReincarnationAccessoryManager>.Instance.Trade(data);
                        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
                    });
                    // The Decided trigger is set only on nodes that are active in the hierarchy.
                    if (nodeListArray[i].NodeList[j].gameObject.activeInHierarchy) {
                        nodeListArray[i].NodeList[j].Animator.SetTrigger("Decided");
                    }
                }
            } else {
                // Slots beyond the drawn results show clearDotSprite and empty text.
                for(int j = 0; j < 2; j++) {
                    nodeListArray[i].NodeList[j].IconImage.sprite = clearDotSprite;
                    nodeListArray[i].NodeList[j].ExplanationText.text = string.Empty;
                }
            }
        }
    }

    public void OnClose() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed() {
        this.CallWaitForOneFrame(() => {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync(Const.ReincarnationAccessoryTradeDialog);
        });
    }

    public static void ShowDialog() {
        DialogManager.ShowDialog(() => {
            SceneManager.LoadSceneAsync(Const.ReincarnationAccessoryTradeDialog, LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
