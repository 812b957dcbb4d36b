/*
 * Shows owned costumes or headgear in two parallel scroll views. Every node is created twice, once
 * per view with its own prefab and content, and nodeListArray is kept in step with them.
 * isHeadgear selects which kind is listed, and switching rebuilds both views. Selecting a node
 * records the new id in game data and plays a curtain animation whose close and open events,
 * OnClosedCurtain and OnOpenedCurtain, run the actual swap. UpdateBonus turns the owned-costume
 * bonus into a power-up and its percentage text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CostumeManager : SingletonMonoBehaviour<CostumeManager>
{
  [SerializeField]
  private CostumeNode[] costumeNodePrefabArray;
  [SerializeField]
  private RectTransform[] contentArray;
  [SerializeField]
  private Animator costumeCurtain;
  [SerializeField]
  private RectTransform[] costumeIconArray;
  [SerializeField]
  private RectTransform[] headgearIconArray;
  [SerializeField]
  private Text[] bonusTextArray;

  private static readonly int BonusTextFormatId = 40001;

  private bool isHeadgear;
  private bool isCurtainOpening;
  private string bonusTextFormat;
  /// <summary>
  /// Index 0 and 1 mirror contentArray; each list holds the nodes created in that view.
  /// </summary>
  private List<CostumeNode>[] nodeListArray = new List<CostumeNode>[] { new List<CostumeNode>(), new List<CostumeNode>() };
  /// <summary>
  /// Set by ChangeCostume; both start empty, so a curtain event before any change does nothing.
  /// </summary>
  private Action curtainClosedAction = ActionExtensions.EmptyAction;
  private Action curtainOpenedAction = ActionExtensions.EmptyAction;

  private void Awake()
  {
    if(CheckInstance()) {
      return;
    }

    bonusTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(BonusTextFormatId);

    InstantiateNodes();
  }

  private void Start()
  {
    UpdateBonus();
  }

  private void UpdateBonus()
  {
    var gameData = GameDataManager.GameData;
    var ownList = SpreadsheetDataManager.Instance.GetBaseDataList<CostumeData>(Const.CostumeDataSheet)
        .FindAll(data => gameData.costumeLevelDictionary.ContainsKey(data.id));
    var bonus = GameLogic.OwnCostumeBonus(ownList, gameData.costumeLevelDictionary);

    // bonus is treated as a multiplier: 1.25 shows 25 after (bonus - 1) * 100 and rounding. Zero
    // or below clears the text and applies no power-up.
    if (bonus > 0.0f)
    {
      // 所持しているコスチュームのボーナスを加算する
      GameLogic.PowerUp(PowerUpExecutor.CostumeBonus, 1, PowerUpState.Overwrite, PowerUpCategory.AllPower, bonus);

      // テキストの%表記置き換え
      foreach (var text in bonusTextArray)
      {
        text.text = string.Format(bonusTextFormat
          , SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(
            InfiniteFloat.CreateInstance(Mathf.RoundToInt((bonus - 1.0f) * 100.0f))));
      }
    }
    else
    {
      foreach (var text in bonusTextArray)
      {
        text.text = string.Empty;
      }
    }
  }

  public void OnChangeCostume()
  {
    // When costumes are already showing, nothing is rebuilt.
    if (!isHeadgear)
    {
      return;
    }

    isHeadgear = false;

    InstantiateNodes();

    for (int i = 0; i < 2; i++)
    {
      costumeIconArray[i].gameObject.SetActive(true);
      headgearIconArray[i].gameObject.SetActive(false);
    }
  }

  public void OnChangeHeadgear()
  {
    if (isHeadgear)
    {
      return;
    }

    isHeadgear = true;

    InstantiateNodes();

    for (int i = 0; i < 2; i++)
    {
      costumeIconArray[i].gameObject.SetActive(false);
      headgearIconArray[i].gameObject.SetActive(true);
    }
  }

  private void InstantiateNodes()
  {
    // コスチューム切り替えに応じて表示するScrollViewを切り替え
    for (int i = 0; i < 2; i++)
    {
      nodeListArray[i].Clear();

      // DestroyImmediate is needed for this loop to end: a deferred Destroy would leave childCount
      // unchanged.
      while (contentArray[i].childCount > 0)
      {
        DestroyImmediate(contentArray[i].GetChild(0).gameObject);
      }
    }

    var gameData = GameDataManager.GameData;
    var own = gameData.costumeLevelDictionary;
    // Only owned items of the selected kind are listed, each created at its saved level.
    var ownList = SpreadsheetDataManager.Instance.GetBaseDataList<CostumeData>(Const.CostumeDataSheet)
      .FindAll(data => own.ContainsKey(data.id) && data.isHeadgear == isHeadgear);

    foreach (var data in ownList)
    {
      InstantiateNode(data, own[data.id]);
    }
  }

  public void NewCostume(CostumeData data)
  {
    UpdateBonus();

    // The bonus is always refreshed, but a node is created, at level 1, only when the new item
    // matches the kind on display.
    if (data.isHeadgear != isHeadgear)
      return;

    InstantiateNode(data, 1);
  }

  public void Upgrade(CostumeData data, int level)
  {
    UpdateBonus();

    if (data.isHeadgear != isHeadgear)
      return;

    // コスチュームの詳細ウィンドウを強化したコスチュームで更新
    for (int i = 0; i < 2; i++)
    {
      // Both views hold a node for every listed item, so the node in each view is upgraded.
      nodeListArray[i].Find(d => d.CostumeID == data.id).Upgrade(level);
    }
  }

  private void InstantiateNode(CostumeData data, int level)
  {
    var image = data.LoadImagePrefab();
    // An item is in use if it matches either the worn costume id or the worn headgear id; in-use
    // nodes get no change callback.
    bool isUsing = (data.id == GameDataManager.GameData.costumeId || data.id == GameDataManager.GameData.costumeHeadgearId);

    for (int i = 0; i < 2; i++)
    {
      var node = Instantiate<CostumeNode>(costumeNodePrefabArray[i], contentArray[i]);
      node.Initialize(data, level, image);

      if (isUsing)
      {
        node.Use();
      }
      else
      {
        node.SetChangeCostume(d => ChangeCostume(d));
      }

      nodeListArray[i].Add(node);
    }
  }

  private void ChangeCostume(CostumeData data)
  {
    // 変更可能かどうか
    if (!Player.Instance.IsChangableCostume)
    {
      return;
    }

    // 前のコスチュームの変更用ボタンを呼び出し
    var gameData = GameDataManager.GameData;
    // Id of the worn item of the displayed kind; its node gets its change button back below.
    var oldId = isHeadgear ? gameData.costumeHeadgearId : gameData.costumeId;

    // ボスが登場している時は変更しない
    if (StageManager.Instance.IsBossAttacking)
      return;

    for (int i = 0; i < 2; i++)
    {
      nodeListArray[i].Find(d => d.CostumeID == oldId)
        .SetChangeCostume(d => ChangeCostume(d));
      nodeListArray[i].Find(d => d.CostumeID == data.id).Use();
    }

    // コスチューム(ヘッドギア)切り替え
    if (isHeadgear)
    {
      gameData.costumeHeadgearId = data.id;
    }
    else
    {
      gameData.costumeId = data.id;
    }

    // 幕を表示してコスチューム切り替え
    costumeCurtain.gameObject.SetActive(true);
    // The swap itself waits for the curtain to close. If the curtain is still reopening from an
    // earlier change, the open handler reactivates it so the new swap runs after that cycle.
    curtainClosedAction = () => Player.Instance.ChangeCostume(data.id, false);
    if (isCurtainOpening)
    {
      curtainOpenedAction = () =>
      {
        costumeCurtain.gameObject.SetActive(true);
      };
    }
  }

  public void OnClosedCurtain()
  {
    curtainClosedAction();
    // 閉じた後、再び開く
    costumeCurtain.SetTrigger("Close");
    // isCurtainOpening stays true until OnOpenedCurtain; a change made during this window is
    // queued through curtainOpenedAction.
    isCurtainOpening = true;
  }

  public void OnOpenedCurtain()
  {
    costumeCurtain.gameObject.SetActive(false);
    isCurtainOpening = false;
    curtainOpenedAction();
    // Reset so the queued reactivation runs only once.
    curtainOpenedAction = ActionExtensions.EmptyAction;
  }
}
