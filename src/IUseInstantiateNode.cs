/*
 * Implementers create their nodes under both the landscape and the portrait content containers.
 */
using UnityEngine;

/// <summary>
/// 横・縦の配置場所にノードを生成するもの
/// </summary>
public interface IUseInstantiateNode
{
	void InstantiateNode(RectTransform contentLandscape, RectTransform contentPortrait);
}
