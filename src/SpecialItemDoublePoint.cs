/*
 * A special item whose nodes can all be switched between used and unused at once through SetUsing.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特別アイテム（獲得ポイントを2倍にするアイテム）
/// </summary>
public class SpecialItemDoublePoint : SpecialItemParent<SpecialItemDoublePointNode>
{
	public void SetUsing(bool isUsing)
	{
		foreach (SpecialItemDoublePointNode node in nodeList)
		{
			node.SetUsing(isUsing);
		}
	}
}
