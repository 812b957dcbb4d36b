/*
 * Fills one achievement row with its name, progress text, rank markers, bonus value and progress
 * gauge. The claim button is visible only while the achievement is unreceived, and enabled only
 * once the count reaches the target. Play-time rows format both values as localized durations
 * instead of numbers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AchievementNode : MonoBehaviour
{
    [SerializeField]
    private Text statusText;

    [SerializeField]
    private Text countText;

    [SerializeField]
    private Button button;

    [SerializeField]
    private Color rankEnableColor = Color.white;

    [SerializeField]
    private Color rankDisableColor = Color.white;

    [SerializeField]
    private Image[] rankImageArray;

    [SerializeField]
    private RectTransform lockObject;

    [SerializeField]
    private Text bonusText;

    [SerializeField]
    private GaugeX gauge;

    [SerializeField]
    private RectTransform completedObject;

    private readonly static int CountTextFormatId = 1001;

    public void Initialize(int rank, AchievementData data, BonusData bonusData, bool isReceived, InfiniteFloat count, Action callback
    , bool isCompleted
    )
    {
        statusText.text = StatisticsCategoryExtension.ToAchievementName(data.Category, data.Norma);

        if(data.Category != StatisticsCategory.TotalPlayTime)
        {
            countText.text = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(CountTextFormatId), 
                                           SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(count),
                                           SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(data.Norma));
        }else
        {
            // For play time, count and target are in seconds and are shown as localized time
            // strings. The two calls differ only in their second flag.
            countText.text = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(CountTextFormatId), 
                                           SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizedTimeString(count.ToFloat(), false, true, true, true, false),
                                           SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizedTimeString(data.Norma.ToFloat(), true, true, true, true, false));
        }
        button.gameObject.SetActive(!isReceived);
        // The button state and the lock overlay use opposite sides of the same comparison. If the
        // target is reached the button is enabled; otherwise the lock shows.
        button.interactable = count >= data.Norma;
        lockObject.gameObject.SetActive(count < data.Norma);

        button.onClick.AddListener(() => 
        {
            callback();
        });

        for(int i = 0; i < rankImageArray.Length; ++i)
        {
            // Markers up to and including the rank are lit. For example, rank 1 with three images
            // lights images 0 and 1 and dims image 2.
            rankImageArray[i].color = i <= rank ? rankEnableColor : rankDisableColor;
        }

        bonusText.text = Mathf.RoundToInt(bonusData.value).ToString();

        // Integer categories floor the count first, so a count of 7.6 against a target of 10 fills
        // 0.7. The fill is capped at 1 once the count passes the target.
        if(StatisticsCategoryExtension.IsIntValue(data.Category))
        {
            gauge.Initialize(Mathf.Min(1.0f, (count.FloorToInt() / data.Norma).ToFloat()));
        }else
        {
            gauge.Initialize(Mathf.Min(1.0f, (count / data.Norma).ToFloat()));
        }

        // The completed mark appears only on the row flagged as just claimed, and only while this
        // node is active in the hierarchy.
        completedObject.gameObject.SetActive(gameObject.activeInHierarchy && isCompleted);
    }
}
