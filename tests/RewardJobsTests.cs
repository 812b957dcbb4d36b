/*
 * Tests the reward systems end to end in Main: bonus grants, the timed bonus character, the
 * comeback bonus, the daily bonus, missions, achievements, statistics and the VIP reward. Each
 * test boots from a tweaked save, then drives frames, taps, pause and resume, and dialog
 * callbacks, and reads GameData and the managers. Helpers find the nodes a dialog created by the
 * "(Clone)" suffix, and buttons and texts by GameObject name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;
using Object = UnityEngine.Object;

// 報酬: ボーナスの付与, 時々のボーナス, カムバック, デイリー, ミッション, アチーブメント, 統計, VIP.
// 時間の要る仕事はセーブの時刻をずらして確かめる. クリップのイベントと物理はエンジンの代わりにここから送る.
public class RewardJobsTests
{
	// 起動して 1 フレーム
	static GameData BootMain(Action<GameData> setSave)
	{
		// Each call starts a new run, so calling it twice in one test drops the first game and its
		// save.
		TestGame.NewRun();
		var gameData = TestGame.BootMain(setSave);
		Host.Step(TestGame.Frame);
		return gameData;
	}

	static void KillFirstEnemy()
	{
		// Waits until an enemy exists, because Kill needs a live target.
		Assert.True(TestGame.RunUntil(() => Find<EnemyManager>().Enemy != null));
		Kill(Find<EnemyManager>().Enemy);
	}

	// ダイアログが作ったノード (プレハブそのものを除く). 横の組が先
	static T[] Nodes<T>(Component dialog) where T : Component => dialog.gameObject.GetComponentsInChildren<T>().Where(n => n.name.EndsWith("(Clone)")).ToArray();

	/// <summary>
	/// Takes the first Button named "button", inactive ones included. First throws if there is
	/// none.
	/// </summary>
	static Button ButtonOf(Component node) => node.gameObject.GetComponentsInChildren<Button>(true).First(b => b.name == "button");

	/// <summary>
	/// Returns the text of the first Text with that name, inactive ones included.
	/// </summary>
	static string TextOf(Component owner, string name) => owner.gameObject.GetComponentsInChildren<Text>(true).First(t => t.name == name).text;

	/// <summary>
	/// The category is stored as its int value in BonusData.
	/// </summary>
	static BonusData Bonus(BonusPresentCategory category, float value) => new BonusData { category = (int)category, value = value };

	// 各種ボーナスの付与. 時間付きの強化は時間が経つと切れ, 受け直せば受け直しから数える
	[Fact]
	public void BonusPresentGrantsEachCategory()
	{
		var gameData = BootMain(g => { });
		var present = Find<BonusPresentManager>();
		var points = Find<PointManager>().OwnPoint;
		present.BonusPresent(Bonus(BonusPresentCategory.ImmediatelyEarnPoints, 1));
		Assert.True(Find<PointManager>().OwnPoint > points);

		var stage = Find<StageManager>().StageCount;
		var enemyPoint = GameLogic.EnemyPoint(stage);
		var critical = GameLogic.CriticalPercentage();
		present.BonusPresent(Bonus(BonusPresentCategory.PointUp, 2));
		present.BonusPresent(Bonus(BonusPresentCategory.Critical, 2));
		// PointUp 2 doubles enemy points, and Critical 2 adds 0.1 to the critical percentage.
		Assert.Equal(enemyPoint.ToFloat() * 2, GameLogic.EnemyPoint(stage).ToFloat(), 3);
		Assert.Equal(critical + 0.1f, GameLogic.CriticalPercentage(), 4);
		// Granting again after 60 frames keeps both boosts active 150 frames after the first
		// grant. They end between 90 and 150 frames after the second grant, so the timer restarts
		// from the second grant.
		Host.Step(60, TestGame.Frame);
		present.BonusPresent(Bonus(BonusPresentCategory.PointUp, 2));
		present.BonusPresent(Bonus(BonusPresentCategory.Critical, 2));
		Host.Step(90, TestGame.Frame);
		Assert.Equal(enemyPoint.ToFloat() * 2, GameLogic.EnemyPoint(stage).ToFloat(), 3);
		Assert.Equal(critical + 0.1f, GameLogic.CriticalPercentage(), 4);
		Host.Step(60, TestGame.Frame);
		Assert.Equal(enemyPoint.ToFloat(), GameLogic.EnemyPoint(stage).ToFloat(), 3);
		Assert.Equal(critical, GameLogic.CriticalPercentage(), 4);

		var money = GameMoneyWalletManager.OwnGameMoney;
		var bombs = gameData.bombItemCount;
		var tickets = Find<CostumeTicketManager>().OwnCount;
		// A value of 9.6 game money arrives as 10 whole units.
		present.BonusPresent(Bonus(BonusPresentCategory.GameMoney, 9.6f));
		present.BonusPresent(Bonus(BonusPresentCategory.Bomb, 2));
		present.BonusPresent(Bonus(BonusPresentCategory.CostumeTicket, 1));
		Assert.Equal(money + 10, GameMoneyWalletManager.OwnGameMoney);
		Assert.Equal(bombs + 2, gameData.bombItemCount);
		Assert.Equal(tickets + 1, Find<CostumeTicketManager>().OwnCount);
	}

	// 間隔の後にボーナスキャラが出て, タップでステージに合うボーナスを払う. 広告専用は確かめてから広告の後に払う
	[Fact]
	public void TimedBonusCharacterPaysOnTap()
	{
		// 前のボーナスは 14 分前: 間隔 15 分の残りは最低の 3 分
		var gameData = BootMain(g => g.lastkBonusReceivedTime = DateTime.UtcNow.AddMinutes(-14).ToBinary());
		// The character is found by its collider's name, inactive objects included, because it
		// stays hidden until its time.
		var character = Find<GameManager>().gameObject.GetComponentsInChildren<Collider2D>(true).First(c => c.name == "aldafenBou").gameObject;
		var rows = SpreadsheetDataManager.Instance.GetBaseDataList<RegularlyBonusData>(Const.RegularlyBonusDataSheet);
		// ステージ 1 で出せるのは行 1, 2 と広告専用の 6. 行 2 と広告専用を外すと行 1 (ポイント)
		rows.ForEach(r => r.ratio = r.isAdOnly || r.id == 2 ? 0 : r.ratio);
		// 348 half-second steps take 174 s, still short of the 3 minutes left. The next 12 steps
		// reach 180 s and show the character.
		Host.Step(348, 0.5f);
		Assert.False(character.activeInHierarchy);
		Host.Step(12, 0.5f);
		Assert.True(character.activeInHierarchy);

		var points = Find<PointManager>().OwnPoint;
		Tap(character);
		Assert.True(Find<PointManager>().OwnPoint > points);
		Assert.Equal(1, Find<StatisticsManager>().GetStatisticsInt(StatisticsCategory.Bonus));
		// Paying resets the last received time to now.
		Assert.True((DateTime.UtcNow - DateTime.FromBinary(gameData.lastkBonusReceivedTime)).TotalSeconds < 5);

		// 次は広告専用の行 6 (勾玉 10): 確認ダイアログの Yes で広告が流れ, 見終わってから払う
		rows.ForEach(r => r.ratio = r.isAdOnly ? 1 : 0);
		// 902 one-second steps pass the 15-minute interval.
		Host.Step(902, 1f);
		var money = GameMoneyWalletManager.OwnGameMoney;
		Tap(character);
		// 勾玉のアイコン
		Assert.True(Field<Image[]>(Wait<RegularlyBonusConfirmDialogManager>(), "iconArrayPortrait")[1].gameObject.activeSelf);
		// Nothing is paid while the confirm dialog waits.
		Assert.Equal(money, GameMoneyWalletManager.OwnGameMoney);
		Find<RegularlyBonusConfirmDialogManager>().OnYes();
		// The 10 arrives only after the ad finishes, within 10 frames of the Yes.
		Assert.True(TestGame.RunUntil(() => GameMoneyWalletManager.OwnGameMoney == money + 10, 10));
		Assert.Equal(1, Find<StatisticsManager>().GetStatisticsInt(StatisticsCategory.Ad));
	}

	static void Tap(GameObject target)
	{
		Host.Tap(Camera.main.WorldToScreenPoint(target.transform.position));
		Host.Step(TestGame.Frame);
	}

	// 離れていた時間 (上限まで) とお供の力でポイント. 動画を見れば 2 倍
	[Fact]
	public void ComebackBonusPaysForTimeAwayDoubledByTheVideo()
	{
		// Ten hours away is more than the limit, so the difference is clamped to
		// MaxComebackBonusTime.
		var gameData = BootMain(g => { WithCompanion(g); g.comebackBonusTime = DateTime.UtcNow.AddHours(-10).ToBinary(); });
		Assert.Equal(GameLogic.MaxComebackBonusTime(), gameData.comebackBonusTimeDiff);
		var button = Find<GameManager>().gameObject.GetComponentsInChildren<Button>().First(b => b.name.StartsWith("comebackBonusButton"));
		// The expected bonus comes from the companions' power, the stage and the clamped time
		// away.
		var bonus = GameLogic.ComebackBonus(Find<CompanionManager>().GetCompanionsPowerExcludingActiveSkill(), gameData.stageCount, gameData.comebackBonusTimeDiff);
		var points = Find<PointManager>().OwnPoint;
		button.onClick.Invoke();
		Wait<ComebackBonusConfirmDialogManager>().OnYes();
		// Expects at least twice the bonus, because the video doubles it.
		Assert.True(TestGame.RunUntil(() => Find<PointManager>().OwnPoint >= points + bonus * 2f));
		// Claiming clears the stored time away and hides the button.
		Assert.Equal(0f, gameData.comebackBonusTimeDiff);
		Assert.False(button.gameObject.activeInHierarchy);
	}

	// ステージ 5 を越えるとお供 1 が仲間になっている
	static void WithCompanion(GameData gameData)
	{
		// Stage 6 after clearing 5, with companion 1 at level 5.
		gameData.stageCount = 6;
		gameData.clearedStageCount = 5;
		gameData.companionLevelDictionary[1] = 5;
	}

	// デイリーボーナスのダイアログで受け取り済みの印が付いている日の数 (横と縦の 2 組)
	static int ReceivedMarks() => Find<DailyBonusDialogManager>().gameObject.GetComponentsInChildren<DailyBonusNode>(true)
		.Count(n => n.gameObject.GetComponentsInChildren<Animator>(true).Any(a => a.name == "receivedAnimator" && a.gameObject.activeSelf));

	// 新しい日は時計の確認の後に 14 日の表を出し, 閉じるとその日のボーナスを払って数える
	[Fact]
	public void DailyBonusShowsTheTableAndPaysOnClose()
	{
		TestGame.NewRun();
		var gameData = GameDataManager.GameData;
		// 4 日目 (行 4: 勾玉 10). 前は昨日
		gameData.dailyBonusCount = 3;
		gameData.lastDailyBonusTime = DateTime.UtcNow.AddDays(-1).ToBinary();
		TestGame.Boot("Main");
		var dialog = Wait<DailyBonusDialogManager>(300);
		var days = dialog.gameObject.GetComponentsInChildren<DailyBonusNode>(true);
		// 14 days, once for the horizontal set and once for the vertical set, make 28 nodes.
		Assert.Equal(28, days.Length);
		// 3 received days in 2 sets give 6 marks.
		Assert.Equal(6, ReceivedMarks());
		// 2 日目はボム, 7 日目はコスチュームチケットのアイコン
		Assert.True(Field<Image[]>(days[1], "iconArray")[2].gameObject.activeSelf);
		Assert.True(Field<Image[]>(days[6], "iconArray")[3].gameObject.activeSelf);
		var money = GameMoneyWalletManager.OwnGameMoney;
		// 閉じるボタン, 受け取りのクリップの終わり, 閉じるクリップの終わり
		dialog.OnClose();
		// OnClose marks today at once, 4 days × 2 = 8. Payment waits for the clip callbacks that
		// follow.
		Assert.Equal(8, ReceivedMarks());
		dialog.OnEndReceive();
		dialog.OnClosed();
		Host.Step(2, TestGame.Frame);
		Assert.Equal(money + 10, GameMoneyWalletManager.OwnGameMoney);
		Assert.Equal(4, gameData.dailyBonusCount);
		// After paying, today's bonus can no longer be received.
		Assert.False(gameData.IsReceivableDailyBonus);
		Assert.True(TestGame.RunUntil(() => Find<DailyBonusDialogManager>() == null, 10));

		// 29 日目: 払いと同じく数は表の行数で巡り, レベル 1 の表に戻る
		gameData.dailyBonusCount = 28;
		gameData.lastDailyBonusTime = DateTime.UtcNow.AddDays(-1).ToBinary();
		GameDataManager.SaveGameData();
		TestGame.Restart();
		TestGame.Boot("Main");
		dialog = Wait<DailyBonusDialogManager>(300);
		Assert.Equal(string.Format(LanguageManager.Instance.GetWordUI(6001), 1), Field<Text[]>(dialog, "levelTextArray")[0].text);
		Assert.Equal(0, ReceivedMarks());
	}

	// クリアしたステージに合うミッションが 3 つ引かれ, 倒した数, ボス, プレイ時間で進み, 達成で払って, 間隔の後に次が入る
	[Fact]
	public void MissionsAreDrawnCountedPaidAndRefilled()
	{
		// ステージ 0 クリアで引けるのは 1, 2 (敵), 4 (ボス), 6 (プレイ時間)
		var gameData = BootMain(g => g.phaseCount = 99);
		// Keys at or below 0 are skipped, so only drawn mission ids are counted.
		var drawn = gameData.missionDictionary.Keys.Where(id => id > 0).ToArray();
		Assert.Equal(3, drawn.Length);
		Assert.All(drawn, id => Assert.Contains(id, new[] { 1, 2, 4, 6 }));

		// 敵 20 体 (1), ボス 3 体 (4), プレイ 10 分 (6) のそれぞれあと一つ
		gameData.missionDictionary = new Dictionary<int, int> { [-1] = -1, [1] = 19, [4] = 2, [6] = 599 };
		KillFirstEnemy();
		Host.Step(70, TestGame.Frame);
		// Calls the boss appear callback by hand, then the enemy's own OnEndAppear, so the boss
		// can be killed.
		Find<StageManager>().OnEndBossAppear();
		var boss = Find<EnemyManager>().Enemy;
		boss.OnEndAppear();
		Kill(boss);
		Host.Step(60, TestGame.Frame);
		Find<GameManager>().OnOpenMission();
		Assert.Equal(new[] { 20, 3 }, new[] { gameData.missionDictionary[1], gameData.missionDictionary[4] });
		Assert.True(gameData.missionDictionary[6] >= 600);
		Assert.True(Find<GameManager>().HasMissionNotification);

		// 一覧の最初 (ミッション 1: 勾玉 10) を受け取る
		var dialog = Wait<MissionDialogManager>();
		var money = GameMoneyWalletManager.OwnGameMoney;
		var nodes = Nodes<MissionNode>(dialog);
		Assert.True(ButtonOf(nodes[0]).interactable);
		ButtonOf(nodes[0]).onClick.Invoke();
		Assert.Equal(money + 10, GameMoneyWalletManager.OwnGameMoney);
		Assert.False(gameData.missionDictionary.ContainsKey(1));
		// The next mission time is set about 6 hours ahead of the claim.
		Assert.InRange((DateTime.FromBinary(gameData.nextMissionAddTime) - DateTime.UtcNow).TotalHours, 5.9, 6);
		// 消えるクリップの終わりで横と縦のノードが消え, 空いた枠に次までの残り時間
		Object.Destroy(nodes[0].gameObject);
		Object.Destroy(nodes[3].gameObject);
		Host.Step(2, TestGame.Frame);
		// One waiting node per orientation fills the freed slot.
		Assert.Equal(2, Nodes<RectTransform>(dialog).Count(t => t.name.StartsWith("waitingNodePrefab")));
		Assert.NotEmpty(TextOf(Nodes<RectTransform>(dialog).First(t => t.name.StartsWith("waitingNodePrefab")), "RemainingTime"));

		// 6 時間後にアプリに戻ると空きに次のミッション
		gameData.nextMissionAddTime = DateTime.UtcNow.AddSeconds(-1).ToBinary();
		Host.Pause(true);
		Host.Pause(false);
		Assert.Equal(3, gameData.MissionCount);
	}

	// 統計が段階の目標に届くとバッジ. 受け取りで一度だけ払い, 受け取った段階は二度と受け取れない
	[Fact]
	public void AchievementTierIsMarkedAndPaidOnce()
	{
		// 獲得ポイントの段階 1 は 1000 (勾玉 10), 段階 2 は 100000
		var gameData = BootMain(g => g.statisticsDictionary[(int)StatisticsCategory.Point] = InfiniteFloat.CreateInstance(999f));
		Assert.False(Find<GameManager>().HasAchievementNotification);
		KillFirstEnemy();
		Assert.True(TestGame.RunUntil(() => Find<GameManager>().HasAchievementNotification));

		Find<GameManager>().OnOpenAchievement();
		var dialog = Wait<AchievementDialogManager>();
		var money = GameMoneyWalletManager.OwnGameMoney;
		ButtonOf(Nodes<AchievementNode>(dialog)[0]).onClick.Invoke();
		Assert.Equal(money + 10, GameMoneyWalletManager.OwnGameMoney);
		Assert.Contains(1, gameData.receivedAchievementIdList);
		// 作り直した一覧では段階 2 で, まだ押せない. 段階 1 をもう一度受け取っても払わない
		Assert.False(ButtonOf(Nodes<AchievementNode>(dialog)[0]).interactable);
		// Calling ReceiveBonus directly for an already received tier changes neither the money nor
		// the list.
		Find<AchievementManager>().ReceiveBonus(1);
		Assert.Equal(money + 10, GameMoneyWalletManager.OwnGameMoney);
		Assert.Single(gameData.receivedAchievementIdList, id => id == 1);
	}

	// 遊ぶと統計が増え, セーブに残り, ダイアログに並ぶ
	[Fact]
	public void StatisticsCountAreSavedAndListed()
	{
		BootMain(g => { });
		KillFirstEnemy();
		Assert.Equal(1, Find<StatisticsManager>().GetStatisticsInt(StatisticsCategory.DestroyEnemy));

		// 起動し直しても残る
		TestGame.Restart();
		TestGame.Boot("Main");
		Assert.Equal(1, Find<StatisticsManager>().GetStatisticsInt(StatisticsCategory.DestroyEnemy));

		// 11 の戦いの数と, プレイ時間, 実プレイ時間, 始めた日. 倒した敵は 6 行目
		StatisticsDialogManager.ShowDialog();
		// Names and values come as newline-joined text. Index 5 is the sixth line, destroyed
		// enemies.
		var names = TextOf(Wait<StatisticsDialogManager>(), "nameTextArray[0]").Split('\n');
		var values = TextOf(Find<StatisticsDialogManager>(), "statusTextArray[0]").Split('\n');
		Assert.Equal(14, values.Length);
		Assert.Equal(StatisticsCategory.DestroyEnemy.ToStatusName(), names[5]);
		Assert.Equal("1", values[5]);
	}

	/// <summary>
	/// Found by name with inactive objects included, so a hidden node can still be checked.
	/// </summary>
	static GameObject VipNode() => Find<GameManager>().gameObject.GetComponentsInChildren<RectTransform>(true).First(t => t.name == "vipNodeArray[0]").gameObject;

	// 広告があり前から 1 時間経てば VIP の入口. 広告を見た数のレベルを見せ, Yes で広告の後にそのレベルの勾玉を払う
	[Fact]
	public void VipRewardPaysGameMoneyForTheLevelAfterTheAd()
	{
		// 広告 11 回でレベル 2. 前の VIP 報酬は 30 分前
		var gameData = BootMain(g => { g.lastShowedVipReward = DateTime.UtcNow.AddMinutes(-30).ToBinary(); g.statisticsDictionary[(int)StatisticsCategory.Ad] = InfiniteFloat.CreateInstance(11.4f); });
		var game = Find<GameManager>();
		// A value of 11.4 reads as 11 ads. OnCheckGameMoneyNodes(true) refreshes the node, which
		// stays hidden at 30 minutes.
		game.OnCheckGameMoneyNodes(true);
		Assert.False(VipNode().activeSelf);
		// One hour and one second since the last reward is enough to show the node.
		gameData.lastShowedVipReward = DateTime.UtcNow.AddHours(-1).AddSeconds(-1).ToBinary();
		game.OnCheckGameMoneyNodes(true);
		Assert.True(VipNode().activeSelf);

		game.OnOpenVip();
		var dialog = Wait<VipDialogManager>();
		Assert.Contains("2", TextOf(dialog, "levelTextArray[0]"));
		Assert.Contains(GameLogic.VipReward(2).ToString(), TextOf(dialog, "rewardTextArray[0]"));
		var money = GameMoneyWalletManager.OwnGameMoney;
		dialog.OnYes();
		// Yes hides the node at once, but the game money is paid only after the ad.
		Assert.False(VipNode().activeSelf);
		Assert.Equal(money, GameMoneyWalletManager.OwnGameMoney);
		Assert.True(TestGame.RunUntil(() => GameMoneyWalletManager.OwnGameMoney == money + GameLogic.VipReward(2), 10));
		// Watching the ad raises the ad count from 11 to 12.
		Assert.Equal(12, Find<StatisticsManager>().GetStatisticsInt(StatisticsCategory.Ad));
		Assert.True((DateTime.UtcNow - DateTime.FromBinary(gameData.lastShowedVipReward)).TotalSeconds < 5);
	}

	/// <summary>
	/// Only active buttons are found here, so a hidden comeback button counts as not shown.
	/// </summary>
	static bool ComebackButtonShown() => Find<GameManager>().gameObject.GetComponentsInChildren<Button>().Any(b => b.name.StartsWith("comebackBonusButton"));

	// 離れていたのが 60 秒未満, またはお供がいなければ何も出ない
	[Fact]
	public void ComebackBonusNeedsAMinuteAwayAndCompanions()
	{
		// Fifty seconds away, even with a companion, gives a time difference of 0 and no button.
		var gameData = BootMain(g => { WithCompanion(g); g.comebackBonusTime = DateTime.UtcNow.AddSeconds(-50).ToBinary(); });
		Assert.Equal(0f, gameData.comebackBonusTimeDiff);
		Assert.False(ComebackButtonShown());
		// Two hours away without companions also gives 0, because the new run starts without the
		// companion.
		gameData = BootMain(g => g.comebackBonusTime = DateTime.UtcNow.AddHours(-2).ToBinary());
		Assert.Equal(0f, gameData.comebackBonusTimeDiff);
		Assert.False(ComebackButtonShown());
	}

	// 同じ日には何も出ず (日付は端末の時刻帯で), 時計が前に確かめた時刻より戻っていれば払わない
	[Fact]
	public void DailyBonusNeedsANewDayAndAnAcceptedClock()
	{
		BootMain(g => { });
		// 300 frames are the same wait used elsewhere for the dialog to appear.
		Host.Step(300, TestGame.Frame);
		Assert.Null(Find<DailyBonusDialogManager>());

		// 今の日付が UTC と違う時刻帯: 今受けたなら出ず, 24 時間前に受けたなら出る
		var tz = Environment.GetEnvironmentVariable("TZ");
		// Before 11:00 UTC, Etc/GMT+12 (UTC-12) puts the local date a day behind. From 11:00 on,
		// Etc/GMT-14 (UTC+14) puts it a day ahead.
		Environment.SetEnvironmentVariable("TZ", DateTime.UtcNow.Hour < 11 ? "Etc/GMT+12" : "Etc/GMT-14");
		// Clears the cached zone so that DateTime.Now uses the new TZ.
		TimeZoneInfo.ClearCachedData();
		try
		{
			// Checks that the local date really differs from the UTC date, so the test exercises
			// what it claims.
			Assert.NotEqual(DateTime.UtcNow.Date, DateTime.Now.Date);
			BootMain(g => { });
			Host.Step(300, TestGame.Frame);
			Assert.Null(Find<DailyBonusDialogManager>());
			// A bonus received 24 hours earlier is a new local day, so the dialog opens.
			BootMain(g => g.lastDailyBonusTime = DateTime.UtcNow.AddDays(-1).ToBinary());
			Wait<DailyBonusDialogManager>(300);
		}
		finally
		{
			// Restored in finally so later tests run in the original zone even if an assertion
			// fails.
			Environment.SetEnvironmentVariable("TZ", tz);
			TimeZoneInfo.ClearCachedData();
		}

		TestGame.NewRun();
		// TimeValidator が前に正しいと確かめた時刻は明日
		DataManager.Save("LastValidTime", DateTime.UtcNow.AddDays(1).ToBinary());
		TestGame.Boot("Main");
		// The callback reports whether the clock was accepted. It stays null until validation
		// ends.
		var validated = (bool?)null;
		Find<GameManager>().DailyBonus(ok => validated = ok);
		Assert.True(TestGame.RunUntil(() => validated.HasValue, 300));
		Assert.False(validated);
		Host.Step(300, TestGame.Frame);
		Assert.Null(Find<DailyBonusDialogManager>());
		// A rejected clock pays nothing and leaves today's bonus still receivable.
		Assert.Equal(0, GameDataManager.GameData.dailyBonusCount);
		Assert.True(GameDataManager.GameData.IsReceivableDailyBonus);
	}

	// 転生の終わりで転生のミッションが進み, 受けていないミッションは受け取れない
	[Fact]
	public void MissionsCountReincarnationAndPayOnlyActiveOnes()
	{
		// Only mission 8 is active, and the next add time is an hour away, so nothing refills
		// during the first part.
		var gameData = BootMain(g => { g.clearedStageCount = 30; g.missionDictionary = new Dictionary<int, int> { [-1] = -1, [8] = 0 }; g.nextMissionAddTime = DateTime.UtcNow.AddHours(1).ToBinary(); });
		var money = GameMoneyWalletManager.OwnGameMoney;
		// Mission 1 is not active, so completing it pays nothing.
		Find<MissionManager>().MissionCompleted(1);
		Assert.Equal(money, GameMoneyWalletManager.OwnGameMoney);
		Find<GameManager>().OnEndReincarnation();
		Assert.True(TestGame.RunUntil(() => gameData.missionDictionary[8] == 1, 120));

		// 引けるミッションが全部受けていれば, 時刻が来ても足さずに次の時刻を待つ
		SpreadsheetDataManager.Instance.GetBaseDataList<MissionData>(Const.MissionDataSheet).ForEach(r => r.clearStageMin = r.id == 8 ? 0 : 100);
		gameData.nextMissionAddTime = DateTime.UtcNow.AddSeconds(-1).ToBinary();
		Host.Pause(true);
		Host.Pause(false);
		Assert.Equal(1, gameData.MissionCount);
		// The refill finds no mission to add and moves the add time into the future instead.
		Assert.True(DateTime.FromBinary(gameData.nextMissionAddTime) > DateTime.UtcNow);
	}
}
