/*
 * Unlocks companions and wires each one to an Upgrade component on a shared UI object, so buying
 * levels drives spawning, power updates, evolution scenes and skill power-ups. ReleaseCompanion
 * builds the Upgrade and hooks it to point and GameLogic events. It also hands the Upgrade three
 * callbacks: an attack value, a cost, and a level-changed handler that spawns or swaps the
 * Companion under its position slot. companionDictionary holds the live Companion per id.
 * Evolution rows come from the spreadsheet: GetEvolutionData picks the row in force at a level,
 * and GetNextEvolutionData picks the next row above it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CompanionManager : SingletonMonoBehaviour<CompanionManager> {

  /// <summary>
  /// Limit on entries kept in one cache list; beyond it the oldest entry is dropped.
  /// </summary>
  private static readonly int MaxCacheCount = 2;

  private static readonly int CompanionExplanationTextFormatId = 10001;
  private static readonly int CompanionUpgradeTextFormatId = 10002;

  /// <summary>
  /// Static, so cached evolution lookups are shared by every instance; keys have the form
  /// companionId_level.
  /// </summary>
  private static Dictionary<string, List<Tuple<string, CompanionEvolutionData>>> cacheDictionary = new Dictionary<string, List<Tuple<string, CompanionEvolutionData>>>();

  [SerializeField]
  private GameObject reinforceEffectPrefab;

  [SerializeField]
  private Sprite[] iconSpriteArray;

  [SerializeField]
  private Transform companionPositionsTransform;

  // コンパニオンレベルアップボタン
  [SerializeField]
  private GameObject companionUpgradesObject;

  // アップグレードノート用プレハブ
  [SerializeField]
  private UpgradeNodeCreator upgradeNodeCreator;

  // ポイントマネージャー
  [SerializeField]
  private PointManager pointManager;

  // アップカウント切り替えコンポーネント
  [SerializeField]
  private UpCountToggleGroup upCountToggleGroup;

  // アップカウントパネル
  [SerializeField]
  private RectTransform[] upCountArray;

  // 開放済みのアップグレードコンポーネントを保持するリスト
  private List<UpgradeParent> upgradeList = new List<UpgradeParent>();

  /// <summary>
  /// Filled only once the level handler has spawned a Companion, so the GameLogic callbacks check
  /// ContainsKey before calling UpdatePower; an entry must be removed before re-adding because Add
  /// throws on an existing key.
  /// </summary>
  private Dictionary<int, Companion> companionDictionary = new Dictionary<int, Companion>();

  // getter

  public List<UpgradeParent> UpgradeList {
    get { return this.upgradeList; }
  }

  private void Awake() {

    // When CheckInstance returns true the rest of setup is skipped, so the toggle group is
    // initialised only by the instance that continues.
    if (CheckInstance()) {
      return;
    }

    // UpCount切り替えボタン
    var upCount = DataManager.LoadOrDefault(Const.CompanionUpCountTag, UpCountType.One);
    // Restores the saved up-count choice, defaulting to One, and routes later changes to
    // ChangeUpgradeUpCount.
    upCountToggleGroup.Initialize(upCount, this.ChangeUpgradeUpCount);
  }

  // コンパニオンのスキルを解放
  void UpdateCompanionSkill(int companionId, int fromLevel, int level) {
    var list
      = SpreadsheetDataManager.Instance.GetBaseDataList<CompanionSkillData>(Const.CompanionSkillDataSheet)
      .Where(data => data.companionId == companionId);

    // Applies each skill whose unlock level lies in the half-open range (fromLevel, level]; e.g.
    // fromLevel 9 and level 12 apply skills at 10, 11 and 12 but not 9, so a skill is added once
    // as levels pass it.
    foreach (var skill in list) {
      // 取得後スキルをパワーアップさせる
      if (fromLevel < skill.level && skill.level <= level) {
        GameLogic.PowerUp(PowerUpExecutor.CompanionSkill,
                          companionId,
                          PowerUpState.Add,
                          skill.powerUpCategory,
                          skill.magnification);
      }
    }
  }

  public void ReleaseCompanions(List<int> idList) {
    var companionList = SpreadsheetDataManager.Instance.GetBaseDataList<CompanionData>(Const.CompanionDataSheet);
    // Rows follow the sheet's order, not idList's, and ids absent from the sheet are ignored.
    var datas = companionList.FindAll(data => idList.Exists(id => id == data.id));

    foreach (var data in datas) {
      // The private overload runs with isFirst false, so no Join animation plays.
      ReleaseCompanion(data);
    }
  }

  public CompanionData ReleaseCompanion(int id) {

    // An id already in upgradeList returns null without creating a second Upgrade.
    if (upgradeList.Exists(u => u.ID == id)) {
      return null; // 既に開放済み
    }

    var companionList = SpreadsheetDataManager.Instance.GetBaseDataList<CompanionData>(Const.CompanionDataSheet);
    var data = companionList.Find(a => a.id == id);

    // isFirst true makes the first spawned Companion play its Join trigger.
    ReleaseCompanion(data, true);

    return data;
  }

  // コンパニオンを開放する
  void ReleaseCompanion(CompanionData companionData, bool isFirst = false) {

    var gameData = GameDataManager.GameData;

    var companionId = companionData.id;

    // Companion 1 is the one that also reveals the up-count panels.
    if (companionId == 1) {
      // 開放済みのアップボタンも表示する
      foreach (var upCount in upCountArray) {
        upCount.gameObject.SetActive(true);
      }
    }

    // セーブデータにコンパニオンの情報がなければ1を入れておく
    var savedLevel = 1;
    if (gameData.companionLevelDictionary.ContainsKey(companionId)) {
      savedLevel = gameData.companionLevelDictionary[companionId];
    }

    // アップグレードコンポーネント追加
    var upgrade = this.companionUpgradesObject.AddComponent<Upgrade>();
    upgrade.StatusType = StatusType.Int;
    upgrade.InitializeText(string.Empty,
                           SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(CompanionExplanationTextFormatId),
                           SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(CompanionUpgradeTextFormatId));
    // Ids start at 1: the icon index and the position slot are both companionId - 1, so id 3 uses
    // iconSpriteArray[2] and slot child 2.
    upgrade.SetIcon(this.iconSpriteArray[companionId - 1]);
    upgrade.HidePlus();

    // アップグレードノートを生成
    var upgradeNodes = this.upgradeNodeCreator.InstantiateNode(UpgradeCategory.Companion);
    foreach (var node in upgradeNodes) {
      var panelObject = node.transform.parent.gameObject;
      // Each new node replaces the panel child at index companionId. DestroyImmediate removes it
      // at once, so SetSiblingIndex below puts the node exactly in that slot; a deferred Destroy
      // would leave the old child counted until frame end.
      GameObject.DestroyImmediate(panelObject.transform.GetChild(companionId).gameObject);

      node.transform.SetSiblingIndex(companionId);
      node.InfoIconImage.gameObject.SetActive(true);
    }

    upgrade.SetUpgradeNode(upgradeNodes);

    // 開放済みのアップグレードに追加しておく
    this.upgradeList.Add(upgrade);
    // From here the Upgrade re-checks affordability on every point change.
    this.pointManager.OnUpdatePoint.AddListener(upgrade.CheckUpgrade);

    // パワーアップ時にアップグレードを更新
    GameLogic.OnUpdateCompanionsAttack += () => {
      upgrade.UpdateUI();
      if(companionDictionary.ContainsKey(companionId)) {
        companionDictionary[companionId].UpdatePower(upgrade.GetStatus());
      }
    };

    GameLogic.SetUpdateCompanionPowerMagnificationAction(companionId, () => {
      upgrade.UpdateUI();
      if(companionDictionary.ContainsKey(companionId)) {
        companionDictionary[companionId].UpdatePower(upgrade.GetStatus());
      }
    });

    // アップグレードのコストと増えるステータスsを更新
    GameLogic.OnUpdateCompanionsUpgradeCost += () => {
      upgrade.UpdateUI();
      upgrade.CheckUpgrade(pointManager.OwnPoint);
    };

    // アップグレード時に呼び出すアクションを登録
    upgrade.Initialize(
      companionId,
      savedLevel,
      level => {
        // The value per level is SupporterAttack multiplied by this companion's shotInterval;
        // GetCompanionsPower sums SupporterAttack without that factor.
        return GameLogic.SupporterAttack(companionId, level, GetEvolutionDataList(companionId)) * companionData.shotInterval;
      },
      (level, upCount) => {
        return GameLogic.SupporterAttackCost(companionId, level, upCount, GetEvolutionDataList(companionId));
      },
      (isInitialize, fromLevel, toLevel, power) => {

        if (toLevel <= 0) {
          // 無意味に実行されることもあるので無視
          return;
        }

        var parent = companionPositionsTransform.GetChild(companionData.id - 1);

        // The evolution row in force at toLevel decides name, prefab and the detail dialog, which
        // is rebound on every level change.
        var evolutionData = GetEvolutionData(companionId, toLevel);

        upgrade.SetOnTapDetail(() => {
          CompanionDetailsDialogManager.ShowDialog(companionData, evolutionData, toLevel);
        });

        // No child under the slot means no Companion has been spawned for this id yet.
        if (parent.childCount <= 0) {
          upgrade.ChangeName(
            SingletonMonoBehaviour<LanguageManager>.Instance.getWord(evolutionData.nameId));
          var companion
            = InstantiateCompanion(companionData, evolutionData, power, parent);

          if (isFirst) {
            companion.GetComponent<Animator>().SetTrigger("Join");
          }

          companionDictionary.Add(companionId, companion);
          GameLogic.OnUpdateCompanionsAttackSpeedMagnification += companion.ChangeShotIntervalMagnification;
        }
        else {
          parent.FindChildComponent<Companion>(
            companion => {

              InstantiateReinforceEffect(parent);

              // The same evolution id means the level change stayed within one evolution stage, so
              // only power is updated.
              if (companion.ID == evolutionData.id) {
                companion.UpdatePower(power);
              }
              else {
                // maxLevel is read before companionMaxLevelDictionary is raised below, so it holds
                // the highest level reached before this call. Only a first-time crossing plays the
                // evolution scene; re-crossing a reached level swaps the model at once.
                var maxLevel = gameData.companionMaxLevelDictionary[companionId];
                if (maxLevel < toLevel) {
                  // Disabling is deferred one frame and undone in the scene's completion callback,
                  // so the upgrade cannot be pressed while the scene runs.
                  this.CallWaitForOneFrame(() => {
                    upgrade.SetInteractable(false);
                  });

                  // コンパニオン進化演出
                  var currentEvolution = GetEvolutionData(companionId, fromLevel);
                  var nextEvolution = evolutionData;
                  EvolutionSceneManager.ShowScene(
                    currentEvolution,
                    nextEvolution,
                    () => {
                      upgrade.SetInteractable(true);
                      // The old Companion must leave the dictionary and the speed event before it
                      // is destroyed, or the Add below throws and the event keeps a handler on a
                      // destroyed object.
                      companionDictionary.Remove(companionId);
                      GameLogic.OnUpdateCompanionsAttackSpeedMagnification -= companion.ChangeShotIntervalMagnification;
                      Destroy(companion.gameObject);

                      // 名前の変更 (行はこの前に描かれているので描き直す)
                      upgrade.ChangeName(
                        SingletonMonoBehaviour<LanguageManager>.Instance.getWord(evolutionData.nameId));
                      upgrade.UpdateUI();

                      // 新しいコンパニオンを生成
                      companion = InstantiateCompanion(companionData, evolutionData, upgrade.GetStatus(), parent);
                      companionDictionary.Add(companionId, companion);
                      GameLogic.OnUpdateCompanionsAttackSpeedMagnification += companion.ChangeShotIntervalMagnification;
                    }
                  );

                }
                else {
                  companionDictionary.Remove(companionId);
                  GameLogic.OnUpdateCompanionsAttackSpeedMagnification -= companion.ChangeShotIntervalMagnification;
                  Destroy(companion.gameObject);

                  // 名前の変更
                  upgrade.ChangeName(
                    SingletonMonoBehaviour<LanguageManager>.Instance.getWord(evolutionData.nameId));

                  // コンパニオン生成
                  companion
                    = InstantiateCompanion(companionData, evolutionData, power, parent);
                  companionDictionary.Add(companionId, companion);
                  GameLogic.OnUpdateCompanionsAttackSpeedMagnification += companion.ChangeShotIntervalMagnification;
                }

                // UI更新
                // 次の進化nodeを検索
                var nextNode = GetNextEvolutionData(evolutionData.companionId, toLevel);
                if (nextNode != null) {
                  //今現在のレベルより大きかったら、進化印を表示
                  upgrade.SetEvolutionLevel(nextNode.level);
                }
                else {
                  //見つからない場合は、進化印を見えなく
                  upgrade.SetEvolutionLevel(0);
                }
              }
            }
          );
        }

        // 新しいノートの場合は更新
        if (!gameData.companionMaxLevelDictionary.ContainsKey(companionId)
          || gameData.companionMaxLevelDictionary[companionId] < toLevel) {
          // Only raised, never lowered, so companionMaxLevelDictionary keeps the highest level
          // ever reached per companion.
          gameData.companionMaxLevelDictionary[companionId] = toLevel;
        }

        // コンパニオンのスキルを更新
        UpdateCompanionSkill(companionId, fromLevel, toLevel);

        // 初期化時は鳴らさない
        if (!isInitialize) {
          SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(
            "Sounds/SE/se_29_fellow_enhanced", 0, 1.0f, 1.0f);
        }
        else {
          // UI更新
          // 次の進化nodeを検索
          var nextNode = GetNextEvolutionData(evolutionData.companionId, toLevel);
          if (nextNode != null) {
            //今現在のレベルより大きかったら、進化印を表示
            upgrade.SetEvolutionLevel(nextNode.level);
          }
          else {
            //見つからない場合は、進化印を見えなく
            upgrade.SetEvolutionLevel(0);
          }
        }
      });

    // Applies the currently selected up-count, then renders and checks affordability against the
    // current points.
    upgrade.SetUpCount(upCountToggleGroup.UpCountType.ToUpCount());
    upgrade.UpdateUI();
    upgrade.CheckUpgrade(this.pointManager.OwnPoint);
  }

  public CompanionEvolutionData GetEvolutionData(int companionId, int level) {

    // Example key: companion 3 at level 12 gives "3_12".
    var cacheKey = $"{companionId}_{level}";

    if (!cacheDictionary.ContainsKey(cacheKey)) {
      cacheDictionary.Add(cacheKey, new List<Tuple<string, CompanionEvolutionData>>());
    }

    var cacheList = cacheDictionary[cacheKey];
    // The entry is searched for by the same key in the list stored under that key; once a list
    // holds more than MaxCacheCount entries, its oldest entry is removed.
    var cache = cacheList.Find(t => t.Item1 == cacheKey);

    if (cache == null) {
      var companionEvolutionDataList = GetEvolutionDataList(companionId);
      CompanionEvolutionData currentLevelData = null;

      // Keeps the last row whose level is at or below the requested one and stops at the first row
      // above it, so rows must be in ascending level order. Rows at 1, 25 and 50 with level 30
      // give the 25 row; level 0 gives null, and null is cached too.
      foreach (var data in companionEvolutionDataList) {
        // コンパニオンの進化データがあるレベルを超えていたら
        if (data.level <= level) {
          currentLevelData = data;
        }
        // 今のレベルの進化データ以上にレベルが達したら終了
        else {
          break;
        }
      }

      cache = Tuple.Create(cacheKey, currentLevelData);

      cacheList.Add(cache);

      // 古いキャッシュを削除
      if (cacheList.Count > MaxCacheCount) {
        cacheList.RemoveAt(0);
      }
    }

    return cache.Item2;
  }

  /// <summary>
  /// Reads the whole evolution sheet and filters by companion on every call; the upgrade callbacks
  /// and power sums call it each time they compute a value.
  /// </summary>
  public List<CompanionEvolutionData> GetEvolutionDataList(int companionId) {
    return SpreadsheetDataManager.Instance.GetBaseDataList<CompanionEvolutionData>(Const.CompanionEvolutionDataSheet)
        .FindAll(data => data.companionId == companionId);
  }

  public CompanionEvolutionData GetNextEvolutionData(int companionId, int level) {
    var companionEvolutionDataList
      = SpreadsheetDataManager.Instance.GetBaseDataList<CompanionEvolutionData>(Const.CompanionEvolutionDataSheet)
      .FindAll(data => data.companionId == companionId);

    CompanionEvolutionData nextNode = null;

    // 今のレベルより大きくて最も小さい進化ノードを探す
    foreach (var data in companionEvolutionDataList) {
      if (data == null) {
        continue;
      }

      // levelを探すだけ
      if (data.level > level) {
        //　最初のノードを入手するか、より進化ノードが小さかったら上書き
        if (nextNode == null || nextNode.level > data.level) {
          nextNode = data;
        }
      }
    }

    return nextNode;
  }

  private Companion InstantiateCompanion(CompanionData companionData
                                        , CompanionEvolutionData companionEvolutionData
                                        , InfiniteFloat power
                                        , Transform parentTransform) {
    // The prefab is loaded from Resources under Companions/ by the evolution row's prefabName and
    // spawned under the position slot.
    var prefab = Resources.Load<Companion>(
      $"Companions/{companionEvolutionData.prefabName}");

    var companion = Instantiate(prefab, parentTransform);

    companion.Initialize(companionEvolutionData.id, power, companionData.shotInterval);

    return companion;
  }

  private void InstantiateReinforceEffect(Transform parentTransform) {
    Instantiate(this.reinforceEffectPrefab, parentTransform);
  }

  private void ChangeUpgradeUpCount(UpCountType upCountType) {
    // The choice is saved before applying it, so Awake restores it next time; every released
    // Upgrade then takes the new count and re-checks its cost.
    DataManager.Save(Const.CompanionUpCountTag, upCountType);
    var upCount = upCountType.ToUpCount();

    foreach (var upgrade in this.upgradeList) {
      upgrade.SetUpCount(upCount);
      upgrade.UpdateUI();
      upgrade.CheckUpgrade(pointManager.OwnPoint);
    }
  }

  public InfiniteFloat GetCompanionsPower() {

    var gameData = GameDataManager.GameData;
    var power = InfiniteFloat.Zero;

    // Only upgrades above level 0 contribute; the sum starts at InfiniteFloat.Zero, so with no
    // released companions the result is zero.
    foreach (var upgrade in upgradeList) {
      if (upgrade.Level > 0) {
        power += GameLogic.SupporterAttack(upgrade.ID, upgrade.Level,
                                           GetEvolutionDataList(upgrade.ID));
      }
    }

    return power;
  }

  public InfiniteFloat GetCompanionsPowerExcludingActiveSkill() {

    var gameData = GameDataManager.GameData;
    var power = InfiniteFloat.Zero;

    // Same sum as GetCompanionsPower, but through SupporterAttackExcludingActiveSkill.
    foreach (var upgrade in upgradeList) {
      if (upgrade.Level > 0) {
        power += GameLogic.SupporterAttackExcludingActiveSkill(
          upgrade.ID, upgrade.Level, GetEvolutionDataList(upgrade.ID));
      }
    }

    return power;
  }
}
