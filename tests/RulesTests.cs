using UnityEngine;
using Xunit;

public class TutorialOrderTests
{
	// TutorialManager は段階を前にしか進めず (prevType >= type なら無視)、(int)type でガイドを引く。
	// StageManager は lastTutorialType < Costume ならコスチュームガチャのチュートリアルを始め、
	// GameManager は (int)lastTutorialType < 13 なら転生アクセサリーのチュートリアルを始める。
	[Fact]
	public void StepsFollowTheGuidedFlowAndTheStartChecks()
	{
		TutorialType[] flow = {
			TutorialType.None,
			TutorialType.UpgradeAldafenMenuButton, TutorialType.UpgradeAldafenTabButton, TutorialType.UpgradeAldafenUpgradeButton, TutorialType.UpgradeAldafenMenuCloseButton, TutorialType.EndUpgradeAldafen,
			TutorialType.CostumeGachaMenuButton, TutorialType.CostumeGachaTabButton, TutorialType.CostumeGachaDialogButton, TutorialType.CostumeGachaGachaButton, TutorialType.EndCostumeGacha,
			TutorialType.ReincarnationAccessoryGachaMenuButton, TutorialType.ReincarnationAccessoryGachaTabButton, TutorialType.ReincarnationAccessoryGachaGachaButton, TutorialType.EndReincarnationAccessoryGacha,
		};
		for (int i = 0; i < flow.Length; i++)
		{
			Assert.Equal(i - 1, (int)flow[i]);
			// コスチュームガチャを終えるまでは始め直し、終えたら二度と始めない
			Assert.Equal(flow[i] < TutorialType.EndCostumeGacha, flow[i] < TutorialType.Costume);
		}
		Assert.Equal(13, (int)TutorialType.EndReincarnationAccessoryGacha);
		Assert.True(TutorialType.UpgradeAldafenMenuCloseButton.IsUpgradeAldafen());
		Assert.True(TutorialType.CostumeGachaGachaButton.IsCostumeGacha());
		Assert.True(TutorialType.ReincarnationAccessoryGachaGachaButton.IsReincarnationAccessoryGacha());
		Assert.False(TutorialType.EndCostumeGacha.IsCostumeGacha());
	}
}

public class PointRulesTests
{
	[Fact]
	public void SubPointLowersThePoints()
	{
		TestGame.NewRun();
		var pointManager = new GameObject("PointManager").AddComponent<PointManager>();
		pointManager.ChangePoint(InfiniteFloat.CreateInstance(100f));
		pointManager.SubPoint(InfiniteFloat.CreateInstance(30f));
		Assert.Equal(70f, pointManager.OwnPoint.ToFloat(), 3);
	}
}
