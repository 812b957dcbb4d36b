using System;
using System.IO;
using System.Runtime.Serialization;

/// <summary>
/// セーブデータ (GameData) の持ち主. DataContract の XML を Base64 にして DataManager に保存する
/// </summary>
public static class GameDataManager
{
	static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(GameData));

	static GameData gameData;

	/// <summary>
	/// 初めて読むときに保存データから作る. 無ければ新規ゲーム
	/// </summary>
	public static GameData GameData
	{
		get
		{
			if (gameData == null)
			{
				gameData = ExistsGameData() ? FromString(DataManager.Load<string>(Const.GameDataTag)) : new GameData();
				// 属性が無いので自分で呼ぶ (新規ゲームでも足りないデータを作る)
				gameData.OnDeserialized();
			}
			return gameData;
		}
	}

	public static bool ExistsGameData()
	{
		return DataManager.Exists(Const.GameDataTag);
	}

	public static void SaveGameData()
	{
		DataManager.Save(Const.GameDataTag, GetGameDataString());
	}

	/// <summary>
	/// データ引き継ぎ用の文字列. ',' で他のデータとつなぐので ',' を含まない Base64
	/// </summary>
	public static string GetGameDataString()
	{
		using (var stream = new MemoryStream())
		{
			serializer.WriteObject(stream, GameData);
			return Convert.ToBase64String(stream.ToArray());
		}
	}

	/// <summary>
	/// 引き継いだデータで置き換える (保存は呼び出し側). 読めなければ false
	/// </summary>
	public static bool OverWriteGameData(string dataString)
	{
		try
		{
			var data = FromString(dataString);
			data.OnDeserialized();
			gameData = data;
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	static GameData FromString(string dataString)
	{
		using (var stream = new MemoryStream(Convert.FromBase64String(dataString)))
		{
			return (GameData)serializer.ReadObject(stream);
		}
	}
}
