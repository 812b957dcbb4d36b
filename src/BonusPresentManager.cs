/*
 * Applies a bonus from the bonus data sheet and gives each bonus category a display label. Instant
 * categories add points, currency, bombs or costume tickets straight away. Timed categories apply
 * a power-up and schedule the matching power-down, keeping one timer per category in
 * timerDictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BonusPresentCategoryExtension {
    /// <summary>
    /// Both immediate-points categories share one label; a category without a case gets an empty
    /// string.
    /// </summary>
    public static string ToStatusName(this BonusPresentCategory category) {
        switch (category) {
            case BonusPresentCategory.ImmediatelyEarnPoints:
            case BonusPresentCategory.ImmediatelyEarnPointsExcludingMagnification:
                return "即霊験石付与";
            case BonusPresentCategory.PointUp:
                return "霊験石獲得アップ";
            case BonusPresentCategory.PlayerPower:
                return "茄子攻撃力アップ";
            case BonusPresentCategory.Critical:
                return "クリティカルアップ";
            case BonusPresentCategory.CompanionAttackSpeed:
                return "お供攻撃速度アップ";
            case BonusPresentCategory.GameMoney:
                return "勾玉ゲット";
            case BonusPresentCategory.Bomb:
                return "爆発お札ゲット";
            case BonusPresentCategory.CostumeTicket:
                return "コスチュームチケットゲット";
            default:
                return string.Empty;
        }
    }
}

public class BonusPresentManager : SingletonMonoBehaviour<BonusPresentManager> {

    // 効果時間のタイマー (同じボーナスを受け直したら前のタイマーは止める)
    private readonly Dictionary<BonusPresentCategory, Coroutine> timerDictionary = new Dictionary<BonusPresentCategory, Coroutine>();

    private void Awake() {
        if (CheckInstance()) {
            return;
        }
    }

    /// <summary>
    /// 受け取る
    /// </summary>
    public void BonusPresent(BonusData bonusData) {
        // Because the old timer is stopped before the new power-up, it cannot end the renewed
        // effect early; the effect then lasts a full new effect time from this call.
        if (timerDictionary.TryGetValue(bonusData.BonusPresentCategory, out var timer)) {
            this.SafeStopCoroutine(timer);
        }
        switch (bonusData.BonusPresentCategory) {
            case BonusPresentCategory.ImmediatelyEarnPoints: {
                // Points scale with the current stage count through GameLogic; the two immediate
                // kinds differ only in which GameLogic formula they call.
                var point = GameLogic.BonusImmediatelyEarnPoints(SingletonMonoBehaviour<StageManager>.Instance.StageCount, bonusData.value);
                SingletonMonoBehaviour<PointManager>.Instance.AddPoint(point);
                break;
            }
            case BonusPresentCategory.ImmediatelyEarnPointsExcludingMagnification: {
                var point = GameLogic.BonusImmediatelyEarnPointsExcludingMagnification(SingletonMonoBehaviour<StageManager>.Instance.StageCount, bonusData.value);
                SingletonMonoBehaviour<PointManager>.Instance.AddPoint(point);
                break;
            }
            case BonusPresentCategory.PointUp: {
                // Each timed bonus passes a fixed amount (2 for points and player power, 0.1 for
                // critical, -0.5 for companion attack speed) with the Overwrite state. Its value
                // only sets the duration through BonusEffectiveTime, and the stored coroutine
                // later calls PowerDown with the same executor, slot and category.
                GameLogic.PowerUp(PowerUpExecutor.BonusPresent, 1, PowerUpState.Overwrite, PowerUpCategory.AllPoint, 2);
                timerDictionary[bonusData.BonusPresentCategory] = this.CallWaitForSeconds(GameLogic.BonusEffectiveTime(bonusData.value), () => GameLogic.PowerDown(PowerUpExecutor.BonusPresent, 1, PowerUpCategory.AllPoint));
                break;
            }
            case BonusPresentCategory.PlayerPower: {
                GameLogic.PowerUp(PowerUpExecutor.BonusPresent, 1, PowerUpState.Overwrite, PowerUpCategory.PlayerPower, 2);
                timerDictionary[bonusData.BonusPresentCategory] = this.CallWaitForSeconds(GameLogic.BonusEffectiveTime(bonusData.value), () => GameLogic.PowerDown(PowerUpExecutor.BonusPresent, 1, PowerUpCategory.PlayerPower));
                break;
            }
            case BonusPresentCategory.Critical: {
                GameLogic.PowerUp(PowerUpExecutor.BonusPresent, 1, PowerUpState.Overwrite, PowerUpCategory.Critical, 0.1f);
                timerDictionary[bonusData.BonusPresentCategory] = this.CallWaitForSeconds(GameLogic.BonusEffectiveTime(bonusData.value), () => GameLogic.PowerDown(PowerUpExecutor.BonusPresent, 1, PowerUpCategory.Critical));
                break;
            }
            case BonusPresentCategory.CompanionAttackSpeed: {
                GameLogic.PowerUp(PowerUpExecutor.BonusPresent, 1, PowerUpState.Overwrite, PowerUpCategory.CompanionsAttackSpeed, -0.5f);
                timerDictionary[bonusData.BonusPresentCategory] = this.CallWaitForSeconds(GameLogic.BonusEffectiveTime(bonusData.value), () => GameLogic.PowerDown(PowerUpExecutor.BonusPresent, 1, PowerUpCategory.CompanionsAttackSpeed));
                break;
            }
            case BonusPresentCategory.GameMoney: {
                // For count-based categories value is rounded to an int; e.g. 2.5 becomes 2, since
                // Mathf.RoundToInt rounds halves to even.
                SingletonMonoBehaviour<GameMoneyManager>.Instance.Charge(Mathf.RoundToInt(bonusData.value));
                break;
            }
            case BonusPresentCategory.Bomb: {
                SingletonMonoBehaviour<BombManager>.Instance.AddBomb(Mathf.RoundToInt(bonusData.value));
                SingletonMonoBehaviour<BombManager>.Instance.UpdateUI();
                break;
            }
            case BonusPresentCategory.CostumeTicket: {
                SingletonMonoBehaviour<CostumeTicketManager>.Instance.AddCount(Mathf.RoundToInt(bonusData.value));
                break;
            }
        }
    }
}
