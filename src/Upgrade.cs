/// <summary>
/// ポイントで上げるアップグレード (アルダフェンのレベル, コンパニオン)
/// </summary>
public class Upgrade : UpgradeParent
{
	// 進化演出中などは押せないようにする
	private bool isInteractable = true;

	public void SetInteractable(bool interactable)
	{
		isInteractable = interactable;
		// Rechecks with the current points so buttons reflect the new state at once.
		CheckUpgrade(SingletonMonoBehaviour<PointManager>.Instance.OwnPoint);
	}

	public override void CheckUpgrade(InfiniteFloat ownPoint)
	{
		base.CheckUpgrade(ownPoint);
		// When interactable the base result stands; otherwise every upgrade button is forced off
		// after the base pass.
		if (isInteractable)
		{
			return;
		}
		foreach (var node in upgradeNodeArray)
		{
			if (node != null)
			{
				node.UpgradeButton.interactable = false;
			}
		}
	}

	protected override bool HasPoint(InfiniteFloat upgradeCost)
	{
		// A locked panel counts as unaffordable whatever the balance.
		return isInteractable && SingletonMonoBehaviour<PointManager>.Instance.OwnPoint >= upgradeCost;
	}

	protected override void ConsumePoint(InfiniteFloat upgradeCost)
	{
		SingletonMonoBehaviour<PointManager>.Instance.SubPoint(upgradeCost);
	}
}
