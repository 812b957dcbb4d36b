/*
 * Gives each test an isolated app run by pointing the PlayerPrefs path environment variable at a
 * unique temp folder and clearing the host and static game caches. It also provides helpers that
 * boot scenes, step frames until a condition holds, read and write private fields by reflection,
 * capture console output, and drive combat by calling the damage trigger directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// PlayerPrefs の保存先 (環境変数) とエンジンの代役は静的なので, テストは順に走らせる.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// テストごとの新しい起動: 空の一時フォルダのセーブ, 代役エンジンの初期化, 前の起動のメモリ上の状態の消去.
/// </summary>
static class TestGame
{
	/// <summary>
	/// Returns the new save folder. Restart runs first so the previous run shuts down while still
	/// pointed at its own save.
	/// </summary>
	public static string NewRun()
	{
		// 前の起動は前のセーブのまま閉じる (閉じるときの保存が新しいフォルダに入らないように)
		Restart();
		// The "N" format gives 32 hex digits with no hyphens, so every run gets its own folder
		// name.
		string dir = Path.Combine(Path.GetTempPath(), "tapgame-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(dir, "PlayerPrefs.json"));
		return dir;
	}

	public const float Frame = 1f / 60f;

	/// <summary>example と同じシーン一覧で起動し, 最初のシーンを読み込んで 1 フレーム進める.</summary>
	public static void Boot(string firstScene)
	{
		Scenes.Register();
		// The assembly that contains GameManager is passed to Host.Start together with the first
		// scene's name.
		Host.Start(firstScene, typeof(GameManager).Assembly);
		Host.Step(Frame);
	}

	/// <summary>条件が成り立つまでフレームを進める (成り立たなければ false).</summary>
	public static bool RunUntil(Func<bool> done, int maxFrames = 600)
	{
		// The condition is checked before each step and once more after the last one. This means
		// up to maxFrames steps and maxFrames + 1 checks; with 0, it checks once and never steps.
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

	/// <summary>今日のデイリーボーナスは受け取り済みのセーブで (そのダイアログが割り込まないように) Main を起動する.</summary>
	public static GameData BootMain(Action<GameData> prepare = null)
	{
		var data = GameDataManager.GameData;
		data.lastDailyBonusTime = DateTime.UtcNow.ToBinary();
		// prepare runs after the bonus time is set, so it can override that value.
		prepare?.Invoke(data);
		Boot("Main");
		return data;
	}

	public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

	/// <summary>T が開くまでフレームを進める.</summary>
	public static T Wait<T>(int maxFrames = 600) where T : Object
	{
		// Fails the test through Assert instead of returning null.
		Assert.True(RunUntil(() => Find<T>() != null, maxFrames));
		return Find<T>();
	}

	/// <summary>シーンファイルの値 (private なシリアライズ値) を読む.</summary>
	public static T Field<T>(object target, string name) => (T)FieldOf(target, name).GetValue(target);

	public static void SetField(object target, string name, object value) => FieldOf(target, name).SetValue(target, value);

	static FieldInfo FieldOf(object target, string name)
	{
		// Walks from the runtime type up through its base types with DeclaredOnly, so private
		// fields of base classes are found. The nearest declaration wins, and a
		// MissingFieldException carries the name when none matches.
		for (var type = target.GetType(); type != null; type = type.BaseType)
			if (type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
		throw new MissingFieldException(name);
	}

	/// <summary>実行中にコンソール (Debug.Log の先) に出たもの.</summary>
	public static string Logged(Action run)
	{
		var old = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		// Console.Out is restored even if run throws. The exception then propagates and no log is
		// returned.
		try { run(); } finally { Console.SetOut(old); }
		return log.ToString();
	}

	/// <summary>カットインを飛ばし, 窓を閉じるクリップの終わりのイベントを送る.</summary>
	public static void SkipCutIn()
	{
		if (Find<CutInManager>() is CutInManager cutIn)
		{
			cutIn.OnSkip();
			foreach (var receiver in cutIn.gameObject.GetComponentsInChildren<AnimationEventReceiver>()) receiver.OnEvent1();
		}
	}

	/// <summary>弾が敵の当たり判定に重なる (物理).</summary>
	public static void Hit(EnemyParent enemy, BulletParent bullet) =>
		typeof(DamageTrigger).GetMethod("OnTriggerStay2D", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(enemy.gameObject.GetComponentsInChildren<DamageTrigger>()[0], new object[] { bullet.GetComponent<Collider2D>() });

	/// <summary>飛んでいる弾.</summary>
	public static T[] Bullets<T>() => Field<Transform>(BulletManager.Instance, "bulletParentTransform").gameObject.GetComponentsInChildren<T>();

	/// <summary>until (既定は倒れる) までタップし, 飛んでいる弾を敵の当たり判定へ送る.</summary>
	public static void Shoot(EnemyParent enemy, Func<bool> until = null)
	{
		Assert.True(RunUntil(() =>
		{
			foreach (var bullet in Bullets<Bullet>()) Hit(enemy, bullet);
			// With no until, it stops once the enemy is dead. Bullets already in flight are sent
			// to the enemy before each check.
			if ((until ?? (() => enemy.IsDead))()) return true;
			Host.Tap(new Vector2(100, 100));
			return false;
		}, 60 * 30));
	}

	/// <summary>撃ち倒し, 倒れる演出の始めのイベントを送る.</summary>
	public static void Kill(EnemyParent enemy)
	{
		Shoot(enemy);
		enemy.OnBeginDeadEffect();
	}

	/// <summary>同じセーブのままアプリを起動し直す.</summary>
	public static void Restart()
	{
		// Clears dialogs, the host and the static game-data, cache, wallet and store fields. The
		// PlayerPrefs path stays as it is, so the save on disk survives into the next boot.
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
