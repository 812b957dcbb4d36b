/*
 * Instantiates one upgrade row per orientation for a category, Companion using its own parents and
 * any other category the reincarnation accessory parents.
 */
using UnityEngine;

/// <summary>
/// アップグレードノードを横画面用・縦画面用の親の下にそれぞれ生成する
/// </summary>
public class UpgradeNodeCreator : MonoBehaviour
{
	// 横画面, 縦画面の順
	[SerializeField] private UpgradeNode[] nodePrefabArray;
	[SerializeField] private Transform[] companionParentArray;
	[SerializeField] private Transform[] reincarnationAccessoryParentArray;

	public UpgradeNode[] InstantiateNode(UpgradeCategory category)
	{
		var parentArray = category == UpgradeCategory.Companion ? companionParentArray : reincarnationAccessoryParentArray;
		var result = new UpgradeNode[parentArray.Length];
		for (int i = 0; i < parentArray.Length; i++)
		{
			// Prefab i goes under parent i, so the parent array must not be longer than the prefab
			// array.
			result[i] = Instantiate(nodePrefabArray[i], parentArray[i]);
		}
		return result;
	}
}
