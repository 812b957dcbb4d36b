/*
 * Base class for an upgrade row whose state is shown on every UpgradeNode in upgradeNodeArray;
 * subclasses choose the currency through HasPoint and ConsumePoint. Callers set the nodes with
 * SetUpgradeNode before any method that walks them. They then call Initialize with a status
 * function, a cost function of level and step, and an onUpgrade callback. Each tap buys upCount
 * levels if affordable, reports the old and new levels, spends the cost and refreshes every node.
 * CheckUpgrade enables or hides the buttons from an owned amount, and levelLimit caps both the
 * level and the step.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public abstract class UpgradeParent : MonoBehaviour
{
    public StatusType StatusType { set => statusType = value; }
    public int ID => id;
    public int Level => level;

    [SerializeField]
    private Sprite iconSprite;
    [SerializeField]
    private Sprite iconSpriteIOS;
    [SerializeField]
    private StatusType statusType;
    [SerializeField]
    private bool isShowPlus = true;
    [SerializeField]
    private bool isNonSub;

    protected UpgradeNode[] upgradeNodeArray;
    /// <summary>
    /// Levels bought per tap; SetUpCount clamps it to the levels left below a positive limit.
    /// </summary>
    private int upCount = 1;
    /// <summary>
    /// -1 means no cap, because SetUpCount clamps only for values above zero.
    /// </summary>
    private int levelLimit = -1;

    private Func<int, InfiniteFloat> getStatusFunc;
    private Func<int, int, InfiniteFloat> getCostFunc;
    private Action<bool, int, int, InfiniteFloat> onUpgrade;

    private int id;
    protected int level;
    protected bool isUpgradable;

    protected string upgradeTextFormat;
    private string evolutionLevelTextFormat;
    private string levelTextFormat;

    protected string statusName;
    protected string explanationTextFormatLandscape;
    protected string explanationTextFormatPortrait;

    private static readonly int UpgradeTextFormatId = 31001;
    private static readonly int EvolutionLevelTextFormatId = 31002;
    private static readonly int LevelTextFormatId = 31003;

    protected virtual void Awake()
    {
        upgradeTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(UpgradeTextFormatId);
        evolutionLevelTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(EvolutionLevelTextFormatId);
        levelTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(LevelTextFormatId);
    }

    /// <summary>
    /// This replaces the upgrade format that Awake loaded, so it must be called after Awake; one
    /// explanation format serves both the landscape and portrait slots.
    /// </summary>
    public void InitializeText(string statusName, string explanationTextFormat, string upgradeTextFormat)
    {
        this.statusName = statusName;
        explanationTextFormatLandscape = explanationTextFormat;
        explanationTextFormatPortrait = explanationTextFormat;
        this.upgradeTextFormat = upgradeTextFormat;
    }

    public void ChangeName(string statusName)
    {
        this.statusName = statusName;
    }

    public virtual void SetUpgradeNode(UpgradeNode[] upgradeNodeArray)
    {
        this.upgradeNodeArray = upgradeNodeArray;
    }

    public void SetIcon(Sprite iconSprite)
    {
        this.iconSprite = iconSprite;
    }

    public void HidePlus()
    {
        isShowPlus = false;
    }

    public void SetNonSub()
    {
        isNonSub = true;
    }

    public void SetOnTapDetail(Action action)
    {
        foreach (var node in upgradeNodeArray)
        {
            node.Button.onClick.RemoveAllListeners();
            node.Button.onClick.AddListener(() =>
            {
                action();
            });
        }
    }

    public void SetActiveNode(bool value)
    {
        foreach (var node in upgradeNodeArray)
        {
            node.gameObject.SetActive(value);
        }
    }

    public void SetUpCount(int upCount)
    {
        if (levelLimit > 0)
        {
            // A limit of 50 at level 45 with a request of 10 gives 5, and at the limit it gives 0.
            this.upCount = Mathf.Min(upCount, levelLimit - level);
        }
        else
        {
            this.upCount = upCount;
        }
    }

    public void SetLevelLimit(int levelLimit)
    {
        this.levelLimit = levelLimit;
        // Nodes switch to the max state here only when already at the limit; reaching the limit
        // later is handled in _Upgrade.
        if (level != levelLimit)
        {
            return;
        }
        foreach (var node in upgradeNodeArray)
        {
            node.LevelMax();
        }
    }

    public void SetEvolutionLevel(int evolutionLevel)
    {
        if (evolutionLevel > 0)
        {
            foreach (var node in upgradeNodeArray)
            {
                node.EvolutionLevelText.gameObject.SetActive(true);
                node.EvolutionLevelText.text = string.Format(evolutionLevelTextFormat, evolutionLevel);
            }
        }
        else
        {
            foreach (var node in upgradeNodeArray)
            {
                node.EvolutionLevelText.gameObject.SetActive(false);
            }
        }
    }

    public void Initialize(int id, int level, Func<int, InfiniteFloat> getStatusFunc, Func<int, int, InfiniteFloat> getCostFunc, Action<bool, int, int, InfiniteFloat> onUpgrade)
    {
        // name here is the object's own name, so this overload leaves it unchanged.
        Initialize(id, name, level, getStatusFunc, getCostFunc, onUpgrade);
    }

    public void Initialize(int id, string name, int level, Func<int, InfiniteFloat> getStatusFunc, Func<int, int, InfiniteFloat> getCostFunc, Action<bool, int, int, InfiniteFloat> onUpgrade)
    {
        this.id = id;
        this.name = name;
        this.level = level;
		this.getStatusFunc = getStatusFunc;
		this.getCostFunc = getCostFunc;
        this.onUpgrade = onUpgrade;

        foreach (var node in upgradeNodeArray)
        {
            node.UpgradeButton.onClick.AddListener(_Upgrade);
        }

        // Reports the starting level as a step from 0 flagged as initialization, before the first
        // UI refresh.
        _Upgrade(0, level, true);
        UpdateUI();
    }

    protected abstract bool HasPoint(InfiniteFloat upgradeCost);

    protected abstract void ConsumePoint(InfiniteFloat upgradeCost);

    public virtual void CheckUpgrade(InfiniteFloat ownPoint)
    {
        // Affordable means the owned amount covers the whole step of upCount levels, not just one
        // level.
        if (level != levelLimit)
        {
            isUpgradable = ownPoint >= getCostFunc(level, upCount);
            foreach (var node in upgradeNodeArray)
            {
                // Unity's == null also matches destroyed nodes, which are skipped.
                if (node != null)
                {
                    node.UpgradeButton.interactable = isUpgradable;
                }
            }
        }
        else
        {
            isUpgradable = false;
            foreach (var node in upgradeNodeArray)
            {
                if (node != null)
                {
                    node.UpgradeButton.gameObject.SetActive(false);
                }
            }
        }
    }

    private void _Upgrade()
    {
        // The cost is taken at the old level before level changes, so the amount spent matches the
        // levels bought. Level 10 with a step of 5 is priced at getCostFunc(10, 5) and reported as
        // 10 to 15.
        var upgradeCost = getCostFunc(level, upCount);
        if (!HasPoint(upgradeCost))
        {
            return;
        }
        level += upCount;
        _Upgrade(level - upCount, level);
        // 上限の手前では次の段を残りのレベルまでに縮める
        SetUpCount(upCount);
        // Points are spent only after onUpgrade and the step clamp; UpdateUI then shows the price
        // of the next step.
        ConsumePoint(upgradeCost);
        UpdateUI();
        foreach (var node in upgradeNodeArray)
        {
            if (node.Animator != null && node.gameObject.activeInHierarchy)
            {
                node.Animator.SetTrigger("Upgrade");
            }
        }

        // Reaching the cap switches every node to its max state.
        if (level != levelLimit)
        {
            return;
        }

        foreach (var node in upgradeNodeArray)
        {
            node.LevelMax();
        }
    }

    private void _Upgrade(int fromLevel, int level, bool isInitialize = false)
    {
        onUpgrade(isInitialize, fromLevel, level, getStatusFunc(level));
    }

    public void UpdateUI()
    {
        var status = getStatusFunc(level);
        // The gain shown is the status difference over the next step: status 100 at level 10 and
        // 150 at level 15, with a step of 5, shows 50.
        var upStatus = getStatusFunc(level + upCount) - status;
        var str = GameLogic.ToStatusString(status, statusType, isShowPlus);
        // Format arguments: 0 is the localized cost, 1 the gain string and 2 the step size.
        var upgradeStr = string.Format(upgradeTextFormat, SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(getCostFunc(level, upCount)), GameLogic.ToStatusString(upStatus, statusType, true, isNonSub), upCount);

        var levelStr = string.Format(levelTextFormat, level);
        for (int i = 0; i < upgradeNodeArray.Length; i++)
        {
            var node = upgradeNodeArray[i];
            if (node != null)
            {
                // Without an icon sprite, the node keeps the icon it already has.
                if (iconSprite != null)
                {
                    node.Icon.sprite = iconSprite;
                }
                node.NameText.text = statusName;
                node.LevelText.text = levelStr;
                // The first node takes the landscape explanation format, and every other node
                // takes the portrait one.
                if (i == 0)
                {
                    node.ExplanationText.text = string.Format(explanationTextFormatLandscape, str);
                }
                else
                {
                    node.ExplanationText.text = string.Format(explanationTextFormatPortrait, str);
                }
                
                node.UpgradeText.text = upgradeStr;
            }
        }
    }

    public void GetAnimation()
    {
        foreach (var node in upgradeNodeArray)
        {
            if (node.Animator != null && node.gameObject.activeInHierarchy)
            {
                node.Animator.SetTrigger("Get");
            }
        }
    }
    public InfiniteFloat GetStatus()
    {
        return getStatusFunc(level);
    }
}
