/*
 * Plays stage progression in Main from saved data: stage clears and new areas, the stage-300
 * limit, a companion joining, a timed power boost, scenery and music swaps, cut-ins and the guide
 * tutorial. BootAt writes the save before the boot and runs 240 frames. BeatBoss brings out the
 * boss and kills it, ending each appear clip by hand. Tests call the clip-end methods themselves
 * and wait with frame budgets. Cut-ins pause the game with timeScale 0, so waits keep skipping
 * them until time runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// ステージクリア, コンパニオン加入, サブエネミーの強化, 背景と BGM, カットイン, ガイドのチュートリアル
public class StageJobsTests
{
	// 保存データを置いてメインを起動し, ステージが始まるまで進める. そこまで来たプレイヤーのアルダフェンは強化済み
	static StageManager BootAt(int stage, int cleared, int phase, Action before = null)
	{
		TestGame.NewRun();
		// The callback edits the data before Main starts, and before runs inside it, so any
		// power-up it applies is in place at boot.
		TestGame.BootMain(data =>
		{
			data.aldafenLevel = stage * 10;
			data.stageCount = stage;
			data.clearedStageCount = cleared;
			data.phaseCount = phase;
			before?.Invoke();
		});
		TestGame.RunUntil(() => false, 240);
		return StageManager.Instance;
	}

	// ボスを出して倒す. 初めてのボスは登場演出の終わりに出て, 自分の登場演出とカットイン (飛ばす) の終わりから弾が効く
	static EnemyParent BeatBoss(StageManager stage)
	{
		// Only a new boss waits for the stage's boss-appear clip, so OnEndBossAppear is called
		// only then.
		if (stage.IsNewBoss) stage.OnEndBossAppear();
		Assert.True(TestGame.RunUntil(() => EnemyManager.Instance.Enemy is Boss, 300));
		var boss = EnemyManager.Instance.Enemy;
		boss.OnEndAppear();
		// Bullets hit once timeScale is back to 1, which means every cut-in has been skipped.
		Assert.True(TestGame.RunUntil(() => { SkipCutIn(); return Time.timeScale == 1f; }, 300));
		Kill(boss);
		return boss;
	}

	[Fact]
	public void StageClearEntersANewAreaWithItsCutInAndPresent()
	{
		var stage = BootAt(10, 9, 100);
		BeatBoss(stage);
		// Killing the stage-10 boss moves the stage on to 11 at once and gives one costume ticket.
		Assert.Equal(11, stage.StageCount);
		Assert.Equal(1, CostumeTicketManager.Instance.OwnCount);
		// 初めてのクリアはクリア演出の終わりに次へ. エリアが変わるのでカットイン, NewArea, プレゼント
		stage.OnEndStageClear();
		Assert.Equal(10, GameDataManager.GameData.clearedStageCount);
		Assert.True(TestGame.RunUntil(() => { SkipCutIn(); return Find<NewAreaManager>() != null; }, 600));
		var area = Find<NewAreaManager>();
		Assert.Equal("竹林", Field<Text[]>(area, "areaNameTextArray")[0].text);
		Assert.Equal("sky_b_a", Field<Image[]>(area, "skyImageArray")[0].sprite.name);
		area.OnClosed();
		Wait<PresentDialogManager>(300);
		// Stage 11 starts the costume gacha guide, so its first step is the one recorded.
		Assert.Equal(TutorialType.CostumeGachaMenuButton, GameDataManager.GameData.lastTutorialType);
	}

	[Fact]
	public void StageLimitDialogAfterStage300()
	{
		var stage = BootAt(300, 300, 100);
		BeatBoss(stage);
		// Clearing 300 with 300 already cleared still moves on to 301. The limit dialog follows
		// the new area, and the stage holds no boss.
		Assert.Equal(301, stage.StageCount);
		// 301 はシートの始めに戻るのでエリアも変わる
		Wait<NewAreaManager>(300).OnClosed();
		Wait<StageLimitDialogManager>(300);
		Assert.False(stage.IsBoss);
	}

	[Fact]
	public void CompanionBossJoinsAndClearsTheStage()
	{
		var stage = BootAt(5, 4, 100);
		// Stage 5's boss must be an EnemyCompanion, or IsType fails the test.
		var boss = Assert.IsType<EnemyCompanion>(BeatBoss(stage));
		// 捕まえる演出のクリップのイベント
		var events = boss.GetComponent<AnimationEventReceiver>();
		// Event 1 and then event 2 play the capture. The join message must show within 60 frames,
		// and the stage then moves on to 6.
		events.OnEvent1();
		events.OnEvent2();
		var telop = Field<Text[]>(Find<TelopManager>(), "infoTextArray")[0];
		Assert.True(TestGame.RunUntil(() => telop.text == "狐が仲間になった!", 60));
		Assert.Null(CompanionManager.Instance.ReleaseCompanion(1));
		Assert.True(TestGame.RunUntil(() => stage.StageCount == 6, 300));
	}

	[Fact]
	public void SpecialSideEnemyGivesA30SecondBoost()
	{
		// ステージ 3 から強化のサブエネミー. 出る率を上げておく
		BootAt(3, 2, 0, () => GameLogic.PowerUp(PowerUpExecutor.ReincarnationAccessory, 1, PowerUpState.Overwrite, PowerUpCategory.EnhancementSubEnemy, 50f));
		// 他の強化のサブエネミーは倒して場所を空ける
		var enemies = Field<Dictionary<int, EnemyParent>>(EnemyManager.Instance, "enemies");
		SubEnemy sub;
		// Each frame the loop looks for a PlayerPower sub-enemy. Until one appears it kills and
		// destroys every other special sub-enemy to free its place, and it fails after 3000
		// frames.
		for (var i = 0; (sub = enemies.Values.OfType<SubEnemy>().FirstOrDefault(s => s.SubEnemyType == SubEnemyType.PlayerPower)) == null; i++)
		{
			Assert.True(i < 3000);
			foreach (var other in enemies.Values.OfType<SubEnemy>().Where(s => s.SubEnemyType != SubEnemyType.Normal && !s.IsDead).ToList())
			{
				Kill(other);
				UnityEngine.Object.Destroy(other.gameObject);
			}
			Host.Step(TestGame.Frame);
		}
		var attack = GameLogic.PlayerAttack(100);
		Kill(sub);
		// Killing it doubles the player's attack: attack for 100 after the kill divided by attack
		// before must be 2 to three decimals.
		Assert.Equal(2f, (GameLogic.PlayerAttack(100) / attack).ToFloat(), 3);
		var gauge = Field<GaugeY[]>(Player.Instance.gameObject.GetComponentsInChildren<EnhancementGaugeManager>()[0], "gaugeArray")[(int)EnhancementCategory.PlayerPower - 1];
		// After 15 of the 30 seconds the gauge is half full. 16 more seconds, 31 in all, end the
		// boost: the ratio is back to 1, the gauge hides and the enhancement is off.
		Host.Step(60 * 15, TestGame.Frame);
		Assert.Equal(0.5f, Field<float>(gauge, "percentage"), 1);
		Host.Step(60 * 16, TestGame.Frame);
		Assert.Equal(1f, (GameLogic.PlayerAttack(100) / attack).ToFloat(), 3);
		Assert.False(gauge.gameObject.activeSelf);
		Assert.False(EnhancementManager.Instance.CheckEnhancement(EnhancementCategory.PlayerPower));
	}

	[Fact]
	public void StageChangeSwapsSceneryAndMusic()
	{
		// Stage 9 at phase 93 with 9 cleared starts in the first area's sky, ground and main
		// music.
		var stage = BootAt(9, 9, 93);
		var background = Find<BackgroundManager>();
		var sky = Field<SpriteRenderer>(Field<CustomFadeMaterial[]>(background, "skyFadeArray")[0], "baseRenderer");
		var ground = Field<SpriteRenderer[]>(background, "groundFadeArray1")[0];
		var bgm = Field<AudioSource>(Find<SoundManager>(), "bgmSource");
		Assert.Equal(("sky_a_a", "ground_a", "Main"), (sky.sprite.name, ground.sprite.name, bgm.clip.name));
		// あと 1 体でボス. クリア済みのボスなので, 倒すとすぐ次のステージ (エリアのボスの嵐)
		Assert.True(TestGame.RunUntil(() => EnemyManager.Instance.Enemy != null, 300));
		Kill(EnemyManager.Instance.Enemy);
		BeatBoss(stage);
		// 倒した後のヒットストップ (3 秒) と 1 秒のクロスフェード
		Host.Step(300, TestGame.Frame);
		// After the boss, the sky changes, the ground stays the same, the boss music plays and
		// every thunderstorm effect is active.
		Assert.Equal(("sky_c_a", "ground_a", "Boss"), (sky.sprite.name, ground.sprite.name, bgm.clip.name));
		Assert.All(Field<GameObject[]>(background, "thunderstormsEffectArray"), effect => Assert.True(effect.activeSelf));
	}

	[Fact]
	public void CutInPlaysItsRowsOnceAndRunsTheCallback()
	{
		BootAt(12, 11, 0);
		var done = false;
		// The stage-11 cut-in has not been seen, so CheckCutIn is true, and ShowScene pauses the
		// game straight away.
		Assert.True(CutInManager.CheckCutIn(CutInCategory.BeginStage, 11, 0));
		CutInManager.ShowScene(CutInCategory.BeginStage, 11, 0, () => done = true);
		Assert.Equal(0f, Time.timeScale);
		var cutIn = Wait<CutInManager>(60);
		var serif = Field<TextWithCaptionSpeedParent[]>(cutIn, "serifTextArray")[0];
		// 1 行目は次の行の autoNext で進み, 2 行目はタップを待つ
		Assert.True(TestGame.RunUntil(() => serif.text == LanguageManager.Instance.getWord(522), 600));
		Host.Step(10, TestGame.Frame);
		Assert.False(done);
		Host.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
		Host.Step(TestGame.Frame);
		// 窓を閉じるクリップの終わり
		foreach (var receiver in cutIn.gameObject.GetComponentsInChildren<AnimationEventReceiver>()) receiver.OnEvent1();
		Assert.True(TestGame.RunUntil(() => done, 300));
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("1_11_-1", GameDataManager.GameData.showedCutInList);
		Assert.False(CutInManager.CheckCutIn(CutInCategory.BeginStage, 11, 0));
	}

	[Fact]
	public void StageFreeBossCutInShowsBothPortraitsThroughRotations()
	{
		BootAt(3, 3, 100);
		// どのステージでも出る (stage -1) ボスのカットイン: 1 行目で左右の二人が出る
		var sheets = Field<Dictionary<string, object[]>>(SpreadsheetDataManager.Instance, "sheetDictionary");
		// Appends a row to the loaded sheet so this boss cut-in shows at any stage, with
		// characters 1 and 3 on the left and right.
		sheets[Const.CutInDataSheet] = sheets[Const.CutInDataSheet].Append(new CutInData { id = 11, category = (int)CutInCategory.BeginBoss, stage = -1, characterIdLeft = 1, characterIdRight = 3, textId = 511 }).ToArray();
		Assert.True(TestGame.RunUntil(() => EnemyManager.Instance.Enemy is Boss, 300));
		EnemyManager.Instance.Enemy.OnEndAppear();
		var cutIn = Wait<CutInManager>(60);
		// Index 0 of each pivot array is the landscape parent and index 1 the portrait parent, as
		// the counts before and after turning to portrait show.
		var pivots = new[] { Field<RectTransform[]>(cutIn, "characterPivotLeftArray"), Field<RectTransform[]>(cutIn, "characterPivotRightArray") };
		Assert.True(TestGame.RunUntil(() => pivots[0][0].childCount == 1, 60));
		Assert.All(pivots, pivot => Assert.Equal((1, 0), (pivot[0].childCount, pivot[1].childCount)));
		// 横から逆の横へ回っても肖像はそのまま. 縦にすると縦の親へ移る
		Assert.DoesNotContain("Exception", Logged(() => { Host.Rotate(DeviceOrientation.LandscapeRight); Host.Step(TestGame.Frame); }));
		Assert.All(pivots, pivot => Assert.Equal((1, 0), (pivot[0].childCount, pivot[1].childCount)));
		Host.Rotate(DeviceOrientation.Portrait);
		Host.Step(TestGame.Frame);
		Assert.All(pivots, pivot => Assert.Equal((0, 1), (pivot[0].childCount, pivot[1].childCount)));
		Assert.True(TestGame.RunUntil(() => { SkipCutIn(); return Time.timeScale == 1f; }, 300));
		Assert.Contains("2_-1_-1", GameDataManager.GameData.showedCutInList);
	}

	[Fact]
	public void GuidesAdvanceStepByStepAndNeverGoBack()
	{
		BootAt(1, 0, 0);
		var tutorial = TutorialManager.Instance;
		var data = GameDataManager.GameData;
		var guides = Field<RectTransform[]>(tutorial, "guidLandscapeArray");
		// アルダフェンを強化できるポイントが貯まると案内が始まる
		PointManager.Instance.AddPoint(GameLogic.PlayerAttackCost(data.aldafenLevel, 1));
		Assert.Equal(TutorialType.UpgradeAldafenMenuButton, data.lastTutorialType);
		Field<Button>(MenuManager.Instance, "landscapeMenuButton").onClick.Invoke();
		Assert.Equal(TutorialType.UpgradeAldafenUpgradeButton, data.lastTutorialType);
		Field<UpgradeNode[]>(Player.Instance, "aldafenNodeArray")[0].UpgradeButton.onClick.Invoke();
		Assert.Equal(TutorialType.UpgradeAldafenMenuCloseButton, data.lastTutorialType);
		MenuManager.Instance.OnCloseMenu();
		Assert.Equal(TutorialType.EndUpgradeAldafen, data.lastTutorialType);
		// Reaching EndUpgradeAldafen also hides the guide for the close button.
		Assert.False(guides[(int)TutorialType.UpgradeAldafenMenuCloseButton].gameObject.activeSelf);
		// コスチュームガチャの案内 (ステージ 11 で始まる): メニュー, タブ
		tutorial.BeginCostumeGacha();
		Assert.True(guides[(int)TutorialType.CostumeGachaMenuButton].gameObject.activeSelf);
		Field<Button>(MenuManager.Instance, "landscapeMenuButton").onClick.Invoke();
		Field<Button[]>(MenuManager.Instance, "landscapeTabButtonArray")[4].onClick.Invoke();
		Assert.Equal(TutorialType.CostumeGachaDialogButton, data.lastTutorialType);
		// 戻らない
		tutorial.ShowGuid(TutorialType.UpgradeAldafenMenuButton);
		tutorial.BeginUpgradeAldafen();
		Assert.Equal(TutorialType.CostumeGachaDialogButton, data.lastTutorialType);
	}
}
