/*
 * Shows one mission row with its name, progress text, gauge and bonus, and enables the claim
 * button only once the count reaches the target. Complete marks the row done and plays its Hide
 * animation, and the callback it receives runs when the row is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MissionNode : MonoBehaviour
{
    [SerializeField]
    private Text statusText;
    [SerializeField]
    private Text countText;
    [SerializeField]
    private Button button;
    [SerializeField]
    private RectTransform lockObject;
    [SerializeField]
    private Text bonusText;
    [SerializeField]
    private GaugeX gauge;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private RectTransform completedObject;

    private static readonly int TextFormatId = 23001;

    /// <summary>
    /// Runs from OnDestroy and stays the empty action unless Complete replaces it, so rows
    /// destroyed in a rebuild do nothing.
    /// </summary>
    private Action callback = ActionExtensions.EmptyAction;
    private bool isHiding;

    public void Initialize(MissionData data, int count, BonusData bonusData, Action callback)
    {
        statusText.text = MissionCategoryExtension.ToMissionName(data.Category, data.normaCount);
        if (data.Category != MissionCategory.ActivePlayTime)
        {
            countText.text = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(TextFormatId), count, data.normaCount);
        }
        else
        {
            // Play-time missions show both the count and the target as localized time strings
            // instead of raw numbers.
            countText.text = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(TextFormatId), SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizedTimeString(count), SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizedTimeString(data.normaCount));
        }
        button.interactable = count >= data.normaCount;
        lockObject.gameObject.SetActive(count < data.normaCount);
        // This callback is the parameter, not the field, so a tap runs the completion request
        // while the field stays the destroy hook.
        button.onClick.AddListener(() =>
        {
            callback();
        });

        bonusText.text = Mathf.RoundToInt(bonusData.value).ToString();
        // Progress is capped at 1: 15 of 10 fills the gauge, and 5 of 10 fills half of it.
        gauge.Initialize(Mathf.Min(1f, count / (float)data.normaCount));
    }

    public void Complete(Action callback)
    {
        isHiding = true;
        this.callback = callback;
        completedObject.gameObject.SetActive(true);
        if (gameObject.activeInHierarchy)
        {
            animator.SetTrigger("Hide");
        }
    }

    private void OnEnable()
    {
        // A row completed while inactive gets its Hide trigger when it next becomes active.
        if (!isHiding)
        {
            return;
        }
        animator.SetTrigger("Hide");
    }

    private void OnDestroy()
    {
        callback();
    }
}
