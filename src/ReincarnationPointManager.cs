/*
 * Holds the reincarnation point total and writes it, localized, into separate landscape and
 * portrait texts. Each has its own format. Every change invokes onUpdatePoint, which
 * ReincarnationAccessoryManager and its upgrades subscribe to. AddPoint can skip statistics, and
 * SubPoint never leaves the total below zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[Serializable]
public class UpdateReincarnationPointEvent : UnityEvent<InfiniteFloat> { }

public class ReincarnationPointManager : SingletonMonoBehaviour<ReincarnationPointManager>
{
    [SerializeField] Text pointTextLandscape;
    [SerializeField] Text pointTextPortrait;
    [SerializeField] UpdateReincarnationPointEvent onUpdatePoint;

    InfiniteFloat ownPoint;
    string pointTextLandscapeFormat;
    string pointTextPortraitFormat;

    static readonly int PointTextLandscapeFormatId = 14001;
    static readonly int PointTextPortraitFormatId = 14002;

    public UpdateReincarnationPointEvent OnUpdatePoint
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
        if (CheckInstance())
        {
            return;
        }

        pointTextLandscapeFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(PointTextLandscapeFormatId);
        pointTextPortraitFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(PointTextPortraitFormatId);
    }

    public void ChangePoint(InfiniteFloat point)
    {
        ownPoint = point;
        UpdateUI(ownPoint);
        onUpdatePoint.Invoke(ownPoint);
    }

    /// <summary>
    /// ポイントを加算してUIを更新する
    /// </summary>
    public void AddPoint(InfiniteFloat point, bool isAddStatistics = true)
    {
        ownPoint += point;
        // Sell passes false, so refunds are not counted as earned points.
        if (isAddStatistics)
        {
            SingletonMonoBehaviour<StatisticsManager>.Instance.AddStatistics(StatisticsCategory.ReincarnationPoint, point);
        }
        UpdateUI(ownPoint);
        onUpdatePoint.Invoke(ownPoint);
    }

    /// <summary>
    /// ポイントを減算してUIを更新する
    /// </summary>
    public void SubPoint(InfiniteFloat point)
    {
        ownPoint -= point;
        // A subtraction that goes below zero is reset instead of stored.
        if (ownPoint < 0)
        {
            ownPoint.Reset();
        }
        UpdateUI(ownPoint);
        onUpdatePoint.Invoke(ownPoint);
    }

    /// <summary>
    /// The parameter has the same name as the field it receives; all callers pass that field.
    /// </summary>
    void UpdateUI(InfiniteFloat ownPoint)
    {
        string localizePoint = SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(ownPoint);
        pointTextLandscape.text = string.Format(pointTextLandscapeFormat, localizePoint);
        pointTextPortrait.text = string.Format(pointTextPortraitFormat, localizePoint);
    }
}
