/*
 * Computes the game's balance numbers and keeps every active bonus that changes them in static
 * state. The numbers are player, skill and companion attack, upgrade prices, enemy HP and points,
 * boss values, reincarnation rewards and VIP tiers. Bonuses enter through PowerUp and leave
 * through PowerDown: the Add state folds a value into a scalar field for good, while any other
 * state writes a slot keyed by executor and id into a per-category dictionary, which PowerDown
 * later deletes. Readers combine the scalar with its slots at call time, by product or by sum, and
 * many writers raise an update event so listeners can read again. Costly base curves are stored by
 * GetCache in small per-category lists before bonuses are applied, and AllReset restores the bonus
 * state and drops subscribers and companion callbacks, which must then be registered again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Must stay a static, non-nested, non-generic class because it hosts the ToStatusType and
/// ToStatusString extension methods, which C# only allows in such a class; all state below is
/// shared by every caller.
/// </summary>
public static class GameLogic
{
    #region Cache

    /// <summary>
    /// GameLogic内の計算結果をキャッシュする際のカテゴリ。<br />
    /// 計算コストの高いメソッドを追加する場合は、メソッド名から推測可能な名称でここに追加する。
    /// </summary>
    enum CacheCategory
    {
        /// <summary>
        /// プレイヤーの攻撃力
        /// </summary>
        PlayerAttack = 1,
        /// <summary>
        /// プレイヤーの攻撃力上昇コスト
        /// </summary>
        PlayerAttackCost,
        /// <summary>
        /// プレイヤースキル/レーザーの追加破壊力
        /// </summary>
        PlayerSkillLaser,
        /// <summary>
        /// プレイヤースキル/レーザーの追加破壊力上昇コスト
        /// </summary>
        PlayerSkillLaserCost,
        /// <summary>
        /// プレイヤースキル/マシンガンの追加破壊力
        /// </summary>
        PlayerSkillMachineGun,
        /// <summary>
        /// プレイヤースキル/マシンガンの追加破壊力上昇コスト
        /// </summary>
        PlayerSkillMachineGunCost,
        /// <summary>
        /// たまに獲得ポイント上昇の効果量の増加量
        /// </summary>
        PlayerBuffSkillPointUp,
        /// <summary>
        /// たまに獲得ポイント上昇の増加量上昇コスト
        /// </summary>
        PlayerBuffSkillPointUpCost,
        /// <summary>
        /// たまに攻撃力アップの効果量の増加量
        /// </summary>
        PlayerBuffSkillPowerUp,
        /// <summary>
        /// たまに攻撃力アップの増加量上昇コスト
        /// </summary>
        PlayerBuffSkillPowerUpCost,
        /// <summary>
        /// プレイヤースキル/剣の追加破壊力
        /// </summary>
        PlayerSkillCutter,
        /// <summary>
        /// プレイヤースキル/剣の追加破壊力上昇コスト
        /// </summary>
        PlayerSkillCutterCost,
        /// <summary>
        /// クリティカル確率上昇スキルの増加量
        /// </summary>
        PlayerBuffSkillCriticalUp,
        /// <summary>
        /// クリティカル確率上昇スキルの増加量上昇コスト
        /// </summary>
        PlayerBuffSkillCriticalUpCost,
        /// <summary>
        /// 仲間の攻撃力
        /// </summary>
        CompanionAttack,
        /// <summary>
        /// 仲間の攻撃力上昇コスト
        /// </summary>
        CompanionAttackCost,
        /// <summary>
        /// 魂のアクセサリー強化に必要なコスト
        /// </summary>
        ReincarnationAccessoryCost,
        /// <summary>
        /// 敵の最大HP
        /// </summary>
        EnemyHP
    }

    /// <summary>
    /// キャッシュの最大値
    /// </summary>
    static int MaxCacheCount = 6;
    /// <summary>
    /// キャッシュ格納先
    /// </summary>
    static Dictionary<string, List<Tuple<string, InfiniteFloat>>> cacheDictionary = new Dictionary<string, List<Tuple<string, InfiniteFloat>>>();

    /// <summary>
    /// キャッシュがある場合はキャッシュから値を取る処理<br />
    /// 処理過程で計算が発生する場合は計算してキャッシュに格納してから値を返します。<br />
    /// なお、処理結果はInfiniteFloatなので、floatで欲しい場合は変換する処理を入れてください。
    /// </summary>
    /// <param name="cacheCategory">キャッシュのカテゴリ</param>
    /// <param name="cacheKey">カテゴリ内のキー</param>
    /// <param name="calc">計算する場合のfunc</param>
    /// <returns>InfiniteFloat</returns>
    static InfiniteFloat GetCache(CacheCategory cacheCategory, string cacheKey, System.Func<InfiniteFloat> calc)
    {
        // Turns the enum into its numeric string through ToCacheKey(int), so PlayerAttack becomes
        // the category key "1" and EnemyHP becomes "18". Per-supporter categories built with
        // ToCacheKey(category, id) look like "15_3", so they never share a list with these plain
        // keys.
        return GetCache(ToCacheKey((int)cacheCategory), cacheKey, calc);
    }

    /// <summary>
    /// キャッシュがある場合はキャッシュから値を取る処理<br />
    /// 処理過程で計算が発生する場合は計算してキャッシュに格納してから値を返します。<br />
    /// なお、処理結果はInfiniteFloat型です。floatで欲しい場合は変換する処理を入れてください。<br />
    /// カテゴリキー内でキャッシュの上限を決めているため、上限を超えた場合古いデータから削除されます。
    /// </summary>
    /// <param name="categoryKey">カテゴリキー</param>
    /// <param name="cacheKey">カテゴリ内のキー</param>
    /// <param name="calc">計算する場合のfunc</param>
    /// <returns></returns>
    static InfiniteFloat GetCache(string categoryKey, string cacheKey, System.Func<InfiniteFloat> calc)
    {
        // A category's list is created the first time it is asked for and is never removed
        // afterwards. AllReset does not touch cacheDictionary, so cached base values live for the
        // rest of the run.
        if (!cacheDictionary.ContainsKey(categoryKey))
        {
            cacheDictionary.Add(categoryKey, new List<Tuple<string, InfiniteFloat>>());
        }

        var categoryData = cacheDictionary[categoryKey];
        // Linear search over at most MaxCacheCount entries. A hit returns the stored value without
        // moving it, so eviction follows the order in which keys were inserted, not the order in
        // which they were last used.
        foreach (var chacheData in categoryData)
        {
            if (chacheData.Item1 != cacheKey)
                continue;

            return chacheData.Item2;
        }

        // On a miss, calc runs exactly once at this point. If it throws, nothing is added and the
        // exception reaches the caller, so the next request for the same key tries again.
        var result = Tuple.Create(cacheKey, calc());
        categoryData.Add(result);
        // With six keys already cached, adding a seventh removes index 0, the key inserted
        // earliest. The list is back to six right away, so a caller cycling through seven or more
        // keys of one category recomputes on every call.
        if (categoryData.Count > MaxCacheCount)
        {
            categoryData.RemoveAt(0);
        }
        return result.Item2;
    }

    /// <summary>
    /// int型要素を１つ受けてキャッシュキーを生成
    /// </summary>
    /// <param name="cacheCategory">キャッシュのカテゴリーを補足するためのデータ</param>
    /// <param name="i1">キー生成元の要素</param>
    /// <returns>$"{cacheCategory}_{i1}"</returns>
    static string ToCacheKey(CacheCategory cacheCategory, int i1)
    {
        // The category is cast to int first, so CompanionAttack with supporter 3 yields "15_3"
        // rather than the enum name; each supporter therefore gets its own six-entry list.
        return string.Format("{0}_{1}", (int)cacheCategory, i1);
    }

    /// <summary>
    /// int型要素を１つ受けてキャッシュキーを生成
    /// </summary>
    /// <param name="i1">キー生成元の要素</param>
    /// <returns>$"{i1}"</returns>
    static string ToCacheKey(int i1)
    {
        return i1.ToString();
    }

    /// <summary>
    /// intを２つ持つ場合のキャッシュキーを生成
    /// </summary>
    /// <param name="i1">キー生成元の要素</param>
    /// <param name="i2">2つ目の要素</param>
    /// <returns>$"{i1}_{i2}"</returns>
    static string ToCacheKey(int i1, int i2)
    {
        // Used as the key inside a category, for example level 12 with upCount 1 gives "12_1". The
        // separator keeps pairs such as (1, 23) and (12, 3) from colliding.
        return string.Format("{0}_{1}", i1, i2);
    }
    #endregion //Cache

    #region AddMethod
    /// <summary>
    /// Builds the slot key for dictionary-based bonuses; string.Format renders the enum by name, so
    /// PlayerSkill with id 3 gives "PlayerSkill_3". Re-applying with the same executor and id
    /// overwrites that slot instead of stacking. The ExcludingActiveSkill readers find skill and
    /// enhancement slots by searching for the executor name inside this string, so changing the
    /// format changes what they filter.
    /// </summary>
    static string ExecutorToKey(PowerUpExecutor executor, int executorId)
    {
        return string.Format("{0}_{1}", executor, executorId);
    }

    #region AllReset
    /// <summary>
    /// Returns all bonus state to its start: slot dictionaries emptied, multiplicative scalars back
    /// to one, additive ones to their initial values, and most update events set to null. Listeners
    /// and companion update actions must be registered again after this call. The GetCache store is
    /// left as it is.
    /// </summary>
    public static void AllReset()
    {
        AllResetAttackMagnifications();
        AllResetCompanion();
        ResetSkill();
        ResetSkillCooldownTime();
        ResetCritical();
        AllResetUpgradeCostMagnifications();
        ResetEnemyMagnifications();
        AllResetPointMagnifications();
        ResetBonusMagnifications();
        // Stage skip and post-reincarnation point counts have no helper of their own, so their
        // integer-sum dictionaries are cleared here directly.
        stageSkipDictionary.Clear();
        pointAfterReincarnationDictionary.Clear();
    }

    private static void AllResetAttackMagnifications()
    {
        allAttackMagnificationDictionary.Clear();
        allAttackMagnification = InfiniteFloat.One;
        playerAttackMagnificationDictionary.Clear();
        playerAttackMagnification = InfiniteFloat.One;
        // Assigning null inside the declaring class drops every subscriber at once; no final
        // notification is raised, so UI bound to these events stops updating until it subscribes
        // again.
        OnUpdatePlayerAttack = null;
        allCompanionsAttackMagnificationDictionary.Clear();
        allCompanionsAttackMagnification = InfiniteFloat.One;
        companionAttackMagnificationDictionary.Clear();
        allCompanionAttackMagnificationDictionary.Clear();
        OnUpdateCompanionsAttack = null;
        // Clearing the per-companion callbacks means any companion-specific PowerUp or PowerDown
        // made before SetUpdateCompanionPowerMagnificationAction is called again throws
        // KeyNotFoundException when the callback is looked up.
        updateCompanionPowerActionDictionary.Clear();
        randomShotPowerUpMagnificationDictionary.Clear();
        criticalDamageMagnificationDictionary.Clear();
        // Plain float scalar; back at 1, CriticalMagnification(power) returns power times
        // CRITICAL_MAGNIFICATION_RATE times the slot product.
        criticalDamageMagnification = 1.0f;
    }

    private static void AllResetCompanion()
    {
        companionsAttackSpeedMagnificationDictionary.Clear();
        OnUpdateCompanionsAttackSpeedMagnification = null;
        sleepingDuringCompanionsPowerUpMagnificationDictionary.Clear();
        // Unlike the events, this Action is put back to ActionExtensions.EmptyAction rather than
        // null, because its writers invoke it without a null check.
        OnUpdateSleepingDuringCompanionsPowerUpMagnification = ActionExtensions.EmptyAction;
    }

    private static void ResetSkill()
    {
        skillPowerUpEffectiveTimeMagnificationDictionary.Clear();
        // This scalar is added, not multiplied, by SkillPowerUpEffectiveTimeMagnification, so its
        // reset value of 1 becomes part of the reported effective time.
        skillPowerUpEffectiveTimeMagnification = 1.0f;
        OnUpdateSkillPowerUpEffectiveTime = null;
        skillPointUpMagnificationDictionary.Clear();
        skillPointUpMagnification = 1.0f;
        OnUpdateSkillPointUp = null;
        skillMachineGunMagnificationDictionary.Clear();
        skillMachineGunMagnification = 1.0f;
        OnUpdateSkillMachineGun = null;
        skillLaserMagnificationDictionary.Clear();
        skillLaserMagnification = 1.0f;
        OnUpdateSkillLaser = null;
        skillCutterMagnificationDictionary.Clear();
        skillCutterMagnification = 1.0f;
        OnUpdateSkillCutter = null;
        // The critical-up effective time has no scalar; only its slots and event are cleared.
        skillCriticalUpEffectiveTimeMagnificationDictionary.Clear();
        OnUpdateSkillCriticalUpEffectiveTime = null;
    }

    private static void ResetSkillCooldownTime()
    {
        skillCooldownTimeMagnificationDictionary.Clear();
        // Reset to 1, a value that SkillCooldownTimeMagnification adds into every skill's
        // cooldown.
        skillCooldownTimeMagnification = 1.0f;
        OnUpdateSkillCooldownTime = null;
        skillPowerUpCooldownTimeMagnificationDictionary.Clear();
        skillPointUpCooldownTimeMagnificationDictionary.Clear();
        skillMachineGunCooldownTimeMagnificationDictionary.Clear();
        skillLaserCooldownTimeMagnificationDictionary.Clear();
        skillCutterCooldownTimeMagnificationDictionary.Clear();
        skillCriticalUpCooldownTimeMagnificationDictionary.Clear();
    }

    private static void ResetCritical()
    {
        criticalMagnificationDictionary.Clear();
        // The critical chance bonus is additive, so its neutral value is 0 rather than 1.
        criticalMagnification = 0.0f;
    }

    private static void AllResetUpgradeCostMagnifications()
    {
        playerUpgradeCostMagnificationDictionary.Clear();
        playerUpgradeCostMagnification = InfiniteFloat.One;
        OnUpdatePlayerUpgradeCost = null;
        companionsUpgradeCostMagnificationDictionary.Clear();
        companionsUpgradeCostMagnification = InfiniteFloat.One;
        OnUpdateCompanionsUpgradeCost = null;
    }

    private static void ResetEnemyMagnifications()
    {
        enemyHPMagnificationDictionary.Clear();
        bonusEnemyMagnificationDictionary.Clear();
        bonusEnemyPointMagnificationDictionary.Clear();
        // The only enemy-side scalar; every other enemy bonus exists only as dictionary slots.
        enhancementSubEnemyMagnification = 1.0f;
        enhancementSubEnemyMagnificationDictionary.Clear();
        bossBattleTimeMagnificationDictionary.Clear();
        enemyDamagePointMagnificationDictionary.Clear();
    }

    private static void AllResetPointMagnifications()
    {
        pointAllMagnificationDictionary.Clear();
        pointAllMagnification = InfiniteFloat.One;
        pointEnemyMagnificationDictionary.Clear();
        pointEnemyMagnification = InfiniteFloat.One;
        pointBossMagnificationDictionary.Clear();
        pointBossMagnification = InfiniteFloat.One;
        reincarnationPointMagnificationDictionary.Clear();
        reincarnationPointMagnification = InfiniteFloat.One;
    }

    private static void ResetBonusMagnifications()
    {
        // Comeback and bonus-item effects are slot-only, so clearing the four dictionaries fully
        // resets them.
        maxComebackBonusTimeMagnificationDictionary.Clear();
        comebackBonusMagnificationDictionary.Clear();
        bonusImmediatelyEarnPointsMagnificationDictionary.Clear();
        bonusEffectiveTimeMagnificationDictionary.Clear();
    }
    #endregion //AllReset

    #region PowerUp&Down
    /// <summary>
    /// Single entry point for applying a bonus. The magnification travels unchanged to the chosen
    /// helper except for the negative adjustment below, and the helper decides whether it is
    /// multiplied or summed.
    /// </summary>
    public static void PowerUp(PowerUpExecutor executor, int executorId, PowerUpState powerUpState, PowerUpCategory powerUpCategory, float magnification)
    {
        // A negative value has 1 added before dispatch, so -0.2 arrives as 0.8 and 0.5 stays 0.5;
        // inputs between -1 and 0 thus become multipliers between 0 and 1.
        if (magnification < 0.0f)
        {
            magnification += 1.0f;
        }

        // Add folds the value into a scalar that PowerDown can never remove; only AllReset
        // restores it. Every other PowerUpState goes to the slot-based branch, which PowerDown can
        // undo.
        if (powerUpState == PowerUpState.Add)
        {
            // The Add branch covers only categories that own a scalar. Categories such as
            // CompanionsAttackSpeed, StageSkip or EnemyHP land in the default branch here, which
            // logs a warning and changes nothing.
            switch (powerUpCategory)
            {
                case PowerUpCategory.AllPower: AddAttackMagnificationAll(magnification); break;
                case PowerUpCategory.PlayerPower: AddAttackMagnificationPlayer(magnification); break;
                case PowerUpCategory.CompanionsPower: AddAttackMagnificationAllCompanions(magnification); break;
                // executorId is taken as the companion id here. The update callback for that id
                // must already be registered, or the helper throws KeyNotFoundException.
                case PowerUpCategory.CompanionPower: AddAttackMagnificationCompanion(executorId, magnification); break;
                case PowerUpCategory.Critical: AddCriticalMagnification(magnification); break;
                case PowerUpCategory.PlayerUpgradeCost: AddPlayerUpgradeCostMagnification(magnification); break;
                case PowerUpCategory.CompanionsUpgradeCost: AddCompanionsUpgradeCostMagnification(magnification); break;
                case PowerUpCategory.AllPoint: AddPointAllMagnification(magnification); break;
                case PowerUpCategory.EnemyPoint: AddPointEnemyMagnification(magnification); break;
                case PowerUpCategory.BossPoint: AddPointBossMagnification(magnification); break;
                case PowerUpCategory.SkillCooldownTime: AddSkillCooldownTimeMagnification(magnification); break;
                case PowerUpCategory.ReincarnationPoint: AddReincarnationPointMagnification(magnification); break;
                case PowerUpCategory.SkillPowerUpEffectiveTime: AddSkillPowerUpEffectiveTimeMagnification(magnification); break;
                case PowerUpCategory.SkillPointUp: AddSkillPointUpMagnification(magnification); break;
                case PowerUpCategory.SkillMachineGun: AddSkillMachineGunMagnification(magnification); break;
                case PowerUpCategory.SkillLaser: AddSkillLaserMagnification(magnification); break;
                case PowerUpCategory.SkillCutter: AddSkillCutterMagnification(magnification); break;
                case PowerUpCategory.CriticalDamage: AddCriticalDamageMagnification(magnification); break;
                case PowerUpCategory.EnhancementSubEnemy: AddEnhancementSubEnemyMagnification(magnification); break;
                default: Debug.LogWarning($"Invalid PowerUp. executor:{executor} executorId:{executorId} powerupState:{powerUpState} powerupCategory:{powerUpCategory}"); break;
            }
        }
        else
        {
            // Overwrite semantics: calling twice with the same executor and executorId replaces
            // the earlier slot, while a different executor or id adds a separate factor or
            // summand.
            switch (powerUpCategory)
            {
                case PowerUpCategory.AllPower: OverwriteAttackMagnificationAll(executor, executorId, magnification); break;
                case PowerUpCategory.PlayerPower: OverwriteAttackMagnificationPlayer(executor, executorId, magnification); break;
                case PowerUpCategory.CompanionsPower: OverwriteAttackMagnificationAllCompanions(executor, executorId, magnification); break;
                case PowerUpCategory.CompanionPower: OverwriteAttackMagnificationCompanion(executor, executorId, magnification); break;
                case PowerUpCategory.Critical: OverwriteCriticalMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.PlayerUpgradeCost: OverwritePlayerUpgradeCostMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.CompanionsUpgradeCost: OverwriteCompanionsUpgradeCostMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.AllPoint: OverwritePointAllMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.EnemyPoint: OverwritePointEnemyMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.BossPoint: OverwritePointBossMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillCooldownTime: OverwriteSkillCooldownTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.ReincarnationPoint: OverwriteReincarnationPointMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.CompanionsAttackSpeed: OverwriteCompanionsAttackSpeedMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.MaxComebackBonusTime: OverwriteMaxComebackBonusTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.ComebackBonus: OverwriteComebackBonusMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillPowerUpEffectiveTime: OverwriteSkillPowerUpEffectiveTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillPowerUpCooldownTime: OverwriteSkillPowerUpCooldownTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillPointUp: OverwriteSkillPointUpMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillPointUpCooldownTime: OverwriteSkillPointUpCooldownTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillMachineGun: OverwriteSkillMachineGunMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillMachineGunCooldownTime: OverwriteSkillMachineGunCooldownTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillLaser: OverwriteSkillLaserMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillLaserCooldownTime: OverwriteSkillLaserCooldownTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillCutter: OverwriteSkillCutterMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillCutterCooldownTime: OverwriteSkillCutterCooldownTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillCriticalUpEffectiveTime: OverwriteSkillCriticalUpEffectiveTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SkillCriticalUpCooldownTime: OverwriteSkillCriticalUpCooldownTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.BossBattleTime: OverwriteBossBattleTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.BonusEnemy: OverwriteBonusEnemyMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.BonusEnemyPoint: OverwriteBonusEnemyPointMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.StageSkip: OverwriteStageSkip(executor, executorId, magnification); break;
                case PowerUpCategory.BonusImmediatelyEarnPoints: OverwriteBonusImmediatelyEarnPointsMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.BonusEffectiveTime: OverwriteBonusEffectiveTimeMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.RandomShotPowerUp: OverwriteRandomShotPowerUpMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.SleepingDuringCompanionsPowerUp: OverwriteSleepingDuringCompanionsPowerUpMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.CriticalDamage: OverwriteCriticalDamageMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.EnemyDamagePoint: OverwriteEnemyDamagePointMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.PointAfterReincarnation: OverwritePointAfterReincarnation(executor, executorId, magnification); break;
                case PowerUpCategory.EnemyHP: OverwriteEnemyHPMagnification(executor, executorId, magnification); break;
                case PowerUpCategory.EnhancementSubEnemy: OverwriteEnhancementSubEnemyMagnification(executor, executorId, magnification); break;
                default: Debug.LogWarning($"Invalid PowerUp. executor:{executor} executorId:{executorId} powerupState:{powerUpState} powerupCategory:{powerUpCategory}"); break;
            }
        }
    }

    /// <summary>
    /// Removes the slot that a non-Add PowerUp created for this executor and id; scalars changed
    /// through Add stay as they are. For most categories a missing key is simply ignored.
    /// </summary>
    public static void PowerDown(PowerUpExecutor executor, int executorId, PowerUpCategory powerUpCategory)
    {
        switch (powerUpCategory)
        {
            case PowerUpCategory.AllPower: RemoveAttackMagnificationAll(executor, executorId); break;
            case PowerUpCategory.PlayerPower: RemoveAttackMagnificationPlayer(executor, executorId); break;
            case PowerUpCategory.CompanionsPower: RemoveAttackMagnificationAllCompanions(executor, executorId); break;
            // CompanionPower is the exception to ignoring missing keys: it indexes the companion's
            // outer dictionary directly and throws KeyNotFoundException if that companion never
            // received a slot.
            case PowerUpCategory.CompanionPower: RemoveAttackMagnificationCompanion(executor, executorId); break;
            case PowerUpCategory.Critical: RemoveCriticalMagnification(executor, executorId); break;
            case PowerUpCategory.PlayerUpgradeCost: RemovePlayerUpgradeCostMagnification(executor, executorId); break;
            case PowerUpCategory.CompanionsUpgradeCost: RemoveCompanionsUpgradeCostMagnification(executor, executorId); break;
            case PowerUpCategory.AllPoint: RemovePointAllMagnification(executor, executorId); break;
            case PowerUpCategory.EnemyPoint: RemovePointEnemyMagnification(executor, executorId); break;
            case PowerUpCategory.BossPoint: RemovePointBossMagnification(executor, executorId); break;
            case PowerUpCategory.SkillCooldownTime: RemoveSkillCooldownTimeMagnification(executor, executorId); break;
            case PowerUpCategory.ReincarnationPoint: RemoveReincarnationPointMagnification(executor, executorId); break;
            case PowerUpCategory.CompanionsAttackSpeed: RemoveCompanionsAttackSpeedMagnification(executor, executorId); break;
            case PowerUpCategory.MaxComebackBonusTime: RemoveMaxComebackBonusTimeMagnification(executor, executorId); break;
            case PowerUpCategory.ComebackBonus: RemoveComebackBonusMagnification(executor, executorId); break;
            case PowerUpCategory.SkillPowerUpEffectiveTime: RemoveSkillPowerUpEffectiveTimeMagnification(executor, executorId); break;
            case PowerUpCategory.SkillPowerUpCooldownTime: RemoveSkillPowerUpCooldownTimeMagnification(executor, executorId); break;
            case PowerUpCategory.SkillPointUp: RemoveSkillPointUpMagnification(executor, executorId); break;
            case PowerUpCategory.SkillPointUpCooldownTime: RemoveSkillPointUpCooldownTimeMagnification(executor, executorId); break;
            case PowerUpCategory.SkillMachineGun: RemoveSkillMachineGunMagnification(executor, executorId); break;
            case PowerUpCategory.SkillMachineGunCooldownTime: RemoveSkillMachineGunCooldownTimeMagnification(executor, executorId); break;
            case PowerUpCategory.SkillLaser: RemoveSkillLaserMagnification(executor, executorId); break;
            case PowerUpCategory.SkillLaserCooldownTime: RemoveSkillLaserCooldownTimeMagnification(executor, executorId); break;
            case PowerUpCategory.SkillCutter: RemoveSkillCutterMagnification(executor, executorId); break;
            case PowerUpCategory.SkillCutterCooldownTime: RemoveSkillCutterCooldownTimeMagnification(executor, executorId); break;
            case PowerUpCategory.SkillCriticalUpEffectiveTime: RemoveSkillCriticalUpEffectiveTimeMagnification(executor, executorId); break;
            case PowerUpCategory.SkillCriticalUpCooldownTime: RemoveSkillCriticalUpCooldownTimeMagnification(executor, executorId); break;
            case PowerUpCategory.BossBattleTime: RemoveBossBattleTimeMagnification(executor, executorId); break;
            case PowerUpCategory.BonusEnemy: RemoveBonusEnemyMagnification(executor, executorId); break;
            case PowerUpCategory.BonusEnemyPoint: RemoveBonusEnemyPointMagnification(executor, executorId); break;
            case PowerUpCategory.StageSkip: RemoveStageSkip(executor, executorId); break;
            case PowerUpCategory.BonusImmediatelyEarnPoints: RemoveBonusImmediatelyEarnPointsMagnification(executor, executorId); break;
            case PowerUpCategory.BonusEffectiveTime: RemoveBonusEffectiveTimeMagnification(executor, executorId); break;
            case PowerUpCategory.RandomShotPowerUp: RemoveRandomShotPowerUpMagnification(executor, executorId); break;
            case PowerUpCategory.SleepingDuringCompanionsPowerUp: RemoveSleepingDuringCompanionsPowerUpMagnification(executor, executorId); break;
            case PowerUpCategory.CriticalDamage: RemoveCriticalDamageMagnification(executor, executorId); break;
            case PowerUpCategory.EnemyDamagePoint: RemoveEnemyDamagePointMagnification(executor, executorId); break;
            case PowerUpCategory.PointAfterReincarnation: RemovePointAfterReincarnation(executor, executorId); break;
            case PowerUpCategory.EnemyHP: RemoveEnemyHPMagnification(executor, executorId); break;
            case PowerUpCategory.EnhancementSubEnemy: RemoveEnhancementSubEnemyMagnification(executor, executorId); break;
            default: Debug.LogWarning($"Invalid PowerDown. executor:{executor} executorId:{executorId} powerupCategory:{powerUpCategory}"); break;
        }
    }
    #endregion //PowerUp&Down
    #endregion //AddMethod

    #region UpdatePlayerAttack
    /// <summary>
    /// Parameterless notification shared by most update events; subscribers read again whatever
    /// value they display.
    /// </summary>
    public delegate void UpdateParameterEventHandler();
    /// <summary>
    /// Raised whenever a player or all-characters attack bonus changes, including removals of keys
    /// that were absent.
    /// </summary>
    public static event UpdateParameterEventHandler OnUpdatePlayerAttack;

    /// <summary>
    /// Product of the all-characters and player scalars and of every slot in the two matching
    /// dictionaries; with nothing registered the result is 1.
    /// </summary>
    private static InfiniteFloat PlayerAttackMagnification()
    {
        InfiniteFloat magnification = allAttackMagnification * playerAttackMagnification;
        magnification *= CalcMagnification(allAttackMagnificationDictionary);
        magnification *= CalcMagnification(playerAttackMagnificationDictionary);
        return magnification;
    }

    /// <summary>
    /// Same product as PlayerAttackMagnification, except that slots whose key contains the
    /// PlayerSkill or Enhancement executor name are skipped; both Add-path scalars are still
    /// included.
    /// </summary>
    private static InfiniteFloat PlayerAttackMagnificationExcludingActiveSkill()
    {
        var magnification = allAttackMagnification * playerAttackMagnification;
        foreach (var attackMagnification in allAttackMagnificationDictionary)
        {
            // Substring test on the ExecutorToKey string, so any executor whose name contains
            // "PlayerSkill" is also excluded.
            if (!attackMagnification.Key.Contains(PowerUpExecutor.PlayerSkill.ToString()))
            {
                if (!attackMagnification.Key.Contains(PowerUpExecutor.Enhancement.ToString()))
                {
                    magnification *= attackMagnification.Value;
                }
            }
        }

        foreach (var attackMagnification in playerAttackMagnificationDictionary)
        {
            if (!attackMagnification.Key.Contains(PowerUpExecutor.PlayerSkill.ToString()))
            {
                if (!attackMagnification.Key.Contains(PowerUpExecutor.Enhancement.ToString()))
                {
                    magnification *= attackMagnification.Value;
                }
            }
        }
        return magnification;
    }

    /// <summary>
    /// The all-characters scalar feeds both the player and the companion multipliers, so both
    /// events fire.
    /// </summary>
    static void AddAttackMagnificationAll(float magnification)
    {
        allAttackMagnification *= magnification;
        if (OnUpdatePlayerAttack != null)
        {
            OnUpdatePlayerAttack();
        }
        if (OnUpdateCompanionsAttack != null)
        {
            OnUpdateCompanionsAttack();
        }
    }

    static void OverwriteAttackMagnificationAll(PowerUpExecutor executor, int executorId, float magnification)
    {
        // Wrapped in InfiniteFloat because the attack slot dictionaries hold InfiniteFloat values,
        // unlike most other slot dictionaries, which hold float.
        allAttackMagnificationDictionary[ExecutorToKey(executor, executorId)] = InfiniteFloat.CreateInstance(magnification);
        if (OnUpdatePlayerAttack != null)
        {
            OnUpdatePlayerAttack();
        }
        if (OnUpdateCompanionsAttack != null)
        {
            OnUpdateCompanionsAttack();
        }
    }

    static void RemoveAttackMagnificationAll(PowerUpExecutor executor, int executorId)
    {
        // Dictionary.Remove on a missing key just returns false; the events below still fire.
        allAttackMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdatePlayerAttack != null)
        {
            OnUpdatePlayerAttack();
        }
        if (OnUpdateCompanionsAttack != null)
        {
            OnUpdateCompanionsAttack();
        }
    }

    static void AddAttackMagnificationPlayer(float magnification)
    {
        // Affects only the player multiplier, so only the player event fires.
        playerAttackMagnification *= magnification;
        if (OnUpdatePlayerAttack != null)
        {
            OnUpdatePlayerAttack();
        }
    }

    static void OverwriteAttackMagnificationPlayer(PowerUpExecutor executor, int executorId, float magnification)
    {
        playerAttackMagnificationDictionary[ExecutorToKey(executor, executorId)] = InfiniteFloat.CreateInstance(magnification);
        if (OnUpdatePlayerAttack != null)
        {
            OnUpdatePlayerAttack();
        }
    }

    static void RemoveAttackMagnificationPlayer(PowerUpExecutor executor, int executorId)
    {
        playerAttackMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdatePlayerAttack != null)
        {
            OnUpdatePlayerAttack();
        }
    }
    #endregion //UpdatePlayerAttack

    #region UpdatePlayerUpgradeCost
    /// <summary>
    /// Raised when the player upgrade cost multiplier changes, so price labels can be recomputed.
    /// </summary>
    public static event UpdateParameterEventHandler OnUpdatePlayerUpgradeCost;
    static InfiniteFloat PlayerUpgradeCostMagnification()
    {
        // Scalar times every slot; one slot at 0.8 with the scalar at 1 makes player upgrades cost
        // 80% of the base price.
        InfiniteFloat magnification = playerUpgradeCostMagnification;
        magnification *= CalcMagnification(playerUpgradeCostMagnificationDictionary);
        return magnification;
    }

    static void AddPlayerUpgradeCostMagnification(float magnification)
    {
        playerUpgradeCostMagnification *= magnification;
        if (OnUpdatePlayerUpgradeCost != null)
        {
            OnUpdatePlayerUpgradeCost();
        }
    }

    static void OverwritePlayerUpgradeCostMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        // Stored as float, then multiplied into an InfiniteFloat when
        // PlayerUpgradeCostMagnification is read.
        playerUpgradeCostMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdatePlayerUpgradeCost != null)
        {
            OnUpdatePlayerUpgradeCost();
        }
    }

    static void RemovePlayerUpgradeCostMagnification(PowerUpExecutor executor, int executorId)
    {
        playerUpgradeCostMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdatePlayerUpgradeCost != null)
        {
            OnUpdatePlayerUpgradeCost();
        }
    }
    #endregion //UpdatePlayerUpgradeCost

    #region PlayerAndSkill
    /// <summary>
    /// プレイヤーの攻撃力(倍率適用前)
    /// </summary>
    /// <param name="level">プレイヤーレベル</param>
    /// <returns></returns>
    static InfiniteFloat DefaultPlayerAttack(int level)
    {
        // Base attack before bonuses, cached per level under category "1". The formula is
        // (1.08^level - 1) times 0.9021^(level - 1) times the price of the single upgrade from
        // level - 1, divided by 0.3 and floored; level 0 gives 1.08^0 - 1 = 0. Bonuses are applied
        // outside, so this cached value does not depend on them.
        return GetCache(CacheCategory.PlayerAttack, ToCacheKey(level), () =>
        {
            var result = (
                (
                    (InfiniteFloat.CreateInstance(PLAYER_ATTACK_MAGNIFICATION).Pow(level) - 1f)
                    * (InfiniteFloat.CreateInstance(PLAYER_ATTACK_DOWN_RATE_1).Pow(level - 1))
                ) * DefaultPlayerAttackCost(level - 1, 1)
                / PLAYER_ATTACK_DEFAULT_DIVISION);
            return result.Floor();
        });
    }

    /// <summary>
    /// それぞれのプレイヤーの攻撃力の計算
    /// </summary>
    /// <param name="level">プレイヤーのレベル</param>
    /// <returns>ゲーム内で使用するプレイヤーの攻撃力</returns>
    public static InfiniteFloat PlayerAttack(int level)
    {
        // Cached base times the current PlayerAttackMagnification, floored again because the
        // multiplier can introduce a fraction.
        return (DefaultPlayerAttack(level) * PlayerAttackMagnification()).Floor();
    }

    /// <summary>
    /// それぞれのプレイヤーの攻撃力の計算
    /// </summary>
    /// <param name="level">キャラクターレベル</param>
    /// <returns>ゲームで使用する想定のプレイヤーの攻撃力から、アクティブスキルによる増加分を除いたプレイヤー攻撃力</returns>
    public static InfiniteFloat PlayerAttackExcludingActiveSkill(int level)
    {
        // Uses the filtered multiplier, so PlayerSkill and Enhancement slots do not count; the
        // base curve is the same cached value.
        return (DefaultPlayerAttack(level) * PlayerAttackMagnificationExcludingActiveSkill()).Floor();
    }

    /// <summary>
    /// プレイヤー攻撃力上昇にかかるコスト(倍率適用前)
    /// </summary>
    /// <param name="level">プレイヤーのレベル</param>
    /// <param name="upCount">アップ回数</param>
    /// <returns>コスト</returns>
    static InfiniteFloat DefaultPlayerAttackCost(int level, int upCount)
    {
        // Total price of upCount consecutive upgrades starting at level, cached under "2" with key
        // "level_upCount". Step d costs floor(4 * 1.077^(level + d) * divisor + (level + d + 1) /
        // 2), where the last division is on integers.
        return GetCache(CacheCategory.PlayerAttackCost, ToCacheKey(level, upCount), () =>
        {
            int dLevel = 0;
            // Integer division: levels 0 to 9 give 1, 10 to 19 give 2, and so on, adding one more
            // times the base price every ten levels.
            int divisor = (level / 10) + 1;
            InfiniteFloat magnification = InfiniteFloat.CreateInstance(PLAYER_ATTACK_COST_MAGNIFICATION);
            InfiniteFloat baseCost = PLAYER_ATTACK_COST_DEFAULT * magnification.Pow(level);
            InfiniteFloat result = InfiniteFloat.Zero;
            // A do-while runs at least once, so an upCount of 0 or less still returns the price of
            // one step.
            do
            {
                // The half-level term is divided as integers before the cast: level 12 with dLevel
                // 0 adds 6, level 13 adds 7. Worked: level 0 and upCount 1 give divisor 1, base 4
                // and term 0, so the price is 4.
                result += (((baseCost * divisor) + (float)((level + dLevel + 1) / 2)).Floor());
                // Base grows by 1.077 per step, so the next step prices level + dLevel + 1.
                baseCost *= magnification; //上昇率を掛け合わせ
                // Computed after the step, for the next one: with level 9 and upCount 2, step 0
                // uses divisor 1 and step 1 uses (9 + 0 + 1) / 10 + 1 = 2.
                divisor = ((level + dLevel + 1) / 10) + 1;
            } while (++dLevel < upCount);

            return result;
        });
    }

    /// <summary>
    /// プレイヤーの指定した回数ぶんの攻撃力上昇コストの計算
    /// </summary>
    /// <param name="level">レベルアップ前のプレイヤーレベル</param>
    /// <param name="upCount">アップ回数</param>
    /// <returns>指定回数進化させる場合のPPC</returns>
    public static InfiniteFloat PlayerAttackCost(int level, int upCount)
    {
        // Cached base sum times PlayerUpgradeCostMagnification, floored; only the multiplier is
        // read fresh on each call.
        return (DefaultPlayerAttackCost(level, upCount) * PlayerUpgradeCostMagnification()).Floor();
    }

    /// <summary>
    /// バフスキル/たまに攻撃力アップの効果量の計算
    /// </summary>
    /// <param name="level">レベル</param>
    /// <returns>攻撃力の倍率</returns>
    public static InfiniteFloat PlayerBuffSkillPowerUp(int level)
    {
        // Level 0 returns 0 instead of the base 2. Level 10 gives 2 + 0.05 * 10 = 2.5. No bonus
        // multiplier is applied to this value.
        if (level == 0)
            return InfiniteFloat.CreateInstance(0f);
        return InfiniteFloat.CreateInstance(2 + 0.05f * level);
    }

    /// <summary>
    /// プレイヤーバフスキル/たまに攻撃力アップの指定段階のコストを求める
    /// </summary>
    /// <param name="level">レベルアップ前のプレイヤーレベル</param>
    /// <param name="upCount">アップ回数</param>
    /// <returns>指定回数進化させる場合のコスト</returns>
    public static InfiniteFloat PlayerBuffSkillPowerUpCost(int level, int upCount)
    {
        // Cached under "10". Step d costs floor(0.014 * 120^(level + 2 + d) * (level + 1 + d));
        // level 0 with upCount 1 gives 0.014 * 14400 * 1 = 201.6, floored to 201.
        return GetCache(CacheCategory.PlayerBuffSkillPowerUpCost, ToCacheKey(level, upCount), () =>
        {
            int dLevel = 0;
            InfiniteFloat baseCost = InfiniteFloat.CreateInstance(BUFF_SKILL_POWER_UP_COST_MAGIFICATION).Pow(level + 2) * BUFF_SKILL_POWER_UP_COST_UPRATE;
            InfiniteFloat result = InfiniteFloat.Zero;
            do
            {
                result += (baseCost * (level + 1 + dLevel)).Floor();
                // Each further step multiplies the base by 120 and the level weight rises by one,
                // so two steps from level 0 add floor(0.014 * 1728000 * 2) = 48384 for a total of
                // 48585.
                baseCost *= BUFF_SKILL_POWER_UP_COST_MAGIFICATION; //上昇率を掛け合わせ
            } while (++dLevel < upCount);

            return result;
        });
    }
    #endregion //PlayerAndSkill

    #region UpdatePlayerSkillPowerUpEffectiveTime
    public static event UpdateParameterEventHandler OnUpdateSkillPowerUpEffectiveTime;

    /// <summary>
    /// Sum, not product: the scalar (1 after reset) plus every slot, read as extra time.
    /// </summary>
    static float SkillPowerUpEffectiveTimeMagnification()
    {
        float time = skillPowerUpEffectiveTimeMagnification;
        foreach (var skillTime in skillPowerUpEffectiveTimeMagnificationDictionary)
        {
            time += skillTime.Value;
        }
        return time;
    }

    static void AddSkillPowerUpEffectiveTimeMagnification(float magnification)
    {
        // Added rather than multiplied, matching how the reader sums this quantity.
        skillPowerUpEffectiveTimeMagnification += magnification;
        if (OnUpdateSkillPowerUpEffectiveTime != null)
        {
            OnUpdateSkillPowerUpEffectiveTime();
        }
    }

    static void OverwriteSkillPowerUpEffectiveTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        // Slot values are seconds added to the duration; re-applying with the same executor and id
        // replaces the old amount.
        skillPowerUpEffectiveTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillPowerUpEffectiveTime != null)
        {
            OnUpdateSkillPowerUpEffectiveTime();
        }
    }

    static void RemoveSkillPowerUpEffectiveTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        skillPowerUpEffectiveTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillPowerUpEffectiveTime != null)
        {
            OnUpdateSkillPowerUpEffectiveTime();
        }
    }

    /// <summary>
    /// たまに攻撃力アップスキル発動時間
    /// </summary>
    public static float SkillPowerUpEffectiveTime()
    {
        // Const base duration plus SkillPowerUpEffectiveTimeMagnification, which already contains
        // the scalar and every slot.
        return Const.SkillPowerUpEffectiveTime + SkillPowerUpEffectiveTimeMagnification();
    }
    #endregion //UpdatePlayerSkillPowerUpEffectiveTime

    #region UpdatePlayerSkillPointUp
    public static event UpdateParameterEventHandler OnUpdateSkillPointUp;

    /// <summary>
    /// Multiplicative: scalar times every slot; used only by PlayerBuffSkillPointUp.
    /// </summary>
    static float SkillPointUpMagnification()
    {
        float magnification = skillPointUpMagnification;
        magnification *= CalcMagnification(skillPointUpMagnificationDictionary);
        return magnification;
    }

    static void AddSkillPointUpMagnification(float magnification)
    {
        skillPointUpMagnification *= magnification;
        if (OnUpdateSkillPointUp != null)
        {
            OnUpdateSkillPointUp();
        }
    }

    static void OverwriteSkillPointUpMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillPointUpMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillPointUp != null)
        {
            OnUpdateSkillPointUp();
        }
    }

    static void RemoveSkillPointUpMagnification(PowerUpExecutor executor, int executorId)
    {
        skillPointUpMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillPointUp != null)
        {
            OnUpdateSkillPointUp();
        }
    }
    #endregion //UpdatePlayerSkillPointUp

    #region PlayerBuffSkillPointUp
    /// <summary>
    /// バフスキル/たまに獲得ポイント上昇の効果量
    /// </summary>
    /// <param name="level">レベル</param>
    /// <returns>レベルごとの獲得ポイント倍率</returns>
    public static InfiniteFloat PlayerBuffSkillPointUp(int level)
    {
        // Level 0 returns 0 before the bonus is applied. Level 10 gives (2 + 0.2 * 10) = 4, times
        // SkillPointUpMagnification.
        if (level == 0)
            return InfiniteFloat.CreateInstance(0f);
        return InfiniteFloat.CreateInstance(2 + 0.2f * level) *
            SkillPointUpMagnification();
    }

    /// <summary>
    /// たまに獲得ポイント上昇(指定段階のコスト(ポイント)計算)
    /// </summary>
    /// <param name="level">レベルアップ前のプレイヤーレベル</param>
    /// <param name="upCount">アップ回数</param>
    /// <returns>コスト</returns>
    public static InfiniteFloat PlayerBuffSkillPointUpCost(int level, int upCount)
    {
        // Cached under "8". Step d costs floor(0.2 * 1000^(level + 3 + d) * (level + 1 + d));
        // level 0 with upCount 1 gives 0.2 * 10^9 = 200,000,000.
        return GetCache(CacheCategory.PlayerBuffSkillPointUpCost, ToCacheKey(level, upCount), () =>
        {
            int dLevel = 0;
            InfiniteFloat baseCost = InfiniteFloat.CreateInstance(BUFF_SKILL_POINT_UP_COST_MAGIFICATION).Pow(level + 3) * BUFF_SKILL_POINT_UP_COST_UPRATE;
            InfiniteFloat result = InfiniteFloat.Zero;
            do
            {
                result += (baseCost * (level + 1 + dLevel)).Floor();
                baseCost *= BUFF_SKILL_POINT_UP_COST_MAGIFICATION;
            } while (++dLevel < upCount);

            return result;
        });
    }
    #endregion //PlayerBuffSkillPointUp

    #region UpdatePlayerSkillMachineGun
    public static event UpdateParameterEventHandler OnUpdateSkillMachineGun;

    /// <summary>
    /// Scalar times every slot; scales each machine-gun bullet's power.
    /// </summary>
    static float SkillMachineGunMagnification()
    {
        float magnification = skillMachineGunMagnification;
        magnification *= CalcMagnification(skillMachineGunMagnificationDictionary);
        return magnification;
    }

    static void AddSkillMachineGunMagnification(float magnification)
    {
        skillMachineGunMagnification *= magnification;
        if (OnUpdateSkillMachineGun != null)
        {
            OnUpdateSkillMachineGun();
        }
    }

    static void OverwriteSkillMachineGunMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillMachineGunMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillMachineGun != null)
        {
            OnUpdateSkillMachineGun();
        }
    }

    static void RemoveSkillMachineGunMagnification(PowerUpExecutor executor, int executorId)
    {
        skillMachineGunMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillMachineGun != null)
        {
            OnUpdateSkillMachineGun();
        }
    }
    #endregion //UpdatePlayerSkillMachineGun

    #region ForPlayerSkillMachineGun
    /// <summary>
    /// プレイヤースキル/マシンガン(1発ぶんの破壊力)
    /// </summary>
    /// <param name="level">レベル</param>
    /// <returns>1発の破壊力</returns>
    public static InfiniteFloat PlayerSkillMachineGun(int level)
    {
        // Level 0 returns 0. Otherwise 0.5 + 0.025 per level above 1: level 1 gives 0.5, level 5
        // gives 0.6, then times the machine-gun multiplier.
        if (level == 0)
            return InfiniteFloat.CreateInstance(0f);
        return InfiniteFloat.CreateInstance(0.5f + 0.025f * (level - 1)) *
            SkillMachineGunMagnification();
    }

    /// <summary>
    /// プレイヤースキル/マシンガンの追加破壊力上昇コスト<br />
    /// </summary>
    /// <param name="level">レベルアップ前のプレイヤーレベル</param>
    /// <param name="upCount">アップ回数</param>
    /// <returns>指定回数進化させる場合のコスト</returns>
    public static InfiniteFloat PlayerSkillMachineGunCost(int level, int upCount)
    {
        // Cached under "6". Step d costs floor(3.2 * 50^(level + 1 + d) * (level + 1 + d)); level
        // 0 gives 160 for one step, and a second step adds floor(3.2 * 2500 * 2) = 16000 for a
        // total of 16160.
        return GetCache(CacheCategory.PlayerSkillMachineGunCost, ToCacheKey(level, upCount), () =>
        {
            int dLevel = 0;
            InfiniteFloat baseCost = InfiniteFloat.CreateInstance(SKILL_MACHINEGUN_COST_MAGIFICATION).Pow(level + 1) * SKILL_MACHINEGUN_COST_UPRATE;
            InfiniteFloat result = InfiniteFloat.Zero;
            do
            {
                result += (baseCost * (level + 1 + dLevel)).Floor();
                baseCost *= SKILL_MACHINEGUN_COST_MAGIFICATION; //上昇率を掛け合わせ
            } while (++dLevel < upCount);

            return result;
        });
    }
    #endregion //ForPlayerSkillMachineGun

    #region UpdatePlayerSkillLaser
    public static event UpdateParameterEventHandler OnUpdateSkillLaser;

    /// <summary>
    /// Scalar times every slot; scales each laser shot's power.
    /// </summary>
    static float SkillLaserMagnification()
    {
        float magnification = skillLaserMagnification;
        magnification *= CalcMagnification(skillLaserMagnificationDictionary);
        return magnification;
    }

    static void AddSkillLaserMagnification(float magnification)
    {
        skillLaserMagnification *= magnification;
        if (OnUpdateSkillLaser != null)
        {
            OnUpdateSkillLaser();
        }
    }

    static void OverwriteSkillLaserMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillLaserMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillLaser != null)
        {
            OnUpdateSkillLaser();
        }
    }

    static void RemoveSkillLaserMagnification(PowerUpExecutor executor, int executorId)
    {
        skillLaserMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillLaser != null)
        {
            OnUpdateSkillLaser();
        }
    }
    #endregion //UpdatePlayerSkillLaser

    #region ForPlayerSkillLaser
    /// <summary>
    /// プレイヤースキル/レーザー(発射1回ぶんの破壊力)
    /// </summary>
    /// <param name="level">レベル</param>
    /// <returns>1発の破壊力</returns>
    public static InfiniteFloat PlayerSkillLaser(int level)
    {
        // Level 0 returns 0. Otherwise 2.0 + 0.05 per level above 1: level 1 gives 2.0, level 11
        // gives 2.5, then times the laser multiplier.
        if (level == 0)
            return InfiniteFloat.CreateInstance(0f);
        return InfiniteFloat.CreateInstance(2.0f + 0.05f * (level - 1)) *
            SkillLaserMagnification();
    }

    /// <summary>
    /// プレイヤースキル/レーザーの追加破壊力上昇コスト<br />
    /// 返却時はFloorしたコストを合計して返却する。
    /// </summary>
    /// <param name="level">レベルアップ前のプレイヤーレベル</param>
    /// <param name="upCount">アップ回数</param>
    /// <returns>指定回数進化させる場合のコスト</returns>
    public static InfiniteFloat PlayerSkillLaserCost(int level, int upCount)
    {
        // Cached under "4". Level 0 with one step gives floor(0.058 * 100 * 1) = floor(5.8) = 5; a
        // second step adds floor(0.058 * 10000 * 2) = 1160 for 1165.
        return GetCache(CacheCategory.PlayerSkillLaserCost, ToCacheKey(level, upCount), () =>
        {
            int dLevel = 0;
            InfiniteFloat baseCost = InfiniteFloat.CreateInstance(SKILL_LASER_COST_MAGIFICATION).Pow(level + 1) * SKILL_LASER_COST_UPRATE;
            InfiniteFloat result = InfiniteFloat.Zero;
            do
            {
                result += (baseCost * (level + 1 + dLevel)).Floor(); //加算されるコストはFloorされて加算される。
                baseCost *= SKILL_LASER_COST_MAGIFICATION; //上昇率を掛け合わせ
            } while (++dLevel < upCount);

            return result;
        });
    }
    #endregion //ForPlayerSkillLaser

    #region UpdatePlayerSkillCutter
    public static event UpdateParameterEventHandler OnUpdateSkillCutter;

    /// <summary>
    /// Scalar times every slot; scales the cutter multiplier returned by PlayerSkillCutter.
    /// </summary>
    static float SkillCutterMagnification()
    {
        float magnification = skillCutterMagnification;
        magnification *= CalcMagnification(skillCutterMagnificationDictionary);
        return magnification;
    }

    static void AddSkillCutterMagnification(float magnification)
    {
        skillCutterMagnification *= magnification;
        if (OnUpdateSkillCutter != null)
        {
            OnUpdateSkillCutter();
        }
    }

    static void OverwriteSkillCutterMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillCutterMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillCutter != null)
        {
            OnUpdateSkillCutter();
        }
    }

    static void RemoveSkillCutterMagnification(PowerUpExecutor executor, int executorId)
    {
        skillCutterMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillCutter != null)
        {
            OnUpdateSkillCutter();
        }
    }
    #endregion //UpdatePlayerSkillCutter

    #region ForPlayerSkillCutter
    /// <summary>
    /// プレイヤースキル/剣(スキル発動1回ぶんの破壊力倍率)
    /// </summary>
    /// <param name="level">レベル</param>
    /// <returns>プレイヤーの攻撃力に対する倍率</returns>
    public static InfiniteFloat PlayerSkillCutter(int level)
    {
        // Level 0 returns 0. This one uses level itself, not level - 1: level 1 gives 1.5 + 0.15 =
        // 1.65, times the cutter multiplier.
        if (level == 0)
            return InfiniteFloat.CreateInstance(0f);
        return InfiniteFloat.CreateInstance(SKILL_CUTTER_DEFULAT + SKILL_CUTTER_UPRATE * level) *
            SkillCutterMagnification();
    }

    /// <summary>
    /// プレイヤースキル/剣の追加破壊力上昇コスト<br />
    /// </summary>
    /// <param name="level">レベルアップ前のプレイヤーレベル</param>
    /// <param name="upCount">アップ回数</param>
    /// <returns>指定回数進化させる場合のコスト</returns>
    public static InfiniteFloat PlayerSkillCutterCost(int level, int upCount)
    {
        // Cached under "12". Level 0 with one step gives 32 * 300^3 * 1 = 864,000,000; each
        // further step multiplies the base by 300 and raises the level weight by one.
        return GetCache(CacheCategory.PlayerSkillCutterCost, ToCacheKey(level, upCount), () =>
        {
            int dLevel = 0;
            InfiniteFloat baseCost = InfiniteFloat.CreateInstance(SKILL_CUTTER_COST_MAGIFICATION).Pow(level + 3) * SKILL_CUTTER_COST_UPRATE;
            InfiniteFloat result = InfiniteFloat.Zero;
            do
            {
                result += (baseCost * (level + 1 + dLevel)).Floor();
                baseCost *= SKILL_CUTTER_COST_MAGIFICATION;
            } while (++dLevel < upCount);

            return result;
        });
    }
    #endregion //ForPlayerSkillCutter

    #region PlayerBuffSkillCriticalUp
    /// <summary>
    /// バフスキル/たまにクリティカル(クリティカル確率の増加量)
    /// </summary>
    /// <param name="level">レベル</param>
    /// <returns>クリティカル確率増加期間中のクリティカル確率増加量</returns>
    public static InfiniteFloat PlayerBuffSkillCritical(int level)
    {
        // Level 0 returns 0. Otherwise 0.15 plus 0.0100001 per level, so level 10 gives 0.250001;
        // no bonus multiplier is applied.
        if (level == 0)
            return InfiniteFloat.CreateInstance(0f);
        return InfiniteFloat.CreateInstance(SKILL_CRITICAL_DEFAULT + level * SKILL_CRITICAL_UPRATE);
    }

    /// <summary>
    /// バフ獲得スキル/たまにクリティカル上昇スキル上昇コスト<br />
    /// </summary>
    /// <param name="level">レベルアップ前のプレイヤーレベル</param>
    /// <param name="upCount">アップ回数</param>
    /// <returns>指定回数進化させる場合のコスト</returns>
    public static InfiniteFloat PlayerBuffSkillCriticalCost(int level, int upCount)
    {
        // Cached under "14". Level 0 with one step gives 1.9 * 10000^2 * 1 = 190,000,000; each
        // further step multiplies the base by 10000.
        return GetCache(CacheCategory.PlayerBuffSkillCriticalUpCost, ToCacheKey(level, upCount), () =>
        {
            int dLevel = 0;
            InfiniteFloat baseCost = (InfiniteFloat.CreateInstance(BUFF_SKILL_CRITICAL_COST_MAGNIFICATION).Pow(level + 2) * BUFF_SKILL_CRITICAL_COST_UPRATE);
            InfiniteFloat result = InfiniteFloat.Zero;
            do
            {
                result += (baseCost * (level + 1 + dLevel)).Floor(); //加算されるコストはFloorされて加算される。
                baseCost *= BUFF_SKILL_CRITICAL_COST_MAGNIFICATION; //上昇率を掛け合わせ
            } while (++dLevel < upCount);

            return result;
        });
    }
    #endregion //PlayerBuffSkillCriticalUp

    #region SkillCriticalUpEffectiveTime
    public static event UpdateParameterEventHandler OnUpdateSkillCriticalUpEffectiveTime;

    /// <summary>
    /// Sum of slots only, starting from 0, because this duration has no Add-path scalar.
    /// </summary>
    static float SkillCriticalUpEffectiveTimeMagnification()
    {
        float magnification = 0;
        foreach (var time in skillCriticalUpEffectiveTimeMagnificationDictionary)
        {
            magnification += time.Value;
        }
        return magnification;
    }

    static void OverwriteSkillCriticalUpEffectiveTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillCriticalUpEffectiveTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillCriticalUpEffectiveTime != null)
        {
            OnUpdateSkillCriticalUpEffectiveTime();
        }
    }

    static void RemoveSkillCriticalUpEffectiveTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        skillCriticalUpEffectiveTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillCriticalUpEffectiveTime != null)
        {
            OnUpdateSkillCriticalUpEffectiveTime();
        }
    }

    /// <summary>
    /// Const base duration plus the summed slots.
    /// </summary>
    public static float SkillCriticalUpEffectiveTime()
    {
        return Const.SkillCriticalUpEffectiveTime + SkillCriticalUpEffectiveTimeMagnification();
    }
    #endregion //SkillCriticalUpEffectiveTime

    #region SkillCooloDownTime
    public static event UpdateParameterEventHandler OnUpdateSkillCooldownTime;

    /// <summary>
    /// Sum of three parts: the shared scalar, every shared slot, and the slots of the one
    /// skill-specific dictionary chosen by id. The ids follow skillCooldownInit: 1 laser, 2 machine
    /// gun, 3 power up, 4 critical up, 5 point up, 6 cutter.
    /// </summary>
    static float SkillCooldownTimeMagnification(int id)
    {
        float magnification = skillCooldownTimeMagnification;
        foreach (var cooldownTime in skillCooldownTimeMagnificationDictionary)
        {
            magnification += cooldownTime.Value;
        }

        Dictionary<string, float> dictionary = null;
        switch (id)
        {
            case 2:
                dictionary = skillMachineGunCooldownTimeMagnificationDictionary;
                break;
            case 3:
                dictionary = skillPowerUpCooldownTimeMagnificationDictionary;
                break;
            case 4:
                dictionary = skillCriticalUpCooldownTimeMagnificationDictionary;
                break;
            case 5:
                dictionary = skillPointUpCooldownTimeMagnificationDictionary;
                break;
            case 6:
                dictionary = skillCutterCooldownTimeMagnificationDictionary;
                break;
            // Any id outside 2 to 6 falls back to the laser dictionary, although SkillCooldownTime
            // throws for ids outside 1 to 6 before this is reached.
            case 1:
            default:
                dictionary = skillLaserCooldownTimeMagnificationDictionary;
                break;
        }

        // Skill-specific slots are summed on top of the shared part, so a shared -2 and a
        // laser-only -1 together take 3 off the laser's cooldown.
        foreach (var cooldownTime in dictionary)
        {
            magnification += cooldownTime.Value;
        }
        return magnification;
    }

    static void AddSkillCooldownTimeMagnification(float magnification)
    {
        // Scales the shared scalar, which SkillCooldownTimeMagnification adds to every skill's
        // cooldown.
        skillCooldownTimeMagnification *= magnification;
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void OverwriteSkillCooldownTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillCooldownTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void RemoveSkillCooldownTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        skillCooldownTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    /// <summary>
    /// Every skill-specific cooldown writer raises the shared OnUpdateSkillCooldownTime, so
    /// listeners cannot tell which skill changed and should read all cooldowns they show.
    /// </summary>
    static void OverwriteSkillPowerUpCooldownTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillPowerUpCooldownTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void RemoveSkillPowerUpCooldownTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        skillPowerUpCooldownTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void OverwriteSkillPointUpCooldownTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillPointUpCooldownTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void RemoveSkillPointUpCooldownTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        skillPointUpCooldownTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void OverwriteSkillMachineGunCooldownTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillMachineGunCooldownTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void RemoveSkillMachineGunCooldownTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        skillMachineGunCooldownTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void OverwriteSkillLaserCooldownTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillLaserCooldownTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void RemoveSkillLaserCooldownTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        skillLaserCooldownTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void OverwriteSkillCutterCooldownTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillCutterCooldownTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void RemoveSkillCutterCooldownTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        skillCutterCooldownTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void OverwriteSkillCriticalUpCooldownTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        skillCriticalUpCooldownTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }

    static void RemoveSkillCriticalUpCooldownTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        skillCriticalUpCooldownTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateSkillCooldownTime != null)
        {
            OnUpdateSkillCooldownTime();
        }
    }
    #endregion //SkillCooloDownTime

    #region ForAllPlayerSkills
    /// <summary>
    /// スキルを発動できるまでの時間
    /// </summary>
    /// <param name="id">スキルのID</param>
    /// <returns></returns>
    public static float SkillCooldownTime(int id)
    {
        // id is 1-based: skillCooldownInit[id - 1], so id 1 reads the laser base. id 0 or above 6
        // throws IndexOutOfRangeException here.
        return skillCooldownInit[id - 1] + SkillCooldownTimeMagnification(id);
    }
    #endregion //ForAllPlayerSkills

    #region ForRandomShotPowerUp
    static void OverwriteRandomShotPowerUpMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        // Random-shot bonuses have no event and no Add-path scalar; they are read only on demand
        // by RandomShotPower.
        randomShotPowerUpMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveRandomShotPowerUpMagnification(PowerUpExecutor executor, int executorId)
    {
        randomShotPowerUpMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }

    public static InfiniteFloat RandomShotPower(InfiniteFloat power)
    {
        // Multiplies the given power by every slot; with none registered the power is returned
        // unchanged in value.
        return power * CalcMagnification(randomShotPowerUpMagnificationDictionary);
    }
    #endregion //ForRandomShotPowerUp

    #region ForCriticalDamage
    static void AddCriticalDamageMagnification(float magnification)
    {
        // Critical damage keeps both a scalar and slots and raises no event, so readers pick up
        // changes on their next call.
        criticalDamageMagnification *= magnification;
    }

    static void OverwriteCriticalDamageMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        criticalDamageMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveCriticalDamageMagnification(PowerUpExecutor executor, int executorId)
    {
        criticalDamageMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }

    /// <summary>
    /// クリティカルが発生した際の破壊力
    /// </summary>
    /// <param name="power">敵にダメージを与える時の破壊力</param>
    /// <returns>クリティカル時の破壊力</returns>
    public static InfiniteFloat CriticalMagnification(InfiniteFloat power)
    {
        // Power times 3 times scalar times slot product; with no bonuses a critical hit deals
        // three times the given power.
        return power * CRITICAL_MAGNIFICATION_RATE * criticalDamageMagnification * CalcMagnification(criticalDamageMagnificationDictionary);
    }
    #endregion //ForCriticalDamage

    #region ForCritical
    /// <summary>
    /// クリティカル発生確率の増加量
    /// </summary>
    /// <returns></returns>
    public static float CriticalMagnification()
    {
        // Additive: the scalar (0 after reset) plus every slot, giving the extra chance on top of
        // Const.DefaultCriticalPercentage.
        float magnification = criticalMagnification;
        foreach (var m in criticalMagnificationDictionary)
        {
            magnification += m.Value;
        }
        return magnification;
    }

    public static float CriticalPercentage()
    {
        // Base chance from Const plus all additive bonuses; no upper bound is applied here.
        return Const.DefaultCriticalPercentage + CriticalMagnification();
    }

    static void AddCriticalMagnification(float magnification)
    {
        // Added rather than multiplied, matching the summing reader.
        criticalMagnification += magnification;
    }

    static void OverwriteCriticalMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        criticalMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveCriticalMagnification(PowerUpExecutor executor, int executorId)
    {
        criticalMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }
    #endregion //ForCritical

    #region UpdateCompanions
    public static event UpdateParameterEventHandler OnUpdateCompanionsAttack;

    public static void SetUpdateCompanionPowerMagnificationAction(int companionId, System.Action updateAction)
    {
        // Registers the callback that companion-specific bonuses run for this id; a later call
        // replaces it. It must be set before any CompanionPower bonus for that id, and again after
        // AllReset clears the table.
        updateCompanionPowerActionDictionary[companionId] = updateAction;
    }

    static InfiniteFloat CompanionAttackMagnification(int id)
    {
        // Starts from the two shared scalars, the all-characters one and the all-companions one,
        // then multiplies in both shared slot products.
        InfiniteFloat magnification = allAttackMagnification * allCompanionsAttackMagnification;
        magnification *= CalcMagnification(allAttackMagnificationDictionary);
        magnification *= CalcMagnification(allCompanionsAttackMagnificationDictionary);
        // A companion with no individual entries just gets the shared multipliers. Otherwise its
        // Add-path factor and the product of its own slots are applied as well.
        if (companionAttackMagnificationDictionary.ContainsKey(id))
        {
            magnification *= companionAttackMagnificationDictionary[id];
        }
        if (allCompanionAttackMagnificationDictionary.ContainsKey(id))
        {
            magnification *= CalcMagnification(allCompanionAttackMagnificationDictionary[id]);
        }
        return magnification;
    }

    private static InfiniteFloat CompanionAttackMagnificationExcludingActiveSkill(int id)
    {
        // Filters PlayerSkill slots from the two shared dictionaries, unlike the player version,
        // which also drops Enhancement there.
        var magnification = allAttackMagnification * allCompanionsAttackMagnification;
        foreach (var attackMagnification in allAttackMagnificationDictionary)
        {
            if (!attackMagnification.Key.Contains(PowerUpExecutor.PlayerSkill.ToString()))
            {
                magnification *= attackMagnification.Value;
            }
        }
        foreach (var attackMagnification in allCompanionsAttackMagnificationDictionary)
        {
            if (!attackMagnification.Key.Contains(PowerUpExecutor.PlayerSkill.ToString()))
            {
                magnification *= attackMagnification.Value;
            }
        }

        // The Add-path per-companion factor is always included, whatever its source.
        if (companionAttackMagnificationDictionary.ContainsKey(id))
        {
            magnification *= companionAttackMagnificationDictionary[id];
        }

        if (allCompanionAttackMagnificationDictionary.ContainsKey(id))
        {
            // The companion's own slots drop both PlayerSkill and Enhancement entries.
            foreach (var attackMagnification in allCompanionAttackMagnificationDictionary[id])
            {
                if (!attackMagnification.Key.Contains(PowerUpExecutor.PlayerSkill.ToString()))
                {
                    if (!attackMagnification.Key.Contains(PowerUpExecutor.Enhancement.ToString()))
                    {
                        magnification *= attackMagnification.Value;
                    }
                }
            }
        }

        return magnification;
    }

    static void AddAttackMagnificationAllCompanions(float magnification)
    {
        // Only companions read this scalar, so only their event fires.
        allCompanionsAttackMagnification *= magnification;
        if (OnUpdateCompanionsAttack != null)
        {
            OnUpdateCompanionsAttack();
        }
    }

    static void OverwriteAttackMagnificationAllCompanions(PowerUpExecutor executor, int executorId, float magnification)
    {
        allCompanionsAttackMagnificationDictionary[ExecutorToKey(executor, executorId)] = InfiniteFloat.CreateInstance(magnification);
        if (OnUpdateCompanionsAttack != null)
        {
            OnUpdateCompanionsAttack();
        }
    }

    static void RemoveAttackMagnificationAllCompanions(PowerUpExecutor executor, int executorId)
    {
        allCompanionsAttackMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateCompanionsAttack != null)
        {
            OnUpdateCompanionsAttack();
        }
    }

    static void AddAttackMagnificationCompanion(int companionId, float magnification)
    {
        // The first Add for an id starts from 1, so 1.2 followed by 1.5 leaves 1.8 for that
        // companion.
        if (!companionAttackMagnificationDictionary.ContainsKey(companionId))
        {
            companionAttackMagnificationDictionary[companionId] = InfiniteFloat.One;
        }
        companionAttackMagnificationDictionary[companionId] *= magnification;
        // The callback is fetched with the indexer and throws KeyNotFoundException if none was
        // registered for this id.
        updateCompanionPowerActionDictionary[companionId]();
    }

    static void OverwriteAttackMagnificationCompanion(PowerUpExecutor executor, int companionId, float magnification)
    {
        // The inner slot dictionary is created lazily on the first overwrite for this companion.
        if (!allCompanionAttackMagnificationDictionary.ContainsKey(companionId))
        {
            allCompanionAttackMagnificationDictionary.Add(companionId, new Dictionary<string, InfiniteFloat>());
        }

        // executorId arrives as the companion id and is reused in the slot key, so each executor
        // type has exactly one slot per companion.
        allCompanionAttackMagnificationDictionary[companionId][ExecutorToKey(executor, companionId)] = InfiniteFloat.CreateInstance(magnification);
        updateCompanionPowerActionDictionary[companionId]();
    }

    static void RemoveAttackMagnificationCompanion(PowerUpExecutor executor, int companionId)
    {
        // Indexes the outer dictionary directly, so it throws if no overwrite was ever made for
        // this companion; a missing inner key is ignored. The callback runs either way.
        allCompanionAttackMagnificationDictionary[companionId].Remove(ExecutorToKey(executor, companionId));
        updateCompanionPowerActionDictionary[companionId]();
    }
    #endregion //UpdateCompanions

    #region UpdateCompanionsUpgradeCost
    public static event UpdateParameterEventHandler OnUpdateCompanionsUpgradeCost;

    static InfiniteFloat CompanionsUpgradeCostMagnification()
    {
        // Scalar times every slot, applied to the summed base price in SupporterAttackCost.
        InfiniteFloat magnification = companionsUpgradeCostMagnification;
        magnification *= CalcMagnification(companionsUpgradeCostMagnificationDictionary);
        return magnification;
    }

    static void AddCompanionsUpgradeCostMagnification(float magnification)
    {
        companionsUpgradeCostMagnification *= magnification;
        if (OnUpdateCompanionsUpgradeCost != null)
        {
            OnUpdateCompanionsUpgradeCost();
        }
    }

    static void OverwriteCompanionsUpgradeCostMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        companionsUpgradeCostMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateCompanionsUpgradeCost != null)
        {
            OnUpdateCompanionsUpgradeCost();
        }
    }

    static void RemoveCompanionsUpgradeCostMagnification(PowerUpExecutor executor, int executorId)
    {
        companionsUpgradeCostMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateCompanionsUpgradeCost != null)
        {
            OnUpdateCompanionsUpgradeCost();
        }
    }
    #endregion //UpdateCompanionsUpgradeCost

    #region ForCompanions
    /// <summary>
    /// 仲間の攻撃力
    /// </summary>
    /// <param name="supporterId">対象の仲間</param>
    /// <param name="level">仲間のレベル</param>
    /// <param name="list">再転生状態を確認するためのリスト</param>
    static InfiniteFloat DefaultSupporterAttack(int supporterId, int level, List<CompanionEvolutionData> list)
    {
        // Level 0 returns Zero without touching the cache.
        if (level == 0) return InfiniteFloat.Zero;
        // Cached per supporter under "15_{supporterId}" and keyed by level alone; the evolution
        // list does not form part of the key.
        return GetCache(ToCacheKey(CacheCategory.CompanionAttack, supporterId), ToCacheKey(level), () =>
        {
            var powEvo = 1.0f;
            // Walks the list in order and stops at the first entry above level, so it expects
            // ascending levels. powEvo ends as max(1, costUpRate * 0.2) of the last entry reached:
            // a costUpRate of 10 gives 2, one of 4 gives 1.
            foreach (var item in list)
            {
                if (item.level <= level)
                    powEvo = Math.Max(1f, item.costUpRate * SUPPORTER_ATTACK_EVO_RATE);
                else
                    break;
            }

            // The id factor (1 - 0.1 * id)^id scales attack down for higher ids: id 1 gives 0.9,
            // id 2 gives 0.64, id 3 gives 0.343. The rest mirrors the player curve: (1.08^level -
            // 1) times 0.902^(level - 1) times the price of the last upgrade, times powEvo,
            // divided by 0.72.
            return InfiniteFloat.CreateInstance(1f - SUPPORTER_ATTACK_ID_RATE * supporterId).Pow(supporterId) * (InfiniteFloat.CreateInstance(SUPPORTER_ATTACK_MAGNIFICATION).Pow(level) - 1f) *
                DefaultSupporterAttackCost(supporterId, level - 1, 1, list) *
                InfiniteFloat.CreateInstance(SUPPORTER_ATTACK_LEVELDOWN_RATE).Pow(level - 1) * powEvo / SUPPORTER_ATTACK_DEFAULT_DIVISION;
        });
    }

    /// <summary>
    /// 仲間の攻撃力(倍率が乗った後)
    /// </summary>
    /// <param name="supporterId">対象の仲間</param>
    /// <param name="level">仲間のレベル</param>
    /// <param name="list">再転生状態を確認するためのリスト</param>
    public static InfiniteFloat SupporterAttack(int supporterId, int level, List<CompanionEvolutionData> list)
    {
        // Base times the companion multiplier; unlike PlayerAttack, the result is not floored.
        return DefaultSupporterAttack(supporterId, level, list) * CompanionAttackMagnification(supporterId);
    }

    /// <summary>
    /// 仲間の攻撃力(アクティブスキルによる増加分を除いた倍率が乗った後)
    /// </summary>
    /// <param name="supporterId">対象の仲間</param>
    /// <param name="level">仲間のレベル</param>
    /// <param name="list">再転生状態を確認するためのリスト</param>
    public static InfiniteFloat SupporterAttackExcludingActiveSkill(int supporterId, int level, List<CompanionEvolutionData> list)
    {
        // Same base with the filtered multiplier, also not floored.
        return DefaultSupporterAttack(supporterId, level, list) * CompanionAttackMagnificationExcludingActiveSkill(supporterId);
    }

    /// <summary>
    /// 仲間の指定した回数ぶんの攻撃力上昇コストの計算
    /// </summary>
    /// <param name="supporterId">対象の仲間</param>
    /// <param name="level">現在のレベル</param>
    /// <param name="upCount">アップ回数</param>
    /// <returns>指定回数進化させる場合のコスト</returns>
    public static InfiniteFloat DefaultSupporterAttackCost(int supporterId, int level, int upCount, List<CompanionEvolutionData> list)
    {
        // Cached per supporter under "16_{supporterId}" with key "level_upCount".
        // supporterAttackCostInit[supporterId - 1] makes ids 1 to 5 valid; any other id throws
        // inside the calculation.
        return GetCache(ToCacheKey(CacheCategory.CompanionAttackCost, supporterId), ToCacheKey(level, upCount), () =>
        {
            int dLevel = 0;
            InfiniteFloat supporterAttackCostMagnification = InfiniteFloat.CreateInstance(SUPPORTER_ATTACK_COST_MAGNIFICATION);
            InfiniteFloat baseCost = InfiniteFloat.CreateInstance(supporterAttackCostInit[supporterId - 1]) * supporterAttackCostMagnification.Pow(level);
            // A further 2% per id: supporter 1 at level 0 starts from 28 * 0.98 = 27.44, so one
            // step with no evolution floors to 27.
            baseCost *= 1f - SUPPORTER_ATTACK_COST_ID_RATE * supporterId;
            InfiniteFloat result = InfiniteFloat.Zero;
            // Declared outside the loop so the rate reached in one step carries into later steps.
            float evolutionRate = 1.0f;
            do
            {
                // Takes the costUpRate of the last entry whose level is at most the level being
                // bought (level + 1 + dLevel); entries are expected in ascending level order.
                foreach (var item in list)
                {
                    if (item.level <= level + 1 + dLevel)
                        evolutionRate = item.costUpRate;
                    else
                        break;
                }
                result += (baseCost * evolutionRate).Floor();
                // Each step is 1.075 times the previous base before the evolution rate is applied.
                baseCost *= supporterAttackCostMagnification;
            } while (++dLevel < upCount);

            return result;
        });
    }

    /// <summary>
    /// 仲間の指定した回数ぶんの攻撃力上昇コスト(各種倍率が乗った後)
    /// </summary>
    /// <param name="supporterId">仲間のID</param>
    /// <param name="level">現在のレベル</param>
    /// <param name="upCount">アップ回数</param>
    /// <param name="list">再転生状態を確認するためのリスト</param>
    /// <returns>指定回数進化させる場合のコスト</returns>
    public static InfiniteFloat SupporterAttackCost(int supporterId, int level, int upCount, List<CompanionEvolutionData> list)
    {
        // Cached base sum times the companion cost multiplier, floored.
        return (DefaultSupporterAttackCost(supporterId, level, upCount, list) * CompanionsUpgradeCostMagnification()).Floor();
    }
    #endregion //ForCompanions

    #region UpdateCompanionsAttackSpeed
    /// <summary>
    /// Unlike the parameterless handler, this one passes the newly computed multiplier to
    /// subscribers.
    /// </summary>
    public delegate void UpdateCompanionsAttackSpeedEventHandler(float value);
    public static event UpdateCompanionsAttackSpeedEventHandler OnUpdateCompanionsAttackSpeedMagnification;

    static float CompanionsAttackSpeedMagnification()
    {
        // Product of slots only, because attack speed has no Add-path scalar; an empty dictionary
        // gives 1.
        float magnification = 1.0f;
        foreach (var data in companionsAttackSpeedMagnificationDictionary)
        {
            magnification *= data.Value;
        }

        return magnification;
    }

    static void OverwriteCompanionsAttackSpeedMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        companionsAttackSpeedMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        if (OnUpdateCompanionsAttackSpeedMagnification != null)
        {
            // The multiplier is recomputed after the write, so subscribers receive the value that
            // includes this slot.
            OnUpdateCompanionsAttackSpeedMagnification(CompanionsAttackSpeedMagnification());
        }
    }

    static void RemoveCompanionsAttackSpeedMagnification(PowerUpExecutor executor, int executorId)
    {
        companionsAttackSpeedMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
        if (OnUpdateCompanionsAttackSpeedMagnification != null)
        {
            OnUpdateCompanionsAttackSpeedMagnification(CompanionsAttackSpeedMagnification());
        }
    }
    #endregion //UpdateCompanionsAttackSpeed

    #region UpdateSleepingDuringCompanionsPowerUpMagnification
    static void OverwriteSleepingDuringCompanionsPowerUpMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        sleepingDuringCompanionsPowerUpMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
        // The Action is invoked without a null check. It starts and resets as
        // ActionExtensions.EmptyAction, and assigning null from outside would make this line throw
        // NullReferenceException.
        OnUpdateSleepingDuringCompanionsPowerUpMagnification();
    }

    static void RemoveSleepingDuringCompanionsPowerUpMagnification(PowerUpExecutor executor, int executorId)
    {
        string key = ExecutorToKey(executor, executorId);
        // Returns early when the slot is absent, so unlike the other removers no notification is
        // sent when nothing changed.
        if (!sleepingDuringCompanionsPowerUpMagnificationDictionary.ContainsKey(key))
        {
            return;
        }
        sleepingDuringCompanionsPowerUpMagnificationDictionary.Remove(key);
        OnUpdateSleepingDuringCompanionsPowerUpMagnification();
    }

    /// <summary>
    /// A public field rather than an event, so outside code can replace the whole delegate, not
    /// only add to it.
    /// </summary>
    public static System.Action OnUpdateSleepingDuringCompanionsPowerUpMagnification = ActionExtensions.EmptyAction;

    public static float SleepingDuringCompanionsPowerUpMagnification()
    {
        // Product of slots; with none registered the multiplier is 1.
        return CalcMagnification(sleepingDuringCompanionsPowerUpMagnificationDictionary);
    }
    #endregion //UpdateSleepingDuringCompanionsPowerUpMagnification

    #region UpdateEnemyPoint
    static InfiniteFloat EnemyPointMagnification()
    {
        // Enemy scalar times all-points scalar, then both slot products; with nothing registered
        // the result is 1.
        InfiniteFloat magnification = pointEnemyMagnification * pointAllMagnification;
        magnification *= CalcMagnification(pointEnemyMagnificationDictionary);
        magnification *= CalcMagnification(pointAllMagnificationDictionary);
        return magnification;
    }

    static InfiniteFloat EnemyPointMagnificationExcludingActiveSkill()
    {
        // Drops PlayerSkill and Enhancement slots from both dictionaries; both scalars still
        // count.
        var magnification = pointEnemyMagnification * pointAllMagnification;
        foreach (var enemyMagnification in pointEnemyMagnificationDictionary)
        {
            if (!enemyMagnification.Key.Contains(PowerUpExecutor.PlayerSkill.ToString()))
            {
                if (!enemyMagnification.Key.Contains(PowerUpExecutor.Enhancement.ToString()))
                {
                    magnification *= enemyMagnification.Value;
                }
            }
        }

        foreach (var pointMagnification in pointAllMagnificationDictionary)
        {
            if (!pointMagnification.Key.Contains(PowerUpExecutor.PlayerSkill.ToString()))
            {
                if (!pointMagnification.Key.Contains(PowerUpExecutor.Enhancement.ToString()))
                {
                    magnification *= pointMagnification.Value;
                }
            }
        }

        return magnification;
    }

    #endregion //UpdateEnemyPoint

    #region UpdateBossPoint
    static InfiniteFloat BossPointMagnification()
    {
        // Boss scalar times all-points scalar, then both slot products.
        InfiniteFloat magnification = pointBossMagnification * pointAllMagnification;
        magnification *= CalcMagnification(pointBossMagnificationDictionary);
        magnification *= CalcMagnification(pointAllMagnificationDictionary);
        return magnification;
    }

    static InfiniteFloat BossPointMagnificationExcludingActiveSkill()
    {
        // Drops only PlayerSkill slots, unlike the enemy version, which also drops Enhancement.
        var magnification = pointBossMagnification * pointAllMagnification;
        foreach (var bossMagnification in pointBossMagnificationDictionary)
        {
            if (!bossMagnification.Key.Contains(PowerUpExecutor.PlayerSkill.ToString()))
            {
                magnification *= bossMagnification.Value;
            }
        }

        foreach (var pointMagnification in pointAllMagnificationDictionary)
        {
            if (!pointMagnification.Key.Contains(PowerUpExecutor.PlayerSkill.ToString()))
            {
                magnification *= pointMagnification.Value;
            }
        }

        return magnification;
    }
    #endregion //UpdateBossPoint

    #region PointAndSPUpMagnification
    static void AddPointAllMagnification(float magnification)
    {
        // Point scalars raise no events; EnemyPoint and BossPoint read them on each call.
        pointAllMagnification *= magnification;
    }

    static void OverwritePointAllMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        pointAllMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemovePointAllMagnification(PowerUpExecutor executor, int executorId)
    {
        pointAllMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }

    static void AddPointEnemyMagnification(float magnification)
    {
        pointEnemyMagnification *= magnification;
    }

    static void OverwritePointEnemyMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        pointEnemyMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemovePointEnemyMagnification(PowerUpExecutor executor, int executorId)
    {
        pointEnemyMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }

    static void AddPointBossMagnification(float magnification)
    {
        pointBossMagnification *= magnification;
    }

    static void OverwritePointBossMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        pointBossMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemovePointBossMagnification(PowerUpExecutor executor, int executorId)
    {
        pointBossMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }
    #endregion //PointAndSPUpMagnification

    #region BonusEnemyActiveMagnification
    static void OverwriteBonusEnemyMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        // Slot-only, with no event; BonusEnemyPercentage reads it on demand.
        bonusEnemyMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveBonusEnemyMagnification(PowerUpExecutor executor, int executorId)
    {
        bonusEnemyMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }
    #endregion //BonusEnemyActiveMagnification

    #region GameBalance
    public static float BonusEnemyPercentage()
    {
        // Base of 0.01 times the slot product; with no slots the value is 0.01.
        return .01f * CalcMagnification(bonusEnemyMagnificationDictionary);
    }
    #endregion //GameBalance

    #region EnhancementSubEnemyMagnification
    static void AddEnhancementSubEnemyMagnification(float magnification)
    {
        // Scalar multiplied into EnhancementSubEnemyPercentage together with the slots.
        enhancementSubEnemyMagnification *= magnification;
    }

    static void OverwriteEnhancementSubEnemyMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        enhancementSubEnemyMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveEnhancementSubEnemyMagnification(PowerUpExecutor executor, int executorId)
    {
        enhancementSubEnemyMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }
    #endregion //EnhancementSubEnemyMagnification

    #region GameBalance
    public static float EnhancementSubEnemyPercentage()
    {
        // 0.02 times the scalar times the slot product; with no bonuses the value is 0.02.
        return SUB_ENEMY_SP_RATE * enhancementSubEnemyMagnification * CalcMagnification(enhancementSubEnemyMagnificationDictionary);
    }

    public static float SubEnemyInterval(int enemyCount)
    {
        // Linear: 0.3 plus 1.5 per enemy, so 2 enemies give 3.3.
        return (SUB_ENEMY_INTERVAL_UP_MAGNIFICATION * enemyCount) + SUB_ENEMY_INTERVAL_DEFAULT;
    }

    public static float EnemyInterval(float time)
    {
        // time^1.2 / 30 + 0.3, capped at 5. time 0 gives 0.3, and the cap is reached once time^1.2
        // exceeds 141, near time 62.
        return Mathf.Min(Mathf.Pow(time, ENEMY_INTERVAL_UP_MAGNIFICATION) / ENEMY_INTERVAL_UP_PER + ENEMY_INTERVAL_DEFAULT, ENEMY_INTERVAL_MAX);
    }
    #endregion //GameBalance

    #region ActiveEnemyMagnification
    static InfiniteFloat EnemyHPMagnification()
    {
        // Slots only: enemy HP has no scalar and no Add path, so the neutral value is 1.
        InfiniteFloat result = InfiniteFloat.CreateInstance(1);
        foreach (var item in enemyHPMagnificationDictionary)
        {
            result *= item.Value;
        }
        return result;
    }

    static void OverwriteEnemyHPMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        // Stored as InfiniteFloat, so the HP product never needs a float-to-InfiniteFloat
        // conversion when read.
        enemyHPMagnificationDictionary[ExecutorToKey(executor, executorId)] = InfiniteFloat.CreateInstance(magnification);
    }

    static void RemoveEnemyHPMagnification(PowerUpExecutor executor, int executorId)
    {
        enemyHPMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }
    #endregion ActiveEnemyMagnification

    #region GameBalance
    /// <summary>
    /// 指定したステージの敵の基礎HP
    /// </summary>
    /// <returns></returns>
    public static InfiniteFloat DefaultEnemyHP(int stage)
    {
        // Stage 1 is fixed at 12 and bypasses the cache.
        if (stage == 1) return InfiniteFloat.CreateInstance(12);
        return GetCache(CacheCategory.EnemyHP, ToCacheKey(stage), () =>
        {
            // 20 times 1.7^min(stage, 45) times 1.27^max(0, stage - 45), so growth switches to the
            // slower rate after stage 45. Stage 2 gives 20 * 2.89 = 57.8, floored to 57.
            var magnification = (ENEMY_HP_DEFULAT
                * (InfiniteFloat.CreateInstance(ENEMY_HP_MAGNIFICATION_1)
                .Pow(Math.Min(ENEMY_HP_MAGNIFICATION_CHANGE_STAGE, stage)))
                * InfiniteFloat.CreateInstance(ENEMY_HP_MAGNIFICATION_2)
                .Pow(Math.Max(0, stage - ENEMY_HP_MAGNIFICATION_CHANGE_STAGE)));
            return magnification.Floor();
        });
    }

    public static InfiniteFloat EnemyHP(int stage)
    {
        // Base HP times the HP slots, not floored. Point rewards and damage-point ratios below use
        // DefaultEnemyHP, so these slots do not change them.
        return DefaultEnemyHP(stage) * EnemyHPMagnification();
    }

    public static InfiniteFloat EnemyHPExcludingActiveSkill(int stage)
    {
        // Base HP with no HP slots applied at all.
        return DefaultEnemyHP(stage);
    }

    public static InfiniteFloat SubEnemyHP(int stage)
    {
        // 33% of the main enemy's HP after bonuses, floored.
        return (EnemyHP(stage) * SUB_ENEMY_HP_RATE).Floor();
    }

    public static InfiniteFloat DefaultEnemyPoint(int stage)
    {
        // Stage 1 is fixed at 1, matching the fixed HP of 12.
        if (stage == 1) return InfiniteFloat.CreateInstance(1);
        // HP times (0.03 + 0.00045 * min(stage, 100)) plus 0.5, floored, so the 0.5 rounds to
        // nearest. Stage 2: 57 * 0.0309 = 1.761, plus 0.5 gives 2.261, so 2.
        return (DefaultEnemyHP(stage) * (ENEMY_POINT_DEFULAT + ENEMY_POINT_UPGRADE_RATE *
            Math.Min(stage, ENEMY_POINT_UPGRADE_LIMIT)) + ENEMY_POINT_CORRECTION)
            .Floor();
    }

    public static InfiniteFloat EnemyPoint(int stage)
    {
        // Base points times EnemyPointMagnification, floored again.
        return (DefaultEnemyPoint(stage) * EnemyPointMagnification()).Floor();
    }

    public static InfiniteFloat SubEnemyPoint(int stage)
    {
        InfiniteFloat subEnemyPoint = (EnemyPoint(stage) * SUB_ENEMY_POINT_RATE).Floor();
        // 24% of the enemy's points, never below 1; at stage 1 with no bonuses 1 * 0.24 floors to
        // 0 and is raised to 1.
        return subEnemyPoint > 1f ? subEnemyPoint : InfiniteFloat.CreateInstance(1f);
    }

    public static InfiniteFloat EnemyPointExcludingActiveSkill(int stage)
    {
        // Base points with the filtered multiplier; used for offline and item rewards.
        return (DefaultEnemyPoint(stage) * EnemyPointMagnificationExcludingActiveSkill()).Floor();
    }

    /// <summary>
    /// ボーナス敵のポイント量
    /// </summary>
    static void OverwriteBonusEnemyPointMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        bonusEnemyPointMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveBonusEnemyPointMagnification(PowerUpExecutor executor, int executorId)
    {
        bonusEnemyPointMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }

    public static InfiniteFloat BonusEnemyPoint(int stage)
    {
        // Ten times the base points, times the enemy point multiplier and the bonus-enemy slot
        // product, floored.
        return (DefaultEnemyPoint(stage) * ENEMY_POINT_BONUS_RATE * EnemyPointMagnification() * CalcMagnification(bonusEnemyPointMagnificationDictionary)).Floor();
    }

    public static InfiniteFloat SubBonusEnemyPoint(int stage)
    {
        // A third of BonusEnemyPoint, floored.
        return (BonusEnemyPoint(stage) / 3f).Floor();
    }

    /// <summary>
    /// 敵に与えたダメージに応じて得られるポイント量の倍率
    /// </summary>
    static void OverwriteEnemyDamagePointMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        enemyDamagePointMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveEnemyDamagePointMagnification(PowerUpExecutor executor, int executorId)
    {
        enemyDamagePointMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }

    public static InfiniteFloat EnemyDamagePoint(int stage, EnemyType enemyType, InfiniteFloat damage)
    {
        // Points in proportion to the share of HP dealt: damage / HP times that enemy's full
        // reward times the damage-point slots.
        switch (enemyType)
        {
            case EnemyType.Bonus:
                // Bonus enemies divide by the base HP and pay against BonusEnemyPoint.
                var bonusPointResult = (damage / DefaultEnemyHP(stage) * BonusEnemyPoint(stage) * CalcMagnification(enemyDamagePointMagnificationDictionary));
                return bonusPointResult.Floor();
            case EnemyType.Boss:
            case EnemyType.Companion:
                // Boss and Companion types use BossHP at multiplier 1 and BossPoint, so dealing a
                // boss's full base HP yields the whole BossPoint before slots.
                var bossPointResult = (damage / BossHP(stage) * BossPoint(stage) * CalcMagnification(enemyDamagePointMagnificationDictionary));
                return bossPointResult.Floor();
            case EnemyType.Normal:
            default:
                // Any other type uses base HP and EnemyPoint; dealing exactly DefaultEnemyHP to a
                // normal enemy with no slots yields EnemyPoint.
                return (damage / DefaultEnemyHP(stage) * EnemyPoint(stage) * CalcMagnification(enemyDamagePointMagnificationDictionary))
                    .Floor();
        }
    }

    /// <summary>
    /// 指定したステージを元にボスHPを計算する
    /// </summary>
    /// <param name="stage">計算する基準のステージ</param>
    public static InfiniteFloat BossHP(int stage, float magnification = 1)
    {
        // Stage factor times base HP times the optional multiplier; not floored.
        return BossFactorViaStage(stage) * DefaultEnemyHP(stage) * magnification;
    }

    /// <summary>
    /// 指定したステージを元に、ボスポイントを補正前計算する
    /// </summary>
    /// <param name="stage">計算する基準のステージ</param>
    static InfiniteFloat DefaultBossPoint(int stage)
    {
        // Built on EnemyPoint, so the enemy point multiplier is already included before BossPoint
        // applies BossPointMagnification.
        return BossFactorViaStage(stage) * EnemyPoint(stage);
    }

    static InfiniteFloat DefaultBossPointExcludingActiveSkill(int stage)
    {
        return BossFactorViaStage(stage) * 
               EnemyPointExcludingActiveSkill(stage);
    }

    /// <summary>
    /// 指定したステージを元に、ボスポイントを計算する
    /// </summary>
    /// <param name="stage">計算する基準のステージ</param>
    public static InfiniteFloat BossPoint(int stage)
    {
        // Stage-factored points times BossPointMagnification, floored.
        return (DefaultBossPoint(stage) * BossPointMagnification()).Floor();
    }

    public static InfiniteFloat BossPointExcludingActiveSkill(int stage)
    {
        return (DefaultBossPointExcludingActiveSkill(stage) * BossPointMagnificationExcludingActiveSkill()).Floor();
    }

    static float BossFactorViaStage(int stage)
    {
        // Cycles every five stages: ((stage - 1) mod 5 + 1) * 0.5 + 5, so stages 1 to 5 give 5.5,
        // 6, 6.5, 7 and 7.5, and stage 6 returns to 5.5.
        return ((float)(stage - 1) % 5 + 1) * BOSS_HP_UPGRADE_5_RATE + BOSS_HP_UPGRADE_DEFAULT;
    }

    static void OverwriteBossBattleTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        bossBattleTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveBossBattleTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        bossBattleTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }

    /// <summary>
    /// ボス戦時間
    /// </summary>
    public static float BossBattleTime()
    {
        // Slot values are seconds added to the Const boss time; there is no scalar.
        float magnification = 0;
        foreach (var time in bossBattleTimeMagnificationDictionary)
        {
            magnification += time.Value;
        }
        return Const.BossBattleTime + magnification;
    }
    #endregion //GameBalance

    #region ForReincarnation
    static InfiniteFloat ReincarnationPointMagnification()
    {
        // Scalar times every InfiniteFloat slot; with nothing registered the result is 1.
        InfiniteFloat magnification = reincarnationPointMagnification;
        foreach (var pointMagnification in reincarnationPointMagnificationDictionary)
        {
            magnification *= pointMagnification.Value;
        }
        return magnification;
    }

    static void AddReincarnationPointMagnification(float magnification)
    {
        reincarnationPointMagnification *= magnification;
    }

    static void OverwriteReincarnationPointMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        reincarnationPointMagnificationDictionary[ExecutorToKey(executor, executorId)] = InfiniteFloat.CreateInstance(magnification);
    }

    static void RemoveReincarnationPointMagnification(PowerUpExecutor executor, int executorId)
    {
        reincarnationPointMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }
    #endregion //ForReincarnation

    #region GameBalance
    /// <summary>
    /// 転生リング数計算式
    /// </summary>
    /// <param name="stage">計算する基準のステージ</param>
    /// <param name="dailyBonusCount">デイリーボーナスの獲得回数</param>
    public static InfiniteFloat ReincarnationPoint(int stage, int dailyBonusCount)
    {
        // dailyBonusCount minus 5, clamped to 0 through 70: 3 gives 0, 8 gives 3, 100 gives 70.
        var dayBonus = Math.Min(REINCARNATION_POINT_DAY_BONUS_MAX, Math.Max(dailyBonusCount - REINCARNATION_POINT_DAY_BONUS_MIN, 0));
        // Stages beyond Const.ReincarnableStageCount; at or below that count extra is 0.
        int extra = Math.Max(0, stage - Const.ReincarnableStageCount);
        float first = (extra / Const.ReincarnableStageBlockSize) * REINCARNATION_POINT_MAGNIFICATION_STAGEBLOCK;
        float second = (extra / (Const.ReincarnableStageBlockSize * 2)) + 1;
        // The exponent is truncated by the int cast. With extra 0 and dailyBonusCount 8, first is
        // 0, second is 1 and the exponent is (int)(0 + 1 + 3 * 0.5) = 2, so the result is 1.11^2
        // times the reincarnation multiplier, floored.
        var third = InfiniteFloat.CreateInstance(REINCARNATION_POINT_MAGNIFICATION)
            .Pow((int)((extra / Const.ReincarnableStageBlockSize) + 1 + dayBonus * REINCARNATION_POINT_DAY_BONUS_MAGNIFICATION)) * ReincarnationPointMagnification();
        return (first + second * (third)).Floor();
    }

    public static InfiniteFloat ReincarnationAccessoryGachaCost(int count)
    {
        // (count + 1) * 1.5^(count + 1), floored: count 0 gives 1, count 1 gives 4, count 2 gives
        // 10.
        float c = count + 1;
        InfiniteFloat d = InfiniteFloat.CreateInstance(REINCARNATION_ACCESSORY_GACHA_COST_MAGNIFICATION);
        InfiniteFloat result = c * d.Pow(count + 1);
        return result.Floor();
    }

    /// <summary>
    /// 衣装の計算
    /// </summary>
    /// <param name="data">設定</param>
    /// <param name="level">レベル</param>
    /// <returns>計算値</returns>
    public static InfiniteFloat Costume(CostumeData data, int level)
    {
        // Linear in level, with level 1 giving data.defaultMagnification.
        return InfiniteFloat.CreateInstance(data.defaultMagnification + data.magnification * (level - 1));
    }

    /// <summary>
    /// 魂アクセの計算
    /// </summary>
    /// <param name="data">設定</param>
    /// <param name="level">レベル</param>
    /// <returns>計算値</returns>
    public static InfiniteFloat ReincarnationAccessory(ReincarnationAccessoryData data, int level)
    {
        // Same linear rule for accessories: level 1 gives data.defaultMagnification, each further
        // level adds data.magnification.
        return InfiniteFloat.CreateInstance(data.defaultMagnification + data.magnification * (level - 1));
    }

    /// <summary>
    /// 魂のアクセサリー強化に必要なコスト
    /// </summary>
    /// <param name="id">対象のアクセサリーデータのID</param>
    /// <param name="lvUpRate">レベルアップ時のコスト倍率</param>
    /// <param name="level">レベル</param>
    /// <param name="upCount">強化する回数</param>
    public static InfiniteFloat ReincarnationAccessoryCost(int id, float lvUpRate, int level, int upCount)
    {
        // Cached per accessory id under "17_{id}" and keyed by level and upCount; the do-while
        // charges at least one step.
        return GetCache(ToCacheKey(CacheCategory.ReincarnationAccessoryCost, id), ToCacheKey(level, upCount), () =>
        {
            int add = 0;
            InfiniteFloat result = InfiniteFloat.Zero;
            do
            {
                // Integer half of the step's level; for an odd level the extra square root of 1.5
                // makes the price 1.5^(n/2) exactly. Level 3: 1.5 * 1.2247 is about 1.837, times 3
                // and lvUpRate 1 is about 5.5, floored to 5. Level 4: 2.25 * 4 = 9.
                int num = (level + add) / 2;
                InfiniteFloat cost = InfiniteFloat.CreateInstance(REINCARNATION_ACCESSORY_GACHA_COST_MAGNIFICATION).Pow(num) * (num < (level + add) / 2f ? Math.Pow(REINCARNATION_ACCESSORY_GACHA_COST_MAGNIFICATION, 0.5) : 1d);
                result += ((float)(level + add) * cost * lvUpRate).Floor();
            } while (++add < upCount);

            return result;
        });
    }

    /// <summary>
    /// 魂のアクセサリーを売却する際のコスト
    /// </summary>
    /// <param name="reincarnationPoint">魂の数</param>
    public static int SellReincarnationAccessoryCost(InfiniteFloat reincarnationPoint)
    {
        // 10 + floor(points / 10), capped at 100: 250 points give 35, 2000 points hit the cap.
        return (int)Math.Min(SELL_REINCARNATION_ACCESSORY_COST_LIMIT, SELL_REINCARNATION_ACCESSORY_COST_RATE + (reincarnationPoint / SELL_REINCARNATION_ACCESSORY_COST_RATE).FloorToInt());
    }

    /// <summary>
    /// 魂のアクセサリーを売却した時に得られる魂の数
    /// </summary>
    /// <param name="id">対象のアクセサリーデータのID</param>
    /// <param name="lvUpRate">レベルアップ時のコスト倍率</param>
    /// <param name="level">レベル</param>
    /// <param name="count">全体の出現回数</param>
    public static InfiniteFloat SellReincarnationAccessory(int id, float lvUpRate, int level, int count)
    {
        // Level 3 and up sums upgrade prices from level 1 over level - 1 steps; levels 1 and 2
        // count as 1.
        InfiniteFloat reincarnationAccessoryCost = level - 1 > 1 ? ReincarnationAccessoryCost(id, lvUpRate, 1, level - 1) : InfiniteFloat.CreateInstance(1f);
        // Adds the price of draw count - 1 and takes 70%. Level 2 with count 1 gives (1 + 1) * 0.7
        // = 1.4, floored to 1.
        return ((reincarnationAccessoryCost + ReincarnationAccessoryGachaCost(count - 1)) * SELL_REINCARNATION_ACCESSORY_RATE).Floor();
    }

    /// <summary>
    /// 爆弾攻撃力
    /// </summary>
    /// <param name="maxEnemyHp">敵の最大HP</param>
    public static InfiniteFloat BombAttack(InfiniteFloat maxEnemyHp)
    {
        // 20% of the target's max HP, not floored.
        return maxEnemyHp * BOMB_ATTACK_RATE;
    }

    /// <summary>
    /// 特殊アイテム/即時ポイント獲得
    /// </summary>
    /// <param name="stage">計算する基準のステージ</param>
    public static InfiniteFloat SpecialItemImmediatelyEarnPoints(int stage)
    {
        // 125 times the filtered enemy points, floored; used as the base for immediate-point
        // items.
        return (EnemyPointExcludingActiveSkill(stage) * SPECIAL_ITEM_POINT_RATE).Floor();
    }
    #endregion //GameBalance

    #region UpdateMaxComebackBonusTime
    static void OverwriteMaxComebackBonusTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        maxComebackBonusTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveMaxComebackBonusTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        maxComebackBonusTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }
    #endregion //UpdateMaxComebackBonusTime

    #region UpdateComebackBonus
    static void OverwriteComebackBonusMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        comebackBonusMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveComebackBonusMagnification(PowerUpExecutor executor, int executorId)
    {
        comebackBonusMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }
    #endregion //UpdateComebackBonus

    #region ForComebackBonus
    public static float MaxComebackBonusTime()
    {
        float magnification = 0;
        foreach (var time in maxComebackBonusTimeMagnificationDictionary)
        {
            magnification += time.Value;
        }
        // Slot values are added to the Const maximum comeback time.
        return Const.MaxComebackBonusTime + magnification;
    }

    /// <summary>カムバックボーナスの計算
    /// </summary>
    /// <param name="totalCompanionsAttack">仲間の合計攻撃力</param>
    /// <param name="stage">最後に倒したステージ番号</param>
    /// <param name="timeDiff">時間</param>
    public static InfiniteFloat ComebackBonus(InfiniteFloat totalCompanionsAttack, int stage, float timeDiff)
    {
        // Both values come from the versions without enemy HP slots and without PlayerSkill or
        // Enhancement point slots.
        InfiniteFloat hp = EnemyHPExcludingActiveSkill(stage);
        InfiniteFloat enemyPoint = EnemyPointExcludingActiveSkill(stage);
        float magnification = CalcMagnification(comebackBonusMagnificationDictionary);
        // attack * time / hp is the number of enemies that attack clears in the time, each paying
        // enemyPoint, then scaled by the slots and 8%. Attack 100, time 60, hp 57 and 2 points
        // give 105.26 * 2 * 0.08, about 16.8, floored to 16.
        return ((totalCompanionsAttack * timeDiff / hp) * enemyPoint * magnification * COMEBACK_BONUS_RATE).Floor();
    }
    #endregion //ForComebackBonus

    #region UpdateBonusImmediatelyEarnPoints
    static void OverwriteBonusImmediatelyEarnPointsMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        bonusImmediatelyEarnPointsMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveBonusImmediatelyEarnPointsMagnification(PowerUpExecutor executor, int executorId)
    {
        bonusImmediatelyEarnPointsMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }

    /// <summary>特殊アイテム/即時ポイント獲得
    /// </summary>
    /// <param name="stage">基準のステージ</param>
    /// <param name="magnification">基礎倍率</param>
    public static InfiniteFloat BonusImmediatelyEarnPoints(int stage, float magnification)
    {
        // Item points times the caller's base multiplier times the bonus slots, floored.
        return (SpecialItemImmediatelyEarnPoints(stage) * magnification * CalcMagnification(bonusImmediatelyEarnPointsMagnificationDictionary)).Floor();
    }

    /// <summary>特殊アイテム/即時ポイント獲得(追加倍率なし)
    /// </summary>
    /// <param name="stage">基準のステージ</param>
    /// <param name="magnification">基礎倍率</param>
    public static InfiniteFloat BonusImmediatelyEarnPointsExcludingMagnification(int stage, float magnification)
    {
        // Same as above without the bonus slots, so the two differ only by that product.
        return (SpecialItemImmediatelyEarnPoints(stage) * magnification).Floor();
    }
    #endregion //UpdateBonusImmediatelyEarnPoints

    #region UpdateBonusEffectiveTime
    static void OverwriteBonusEffectiveTimeMagnification(PowerUpExecutor executor, int executorId, float magnification)
    {
        bonusEffectiveTimeMagnificationDictionary[ExecutorToKey(executor, executorId)] = magnification;
    }

    static void RemoveBonusEffectiveTimeMagnification(PowerUpExecutor executor, int executorId)
    {
        bonusEffectiveTimeMagnificationDictionary.Remove(ExecutorToKey(executor, executorId));
    }

    /// <summary>
    /// ボーナスの有効時間計算
    /// </summary>
    /// <param name="effectiveTime">基礎効果時間</param>
    public static float BonusEffectiveTime(float effectiveTime)
    {
        float magnification = 0;
        foreach (var time in bonusEffectiveTimeMagnificationDictionary)
        {
            magnification += time.Value;
        }
        // Slot values are added to the caller's base time.
        return effectiveTime + magnification;
    }
    #endregion //UpdateBonusEffectiveTime

    #region Magnification
    /// <summary>魂のアクセサリーの所持数による倍率
    /// </summary>
    /// <param name="count">所持数</param>
    public static float OwnReincarnationAccessoryBonus(int count)
    {
        // Count 1 gives 1 + (0.2 + 0.05) * 4 = 2. Count 0 returns 0, not 1.
        if (count > 0)
            return (1 + (OWN_REINCARNATION_ACCESSORY_BONUS_DEFUALT + count * OWN_REINCARNATION_ACCESSORY_BONUS_MAGNIFICATION) * ReincarnationAccessoryGachaCost(count)).ToFloat();
        return 0;
    }

    /// <summary>所持衣装の所持数、かつレアリティによる倍率
    /// </summary>
    /// <param name="ownList">所持衣装のデータ</param>
    /// <param name="countDictionary">所持数のデータ</param>
    public static float OwnCostumeBonus(List<CostumeData> ownList, Dictionary<int, int> countDictionary)
    {
        // More than two owned entries are needed; the two default ids are excluded and ids missing
        // from countDictionary are skipped. A rarity-3 body owned twice adds 3 * 0.1 * 2 = 0.6,
        // giving 1.6.
        if (ownList.Count > 2)//初期衣装以外の所持チェック
        {
            float result = 1;
            foreach (var own in ownList)
            {
                if (own.id != Const.DefaultCostumeId && own.id != Const.DefaultCostumeHeadgearId && countDictionary.ContainsKey(own.id))
                    result += own.rarity * (own.isHeadgear ? OWN_COSTUME_HEAD_BONUS_MAGNIFICATION : OWN_COSTUME_BODY_BONUS_MAGNIFICATION) * countDictionary[own.id];
            }
            return result;
        }
        return 0;
    }
    #endregion //Magnification

    #region ForVip
    /// <summary>
    /// Vipレベルと次のレベルまでの進捗率
    /// </summary>
    /// <param name="count">累計日数</param>
    /// <returns>レベル, 次までの必要日数, これまでからの差分日数</returns>
    public static Tuple<int, int, int> VipLevel(int count)
    {
        // Each level needs four times the days of the last: 10, then 40, then the top. count 25
        // subtracts 10 and returns (2, 40, 15); count 10 stays at (1, 10, 10) because the test is
        // strict.
        int add = VIP_LEVEL_TERMS;
        int vipLevel = 1;
        while (add < count && vipLevel < vipReward.Length)
        {
            count -= add;
            add *= VIP_LEVEL_UPQUOTA;
            vipLevel++;
        }

        // At the last level, progress is replaced by (length, 1, 1): count 60 passes 10 and 40 and
        // reaches level 3.
        if (vipLevel == vipReward.Length)
            return Tuple.Create(vipReward.Length, 1, 1);

        return Tuple.Create(vipLevel, add, count);
    }

    /// <summary>
    /// Vipレベルごとの報酬数
    /// </summary>
    public static int VipReward(int level)
    {
        // level is 1-based; valid values run from 1 to vipReward.Length.
        return vipReward[level - 1];
    }
    #endregion //ForVip

    #region UpdateStageSkip
    static void OverwriteStageSkip(PowerUpExecutor executor, int executorId, float magnification)
    {
        // Rounded to an int before storage; StageSkipCount sums the slots.
        stageSkipDictionary[ExecutorToKey(executor, executorId)] = Mathf.RoundToInt(magnification);
    }

    static void RemoveStageSkip(PowerUpExecutor executor, int executorId)
    {
        stageSkipDictionary.Remove(ExecutorToKey(executor, executorId));
    }
    #endregion //UpdateStageSkip

    #region ForStageSkip
    public static int StageSkipCount()
    {
        int count = 0;
        foreach (var num in stageSkipDictionary)
        {
            // Plain sum; with no slots the count is 0.
            count += num.Value;
        }
        return count;
    }
    #endregion //ForStageSkip

    #region UpdatePointAfterReincarnation
    static void OverwritePointAfterReincarnation(PowerUpExecutor executor, int executorId, float magnification)
    {
        pointAfterReincarnationDictionary[ExecutorToKey(executor, executorId)] = Mathf.RoundToInt(magnification);
    }

    static void RemovePointAfterReincarnation(PowerUpExecutor executor, int executorId)
    {
        pointAfterReincarnationDictionary.Remove(ExecutorToKey(executor, executorId));
    }
    #endregion //UpdatePointAfterReincarnation

    #region ForPointAfterReincarnation
    public static InfiniteFloat PointAfterReincarnationCount()
    {
        // Sums the integer slots, or returns 0 when none are registered.
        if (pointAfterReincarnationDictionary.Count > 0)
        {
            int count = 0;
            foreach (var item in pointAfterReincarnationDictionary)
            {
                count += item.Value;
            }
            return InfiniteFloat.CreateInstance(count).Floor();
        }
        return InfiniteFloat.CreateInstance(0);
    }

    public static InfiniteFloat ReincarnationAccessoryToPointAfterReincarnationCount(ReincarnationAccessoryData data, int level)
    {
        // Treats the accessory's floored value as a stage number and returns that stage's base
        // points times Const.ReincarnationAccessoryPointAfter.
        return DefaultEnemyPoint(ReincarnationAccessory(data, level).FloorToInt()) * Const.ReincarnationAccessoryPointAfter;
    }
    #endregion //ForPointAfterReincarnation

    #region Utility
    static float CalcMagnification(Dictionary<string, float> dictionary)
    {
        // Product of all values; an empty dictionary gives 1, and a single 0 makes the whole
        // product 0.
        float result = 1f;
        foreach (var item in dictionary)
        {
            result *= item.Value;
        }
        return result;
    }

    static InfiniteFloat CalcMagnification(Dictionary<string, InfiniteFloat> dictionary)
    {
        // InfiniteFloat version of the same product, starting from One.
        InfiniteFloat result = InfiniteFloat.One;
        foreach (var item in dictionary)
        {
            result *= item.Value;
        }
        return result;
    }

    public static StatusType ToStatusType(this PowerUpCategory category)
    {
        // Time categories show as durations and StageSkip and PointAfterReincarnation as integers;
        // every other category falls to Percent.
        switch (category)
        {
            case PowerUpCategory.SkillCooldownTime:
            case PowerUpCategory.MaxComebackBonusTime:
            case PowerUpCategory.SkillPowerUpEffectiveTime:
            case PowerUpCategory.SkillPowerUpCooldownTime:
            case PowerUpCategory.SkillPointUpCooldownTime:
            case PowerUpCategory.SkillMachineGunCooldownTime:
            case PowerUpCategory.SkillLaserCooldownTime:
            case PowerUpCategory.SkillCutterCooldownTime:
            case PowerUpCategory.SkillCriticalUpEffectiveTime:
            case PowerUpCategory.SkillCriticalUpCooldownTime:
            case PowerUpCategory.BossBattleTime:
            case PowerUpCategory.BonusEffectiveTime:
                return StatusType.Time;
            case PowerUpCategory.StageSkip:
            case PowerUpCategory.PointAfterReincarnation:
                return StatusType.Int;
            default:
                return StatusType.Percent;
        }
    }

    public static string ToStatusString(this InfiniteFloat value, PowerUpCategory category, bool isShowPlus = true)
    {
        // The stored value is a count and is shown as the base points of that stage, the same
        // conversion that ReincarnationAccessoryToPointAfterReincarnationCount uses.
        if (category == PowerUpCategory.PointAfterReincarnation) value = DefaultEnemyPoint(value.FloorToInt());
        return ToStatusString(value, category.ToStatusType(), isShowPlus);
    }

    public static string ToStatusString(this InfiniteFloat value, StatusType statusType, bool isShowPlus = true, bool isNonSub = false)
    {
        switch (statusType)
        {
            case StatusType.Percent:
                // Values of 1 or more are read as multipliers and lowered by 1 before scaling by
                // 100, so 1.25 shows "+25%"; isNonSub keeps the value as is.
                if (value >= 1) if (!isNonSub) value -= 1;
                value *= 100;
                if (value >= 0 && isShowPlus)
                {
                    return $"+{LanguageManager.Instance.ToLocalizeInt(value)}%";
                }
                return $"{LanguageManager.Instance.ToLocalizeInt(value)}%";
            case StatusType.Int:
                // The plus sign is added only for non-negative values when isShowPlus is set.
                if (value >= 0)
                {
                    if (isShowPlus) return $"+{LanguageManager.Instance.ToLocalizeInt(value)}";
                }
                return LanguageManager.Instance.ToLocalizeInt(value);
            case StatusType.Time:
                // Time is passed to the float overload, which always shows a sign and ignores
                // isShowPlus.
                return value.ToFloat().ToStatusString(statusType);
            default:
                return String.Empty;
        }
    }

    public static string ToStatusString(this float value, PowerUpCategory category)
    {
        return value.ToStatusString(category.ToStatusType());
    }

    public static string ToStatusString(this float value, StatusType statusType)
    {
        switch (statusType)
        {
            case StatusType.Percent:
                // Same multiplier reading as the InfiniteFloat version, but always with a sign; F0
                // prints whole percents, so 1.25 shows "+25%".
                if (value >= 1) value -= 1;
                value *= 100;
                if (value >= 0f)
                {
                    return $"+{value:F0}%";
                }
                return $"{value:F0}%";
            case StatusType.Int:
                if (value >= 0f)
                {
                    // Non-negative integers always get a leading plus.
                    return $"+{value}";
                }
                return value.ToString();
            case StatusType.Time:
                if (value >= 0f)
                {
                    // Negative durations are printed as their absolute value after a minus, so -30
                    // and 30 differ only in the sign.
                    return $"+{LanguageManager.Instance.ToLocalizedTimeString(value, true, true, true, true, false)}";
                }
                return $"-{LanguageManager.Instance.ToLocalizedTimeString(-value, true, true, true, true, false)}";
            default:
                return String.Empty;
        }
    }
    #endregion Utility

    #region Parameter
    /// <summary>
    /// Tuning constants for the formulas above. They are mutable static fields, so changing one
    /// affects later calculations, while values already held by GetCache stay as they were
    /// computed.
    /// </summary>
    static float PLAYER_ATTACK_DOWN_RATE_1 = 0.9021f;
    static float PLAYER_ATTACK_MAGNIFICATION = 1.08f;
    static float PLAYER_ATTACK_DEFAULT_DIVISION = 0.3f;
    static float PLAYER_ATTACK_COST_DEFAULT = 4f;
    static float PLAYER_ATTACK_COST_MAGNIFICATION = 1.077f;
    static float BUFF_SKILL_POWER_UP_COST_MAGIFICATION = 120f;
    static float BUFF_SKILL_POWER_UP_COST_UPRATE = 0.014f;
    static float BUFF_SKILL_POINT_UP_COST_MAGIFICATION = 1000f;
    static float BUFF_SKILL_POINT_UP_COST_UPRATE = 0.2f;
    static float SKILL_MACHINEGUN_COST_MAGIFICATION = 50f;
    static float SKILL_MACHINEGUN_COST_UPRATE = 3.2f;
    static float SKILL_LASER_COST_MAGIFICATION = 100f;
    static float SKILL_LASER_COST_UPRATE = 0.058f;
    static float SKILL_CUTTER_DEFULAT = 1.5f;
    static float SKILL_CUTTER_UPRATE = 0.15f;
    static float SKILL_CUTTER_COST_MAGIFICATION = 300f;
    static float SKILL_CUTTER_COST_UPRATE = 32f;
    static float SKILL_CRITICAL_DEFAULT = 0.15f;
    static float SKILL_CRITICAL_UPRATE = 0.0100001f;
    static float BUFF_SKILL_CRITICAL_COST_MAGNIFICATION = 10000f;
    static float BUFF_SKILL_CRITICAL_COST_UPRATE = 1.9f;
    static float CRITICAL_MAGNIFICATION_RATE = 3f;
    static float SUPPORTER_ATTACK_LEVELDOWN_RATE = 0.902f;
    static float SUPPORTER_ATTACK_MAGNIFICATION = 1.08f;
    static float SUPPORTER_ATTACK_ID_RATE = 0.1f;
    static float SUPPORTER_ATTACK_DEFAULT_DIVISION = 0.72f;
    static float SUPPORTER_ATTACK_EVO_RATE = 0.2f;
    static float SUPPORTER_ATTACK_COST_MAGNIFICATION = 1.075f;
    static float SUPPORTER_ATTACK_COST_ID_RATE = 0.02f;
    static float ENEMY_HP_DEFULAT = 20f;
    static float ENEMY_HP_MAGNIFICATION_1 = 1.7f;
    static float ENEMY_HP_MAGNIFICATION_2 = 1.27f;
    static int ENEMY_HP_MAGNIFICATION_CHANGE_STAGE = 45;
    static float SUB_ENEMY_HP_RATE = 0.33f;
    static float SUB_ENEMY_POINT_RATE = 0.24f;
    static float SUB_ENEMY_SP_RATE = 0.02f;
    static float ENEMY_POINT_DEFULAT = 0.03f;
    static float ENEMY_POINT_UPGRADE_RATE = 0.00045f;
    static int ENEMY_POINT_UPGRADE_LIMIT = 100;
    static float ENEMY_POINT_CORRECTION = 0.5f;
    static float ENEMY_POINT_BONUS_RATE = 10f;
    static float BOSS_HP_UPGRADE_5_RATE = 0.5f;
    static float BOSS_HP_UPGRADE_DEFAULT = 5f;
    static float REINCARNATION_POINT_MAGNIFICATION = 1.11f;
    static float REINCARNATION_POINT_MAGNIFICATION_STAGEBLOCK = 0.1f;
    static int REINCARNATION_POINT_DAY_BONUS_MIN = 5;
    static int REINCARNATION_POINT_DAY_BONUS_MAX = 70;
    static float REINCARNATION_POINT_DAY_BONUS_MAGNIFICATION = 0.5f;
    static float REINCARNATION_ACCESSORY_GACHA_COST_MAGNIFICATION = 1.5f;
    static float SELL_REINCARNATION_ACCESSORY_COST_RATE = 10f;
    static float SELL_REINCARNATION_ACCESSORY_COST_LIMIT = 100f;
    static float SELL_REINCARNATION_ACCESSORY_RATE = 0.7f;
    static float BOMB_ATTACK_RATE = 0.2f;
    static float SPECIAL_ITEM_POINT_RATE = 125f;
    static float COMEBACK_BONUS_RATE = 0.08f;
    static float OWN_REINCARNATION_ACCESSORY_BONUS_DEFUALT = 0.2f;
    static float OWN_REINCARNATION_ACCESSORY_BONUS_MAGNIFICATION = 0.05f;
    static float OWN_COSTUME_HEAD_BONUS_MAGNIFICATION = 0.03f;
    static float OWN_COSTUME_BODY_BONUS_MAGNIFICATION = 0.1f;
    static int VIP_LEVEL_TERMS = 10;
    static int VIP_LEVEL_UPQUOTA = 4;
    static float SUB_ENEMY_INTERVAL_DEFAULT = 0.3f;
    static float SUB_ENEMY_INTERVAL_UP_MAGNIFICATION = 1.5f;
    static float ENEMY_INTERVAL_DEFAULT = 0.3f;
    static float ENEMY_INTERVAL_UP_MAGNIFICATION = 1.2f;
    static float ENEMY_INTERVAL_UP_PER = 30f;
    static float ENEMY_INTERVAL_MAX = 5f;

    /// <summary>
    /// Attack slot dictionaries hold InfiniteFloat, while most others hold float; all slot keys
    /// come from ExecutorToKey.
    /// </summary>
    static Dictionary<string, InfiniteFloat> allAttackMagnificationDictionary = new Dictionary<string, InfiniteFloat>();
    static InfiniteFloat allAttackMagnification = InfiniteFloat.One;
    static Dictionary<string, InfiniteFloat> playerAttackMagnificationDictionary = new Dictionary<string, InfiniteFloat>();
    static InfiniteFloat playerAttackMagnification = InfiniteFloat.One;
    static Dictionary<string, float> playerUpgradeCostMagnificationDictionary = new Dictionary<string, float>();
    static InfiniteFloat playerUpgradeCostMagnification = InfiniteFloat.One;
    static Dictionary<string, float> skillPowerUpEffectiveTimeMagnificationDictionary = new Dictionary<string, float>();
    static float skillPowerUpEffectiveTimeMagnification = 1f;
    static Dictionary<string, float> skillPointUpMagnificationDictionary = new Dictionary<string, float>();
    static float skillPointUpMagnification = 1f;
    static Dictionary<string, float> skillMachineGunMagnificationDictionary = new Dictionary<string, float>();
    static float skillMachineGunMagnification = 1f;
    static Dictionary<string, float> skillLaserMagnificationDictionary = new Dictionary<string, float>();
    static float skillLaserMagnification = 1f;
    static Dictionary<string, float> skillCutterMagnificationDictionary = new Dictionary<string, float>();
    static float skillCutterMagnification = 1f;
    static Dictionary<string, float> skillCriticalUpEffectiveTimeMagnificationDictionary = new Dictionary<string, float>();
    /// <summary>
    /// The order defines the 1-based skill id used by SkillCooldownTime and
    /// SkillCooldownTimeMagnification: laser, machine gun, power up, critical, point up, cutter.
    /// </summary>
    static float[] skillCooldownInit = new float[] { Const.SkillCoolDownTimeLaser, Const.SkillCoolDownTimeMachineGun, Const.SkillCoolDownTimePowerUp, Const.SkillCoolDownTimeCritical, Const.SkillCoolDownTimePointUp, Const.SkillCoolDownTimeCutter };
    static Dictionary<string, float> skillCooldownTimeMagnificationDictionary = new Dictionary<string, float>();
    static float skillCooldownTimeMagnification = 1f;
    static Dictionary<string, float> skillPowerUpCooldownTimeMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> skillPointUpCooldownTimeMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> skillMachineGunCooldownTimeMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> skillLaserCooldownTimeMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> skillCutterCooldownTimeMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> skillCriticalUpCooldownTimeMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> randomShotPowerUpMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> criticalDamageMagnificationDictionary = new Dictionary<string, float>();
    static float criticalDamageMagnification = 1f;
    static Dictionary<string, float> criticalMagnificationDictionary = new Dictionary<string, float>();
    /// <summary>
    /// Starts at 0 because the critical chance bonus is summed, not multiplied.
    /// </summary>
    static float criticalMagnification = 0f;
    /// <summary>
    /// Base attack-upgrade price for supporter ids 1 to 5, read at index id - 1.
    /// </summary>
    static float[] supporterAttackCostInit = new float[] { 28f, 900f, 18000f, 1200000f, 250000000f };
    static Dictionary<string, InfiniteFloat> allCompanionsAttackMagnificationDictionary = new Dictionary<string, InfiniteFloat>();
    static InfiniteFloat allCompanionsAttackMagnification = InfiniteFloat.One;
    /// <summary>
    /// Companion id to its Add-path factor, created at 1 on the first Add.
    /// </summary>
    static Dictionary<int, InfiniteFloat> companionAttackMagnificationDictionary = new Dictionary<int, InfiniteFloat>();
    /// <summary>
    /// Companion id to that companion's slot dictionary for non-Add bonuses.
    /// </summary>
    static Dictionary<int, Dictionary<string, InfiniteFloat>> allCompanionAttackMagnificationDictionary = new Dictionary<int, Dictionary<string, InfiniteFloat>>();
    /// <summary>
    /// Companion id to the callback run after that companion's bonuses change; filled by
    /// SetUpdateCompanionPowerMagnificationAction.
    /// </summary>
    static Dictionary<int, System.Action> updateCompanionPowerActionDictionary = new Dictionary<int, System.Action>();
    static Dictionary<string, float> companionsUpgradeCostMagnificationDictionary = new Dictionary<string, float>();
    static InfiniteFloat companionsUpgradeCostMagnification = InfiniteFloat.One;
    static Dictionary<string, float> companionsAttackSpeedMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> sleepingDuringCompanionsPowerUpMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> pointAllMagnificationDictionary = new Dictionary<string, float>();
    static InfiniteFloat pointAllMagnification = InfiniteFloat.One;
    static Dictionary<string, float> pointEnemyMagnificationDictionary = new Dictionary<string, float>();
    static InfiniteFloat pointEnemyMagnification = InfiniteFloat.One;
    static Dictionary<string, float> pointBossMagnificationDictionary = new Dictionary<string, float>();
    static InfiniteFloat pointBossMagnification = InfiniteFloat.One;
    static Dictionary<string, float> bonusEnemyMagnificationDictionary = new Dictionary<string, float>();
    static float enhancementSubEnemyMagnification = 1f;
    static Dictionary<string, float> enhancementSubEnemyMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, InfiniteFloat> enemyHPMagnificationDictionary = new Dictionary<string, InfiniteFloat>();
    static Dictionary<string, float> bonusEnemyPointMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> enemyDamagePointMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> bossBattleTimeMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, InfiniteFloat> reincarnationPointMagnificationDictionary = new Dictionary<string, InfiniteFloat>();
    static InfiniteFloat reincarnationPointMagnification = InfiniteFloat.One;
    static Dictionary<string, float> maxComebackBonusTimeMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> comebackBonusMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> bonusImmediatelyEarnPointsMagnificationDictionary = new Dictionary<string, float>();
    static Dictionary<string, float> bonusEffectiveTimeMagnificationDictionary = new Dictionary<string, float>();
    /// <summary>
    /// Its length of 3 sets the top VIP level; each entry is the reward for one level.
    /// </summary>
    static int[] vipReward = new int[] { 3, 4, 5 };
    /// <summary>
    /// Integer sums rather than multipliers, so their neutral value is 0.
    /// </summary>
    static Dictionary<string, int> stageSkipDictionary = new Dictionary<string, int>();
    static Dictionary<string, int> pointAfterReincarnationDictionary = new Dictionary<string, int>();
    #endregion //Parameter
}
