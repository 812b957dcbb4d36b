/*
 * Item row for the double-point item whose only addition is switching its in-use marker on and
 * off.
 */
using UnityEngine;

/// <summary>
/// 特別アイテム（獲得ポイント2倍）の表示ノード
/// </summary>
public class SpecialItemDoublePointNode : SpecialItemNode
{
	[SerializeField] private GameObject usingObject;   // 使用中の表示

	public void SetUsing(bool isUsing)
	{
		usingObject.SetActive(isUsing);
	}
}
