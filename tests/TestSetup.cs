using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// PlayerPrefs の保存先 (環境変数) とエンジンの代役は静的なので, テストは順に走らせる.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// テストごとの新しい起動: 空の一時フォルダのセーブ, 代役エンジンの初期化, 前の起動のメモリ上の状態の消去.
/// </summary>
static class TestGame
{
	public static string NewRun()
	{
		// 前の起動は前のセーブのまま閉じる (閉じるときの保存が新しいフォルダに入らないように)
		Restart();
		string dir = Path.Combine(Path.GetTempPath(), "tapgame-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(dir, "PlayerPrefs.json"));
		return dir;
	}

	public const float Frame = 1f / 60f;

	/// <summary>example と同じシーン一覧で起動し, 最初のシーンを読み込んで 1 フレーム進める.</summary>
	public static void Boot(string firstScene)
	{
		Scenes.Register();
		Host.Start(firstScene, typeof(GameManager).Assembly);
		Host.Step(Frame);
	}

	/// <summary>条件が成り立つまでフレームを進める (成り立たなければ false).</summary>
	public static bool RunUntil(Func<bool> done, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			if (done())
			{
				return true;
			}
			Host.Step(Frame);
		}
		return done();
	}

	/// <summary>同じセーブのままアプリを起動し直す.</summary>
	public static void Restart()
	{
		DialogManager.ResetAll();
		Host.Reset();
		typeof(GameDataManager).GetField("gameData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		((Dictionary<string, object>)typeof(LocalCacheManager).GetField("cache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
		foreach (var name in new[] { "dataCache", "walletLogPoolCache" })
			typeof(GameMoneyWalletManager).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		ShopManager.storeController = null;
		ShopManager.storeExtensionProvider = null;
		GameLogic.AllReset();
	}
}
