/*
 * UI-level tests of reincarnation, reincarnation accessories, the costume gacha and the wardrobe
 * in the Main scene. Each test writes a save, boots Main and runs frames until a stage is under
 * way. It then clicks buttons, calls the dialog callbacks directly and waits for dialogs to open
 * or close. Private UI fields are read by name through Field. Purchases are tied to their effects
 * by comparing Attack before and after, within 1e-4 of the starting value.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// 転生, 転生アクセサリー, コスチュームガチャ, 衣装替え
public class ReincarnationJobsTests
{
	// セーブを用意してメインを起動し, ステージが始まるまで進める (デイリーボーナスは受け取り済み)
	static GameManager BootMain(Action<GameData> prepare)
	{
		// The daily bonus time is set before prepare so a test can still overwrite it.
		// SaveGameData before Restart is what carries the edits into the booted game.
		TestGame.NewRun();
		var data = GameDataManager.GameData;
		data.lastDailyBonusTime = DateTime.UtcNow.ToBinary();
		prepare(data);
		GameDataManager.SaveGameData();
		TestGame.Restart();
		TestGame.Boot("Main");
		Host.Step(180, TestGame.Frame);
		return Find<GameManager>();
	}

	/// <summary>
	/// Player attack from GameLogic without active skills, as a float. Tests use it to measure
	/// bonuses before and after a change.
	/// </summary>
	static float Attack() => GameLogic.PlayerAttackExcludingActiveSkill(500).ToFloat();

	[Fact]
	public void ReincarnationResetsTheRunForPoints()
	{
		// Level 400 and 5 stored points are set so the reset to level 1 and the added points can
		// both be seen afterwards.
		var game = BootMain(data => { data.stageCount = 40; data.clearedStageCount = 50; data.phaseCount = 99; data.reincarnationPoint = InfiniteFloat.CreateInstance(5); data.aldafenLevel = 400; });
		// The dialog text is built from the points for stage 40 with no daily bonus days,
		// formatted as the UI formats them.
		var points = GameLogic.ReincarnationPoint(40, 0);
		var text = string.Format(LanguageManager.Instance.GetWordUI(28001), LanguageManager.Instance.ToLocalizeInt(points));

		// A lambda, so each call reads whichever StageManager.Instance exists, including the one
		// created after the reload.
		Func<bool> button = () => Field<Button[]>(StageManager.Instance, "reincarnationButtonArray")[0].gameObject.activeInHierarchy;
		Assert.True(button());

		// いいえ: 閉じるだけ
		game.OnReincarnation();
		var dialog = Wait<ReincarnationConfirmDialogManager>();
		Assert.All(Field<Text[]>(dialog, "reincarnationPointTextArray"), t => Assert.Equal(text, t.text));
		dialog.OnNo();
		dialog.OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<ReincarnationConfirmDialogManager>() == null));
		// Answering No leaves the game out of reincarnation.
		Assert.False(game.IsReincarnationing);

		// 戻るキーで閉じても, 次のステージ (魂が増える 41) の表示は閉じた窓に行かず, ステージが始まる
		game.OnReincarnation();
		dialog = Wait<ReincarnationConfirmDialogManager>();
		// Escape plus one frame closes the dialog. OnClosed is then called by hand to finish the
		// close.
		Host.PressKey(KeyCode.Escape);
		Host.Step(TestGame.Frame);
		dialog.OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<ReincarnationConfirmDialogManager>() == null));
		var enemies = Find<EnemyManager>();
		// Killing the first enemy brings a boss within 300 frames. The cut-in is skipped until
		// Time.timeScale is back to 1, and killing the boss advances to stage 41.
		Kill(enemies.Enemy);
		Assert.True(TestGame.RunUntil(() => enemies.Enemy is Boss, 300));
		var boss = enemies.Enemy;
		boss.OnEndAppear();
		Assert.True(TestGame.RunUntil(() => { SkipCutIn(); return Time.timeScale == 1f; }, 300));
		Kill(boss);
		Assert.True(TestGame.RunUntil(() => enemies.Enemy != null && enemies.Enemy != boss));
		Assert.Equal(41, StageManager.Instance.StageCount);
		// The points are recomputed for stage 41, which is what the Yes path must pay.
		points = GameLogic.ReincarnationPoint(41, 0);

		// はい: 演出の後でメインを読み直し, ポイントを足してやり直す. 演出中の一時停止のセーブと破棄のセーブで二度掛けない
		game.OnReincarnation();
		dialog = Wait<ReincarnationConfirmDialogManager>();
		dialog.OnReincarnation();
		dialog.OnClosed();
		Assert.True(TestGame.RunUntil(() => game.IsReincarnationing));
		// The pause and resume fall inside the reincarnation effect. The final total of exactly 5
		// + points shows the save made here did not add the points a second time.
		Host.Pause(true);
		Host.Pause(false);
		game.OnEndReincarnation();
		// Waits for the reload to create a new GameManager before reading the saved data.
		Assert.True(TestGame.RunUntil(() => Find<GameManager>() is GameManager g && g != game));
		Host.Step(TestGame.Frame);
		var saved = GameDataManager.GameData;
		Assert.Equal(1, saved.reincarnationCount);
		Assert.Equal(1 + GameLogic.StageSkipCount(), saved.stageCount);
		Assert.Equal(1, saved.aldafenLevel);
		// Compared as strings so InfiniteFloat values are matched in their display form.
		Assert.Equal((5 + points).ToString(), ReincarnationPointManager.Instance.OwnPoint.ToString());
		Assert.False(button());
		// After the first reincarnation, the tutorial moves to the accessory gacha menu button.
		Assert.Equal(TutorialType.ReincarnationAccessoryGachaMenuButton, TutorialManager.Instance.Type);
	}

	[Fact]
	public void ReincarnationPointGrowsByStageBlockAndDailyBonus()
	{
		GameLogic.AllReset(); // 前のテストが掛けた倍率を消す
		// 1.11 の (31 面からの 5 面の段 + 1 + 6 回目からのデイリーボーナス (70 まで) × 0.5, 切り捨て) 乗に, 10 面ごとに 1 増える倍数を掛け, 段ごとに 0.1 足して切り捨て
		Func<int, int, float> point = (stage, days) => GameLogic.ReincarnationPoint(stage, days).ToFloat();
		// Worked example for stage 131 with no days: (131 - 31) / 5 = 20 blocks, plus 1, gives
		// 1.11^21 ≈ 8.95. Times the multiple 11 that is about 98.4, plus 20 × 0.1 that is about
		// 100.4, and the floor is 100. Stages 30 and 31 both give 1.
		Assert.Equal(1f, point(30, 0));
		Assert.Equal(1f, point(31, 0));
		Assert.Equal(2f, point(41, 0));
		Assert.Equal(100f, point(131, 0));
		// The first five days add nothing. At 75 days, 70 days beyond the fifth count as 35 more
		// powers: 1.11^56 ≈ 345, times 11 plus 2 ≈ 3799. At 500 days the cap holds the same value.
		Assert.Equal(100f, point(131, 5));
		Assert.Equal(123f, point(131, 10));
		Assert.Equal(136f, point(131, 11));
		Assert.Equal(3799f, point(131, 75));
		Assert.Equal(3799f, point(131, 500));
	}

	[Fact]
	public void AccessoryIsDrawnLevelledAndSold()
	{
		// 3-6 を持つので, 引けるのは 1 (全体攻撃) と 2 (プレイヤー攻撃)
		BootMain(data =>
		{
			data.reincarnationCount = 1;
			data.reincarnationPoint = InfiniteFloat.CreateInstance(100);
			foreach (var id in new[] { 3, 4, 5, 6 }) data.reincarnationAccessoryLevelDictionary[id] = 1;
		});
		var manager = ReincarnationAccessoryManager.Instance;
		var points = ReincarnationPointManager.Instance;
		// Index 0 of each UI array is used throughout. The dialog tests read the same index.
		var gacha = Field<Button[]>(manager, "gachaButtonArray")[0];
		// This is the cost of drawing while owning 4 accessories, which is what the 100 points pay
		// for.
		var cost = GameLogic.ReincarnationAccessoryGachaCost(4);
		var attack = Attack();
		Assert.True(gacha.interactable);

		// 抽選: ルーレットの後で 2 つの候補を出し, 1 つを取る
		gacha.onClick.Invoke();
		var trade = Wait<ReincarnationAccessoryTradeDialogManager>();
		var nodes = Field<ReincarnationAccessoryTradeNodeList[]>(trade, "nodeListArray");
		// Waits until every candidate node shows text before reading the drawn ids.
		Assert.True(TestGame.RunUntil(() => nodes.All(n => n.NodeList[0].ExplanationText.text != "")));
		Assert.Equal(new[] { 1, 2 }, GameDataManager.GameData.reincarnationAccessoryGachaResultIdList.OrderBy(i => i));
		var data = ReincarnationAccessoryData(GameDataManager.GameData.reincarnationAccessoryGachaResultIdList[0]);
		nodes[0].NodeList[0].Button.onClick.Invoke();
		trade.OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<ReincarnationAccessoryTradeDialogManager>() == null));
		Assert.Equal(1, GameDataManager.GameData.reincarnationAccessoryLevelDictionary[data.id]);
		Assert.Equal((InfiniteFloat.CreateInstance(100) - cost).ToString(), points.OwnPoint.ToString());
		// Owning a fifth accessory changes the owned bonus from the 4-owned to the 5-owned value.
		// The expected attack is the base scaled by that ratio and by the new accessory's level 1
		// effect.
		var bonus = GameLogic.OwnReincarnationAccessoryBonus(5) / GameLogic.OwnReincarnationAccessoryBonus(4);
		Assert.Equal(attack * bonus * GameLogic.ReincarnationAccessory(data, 1).ToFloat(), Attack(), attack * 1e-4f);
		// 次の抽選は魂が足りない
		Assert.True(GameLogic.ReincarnationAccessoryGachaCost(5) > points.OwnPoint);
		Assert.False(gacha.interactable);

		// 強化: 魂を払ってレベル 2, 効果も上がる
		var upgrade = manager.UpgradeList.Find(u => u.ID == data.id);
		var node = Field<UpgradeNode[]>(upgrade, "upgradeNodeArray")[0];
		var before = points.OwnPoint;
		node.UpgradeButton.onClick.Invoke();
		Assert.Equal(2, upgrade.Level);
		// The level-up cost is for going from level 1 by one level. The attack check then uses the
		// level 2 effect.
		Assert.Equal((before - GameLogic.ReincarnationAccessoryCost(data.id, data.lvUpRate, 1, 1)).ToString(), points.OwnPoint.ToString());
		Assert.Equal(attack * bonus * GameLogic.ReincarnationAccessory(data, 2).ToFloat(), Attack(), attack * 1e-4f);

		// 売却: 詳細から, ゲームマネーの手数料を払って魂を戻す. 上限の無い (-1) 行の詳細は次のレベルの値も出す
		GameMoneyManager.Instance.Charge(100);
		before = points.OwnPoint;
		data.levelLimit = -1;
		node.Button.onClick.Invoke();
		var details = Wait<ReincarnationAccessoryDetailsDialogManager>();
		Assert.Contains(GameLogic.ToStatusString(GameLogic.ReincarnationAccessory(data, 3), data.powerUpCategory), Field<Text[]>(details, "statusTextArray")[0].text);
		var sell = Field<Button[]>(details, "sellButtonArray")[0];
		Assert.True(sell.interactable);
		sell.onClick.Invoke();
		// The refund is for this accessory at level 2 while 5 are owned, and the fee is derived
		// from that refund.
		var refund = GameLogic.SellReincarnationAccessory(data.id, data.lvUpRate, 2, 5);
		Assert.False(GameDataManager.GameData.reincarnationAccessoryLevelDictionary.ContainsKey(data.id));
		Assert.Equal((before + refund).ToString(), points.OwnPoint.ToString());
		Assert.Equal(100 - GameLogic.SellReincarnationAccessoryCost(refund), GameMoneyWalletManager.OwnGameMoney);
		// Selling removes both the accessory's effect and the fifth owned bonus, so attack returns
		// to its starting value.
		Assert.Equal(attack, Attack(), attack * 1e-4f);

		// 残りも売り切ると, 持っていることのボーナスも外れる
		GameMoneyManager.Instance.Charge(400);
		// Loops over a copy of UpgradeList, so the loop does not depend on the live list while
		// items are sold.
		foreach (var left in manager.UpgradeList.ToArray())
		{
			// On the first pass this closes the details dialog left open by the earlier sale.
			details.OnClosed();
			Assert.True(TestGame.RunUntil(() => Find<ReincarnationAccessoryDetailsDialogManager>() == null));
			Field<UpgradeNode[]>(left, "upgradeNodeArray")[0].Button.onClick.Invoke();
			details = Wait<ReincarnationAccessoryDetailsDialogManager>();
			Field<Button[]>(details, "sellButtonArray")[0].onClick.Invoke();
		}
		// With nothing owned, attack is the base divided by the 4-owned bonus that the base
		// included.
		Assert.Equal(attack / GameLogic.OwnReincarnationAccessoryBonus(4), Attack(), attack * 1e-4f);
	}

	/// <summary>
	/// Looks up the accessory data row by id. Find returns null when no row has that id.
	/// </summary>
	static ReincarnationAccessoryData ReincarnationAccessoryData(int id) =>
		SpreadsheetDataManager.Instance.GetBaseDataList<ReincarnationAccessoryData>(Const.ReincarnationAccessoryDataSheet).Find(d => d.id == id);

	[Fact]
	public void CostumeGachaGivesOrLevelsACostume()
	{
		// 引けるのは頭飾り 2 だけ (他は最大レベル), チケット 1 枚, ゲームマネーなし
		var game = BootMain(data =>
		{
			data.costumeTicketCount = 1;
			foreach (var id in new[] { 3, 4, 5, 1001, 1003, 1004 }) data.costumeLevelDictionary[id] = Const.MaxCostumeLevel;
		});
		// This is the name the result texts show for the drawn costume 2.
		var name = LanguageManager.Instance.getWord(602);

		// チケットで引く: マネーは足りない. 新しいコスチュームをレベル 1 で得る
		var result = Draw(game, "gachaButtonWithCostumeTicketArray", "gachaButtonWithGameMoneyArray");
		// A costume not owned before arrives at level 1, and the single ticket is used up.
		Assert.Equal(1, GameDataManager.GameData.costumeLevelDictionary[2]);
		Assert.Equal(0, CostumeTicketManager.Instance.OwnCount);
		Assert.Equal(string.Format(LanguageManager.Instance.GetWordUI(5001), name), Field<Text[]>(result, "resultTextArray")[0].text);
		// A new costume shows no level-up text.
		Assert.Equal("", Field<Text[]>(result, "levelUpTextArray")[0].text);
		result.OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<CostumeGachaResultManager>() == null));

		// 無料のチャージの 400 で引く: チケットはない. 持っているのでレベルが上がり, 所持ボーナスも上がる
		var attack = Attack();
		// The owned rows and their bonus are fixed before the second draw, so the bonus ratio
		// compares before with after.
		var owned = SpreadsheetDataManager.Instance.GetBaseDataList<CostumeData>(Const.CostumeDataSheet).FindAll(d => GameDataManager.GameData.costumeLevelDictionary.ContainsKey(d.id));
		var bonus = GameLogic.OwnCostumeBonus(owned, GameDataManager.GameData.costumeLevelDictionary);
		GameMoneyManager.Instance.Charge(Const.CostumeGachaCost);
		result = Draw(game, "gachaButtonWithGameMoneyArray", "gachaButtonWithCostumeTicketArray");
		Assert.Equal(2, GameDataManager.GameData.costumeLevelDictionary[2]);
		Assert.Equal(0, GameMoneyWalletManager.OwnGameMoney);
		Assert.Equal(string.Format(LanguageManager.Instance.GetWordUI(5002), name, 2), Field<Text[]>(result, "levelUpTextArray")[0].text);
		// Attack grows by the ratio of the owned costume bonus after the level-up to the bonus
		// before it.
		Assert.Equal(attack * GameLogic.OwnCostumeBonus(owned, GameDataManager.GameData.costumeLevelDictionary) / bonus, Attack(), attack * 1e-4f);
	}

	// ガチャを開き, 払えない方のボタンが押せないことを見て, 払える方で引き, 結果を待つ
	static CostumeGachaResultManager Draw(GameManager game, string pay, string refused)
	{
		// OnClosed is called right after the click to finish the dialog's close, and the result
		// dialog is then awaited.
		game.OnOpenCostumeGacha();
		var dialog = Wait<CostumeGachaDialogManager>();
		Assert.False(Field<Button[]>(dialog, refused)[0].interactable);
		var button = Field<Button[]>(dialog, pay)[0];
		Assert.True(button.interactable);
		button.onClick.Invoke();
		dialog.OnClosed();
		return Wait<CostumeGachaResultManager>();
	}

	[Fact]
	public void WardrobeChangesCostumeAndHeadgear()
	{
		// Owning costume 1001 and headgear 3 raises the owned bonus above 1 from the start.
		var game = BootMain(data => { data.costumeLevelDictionary[1001] = 1; data.costumeLevelDictionary[3] = 2; });
		var costumes = CostumeManager.Instance;
		var gameData = GameDataManager.GameData;
		var list = SpreadsheetDataManager.Instance.GetBaseDataList<CostumeData>(Const.CostumeDataSheet).FindAll(d => gameData.costumeLevelDictionary.ContainsKey(d.id));
		var bonus = GameLogic.OwnCostumeBonus(list, gameData.costumeLevelDictionary);
		Assert.True(bonus > 1f);
		// The bonus text shows the part above 1 as a rounded percent: for example, 1.15 shows as
		// 15.
		Assert.Equal(string.Format(LanguageManager.Instance.GetWordUI(40001), Mathf.RoundToInt((bonus - 1f) * 100f)), Field<Text[]>(costumes, "bonusTextArray")[0].text);
		var attack = Attack();
		var player = Player.Instance;

		// コスチューム 1001 (プレイヤー攻撃 1.1) に着替える: 幕が閉じたところで見た目と効果が変わる
		Change(costumes, 1001);
		Assert.Equal(1001, gameData.costumeId);
		Assert.Equal(1.1f * attack, Attack(), attack * 1e-4f);
		// Reads the first active Costume under the costume parent. Inactive costumes are skipped.
		var costume = Field<Transform>(player, "costumeParent").gameObject.GetComponentsInChildren<Costume>(false)[0];
		Assert.Contains("c01", costume.name);

		// 頭飾り 3 に着替える: 今のコスチュームの頭に付く
		costumes.OnChangeHeadgear();
		Change(costumes, 3);
		Assert.Equal(3, gameData.costumeHeadgearId);
		// The headgear is placed under the HeadgearPivot of the costume found above, not under a
		// new object.
		Assert.Contains("c02", costume.HeadgearPivot.GetChild(0).name);

		// 保存され, 次の起動でも着ている
		game.SaveData();
		TestGame.Restart();
		Assert.Equal(1001, GameDataManager.GameData.costumeId);
		Assert.Equal(3, GameDataManager.GameData.costumeHeadgearId);
	}

	static void Change(CostumeManager costumes, int id)
	{
		// Finds the node in the first node list whose CostumeID matches. The curtain callbacks are
		// then fired in order, followed by one frame for the change to show.
		var node = Field<System.Collections.Generic.List<CostumeNode>[]>(costumes, "nodeListArray")[0].Find(n => n.CostumeID == id);
		Field<Button>(node, "changeButton").onClick.Invoke();
		costumes.OnClosedCurtain();
		costumes.OnOpenedCurtain();
		Host.Step(TestGame.Frame);
	}
}
