/*
 * Holds the player's point total and copies it to every count-up text. After each change it
 * invokes onUpdatePoint, which Awake wires to CheckUpgrade on every UpgradeParent found under
 * upgradeContent. ChangePoint sets the total without animation or statistics. AddPoint records
 * statistics and animates the text. SubPoint animates only the texts that are active.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UpdatePointEvent : UnityEvent<InfiniteFloat> { }

public class PointManager : SingletonMonoBehaviour<PointManager>
{
    [SerializeField] TextWithCountUpInfiniteFloatLocalize[] pointTextArray;
    [SerializeField] Transform upgradeContent;
    [SerializeField] UpdatePointEvent onUpdatePoint;
    [SerializeField] float duration = 0.5F;

    InfiniteFloat ownPoint;
    string pointTextFormat;

    static readonly int PointTextFormatId = 12001;

    public UpdatePointEvent OnUpdatePoint
    {
        get
        {
            return onUpdatePoint;
        }
    }

    public InfiniteFloat OwnPoint
    {
        get
        {
            return ownPoint;
        }
    }

    void Awake()
    {
        // When CheckInstance returns true, the rest of setup is skipped, so no listeners or format
        // are registered.
        if (CheckInstance())
        {
            return;
        }

        upgradeContent.FindAllChildComponent<UpgradeParent>((UpgradeParent upgrade) =>
        {
            onUpdatePoint.AddListener(upgrade.CheckUpgrade);
        });

        // Every text uses this localized format, which is fetched once here.
        pointTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(PointTextFormatId);
    }

    public void ChangePoint(InfiniteFloat point)
    {
        ownPoint = point;
        foreach (TextWithCountUpInfiniteFloatLocalize pointText in pointTextArray)
        {
            pointText.ChangeValue(pointTextFormat, ownPoint);
        }
        onUpdatePoint.Invoke(ownPoint);
    }

    /// <summary>
    /// ポイントを加算してUIを更新する
    /// </summary>
    public void AddPoint(InfiniteFloat point)
    {
        ownPoint += point;
        // Statistics receive the amount added, not the new total.
        SingletonMonoBehaviour<StatisticsManager>.Instance.AddStatistics(StatisticsCategory.Point, point);
        foreach (TextWithCountUpInfiniteFloatLocalize pointText in pointTextArray)
        {
            pointText.CountUpAnimation(pointTextFormat, ownPoint, duration);
        }
        onUpdatePoint.Invoke(ownPoint);
    }

    /// <summary>
    /// ポイントを減算してUIを更新する
    /// </summary>
    public void SubPoint(InfiniteFloat point)
    {
        ownPoint -= point;
        foreach (TextWithCountUpInfiniteFloatLocalize pointText in pointTextArray)
        {
            // Only texts active in the hierarchy animate. Hidden ones get the value set directly,
            // so they are correct when next shown.
            if (pointText.gameObject.activeInHierarchy)
            {
                pointText.CountUpAnimation(pointTextFormat, ownPoint, duration);
            }
            else
            {
                pointText.ChangeValue(pointTextFormat, ownPoint);
            }
        }
        onUpdatePoint.Invoke(ownPoint);
    }
}
