/*
 * Sets up the purchasable special items and keeps their effects across reloads. Awake places each
 * item's node under both the landscape and portrait content, collects the Skill children, then
 * gives every item a cost getter and a purchase callback. Each callback applies its effect, saves,
 * deducts the cost as a special-item expense and logs analytics. Auto tap and double point keep
 * their state in GameData, and Awake reapplies that state when it finds it active. Interruption
 * writes the live auto-tap time back to GameData, and Update refreshes the earn-now text about
 * once a second.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialItemManager : SingletonMonoBehaviour<SpecialItemManager>
{
    /// <summary>
    /// Filled once in Awake and read by skill recovery and by OnCheckSkill.
    /// </summary>
    private List<Skill> skillList = new List<Skill>();
    [SerializeField]
    private Transform itemsParent;
    [SerializeField]
    private Transform skillsParent;
    [SerializeField]
    private RectTransform contentLandscape;
    [SerializeField]
    private RectTransform contentPortrait;

    [SerializeField]
    private SpecialItemEarnPointNow specialItemEarnPointNow;
    [SerializeField]
    private SpecialItem specialItemSkillRecovery;
    [SerializeField]
    private SpecialItemAutoTap specialItemAutoTap;
    [SerializeField]
    private SpecialItemDoublePoint specialItemDoublePoint;
    [SerializeField]
    private SpecialItem specialItemBomb;

    /// <summary>
    /// Seconds gathered toward the next once-a-second refresh in Update.
    /// </summary>
    private float timer;

    private void Awake ( ) {
        // Each item gets a node in both layouts, so it shows in either orientation.
        itemsParent.FindAllChildComponent <IUseInstantiateNode> ( ( item ) => {
            item.InstantiateNode ( contentLandscape, contentPortrait );
        } );
        skillsParent.FindAllChildComponent <Skill> ( ( skill ) => skillList.Add ( skill ) );

        // The callbacks below capture this GameData reference, not a fresh lookup at purchase
        // time.
        GameData gameData = GameDataManager.GameData;
        specialItemEarnPointNow.Initialize (
            ( ) => Const.SpecialItemCostEarnPointNow,
            ( cost ) => {
                // The reward uses the stage count at the moment of purchase.
                InfiniteFloat earnPoint = GameLogic.SpecialItemImmediatelyEarnPoints ( StageManager.Instance.StageCount );

                PointManager.Instance.AddPoint ( earnPoint );
                GameManager.Instance.SaveData ( );

                GameMoneyManager.Instance.SubCount ( cost, ConsumeType.SpecialItem );

                AnalyticsManager.PurchaseSpecialItem ( gameData, StageManager.Instance.StageCount, "EarnPointNow" );
            }
        );
        specialItemSkillRecovery.Initialize (
            ( ) => Const.SpecialItemCostSkillRecovery,
            ( cost ) => {
                foreach ( Skill skill in skillList ) {
                    skill.Recovery ( );
                }

                // Stays disabled until OnCheckSkill finds a skill cooling down again.
                specialItemSkillRecovery.SetInteractabe ( false );
                GameManager.Instance.SaveData ( );

                GameMoneyManager.Instance.SubCount ( cost, ConsumeType.SpecialItem );

                AnalyticsManager.PurchaseSpecialItem ( gameData, StageManager.Instance.StageCount, "SkillRecovery" );
            }
        );
        specialItemAutoTap.Initialize (
            ( ) => Const.SpecialItemCostAutoTap,
            ( cost ) => {
                // Starts at the full duration. The expiry handler sets it to -1, which the restore
                // check below treats as inactive.
                gameData.remainingTimeSpecialItemAutoTap = Const.SpecialItemAutoTapTime;

                specialItemAutoTap.SetInteractabe ( false );
                Player.Instance.BeginAutoTap ( );
                specialItemAutoTap.SetTimer ( gameData.remainingTimeSpecialItemAutoTap, ( ) => {
                    Player.Instance.EndAutoTap ( );
                    specialItemAutoTap.SetInteractabe ( true );
                    gameData.remainingTimeSpecialItemAutoTap = -1;
                } );
                GameManager.Instance.SaveData ( );

                GameMoneyManager.Instance.SubCount ( cost, ConsumeType.SpecialItem );

                AnalyticsManager.PurchaseSpecialItem ( gameData, StageManager.Instance.StageCount, "AutoTap" );
            }
        );
        // Resumes auto tap after a reload when saved time is positive. It uses the saved remaining
        // time and the same expiry handler as a purchase.
        if ( gameData.remainingTimeSpecialItemAutoTap > 0 ) {
            specialItemAutoTap.SetInteractabe ( false );
            Player.Instance.BeginAutoTap ( );
            specialItemAutoTap.SetTimer ( gameData.remainingTimeSpecialItemAutoTap, ( ) => {
                Player.Instance.EndAutoTap ( );
                specialItemAutoTap.SetInteractabe ( true );
                gameData.remainingTimeSpecialItemAutoTap = -1;
            } );
        }
        specialItemDoublePoint.Initialize (
            ( ) => Const.SpecialItemCostDoublePoint,
            ( cost ) => {
                // Uses the same arguments as the restore path below, so a reload gives the same
                // power-up that a purchase gives.
                GameLogic.PowerUp ( PowerUpExecutor.SpecialItem, 4, PowerUpState.Add, PowerUpCategory.AllPoint, 2 );
                gameData.isEnableSpecialItemDoublePoint = true;

                specialItemDoublePoint.SetInteractabe ( false );
                specialItemDoublePoint.SetUsing ( true );
                GameManager.Instance.SaveData ( );

                GameMoneyManager.Instance.SubCount ( cost, ConsumeType.SpecialItem );

                AnalyticsManager.PurchaseSpecialItem ( gameData, StageManager.Instance.StageCount, "DoublePoint" );
            }
        );
        // When the saved flag is true, reapplies the power-up and shows the item as in use.
        if ( gameData.isEnableSpecialItemDoublePoint ) {
            GameLogic.PowerUp ( PowerUpExecutor.SpecialItem, 4, PowerUpState.Add, PowerUpCategory.AllPoint, 2 );
            specialItemDoublePoint.SetInteractabe ( false );
            specialItemDoublePoint.SetUsing ( true );
        }
        specialItemBomb.Initialize (
            ( ) => Const.SpecialItemCostBomb,
            ( cost ) => {
                BombManager.Instance.AddBomb ( Const.SpecialItemAddBombCount );

                GameManager.Instance.SaveData ( );

                GameMoneyManager.Instance.SubCount ( cost, ConsumeType.SpecialItem );

                AnalyticsManager.PurchaseSpecialItem ( gameData, StageManager.Instance.StageCount, "Bomb" );
            }
        );
    }

    /// <summary>
    /// Grants the full auto-tap duration and the immediate points in one call, with no currency
    /// deduction or analytics. An auto tap already running gets a new timer at full length.
    /// </summary>
    public void PurchasedSpecialPack ( ) {
        GameData gameData = GameDataManager.GameData;

        gameData.remainingTimeSpecialItemAutoTap = Const.SpecialItemAutoTapTime;

        specialItemAutoTap.SetInteractabe ( false );
        Player.Instance.BeginAutoTap ( );
        specialItemAutoTap.SetTimer ( gameData.remainingTimeSpecialItemAutoTap, ( ) => {
            Player.Instance.EndAutoTap ( );
            specialItemAutoTap.SetInteractabe ( true );
            gameData.remainingTimeSpecialItemAutoTap = -1;
        } );

        InfiniteFloat immediatlyPoints = GameLogic.SpecialItemImmediatelyEarnPoints ( StageManager.Instance.StageCount );

        PointManager.Instance.AddPoint ( immediatlyPoints );
        GameManager.Instance.SaveData ( );
    }

    public void OnCheckSkill ( ) {
        // True only if at least one skill is cooling down. An empty list gives false and disables
        // the item.
        bool isActiveSkillRecovery = skillList.Exists ( ( skill ) => skill.IsCooldowning );
        specialItemSkillRecovery.SetInteractabe ( isActiveSkillRecovery );
    }

    public void Interruption ( ) {
        // Stores the live remaining time so the check in Awake can resume the timer.
        GameDataManager.GameData.remainingTimeSpecialItemAutoTap = specialItemAutoTap.RemainingTime;
    }

    private void Update ( ) {
        timer += Time.deltaTime;
        if ( timer >= 1 ) {
            // Subtracting keeps the overshoot: 1.05 becomes 0.05 instead of resetting to zero.
            timer--;
            // Shows the current-stage reward as a localized integer.
            specialItemEarnPointNow.UpdateExplanation ( LanguageManager.Instance.ToLocalizeInt ( GameLogic.SpecialItemImmediatelyEarnPoints ( StageManager.Instance.StageCount ) ) );
        }
    }
}
