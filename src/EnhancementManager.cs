/*
 * Runs timed enhancements keyed by category, each lasting 30 seconds from its last trigger.
 * Enhancement applies a GameLogic power-up and stores an end action that powers it down;
 * triggering an active category only restarts its timer. Each frame Update advances every entry,
 * which pushes its remaining fraction to all registered gauge managers and, at expiry, runs the
 * end action, tells the gauges to end it and asks to be removed. DeadSubEnemy turns a killed sub
 * enemy's type into the matching enhancement.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnhancementManager : SingletonMonoBehaviour<EnhancementManager> {
  /// <summary>
  /// Filled through AddGaugeManager and RemoveGaugeManager; every entry is sent updates for every
  /// active category.
  /// </summary>
  private List<EnhancementGaugeManager> gaugeManagerList = new List<EnhancementGaugeManager>();
  private Dictionary<int, _Enhancement> dictionary = new Dictionary<int, _Enhancement>();

  void Awake() {
    if (CheckInstance()) {
      return;
    }
  }

  /// <summary>
  /// Reused each frame to snapshot the keys, since removing from the dictionary while enumerating
  /// it would throw.
  /// </summary>
  private List<int> keys = new List<int>();
  void Update() {
    var deltaTime = Time.deltaTime;
    keys.Clear();
    keys.AddRange(dictionary.Keys);
    foreach (var key in keys) {
      var removeRequest = dictionary[key].Update(deltaTime, gaugeManagerList);
      if (removeRequest) {
        dictionary.Remove(key);
      }
    }
  }

  public void AddGaugeManager(EnhancementGaugeManager gaugeManager) {
    gaugeManagerList.Add(gaugeManager);
  }

  public void RemoveGaugeManager(EnhancementGaugeManager gaugeManager) {
    gaugeManagerList.Remove(gaugeManager);
  }

  public bool CheckEnhancement(EnhancementCategory category) {
    return dictionary.ContainsKey((int)category);
  }

  public void Enhancement(EnhancementCategory category) {
    if (dictionary.ContainsKey((int)category)) {
      // Re-triggering restarts the 30-second window without applying the power-up again.
      dictionary[(int)category].ResetTimer();
    } else {
      // Categories with no case here, such as DoubleAldafen, still get a timed entry with a no-op end
      // action.
      var action = ActionExtensions.EmptyAction;
      switch (category) {
        case EnhancementCategory.PlayerPower:
          GameLogic.PowerUp(PowerUpExecutor.Enhancement, 1, PowerUpState.Overwrite, PowerUpCategory.PlayerPower, 2.0f);
          action = () => {
            GameLogic.PowerDown(PowerUpExecutor.Enhancement, 1, PowerUpCategory.PlayerPower);
          };
          break;
        case EnhancementCategory.CompanionPower1: {
          var companionId = 1;
          GameLogic.PowerUp(PowerUpExecutor.Enhancement, companionId, PowerUpState.Overwrite, PowerUpCategory.CompanionPower, 2.0f);
          action = () => {
            GameLogic.PowerDown(PowerUpExecutor.Enhancement, companionId, PowerUpCategory.CompanionPower);
          };
          break;
        }
        case EnhancementCategory.CompanionPower2: {
          var companionId = 2;
          GameLogic.PowerUp(PowerUpExecutor.Enhancement, companionId, PowerUpState.Overwrite, PowerUpCategory.CompanionPower, 2.0f);
          action = () => {
            GameLogic.PowerDown(PowerUpExecutor.Enhancement, companionId, PowerUpCategory.CompanionPower);
          };
          break;
        }
        case EnhancementCategory.CompanionPower3: {
          var companionId = 3;
          GameLogic.PowerUp(PowerUpExecutor.Enhancement, companionId, PowerUpState.Overwrite, PowerUpCategory.CompanionPower, 2.0f);
          action = () => {
            GameLogic.PowerDown(PowerUpExecutor.Enhancement, companionId, PowerUpCategory.CompanionPower);
          };
          break;
        }
        case EnhancementCategory.CompanionPower4: {
          var companionId = 4;
          GameLogic.PowerUp(PowerUpExecutor.Enhancement, companionId, PowerUpState.Overwrite, PowerUpCategory.CompanionPower, 2.0f);
          action = () => {
            GameLogic.PowerDown(PowerUpExecutor.Enhancement, companionId, PowerUpCategory.CompanionPower);
          };
          break;
        }
        case EnhancementCategory.CompanionPower5: {
          var companionId = 5;
          GameLogic.PowerUp(PowerUpExecutor.Enhancement, companionId, PowerUpState.Overwrite, PowerUpCategory.CompanionPower, 2.0f);
          action = () => {
            GameLogic.PowerDown(PowerUpExecutor.Enhancement, companionId, PowerUpCategory.CompanionPower);
          };
          break;
        }
        case EnhancementCategory.EnemyHP:
          // Living enemies are scaled to 0.8 at once alongside the power-up; the end action only
          // powers down and does not call ChangeHP again.
          SingletonMonoBehaviour<EnemyManager>.Instance.ChangeHP(0.8f);
          GameLogic.PowerUp(PowerUpExecutor.Enhancement, 1, PowerUpState.Overwrite, PowerUpCategory.EnemyHP, 0.8f);
          action = () => {
            GameLogic.PowerDown(PowerUpExecutor.Enhancement, 1, PowerUpCategory.EnemyHP);
          };
          break;
        case EnhancementCategory.EnemyPoint:
          GameLogic.PowerUp(PowerUpExecutor.Enhancement, 1, PowerUpState.Overwrite, PowerUpCategory.EnemyPoint, 2.0f);
          action = () => {
            GameLogic.PowerDown(PowerUpExecutor.Enhancement, 1, PowerUpCategory.EnemyPoint);
          };
          break;
      }
      dictionary.Add((int)category, new _Enhancement(category, action));
    }
  }

  /// <summary>
  /// Sub-enemy types with no case here start no enhancement.
  /// </summary>
  public void DeadSubEnemy(SubEnemyType type) {
    switch (type) {
      case SubEnemyType.DoubleAldafen:
        Enhancement(EnhancementCategory.DoubleAldafen);
        break;
      case SubEnemyType.PlayerPower:
        Enhancement(EnhancementCategory.PlayerPower);
        break;
      case SubEnemyType.CompanionPower1:
        Enhancement(EnhancementCategory.CompanionPower1);
        break;
      case SubEnemyType.CompanionPower2:
        Enhancement(EnhancementCategory.CompanionPower2);
        break;
      case SubEnemyType.CompanionPower3:
        Enhancement(EnhancementCategory.CompanionPower3);
        break;
      case SubEnemyType.CompanionPower4:
        Enhancement(EnhancementCategory.CompanionPower4);
        break;
      case SubEnemyType.CompanionPower5:
        Enhancement(EnhancementCategory.CompanionPower5);
        break;
      case SubEnemyType.EnemyHP:
        Enhancement(EnhancementCategory.EnemyHP);
        break;
      case SubEnemyType.EnemyPoint:
        Enhancement(EnhancementCategory.EnemyPoint);
        break;
    }
  }

  /// <summary>
  /// One active enhancement: its elapsed time and the action to run when it ends.
  /// </summary>
  public class _Enhancement {
    private float timer = 0.0f;
    private EnhancementCategory category;
    private System.Action callback;

    public _Enhancement(EnhancementCategory category, System.Action callback) {
      this.category = category;
      this.callback = callback;
    }

    /// <summary>
    /// Returns true once expired so the caller removes the entry. Before 30 seconds the gauges get
    /// the remaining fraction, e.g. 7.5 s elapsed gives 1 - 7.5 / 30 = 0.75.
    /// </summary>
    public bool Update(float deltaTime, List<EnhancementGaugeManager> gaugeManagerList) {
      timer += deltaTime;
      if (timer < 30.0f) {
        var magnification = 1 - timer / 30.0f;
        foreach (var gaugeManager in gaugeManagerList) {
          gaugeManager.UpdateGauge(category, magnification);
        }
        return false;
      }
      // Runs on the first frame with 30 s or more elapsed; removal by the caller keeps it from
      // running twice.
      callback();
      foreach (var gaugeManager in gaugeManagerList) {
        gaugeManager.EndEnhancement(category);
      }
      return true;
    }

    public void ResetTimer() {
      timer = 0.0f;
    }
  }
}
