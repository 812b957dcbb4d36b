/*
 * Spawns and tracks the enemies on a stage: one main enemy or boss, plus sub and bonus enemies
 * that respawn on a timed chain, all kept in a dictionary keyed by slot. Each spawner loads a
 * prefab from Resources by the chosen row's prefab name, initializes it with HP from GameLogic and
 * a death callback that frees its slot, and wires up name labels and HP gauges. Other systems then
 * act on the live set through targeting, bomb damage, HP scaling and Reincarnation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyManager : SingletonMonoBehaviour<EnemyManager> {
  [SerializeField] private GaugeX[] miniHPGaugePrefabArray;
  [SerializeField] private Camera mainCamera;
  [SerializeField] private Camera uiCamera;
  [SerializeField] private Text[] enemyNameTextArray;
  [SerializeField] private GaugeX[] hpGaugeArray;
  [SerializeField] private TextWithCountUpInfiniteFloatLocalize[] hpTextArray;
  [SerializeField] private GaugeX[] bossTimerGaugeArray;
  [SerializeField] private Text[] bossTimerTextArray;
  [SerializeField] private RectTransform[] hpGaugeParentArray;

  /// <summary>
  /// Id chosen by the previous InstantiateEnemy call, passed back to ChooseEnemyId; -1 means none
  /// yet.
  /// </summary>
  private int prevEnemyId = -1;
  /// <summary>
  /// Set when a boss spawns; while it is alive GetAttackableEnemy returns it without searching the
  /// dictionary.
  /// </summary>
  private EnemyParent lastAttackedEnemy;
  /// <summary>
  /// Slot 0 holds the main enemy, positive slots hold sub and bonus enemies; entries leave through
  /// their death callbacks or AllDestroy.
  /// </summary>
  private Dictionary<int, EnemyParent> enemies = new Dictionary<int, EnemyParent>();
  /// <summary>
  /// Looked up once in Start and used as-is whenever a bonus spawns, so Start must run before the
  /// first sub-enemy spawn.
  /// </summary>
  private SubEnemyData bonusSubEnemyData;

  private Enemy enemy;
  public Enemy Enemy {
    get {
      return enemy;
    }
  }

  /// <summary>
  /// Each spawn schedules the next, so this holds the pending wait that AllDestroy cancels.
  /// </summary>
  private Coroutine subEnemyCoroutine;

  void Start() {
    bonusSubEnemyData = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<SubEnemyData>(Const.SubEnemyDataSheet).Find((data) => data.id == Const.BonusSubEnemyID);
  }

  /// <summary>
  /// Returns the nearest living enemy to position, or null if none is alive. A dead enemy is given
  /// the current best distance, and the strict less-than test below means it never wins.
  /// </summary>
  public EnemyParent GetAttackableEnemy(Vector3 position) {
    if (lastAttackedEnemy != null && (!lastAttackedEnemy.IsDead)) {
      return lastAttackedEnemy;
    }

    EnemyParent targetEnemy = null;
    float targetEnemyDistance = float.MaxValue;
    foreach (var enemy in enemies) {
      float distance;
      // 一応高速化
      if (enemy.Value.IsDead) {
        distance = targetEnemyDistance;
      } else {
        distance = (enemy.Value.transform.position - position).MagnitudeNotSqrt();
      }
      if (distance < targetEnemyDistance) {
        targetEnemy = enemy.Value;
        targetEnemyDistance = distance;
      }
    }

    return targetEnemy;
  }

  public void AllDestroy() {
    // Stopping the pending spawn first keeps a new enemy from being added after the dictionary is
    // cleared.
    this.SafeStopCoroutine(subEnemyCoroutine);
    foreach (var enemy in enemies) {
      enemy.Value.InstantiateDeadEffect();
      Destroy(enemy.Value.gameObject);
    }
    enemies.Clear();
  }

  public void AddSubEnemyBombDamage() {
    foreach (var enemy in enemies) {
      // bomb以外まじってても大丈夫なようにSubEnemyを参照
      enemy.Value.AddSubEnemyBombDamage();
    }
  }

  /// <summary>
  /// After an interval that GameLogic derives from the current sub and bonus count, spawns one
  /// enemy and reschedules itself until the count reaches Const.MaxSubEnemyCount. callback receives
  /// each sub enemy when it dies.
  /// </summary>
  public void InstantiateSubEnemy(int stageCount, Action<SubEnemy> callback) {
    var subEnemyCount = 0;
    foreach (var enemy in enemies) {
      if (enemy.Value.EnemyType == EnemyType.Sub || enemy.Value.EnemyType == EnemyType.Bonus) {
        subEnemyCount++;
      }
    }
    subEnemyCoroutine = this.CallWaitForSeconds(GameLogic.SubEnemyInterval(subEnemyCount), () => {
      EnemyType enemyType;
      SubEnemyData stageSubEnemyData;
      // A bonus spawns only when the roll is at or below BonusEnemyPercentage and the bonus row's
      // stageCount has been reached.
      if (UnityEngine.Random.value > GameLogic.BonusEnemyPercentage() || bonusSubEnemyData.stageCount > stageCount) {
        enemyType = EnemyType.Sub;
        // 通常のサブエネミー
        // 全サブエネミーからボーナス除外
        var enhancedList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<SubEnemyData>(Const.SubEnemyDataSheet).FindAll((data) => (!data.isNormal && data.stageCount <= stageCount && (!enemies.ContainsKey(data.position)) && (data.id != Const.BonusSubEnemyID)));
        // Falls back to the normal pool when the enhancement roll fails or no enhanced row is
        // eligible; both pools skip rows whose fixed position is occupied.
        if (UnityEngine.Random.value > GameLogic.EnhancementSubEnemyPercentage() || enhancedList.Count == 0) {
          stageSubEnemyData = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<SubEnemyData>(Const.SubEnemyDataSheet).FindAll((data) => (data.isNormal && data.stageCount <= stageCount && (!enemies.ContainsKey(data.position)))).RandomChooseRatio();
        } else {
          stageSubEnemyData = enhancedList.RandomChooseRatio();
        }
      } else {
        // ボーナス
        enemyType = EnemyType.Bonus;
        stageSubEnemyData = bonusSubEnemyData;
      }
      int index;
      // A positive position pins the enemy to that slot; otherwise a free slot from 1 to 5 is
      // drawn, e.g. with slots 2 and 4 taken it draws from 1, 3 and 5.
      if (stageSubEnemyData.position > 0) {
        index = stageSubEnemyData.position;
      } else {
        var randomList = new List<int>{ 1, 2, 3, 4, 5 };
        foreach (var existingEnemy in enemies) {
          randomList.Remove(existingEnemy.Key);
        }

        index = randomList.RandomChoose();
      }
      var enemy = Instantiate(Resources.Load<SubEnemy>(string.Format("SubEnemies/{0}", stageSubEnemyData.prefabName)));
      var hp = GameLogic.SubEnemyHP(stageCount);
      // Toggling the object off and on runs its OnDisable and OnEnable handlers again right after
      // instantiation.
      enemy.gameObject.SetActive(false);enemy.gameObject.SetActive(true);
      var animator = enemy.GetComponent<Animator>();
      animator.SetInteger("Random", index);
      enemy.Initialize(enemyType, hp, ActionExtensions.EmptyAction, () => {
        enemies.Remove(index);
        callback(enemy);

        var subEnemyCount2 = 0;
        foreach (var enemy2 in enemies) {
          if (enemy2.Value.EnemyType == EnemyType.Sub || enemy2.Value.EnemyType == EnemyType.Bonus) {
            subEnemyCount2++;
          }
        }
        if (enemy.SubEnemyType == SubEnemyType.Bomb) {
          AddSubEnemyBombDamage();
        }
        // The chain stops once the count reaches the maximum, so only a death that drops it to
        // exactly one below restarts it; at lower counts a spawn is already pending.
        if (subEnemyCount2 == Const.MaxSubEnemyCount - 1) {
          // 自分死んでれば敵が全くないっていう謎挙動を防ぐ
          InstantiateSubEnemy(stageCount, callback);
        }
      });
      // Uses the first two prefabs and parents, so both arrays need at least two entries.
      enemy.SetHPGauge(mainCamera, uiCamera, new GaugeX[] {
        Instantiate<GaugeX>(miniHPGaugePrefabArray[0], hpGaugeParentArray[0]),
        Instantiate<GaugeX>(miniHPGaugePrefabArray[1], hpGaugeParentArray[1])});
      enemies.Add(index, enemy);

      subEnemyCount = 0;
      foreach (var enemy2 in enemies) {
        if (enemy2.Value.EnemyType == EnemyType.Sub || enemy2.Value.EnemyType == EnemyType.Bonus) {
          subEnemyCount++;
        }
      }
      if (subEnemyCount < Const.MaxSubEnemyCount) {
        InstantiateSubEnemy(stageCount, callback);
      }
    });
  }

  /// <summary>
  /// Spawns the main enemy in slot 0. The chosen id must exist in the sheet, since its prefab name
  /// is read unchecked; if several rows share the id the last one wins.
  /// </summary>
  public void InstantiateEnemy(int stageCount, int reincarnationCount, StageEnemyData stageEnemyData, bool isCleared, Action<Enemy> callback) {
    EnemyData enemyData = null;
    var enemyId = stageEnemyData.ChooseEnemyId(prevEnemyId);
    prevEnemyId = enemyId;
    var index = 0;
    foreach (var enemyData2 in SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<EnemyData>(Const.EnemyDataSheet)) {
      if (enemyData2.id == enemyId) {
        enemyData = enemyData2;
      }
    }
    enemy = Instantiate(Resources.Load<Enemy>(string.Format("Enemies/{0}", enemyData.prefabName)));
    var hp = GameLogic.EnemyHP(stageCount);
      enemy.gameObject.SetActive(false);enemy.gameObject.SetActive(true);
    var animator = enemy.GetComponent<Animator>();
    animator.SetInteger("Random", index);
    animator.SetBool("IsCleared", isCleared);

    _InstantiateEnemy(enemyData, enemy, EnemyType.Normal, hp, ActionExtensions.EmptyAction, (Enemy destroyedEnemy) => {
      enemies.Remove(index);
      callback(destroyedEnemy);
      });
    enemies.Add(index, enemy);
  }

  /// <summary>
  /// Adds nothing to the dictionary; the boss becomes lastAttackedEnemy instead, so attacks target
  /// it while it lives.
  /// </summary>
  public void InstantiateBoss(int stageCount, int reincarnationCount, StageEnemyData stageEnemyData, EnemyType enemyType, bool isCleared, Action deadCallback, Action<Enemy> callback) {
    BossData bossData;
    // Folds both counts into one number, e.g. stage 12 with 2 reincarnations gives 20012.
    var stageCountWithReincarnationCount = stageCount + reincarnationCount * 10000;
    var bossId = stageEnemyData.ChooseBossId(stageCountWithReincarnationCount);
    // On a cleared stage a positive clearedBossId overrides the chosen boss.
    if (isCleared && stageEnemyData.clearedBossId > 0) {
      bossId = stageEnemyData.clearedBossId;
    }
    bossData = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<BossData>(Const.BossDataSheet).Find((data) => data.id == bossId);
    var boss = Instantiate(Resources.Load<Boss>(string.Format("Bosses/{0}", bossData.prefabName)));
    boss.SetBossTimer(bossTimerGaugeArray, bossTimerTextArray);
    var hp = GameLogic.BossHP(stageCount, bossData.magnification);
    enemy = boss;

      enemy.gameObject.SetActive(false);enemy.gameObject.SetActive(true);
    var animator = enemy.GetComponent<Animator>();
    boss.IsCleared = isCleared;
    // bossはclearしてない場合に設定してないと失敗した場合にwinモーションを回避できない
    animator.SetBool("IsCleared", isCleared);
    // Every child animator gets the same flag as the root.
    animator.transform.FindAllChildComponent<Animator>((child) => {
      child.SetBool("IsCleared", isCleared);
    });
    _InstantiateEnemy(bossData, enemy, enemyType, hp, deadCallback, callback);
    lastAttackedEnemy = enemy;
  }

  /// <summary>
  /// Writes the localized name to every name label and initializes the enemy with the main HP
  /// gauges; the wrapper passes this enemy to callback.
  /// </summary>
  private void _InstantiateEnemy(EnemyData enemyData, Enemy enemy, EnemyType enemyType, InfiniteFloat hp, Action deadCallback, Action<Enemy> callback) {
    foreach (var enemyText in enemyNameTextArray) {
      enemyText.text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(enemyData.nameId);
    }
    enemy.Initialize(enemyType, hp, hpGaugeArray, hpTextArray, deadCallback, () => {
      callback(enemy);
    });
  }

  public void EndAppear(EnemyParent enemy) {
    // Only main enemies and bosses are reported to StageManager.
    if (enemy is Enemy) {
      SingletonMonoBehaviour<StageManager>.Instance.EndAppear(enemy as Enemy);
    }
  }

  public void AddBombDamage() {
    // Hits only the current main enemy or boss; sub enemies take bomb damage through
    // AddSubEnemyBombDamage.
    this.Enemy.AddBombDamage();
  }

  public void ChangeHP(float magnification) {
    foreach (var enemy in enemies) {
      if (!enemy.Value.IsDead) {
        enemy.Value.ChangeHP(magnification);
      }
    }
  }

  /// <summary>
  /// The cast assumes every sub or bonus entry is a SubEnemy.
  /// </summary>
  public void Reincarnation() {
    foreach (var enemy in enemies) {
      if (enemy.Value.EnemyType == EnemyType.Sub || enemy.Value.EnemyType == EnemyType.Bonus) {
        (enemy.Value as SubEnemy).HideHP();
      }
    }
  }
}
