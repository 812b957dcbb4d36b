/*
 * VIP status dialog, loaded additively. ShowDialog stores the "yes" callback in LocalCacheManager
 * before loading the scene. Awake reads the Ad statistic, converts it to a VIP level and progress,
 * fills two copies of the texts and gauges plus every icon, and registers Hide with
 * BackButtonManager. OnYes runs the stored callback and unloads the scene at once. A close goes
 * through the back-button stack, and OnClosed unloads the scene one frame later.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VipDialogManager : DialogManagerParent
{
    private static readonly string YesCallbackTag = "YesCallback";
    private static readonly int LevelTextFormatId = 29001;
    private static readonly int RewardTextFormatId = 29002;

    [SerializeField] private Sprite[] iconSpriteArray;
    [SerializeField] private Image[] iconImageArray;
    [SerializeField] private Text[] levelTextArray;
    [SerializeField] private Text[] rewardTextArray;
    [SerializeField] private GaugeX[] gaugeArray;

    private void Awake()
    {
        int totalPrice = 0;

        // Without an Ad statistic entry, totalPrice stays 0.
        if (GameDataManager.GameData.statisticsDictionary.ContainsKey((int)StatisticsCategory.Ad))
        {
            totalPrice = SingletonMonoBehaviour<StatisticsManager>.Instance.GetStatisticsInt(StatisticsCategory.Ad);
        }

        Tuple<int, int, int> vipLevelInfo = GameLogic.VipLevel(totalPrice);
        // Item3 / Item2 sets the gauge fill. The float cast prevents integer division; for
        // example, 30 and 120 give 0.25 instead of 0.
        float value = (float)vipLevelInfo.Item3 / vipLevelInfo.Item2;
        string levelText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(LevelTextFormatId), vipLevelInfo.Item1);
        string rewardText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(RewardTextFormatId), GameLogic.VipReward(vipLevelInfo.Item1));

        // Fills exactly the first two entries of each array, so each array needs at least two
        // elements.
        for (int i = 0; i < 2; i++)
        {
            levelTextArray[i].text = levelText;
            rewardTextArray[i].text = rewardText;
            gaugeArray[i].Initialize(value);
        }

        // Item1 is used as a 1-based level, so it must lie between 1 and the number of icon
        // sprites.
        Sprite icon = iconSpriteArray[vipLevelInfo.Item1 - 1];

        foreach (Image image in iconImageArray)
        {
            image.sprite = icon;
        }

        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    public void OnYes()
    {
        // Once Hide has started, Yes is ignored.
        if (isClosing)
        {
            return;
        }

        // This path skips PopAction, so the registered Hide action is removed by hand before the
        // scene is unloaded.
        SingletonMonoBehaviour<BackButtonManager>.Instance.DestroyOneAction();
        LocalCacheManager.Load<System.Action>(YesCallbackTag)();
        DialogManager.HideDialog();
        SceneManager.UnloadSceneAsync("VipDialog");
    }

    public void OnClose()
    {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed()
    {
        this.CallWaitForOneFrame(() =>
        {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("VipDialog");
        });
    }

    public static void ShowDialog(System.Action yesCallback)
    {
        DialogManager.ShowDialog(() =>
        {
            // The callback is saved only when DialogManager actually runs this action. Awake does
            // not read it; OnYes does.
            LocalCacheManager.Save(YesCallbackTag, yesCallback);
            SceneManager.LoadSceneAsync("VipDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
