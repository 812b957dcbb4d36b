using System;
using System.IO;
using Xunit;

public class SaveDataTests
{
	public SaveDataTests()
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
	}

	[Fact]
	public void DataManagerKeepsValuesAndBackup()
	{
		DataManager.Save("Volume", 0.5f);
		DataManager.Save("Tag", "Key", "value");
		DataManager.SaveAndBackup("Wallet", "data");
		Assert.Equal(0.5f, DataManager.LoadOrDefault("Volume", 1f));
		Assert.True(DataManager.LoadOrDefault("LowPower", true));
		Assert.Null(DataManager.LoadOrDefault<string>("Missing"));
		Assert.Equal("value", DataManager.Load<string>("Tag", "Key"));
		Assert.True(DataManager.ExistsBackup("Wallet"));
		Assert.Equal("data", DataManager.LoadBackup("Wallet"));
		Assert.Equal(-1, "1.2.9".CompareVersion("1.2.10"));
		Assert.Equal(0, "1.0".CompareVersion("1.0.0"));
	}
}
