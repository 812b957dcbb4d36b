/*
 * Upgrade row paid with reincarnation points from ReincarnationPointManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUsingReincarnationPoint : UpgradeParent
{
    protected override bool HasPoint(InfiniteFloat upgradeCost)
    {
        return SingletonMonoBehaviour<ReincarnationPointManager>.Instance.OwnPoint >= upgradeCost;
    }

    protected override void ConsumePoint(InfiniteFloat upgradeCost)
    {
        SingletonMonoBehaviour<ReincarnationPointManager>.Instance.SubPoint(upgradeCost);
    }

	private void OnDestroy()
	{
        // Destroys each node's object together with this component, and the null check skips nodes
        // already destroyed.
        foreach (var node in upgradeNodeArray)
        {
            if (node != null)
            {
                Destroy(node.gameObject);
            }
        }
    }
}
