/*
 * Manages pairs of item nodes, one for each screen orientation, that get the same text and share
 * one enabled state. InstantiateNode must run before Initialize, because Initialize fills in only
 * the nodes already in the list. CheckInteractable then enables the buttons only when the owned
 * coins cover the current cost and interaction is allowed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特別アイテムのインスタンスを管理する親クラス
/// </summary>
public class SpecialItemParent<T> : MonoBehaviour, IUseInstantiateNode where T : SpecialItemNode
{
	private static readonly int CostTextFormatId = 18001;

	[SerializeField] private Sprite iconSprite;
	[SerializeField] protected int nameTextId;            // 名前
	[SerializeField] protected int explanationTextId;     // 詳細
	[SerializeField] private T nodePrefabLandscape;       // Nodeのプレハブ
	[SerializeField] private T nodePrefabPortrait;        // Nodeのプレハブ

	/// <summary>
	/// Landscape and portrait nodes are added in pairs, two for each InstantiateNode call.
	/// </summary>
	protected List<T> nodeList = new List<T>(); // Nodeのリスト
	private System.Func<int> getCostFunc;

	// インタラクション
	private bool isInteractable = true;

	/// <summary>
	/// インスタンスを生成してリストに加える
	/// </summary>
	/// <param name="contentLandscape">配置する場所（横）</param>
	/// <param name="contentPortrait">配置する場所（縦）</param>
	public void InstantiateNode(RectTransform contentLandscape, RectTransform contentPortrait)
	{
		nodeList.Add(Instantiate(nodePrefabLandscape, contentLandscape));
		nodeList.Add(Instantiate(nodePrefabPortrait, contentPortrait));
	}

	/// <summary>
	/// UIの操作をできるようにする
	/// </summary>
	public void SetInteractabe(bool interactable)
	{
		isInteractable = interactable;
		if (interactable)
		{
			CheckInteractable(GameMoneyWalletManager.OwnGameMoney);
		}
	}

	public void Initialize(System.Func<int> getCostFunc, System.Action<int> useAction)
	{
		this.getCostFunc = getCostFunc;

		// The cost is read once here and captured by the button listeners. A later cost change
		// therefore alters the check in CheckInteractable but not the amount passed to useAction.
		int cost = getCostFunc();

		string costTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(CostTextFormatId);
		string costText = string.Format(costTextFormat, cost);
		string nameText = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(nameTextId);
		string explanationText = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(explanationTextId);
		foreach (T node in nodeList)
		{
			node.NameText.text = nameText;
			node.ExplanationText.text = explanationText;
			node.CostText.text = costText;
			node.Icon.sprite = iconSprite;
			node.Button.onClick.AddListener(() => 
			{
				useAction(cost);
			});
		}
	}

	/// <summary>
	/// ボタンを押せるかチェックする
	/// </summary>
	/// <param name="ownCount">所持コイン</param>
	public void CheckInteractable(int ownCount)
	{
		// The cost is read again on every call, so Initialize must have set getCostFunc before
		// this runs.
		bool isEnable = ownCount >= getCostFunc() && isInteractable;
		foreach (T node in nodeList)
		{
			node.Button.interactable = isEnable;
		}
	}
}
