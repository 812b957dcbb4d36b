using Xunit;

public class SaveDataTests
{
	public SaveDataTests()
	{
		TestGame.NewRun();
	}

	[Fact]
	public void NewGameIsFilledByOnDeserialized()
	{
		Assert.False(GameDataManager.ExistsGameData());
		var data = GameDataManager.GameData;
		Assert.Equal(1, data.stageCount);
		Assert.Equal(0, data.MissionCount);
		Assert.Equal(20, data.statisticsDictionary.Count);
		Assert.Equal(1, data.costumeLevelDictionary[Const.DefaultCostumeId]);
	}

	[Fact]
	public void GameDataSurvivesSaveAndLoad()
	{
		var data = GameDataManager.GameData;
		data.stageCount = 42;
		data.point = new InfiniteFloat(1.25, 40);
		data.statisticsDictionary[3] += InfiniteFloat.CreateInstance(7);
		data.missionDictionary[5] = 2;
		data.lastTutorialType = TutorialType.UpgradeAldafenMenuCloseButton;
		GameDataManager.SaveGameData();

		TestGame.Restart();
		Assert.True(GameDataManager.ExistsGameData());
		var loaded = GameDataManager.GameData;
		Assert.Equal(42, loaded.stageCount);
		Assert.True(loaded.point >= new InfiniteFloat(1.25, 40) && loaded.point <= new InfiniteFloat(1.25, 40));
		Assert.Equal(data.statisticsDictionary[3].ToString(), loaded.statisticsDictionary[3].ToString());
		Assert.Equal(2, loaded.missionDictionary[5]);
		Assert.Equal(TutorialType.UpgradeAldafenMenuCloseButton, loaded.lastTutorialType);

		// 引き継ぎの文字列は ',' を含まず, 読めない文字列は拒む
		var text = GameDataManager.GetGameDataString();
		Assert.DoesNotContain(",", text);
		Assert.False(GameDataManager.OverWriteGameData("broken"));
		Assert.True(GameDataManager.OverWriteGameData(text));
		Assert.Equal(42, GameDataManager.GameData.stageCount);
	}

	// 版の比較は数ごと (バージョンアップの確認が頼る). 財布のバックアップと既定値はそれぞれの仕事のテストが通る
	[Fact]
	public void VersionsCompareNumberByNumber()
	{
		Assert.Equal(-1, "1.2.9".CompareVersion("1.2.10"));
		Assert.Equal(0, "1.0".CompareVersion("1.0.0"));
	}
}
