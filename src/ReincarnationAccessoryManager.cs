/*
 * Manages accessories bought with reincarnation points. Start rebuilds one upgrade component for
 * each accessory whose saved level is above zero, Trade adds one after a gacha draw, and Sell
 * removes one for a refund. gachaCounter starts at the saved owned count and sets the gacha price;
 * Trade raises it and Sell lowers it. CheckGacha and each upgrade listen to
 * ReincarnationPointManager.OnUpdatePoint, so the gacha buttons and level-up buttons follow the
 * point total. The owned count drives an all-power bonus and the "owned / total" text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReincarnationAccessoryManager : SingletonMonoBehaviour<ReincarnationAccessoryManager>
{
    [SerializeField] Image[] tabArray;
    [SerializeField] Text[] gachaCostTextArray;
    [SerializeField] Button[] gachaButtonArray;
    [SerializeField] GameObject reincarnationAccessoryUpgradesObject;
    [SerializeField] UpgradeNodeCreator upgradeNodeCreator;
    [SerializeField] Text[] bonusTextArray;
    [SerializeField] Text[] ownCountTextArray;
    /// <summary>
    /// Drives GameLogic.ReincarnationAccessoryGachaCost. It rises by one per Trade and falls by one
    /// per Sell.
    /// </summary>
    int gachaCounter;
    string bonusTextFormat;
    string ownCountTextFormat;

    /// <summary>
    /// Holds one component per owned accessory. Sell finds an entry by ID, and ChangeUpgradeUpCount
    /// goes through all of them.
    /// </summary>
    List<UpgradeUsingReincarnationPoint> upgradeList = new List<UpgradeUsingReincarnationPoint>();

    static readonly int BonusTextFormatId = 13001;
    static readonly int OwnCountTextFormatId = 13002;

    /// <summary>
    /// 獲得輪廻アクセサリー
    /// </summary>
    public List<UpgradeUsingReincarnationPoint> UpgradeList
    {
        get
        {
            return upgradeList;
        }
    }

    void Awake()
    {
        if (CheckInstance())
        {
            return;
        }

        bonusTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(BonusTextFormatId);
        ownCountTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(OwnCountTextFormatId);

        // Seeding from the owned count keeps the gacha price in line with accessories already
        // held.
        gachaCounter = GameDataManager.GameData.ReincarnationAccessoryCount;
        SingletonMonoBehaviour<ReincarnationPointManager>.Instance.OnUpdatePoint.AddListener(CheckGacha);
        foreach (Button button in gachaButtonArray)
        {
            button.onClick.AddListener(Gacha);
        }
        foreach (Image tab in tabArray)
        {
            // Before the first reincarnation, each tab image is shown and the parent's Toggle and
            // Button are made non-interactable. After it, the image is hidden and they are
            // enabled.
            tab.gameObject.SetActive(GameDataManager.GameData.reincarnationCount <= 0);
            tab.transform.parent.FindComponent<Toggle>((Toggle toggle) => {
                toggle.interactable = GameDataManager.GameData.reincarnationCount > 0;
            });
            tab.transform.parent.FindComponent<Button>((Button button) => {
                button.interactable = GameDataManager.GameData.reincarnationCount > 0;
            });
        }
    }

    void Start()
    {
        GameData gameData = GameDataManager.GameData;
        Dictionary<int, int> reincarnationAccessoryLevelDictionary = gameData.reincarnationAccessoryLevelDictionary;
        List<ReincarnationAccessoryData> dataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<ReincarnationAccessoryData>(Const.ReincarnationAccessoryDataSheet);

        foreach (ReincarnationAccessoryData data in dataList)
        {
            // Accessories missing from the saved dictionary, or saved at level 0 or below, get no
            // upgrade.
            if (reincarnationAccessoryLevelDictionary.ContainsKey(data.id))
            {
                if (reincarnationAccessoryLevelDictionary[data.id] > 0)
                {
                    CreateUpgrade(data, reincarnationAccessoryLevelDictionary[data.id]);
                }
            }
        }

        int ownCount = gameData.ReincarnationAccessoryCount;
        UpdateBonus(ownCount);
        foreach (Text ownCountText in ownCountTextArray)
        {
            // The format receives the owned count and the total number of accessories on the
            // sheet.
            ownCountText.text = string.Format(ownCountTextFormat, ownCount, dataList.Count);
        }
        UpdateUI();
    }

    /// <summary>
    /// 輪廻アクセサリー所持ボーナスの表示更新
    /// </summary>
    void UpdateBonus(int ownCount)
    {
        // The bonus is a multiplier: 1.25 shows as 25. With no accessories the text is cleared and
        // the bonus is removed.
        float ownReincarnationAccessoryBonus = GameLogic.OwnReincarnationAccessoryBonus(ownCount);
        if (ownCount > 0)
        {
            // The bonus is registered under executor key 1 for the whole all-power category.
            GameLogic.PowerUp(PowerUpExecutor.ReincarnationAccessoryBonus, 1, PowerUpState.Overwrite, PowerUpCategory.AllPower, ownReincarnationAccessoryBonus);
            foreach (Text bonusText in bonusTextArray)
            {
                bonusText.text = string.Format(bonusTextFormat, SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(InfiniteFloat.CreateInstance((ownReincarnationAccessoryBonus - 1) * 100)));
            }
        }
        else
        {
            GameLogic.PowerDown(PowerUpExecutor.ReincarnationAccessoryBonus, 1, PowerUpCategory.AllPower);
            foreach (Text bonusText in bonusTextArray)
            {
                bonusText.text = string.Empty;
            }
        }
    }

    void UpdateUI()
    {
        // The price depends only on gachaCounter, so it changes only when Trade or Sell changes
        // the counter.
        InfiniteFloat gachaCost = GameLogic.ReincarnationAccessoryGachaCost(gachaCounter);
        string localizeGachaCost = SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(gachaCost);
        foreach (Text gachaCostText in gachaCostTextArray)
        {
            gachaCostText.text = localizeGachaCost;
        }
    }

    public void CheckGacha(InfiniteFloat ownPoint)
    {
        InfiniteFloat gachaCost = GameLogic.ReincarnationAccessoryGachaCost(gachaCounter);
        // The buttons are enabled only if the points cover the price and some accessory is still
        // unowned. With every sheet entry owned, they stay disabled whatever the points.
        bool isGachaEnabled = gachaCost <= ownPoint;
        if (isGachaEnabled)
        {
            List<ReincarnationAccessoryData> dataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<ReincarnationAccessoryData>(Const.ReincarnationAccessoryDataSheet);
            isGachaEnabled = GameDataManager.GameData.ReincarnationAccessoryCount < dataList.Count;
        }
        foreach (Button gachaButton in gachaButtonArray)
        {
            gachaButton.interactable = isGachaEnabled;
        }
    }

    void Gacha()
    {
        // During the gacha-button tutorial step, pressing the button moves the tutorial to its end
        // step.
        if (SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.ReincarnationAccessoryGachaGachaButton)
        {
            SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.EndReincarnationAccessoryGacha, false);
        }
        ReincarnationAccessoryTradeDialogManager.ShowDialog();
    }

    /// <summary>
    /// 輪廻アクセサリー抽選ダイアログで抽選した後の処理
    /// </summary>
    public void Trade(ReincarnationAccessoryData data)
    {
        GameData gameData = GameDataManager.GameData;
        // Dictionary.Add throws if the ID is already a key, so Trade must only receive an
        // accessory that is not owned. Sell removes the key, which lets it be drawn again.
        gameData.reincarnationAccessoryLevelDictionary.Add(data.id, 1);
        gameData.ResetReincarnationAccessoryGachaResultIdList();
        CreateUpgrade(data, 1, true);
        // The price is read before the increment, so the player pays the price that was shown.
        // With the counter at 3, the player pays cost(3) and the display then shows cost(4).
        InfiniteFloat gachaCost = GameLogic.ReincarnationAccessoryGachaCost(gachaCounter);
        gachaCounter++;
        SingletonMonoBehaviour<ReincarnationPointManager>.Instance.SubPoint(gachaCost);
        int currentCount = gameData.ReincarnationAccessoryCount;
        // Records the new owned count as a maximum statistic.
        SingletonMonoBehaviour<StatisticsManager>.Instance.ReplaceMaxStatistics(StatisticsCategory.ReincarnationAccessory, currentCount);
        UpdateBonus(currentCount);

        AnalyticsManager.ReincarnationGacha(GameDataManager.GameData, GameMoneyWalletManager.OwnGameMoney, gameData.ReincarnationAccessoryTotalGachaCount);

        List<ReincarnationAccessoryData> dataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<ReincarnationAccessoryData>(Const.ReincarnationAccessoryDataSheet);
        foreach (Text ownCountText in ownCountTextArray)
        {
            ownCountText.text = string.Format(ownCountTextFormat, currentCount, dataList.Count);
        }
        UpdateUI();
    }

    /// <summary>
    /// Each accessory adds another UpgradeUsingReincarnationPoint component to the same shared
    /// object and gets its own nodes from upgradeNodeCreator.
    /// </summary>
    void CreateUpgrade(ReincarnationAccessoryData data, int accessoryLevel, bool isNew = false)
    {
        UpgradeUsingReincarnationPoint upgrade = reincarnationAccessoryUpgradesObject.AddComponent<UpgradeUsingReincarnationPoint>();
        upgrade.SetIcon(data.LoadIcon());
        upgrade.StatusType = GameLogic.ToStatusType(data.powerUpCategory);
        // The status name is baked into the second template, and a literal "{0}" placeholder is
        // left for the upgrade to fill.
        upgrade.InitializeText(SingletonMonoBehaviour<LanguageManager>.Instance.getWord(data.nameId), string.Format("{0}\n{1}", PowerUpCategoryExtension.ToStatusName(data.powerUpCategory), "{0}"), "{0}\n{1}");
        UpgradeNode[] upgradeNodeArray = upgradeNodeCreator.InstantiateNode(UpgradeCategory.ReincarnationAccessory);
        foreach (UpgradeNode upgradeNode in upgradeNodeArray)
        {
            upgradeNode.InfoIconImage.gameObject.SetActive(true);
        }
        upgrade.SetUpgradeNode(upgradeNodeArray);
        upgrade.SetLevelLimit(data.levelLimit);
        upgradeList.Add(upgrade);
        // This subscription is removed in Sell before the component is destroyed.
        SingletonMonoBehaviour<ReincarnationPointManager>.Instance.OnUpdatePoint.AddListener(upgrade.CheckUpgrade);

        System.Func<int, InfiniteFloat> updateStatus;
        if (data.powerUpCategory == PowerUpCategory.PointAfterReincarnation)
        {
            updateStatus = (int level) => {
                return GameLogic.ReincarnationAccessoryToPointAfterReincarnationCount(data, level);
            };
            upgrade.HidePlus(); // 値の上昇が小数値になりうるため、プラスを非表示
        }
        else
        {
            updateStatus = (int level) => {
                return GameLogic.ReincarnationAccessory(data, level);
            };
        }

        // The callbacks give the status for a level, the cost for a level and up-count, and a
        // level-change handler. That handler rebinds the detail dialog to the new level and
        // overwrites the power-up keyed by the accessory ID.
        upgrade.Initialize(data.id, accessoryLevel,
            updateStatus,
            (int level, int upCount) => GameLogic.ReincarnationAccessoryCost(data.id, data.lvUpRate, level, upCount),
            (bool isInitialize, int fromLevel, int toLevel, InfiniteFloat status) =>
            {
                upgrade.SetOnTapDetail(() => ReincarnationAccessoryDetailsDialogManager.ShowDialog(data, toLevel));

                float statusValue = status.ToFloat();
                GameLogic.PowerUp(PowerUpExecutor.ReincarnationAccessory, data.id, PowerUpState.Overwrite, data.powerUpCategory, statusValue);
            });

        // The acquire animation plays only for accessories added through Trade, not those rebuilt
        // in Start.
        if (isNew)
        {
            upgrade.GetAnimation();
        }
    }

    /// <summary>
    /// 輪廻アクセサリーを売却：売却相当の輪廻ポイントに変換
    /// </summary>
    public InfiniteFloat Sell(int id)
    {
        GameData gameData = GameDataManager.GameData;
        List<ReincarnationAccessoryData> dataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<ReincarnationAccessoryData>(Const.ReincarnationAccessoryDataSheet);
        // The ID must be on the sheet and in upgradeList; otherwise data or upgrade is null and
        // the next line throws.
        ReincarnationAccessoryData data = dataList.Find((ReincarnationAccessoryData d) => d.id == id);
        UpgradeUsingReincarnationPoint upgrade = upgradeList.Find((UpgradeUsingReincarnationPoint c) => c.ID == id);

        // The price uses the counter before the decrement, and the decrement then lowers the next
        // gacha price.
        InfiniteFloat sellingPrice = GameLogic.SellReincarnationAccessory(id, data.lvUpRate, upgrade.Level, gachaCounter);
        gachaCounter--;
        // The refund is not counted in reincarnation-point statistics.
        SingletonMonoBehaviour<ReincarnationPointManager>.Instance.AddPoint(sellingPrice, false);
        gameData.reincarnationAccessoryLevelDictionary.Remove(id);
        upgradeList.Remove(upgrade);
        SingletonMonoBehaviour<ReincarnationPointManager>.Instance.OnUpdatePoint.RemoveListener(upgrade.CheckUpgrade);
        // Removes the stat bonus that the level-change callback added under this accessory's ID.
        GameLogic.PowerDown(PowerUpExecutor.ReincarnationAccessory, data.id, data.powerUpCategory);
        SingletonMonoBehaviour<GameManager>.Instance.SaveData(false);
        // Selling costs game money. The amount is derived from the refund price.
        SingletonMonoBehaviour<GameMoneyManager>.Instance.SubCount(GameLogic.SellReincarnationAccessoryCost(sellingPrice), ConsumeType.SellReincarnationAccessory);
        // Only the upgrade component is destroyed; the shared object stays.
        Destroy(upgrade);

        int currentCount = gameData.ReincarnationAccessoryCount;
        foreach (Text ownCountText in ownCountTextArray)
        {
            ownCountText.text = string.Format(ownCountTextFormat, currentCount, dataList.Count);
        }
        UpdateBonus(currentCount);
        UpdateUI();
        return sellingPrice;
    }

    /// <summary>
    /// Applies the new up-count to every owned accessory, then refreshes its UI and re-checks it
    /// against the current points.
    /// </summary>
    public void ChangeUpgradeUpCount(int upCount)
    {
        foreach (UpgradeUsingReincarnationPoint upgrade in upgradeList)
        {
            upgrade.SetUpCount(upCount);
            upgrade.UpdateUI();
            upgrade.CheckUpgrade(SingletonMonoBehaviour<ReincarnationPointManager>.Instance.OwnPoint);
        }
    }
}
