using System;
using System.IO;
using UnityEngine;
using Xunit;

// 保存したアップカウントが1回の強化で上がるレベル数になる
public class UpCountTests
{
	[Fact]
	public void SavedUpCountSetsLevelsPerPress()
	{
		TestGame.NewRun();
		DataManager.Save(Const.CompanionUpCountTag, UpCountType.Ten);

		var toggleGroup = new GameObject("UpCount").AddComponent<UpCountToggleGroup>();
		toggleGroup.Initialize(DataManager.LoadOrDefault(Const.CompanionUpCountTag, UpCountType.One), _ => { });
		SingletonMonoBehaviour<PointManager>.Instance.ChangePoint(InfiniteFloat.CreateInstance(1000f));

		var upgrade = new GameObject("Upgrades").AddComponent<Upgrade>();
		var node = new GameObject("Node").AddComponent<UpgradeNode>();
		upgrade.SetUpgradeNode(new[] { node });
		upgrade.InitializeText("Aldafen", "{0}", "{0} {1} {2}");
		upgrade.SetUpCount(toggleGroup.UpCountType.ToUpCount());
		upgrade.Initialize(1, 1, level => InfiniteFloat.CreateInstance(level), (level, upCount) => InfiniteFloat.CreateInstance(upCount), (isInitialize, from, to, status) => { });

		node.UpgradeButton.onClick.Invoke();

		Assert.Equal(11, upgrade.Level);
		Assert.Equal(990f, SingletonMonoBehaviour<PointManager>.Instance.OwnPoint.ToFloat());
	}
}
