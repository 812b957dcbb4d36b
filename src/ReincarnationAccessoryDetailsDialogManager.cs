/*
 * Shows one reincarnation accessory at a given level and lets the player sell it. ShowDialog
 * caches the data and level in LocalCacheManager and loads the scene additively. Awake reads them
 * back, builds the status, level and price texts once, and writes them into the first two entries
 * of each UI array. A sell button disables every sell button, enables the icon animators and shows
 * the points returned by ReincarnationAccessoryManager.Sell.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ReincarnationAccessoryDetailsDialogManager : DialogManagerParent {
    private static readonly string ReincarnationAccessoryDataTag = "ReincarnationAccessoryData";
    private static readonly string LevelTag = "ReincarnationAccessoryLevel";
    private static readonly int LevelTextFormatId = 26001;
    private static readonly int StatusTextFormatId = 26002;
    private static readonly int MaxStatusTextFormatId = 26005;
    private static readonly int SellResultTextFormatId = 26003;
    private static readonly int GetReincarnationPointTextFormatId = 26004;

    [SerializeField]
    private Text[] nameTextArray;

    [SerializeField]
    private Text[] explanationTextArray;

    [SerializeField]
    private Text[] levelTextArray;

    [SerializeField]
    private Text[] statusTextArray;

    [SerializeField]
    private Image[] iconArray;

    [SerializeField]
    private Text[] sellCostTextArray;

    [SerializeField]
    private Text[] sellResultTextArray;

    [SerializeField]
    private Button[] sellButtonArray;

    [SerializeField]
    private Animator[] iconAnimatorArray;

    [SerializeField]
    private Text[] getReincarnationPointTextArray;

    private void Awake() {
        ReincarnationAccessoryData data = LocalCacheManager.Load<ReincarnationAccessoryData>(ReincarnationAccessoryDataTag);
        // The cached level drives the shown level text, the status values and the selling price.
        int level = LocalCacheManager.Load<int>(LevelTag);
        var iconSprite = data.LoadIcon();
        string status;
        // Below the level limit, or with no limit (-1), the text shows the current and next-level
        // values. At the limit, only the current value is shown.
        if(data.levelLimit < 0 || level < data.levelLimit) {
            status = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(StatusTextFormatId), data.powerUpCategory.ToStatusName(), GameLogic.ToStatusString(GameLogic.ReincarnationAccessory(data, level), data.powerUpCategory), data.powerUpCategory.ToStatusName(), GameLogic.ToStatusString(GameLogic.ReincarnationAccessory(data, level + 1), data.powerUpCategory));
        } else {
            status = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(MaxStatusTextFormatId), data.powerUpCategory.ToStatusName(), GameLogic.ToStatusString(GameLogic.ReincarnationAccessory(data, level), data.powerUpCategory));
        }

        // The selling price depends on the accessory id, its level-up rate, the current level and
        // how many reincarnation accessories are owned; the sell cost is then derived from that
        // price.
        InfiniteFloat sellingPrice = GameLogic.SellReincarnationAccessory(data.id, data.lvUpRate, level, GameDataManager.GameData.ReincarnationAccessoryCount);
        var resultText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(SellResultTextFormatId), SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(sellingPrice));
        var levelText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(LevelTextFormatId), level);
        var getReincarnationPointTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(GetReincarnationPointTextFormatId);

        // Each UI array needs at least two entries; both entries get identical texts, icon and
        // sell behavior.
        for (int i = 0; i < 2; i++) {
            nameTextArray[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(data.nameId);
            explanationTextArray[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(data.explanationId);
            levelTextArray[i].text = levelText;
            iconArray[i].sprite = iconSprite;
            statusTextArray[i].text = status;
            // The cost is recomputed from sellingPrice and wrapped in an InfiniteFloat only so it
            // can be localized for display.
            sellCostTextArray[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(InfiniteFloat.CreateInstance(GameLogic.SellReincarnationAccessoryCost(sellingPrice)));

            sellResultTextArray[i].text = resultText;
            // The sell button can be pressed only when the owned game money is at least the sell
            // cost; for example, a cost of 100 with 99 owned leaves it disabled.
            sellButtonArray[i].interactable = GameMoneyWalletManager.OwnGameMoney >= GameLogic.SellReincarnationAccessoryCost(sellingPrice);
            // The listener captures this dialog's data and the shared point format, and Awake adds
            // it once per button.
            sellButtonArray[i].onClick.AddListener(() => {
                if(isClosing) {
                    return;
                }
                // Every sell button is disabled before Sell runs, so neither layout's button can
                // start a second sale of the same accessory.
                foreach (var b in sellButtonArray) {
                    b.interactable = false;
                }
                foreach (var b in iconAnimatorArray) {
                    b.enabled = true;
                }
                // Sell returns the reincarnation points gained, which are localized and written
                // into every point text.
                var reincarnationPoint = SingletonMonoBehaviour<ReincarnationAccessoryManager>.Instance.Sell(data.id);
                foreach (var text in getReincarnationPointTextArray) {
                    text.text = string.Format(getReincarnationPointTextFormat, SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(reincarnationPoint));
                }
            });
        }

        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    public void OnClose() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed() {
        this.CallWaitForOneFrame(() => {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync(Const.ReincarnationAccessoryDetailsDialog);
        });
    }

    public static void ShowDialog(ReincarnationAccessoryData data, int level) {
        DialogManager.ShowDialog(() => {
            LocalCacheManager.Save(ReincarnationAccessoryDataTag, data);
            LocalCacheManager.Save(LevelTag, level);
            SceneManager.LoadSceneAsync(Const.ReincarnationAccessoryDetailsDialog, LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
