/*
 * Upgrade row for a skill paid with PointManager points, whose name and explanation formats come
 * from per-instance text ids. It can be shown locked with the level that unlocks it, and it can be
 * unlocked once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeSkill : UpgradeParent
{
    [SerializeField]
    private int NameTextId = 22100;
    [SerializeField]
    private int ExplanationTextLandscapeFormatId = 22100;
    [SerializeField]
    private int ExplanationTextPortraitFormatId = 22100;

    private static readonly int LockTextFormatId = 22001;
    private bool isUnlocked;
    public bool IsUnlocked => isUnlocked;

    protected override void Awake()
    {
        base.Awake();
        // Loaded after base.Awake, these replace the name and both explanation formats with the
        // texts for this instance's ids.
        statusName = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(NameTextId);
        explanationTextFormatLandscape = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(ExplanationTextLandscapeFormatId);
        explanationTextFormatPortrait = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(ExplanationTextPortraitFormatId);
    }

    public void SetLevelLock(int level)
    {
        // The lock text shows the required level, while the level and explanation texts stay
        // hidden until Unlock.
        var lockStr = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(LockTextFormatId), level);
        foreach (var node in upgradeNodeArray)
        {
            node.LockText.text = lockStr;
            node.LevelText.gameObject.SetActive(false);
            node.ExplanationText.gameObject.SetActive(false);
        }
    }

    public void Unlock()
    {
        // Unlock makes its changes only the first time; later calls return at once.
        if (isUnlocked)
        {
            return;
        }

        isUnlocked = true;
        foreach (var node in upgradeNodeArray)
        {
            node.LockObject.SetActive(false);
            node.LevelText.gameObject.SetActive(true);
            node.ExplanationText.gameObject.SetActive(true);
            node.UnLock();
        }
    }

    protected override bool HasPoint(InfiniteFloat upgradeCost)
    {
        return SingletonMonoBehaviour<PointManager>.Instance.OwnPoint >= upgradeCost;
    }

    protected override void ConsumePoint(InfiniteFloat upgradeCost)
    {
        SingletonMonoBehaviour<PointManager>.Instance.SubPoint(upgradeCost);
    }
}
