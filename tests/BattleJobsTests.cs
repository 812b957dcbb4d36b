/*
 * Drives battles in the Main scene through to their outcome: points, phase, boss fights, bombs,
 * defeat and retreat. Each test starts a new run. It then boots with a chosen phase and bomb count
 * and waits for the first enemy. Between frame steps it fires animation-clip events and physics
 * messages by hand, in the order the game expects. The asserts then read stage flags, boss HP,
 * game data and the texts on screen. BringBoss and TimeOutWithLowHP are shared openings, and later
 * steps rely on the state they leave: a fighting boss, or a timed-out boss with a bomb dialog
 * open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// 戦闘: 敵の波と段階, 当たりとダメージ, ボス戦, ボム, 敗北・撤退・再戦.
// 物理の当たりと演出のクリップのイベントは, エンジンの代わりにここから送る.
public class BattleJobsTests
{
	/// <summary>
	/// xUnit builds a new instance for every fact, so each test begins from a fresh run and
	/// inherits no state from earlier tests.
	/// </summary>
	public BattleJobsTests()
	{
		TestGame.NewRun();
	}

	/// <summary>
	/// Invokes a non-public instance method by name with one argument, the way the engine delivers
	/// messages such as OnTriggerEnter2D. Public methods are not searched. If no method matches,
	/// GetMethod returns null and the call throws.
	/// </summary>
	static void Message(object target, string name, object arg) => target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new[] { arg });

	/// <summary>
	/// Reads the first Text of the named Text[] field, which is the copy that battle screens assert
	/// against.
	/// </summary>
	static string Text(object target, string name) => Field<Text[]>(target, name)[0].text;

	/// <summary>
	/// Kept as a string so RunUntil can compare it with an expected total that was formatted the
	/// same way.
	/// </summary>
	static string Points => PointManager.Instance.OwnPoint.ToString();

	// 最初の敵が出るまで進める
	static StageManager BootMain(int phase = 0, int bombs = 0)
	{
		TestGame.BootMain(data => { data.phaseCount = phase; data.bombItemCount = bombs; });
		Assert.True(TestGame.RunUntil(() => EnemyManager.Instance.Enemy != null));
		return StageManager.Instance;
	}

	// 段階 100 でボス: 近づく演出の終わりで出て, 登場の演出の終わりで戦いが始まる
	static Boss BringBoss(StageManager stage)
	{
		Kill(EnemyManager.Instance.Enemy);
		Assert.True(stage.IsBoss);
		Host.Step(70, TestGame.Frame);
		stage.OnEndBossAppear();
		var boss = Assert.IsType<Boss>(EnemyManager.Instance.Enemy);
		boss.OnEndAppear();
		return boss;
	}

	[Fact]
	public void WavesPayPointsAndFillThePhaseToTheBoss()
	{
		// Starting at 91, the asserts expect the main enemy's kill to land on 98 and a sub-enemy's
		// kill to land on 100, which brings the boss.
		var stage = BootMain(phase: 91);
		var enemies = Field<Dictionary<int, EnemyParent>>(EnemyManager.Instance, "enemies");
		var enemy = EnemyManager.Instance.Enemy;
		var enemyIds = stage.GetStageEnemyData().enemiesId.Split(',').Select(int.Parse);
		// The spawned enemy must be one of the ids listed for this stage, matched through its
		// prefab name plus the "(Clone)" suffix that instantiation adds.
		Assert.Contains(SpreadsheetDataManager.Instance.GetBaseDataList<EnemyData>(Const.EnemyDataSheet).Where(d => enemyIds.Contains(d.id)), d => enemy.name == d.prefabName + "(Clone)");
		// A sub-enemy is needed for the second kill, so the test waits until one has spawned.
		Assert.True(TestGame.RunUntil(() => enemies.Values.Any(e => e is SubEnemy)));

		// Expected total is computed before the kill. Points are paid later, so the test polls for
		// up to 120 instead of checking at once.
		var expected = (PointManager.Instance.OwnPoint + GameLogic.EnemyPoint(1)).ToString();
		Kill(enemy);
		Assert.Equal(98, stage.PhaseCount);
		Assert.True(TestGame.RunUntil(() => Points == expected, 120));
		Assert.True(TestGame.RunUntil(() => EnemyManager.Instance.Enemy != enemy));

		Kill(enemies.Values.OfType<SubEnemy>().First());
		Assert.Equal(100, stage.PhaseCount);
		Assert.True(stage.IsBoss);
		Host.Step(70, TestGame.Frame);
		Assert.True(GameDataManager.GameData.isDefeated);
		stage.OnEndBossAppear();
		Assert.IsType<Boss>(EnemyManager.Instance.Enemy);
	}

	[Fact]
	public void BulletsDamageShowNumbersAndFeedTheDps()
	{
		GameDataManager.GameData.aldafenLevel = 30;
		GameDataManager.GameData.companionLevelDictionary[1] = 30;
		BootMain();
		var enemy = EnemyManager.Instance.Enemy;
		// DPS texts are captured before any damage so the end of the test can show that both
		// moved.
		var zero = new[] { Text(StatusManager.Instance, "playerDPSTextArray"), Text(StatusManager.Instance, "companionDPSTextArray") };

		// 必ず会心になる間にタップ
		GameLogic.PowerUp(PowerUpExecutor.PlayerSkill, 4, PowerUpState.Overwrite, PowerUpCategory.Critical, 1f);
		Host.Tap(new Vector2(100, 100));
		Host.Step(TestGame.Frame);
		// Removed as soon as the bullet exists, so the forced critical cannot carry over into the
		// companion's shots.
		GameLogic.PowerDown(PowerUpExecutor.PlayerSkill, 4, PowerUpCategory.Critical);
		var bullet = Bullets<Bullet>().Single();
		// A critical bullet must carry more than the player's base power.
		Assert.True(bullet.IsCritical && bullet.Power > Player.Instance.GetAldafenPower());
		Hit(enemy, bullet);
		Assert.False(bullet.gameObject.activeSelf);
		var number = Field<RectTransform>(DamageEffectManager.Instance, "criticalDamageEffectPrefab");
		// The damage number is the text under an instance of the critical damage prefab on the
		// canvas, and it must equal the bullet's power.
		Assert.Equal(bullet.Power.ToStringInt(), Find<CanvasManager>().gameObject.GetComponentsInChildren<Text>().Single(t => t.transform.parent.name == number.name + "(Clone)").text);

		// 仲間は間隔ごとに狙う敵へ撃つ
		CompanionManager.Instance.ReleaseCompanion(1);
		Assert.True(TestGame.RunUntil(() => Bullets<CompanionBullet>().Any()));
		Host.Step(TestGame.Frame);
		var companionBullet = Bullets<CompanionBullet>()[0];
		// The companion bullet hits whichever enemy GetAttackableEnemy picks for its position. A
		// non-piercing bullet is then switched off.
		Hit(EnemyManager.Instance.GetAttackableEnemy(companionBullet.transform.position), companionBullet);
		Assert.False(companionBullet.gameObject.activeSelf);

		// After 70 more frames, both DPS readouts must differ from the zero values captured at the
		// start.
		Host.Step(70, TestGame.Frame);
		Assert.NotEqual(zero[0], Text(StatusManager.Instance, "playerDPSTextArray"));
		Assert.NotEqual(zero[1], Text(StatusManager.Instance, "companionDPSTextArray"));
	}

	[Fact]
	public void PiercingCutterShowsItsHitOnItsOwnEdge()
	{
		GameDataManager.GameData.aldafenLevel = Const.SkillLockLevelCutter;
		BootMain();
		var enemy = EnemyManager.Instance.Enemy;
		Field<Button[]>(Field<Skill[]>(Player.Instance, "skillArray")[5], "buttonArray")[0].onClick.Invoke();
		var cutter = Bullets<Bullet>().Single();
		Assert.True(cutter.IsPenetrate);
		// 敵の当たり判定まで飛んで重なる
		cutter.transform.position = enemy.transform.position + new Vector3(1f, 0.25f, 0f);
		Hit(enemy, cutter);
		// The last hit effect spawned must lie inside the cutter's own collider bounds, not at the
		// enemy's position.
		var effect = Field<Transform>(HitEffectManager.Instance, "effectParentTransform").gameObject.GetComponentsInChildren<ParticleEventReceiver>().Last().transform.position;
		var bounds = cutter.GetComponent<Collider2D>().bounds;
		Assert.InRange(effect.x, bounds.min.x, bounds.max.x);
		Assert.InRange(effect.y, bounds.min.y, bounds.max.y);
	}

	[Fact]
	public void NoDamageWhileTheEnemyIsDeadOrTheBossInvincible()
	{
		var stage = BootMain(phase: 98);
		var enemy = EnemyManager.Instance.Enemy;
		// Shoot leaves the enemy dead. A tap then gives a fresh bullet, and the asserts check that
		// it stays active, meaning it was not used up.
		Shoot(enemy);
		Host.Tap(new Vector2(100, 100));
		Host.Step(TestGame.Frame);
		var bullet = Bullets<Bullet>().Single();
		// 倒れた敵は弾をすり抜ける
		Hit(enemy, bullet);
		Assert.True(bullet.gameObject.activeSelf);

		// ボスは登場の演出が終わるまで無敵
		enemy.OnBeginDeadEffect();
		Host.Step(70, TestGame.Frame);
		stage.OnEndBossAppear();
		var boss = (Boss)EnemyManager.Instance.Enemy;
		var hp = Field<InfiniteFloat>(boss, "hpCounter");
		Hit(boss, bullet);
		Assert.True(bullet.gameObject.activeSelf);
		// HP text is unchanged after a hit during the appearance, so the boss took no damage.
		Assert.Equal(hp.ToString(), Field<InfiniteFloat>(boss, "hpCounter").ToString());
		boss.OnEndAppear();
		Hit(boss, bullet);
		Assert.False(bullet.gameObject.activeSelf);
		// Once OnEndAppear has run, a single hit lowers HP by exactly the bullet's power.
		Assert.Equal((hp - bullet.Power).ToString(), Field<InfiniteFloat>(boss, "hpCounter").ToString());
	}

	[Fact]
	public void BossAppearsRunsItsTimerAndBeatenPaysAndClearsTheStage()
	{
		var stage = BootMain(phase: 98);
		var boss = BringBoss(stage);
		var data = SpreadsheetDataManager.Instance.GetBaseDataList<BossData>(Const.BossDataSheet).Single(d => boss.name == d.prefabName + "(Clone)");
		// Max HP must match BossHP for stage 1, using the magnification of the sheet row whose
		// prefab built this boss.
		Assert.Equal(GameLogic.BossHP(1, data.magnification).ToString(), Field<InfiniteFloat>(boss, "maxHp").ToString());
		var timer = Text(EnemyManager.Instance, "bossTimerTextArray");
		Host.Step(60, TestGame.Frame);
		// Sixty frames must change the boss timer text, which shows that the timer is running.
		Assert.NotEqual(timer, Text(EnemyManager.Instance, "bossTimerTextArray"));

		var expected = (PointManager.Instance.OwnPoint + GameLogic.BossPoint(1)).ToString();
		Kill(boss);
		// Beating the boss moves the stage count from 1 to 2 and leaves the defeat flag clear.
		Assert.Equal(2, stage.StageCount);
		Assert.False(GameDataManager.GameData.isDefeated);
		Assert.True(TestGame.RunUntil(() => Points == expected, 300));
		// 初めてのクリアはクリアの演出の終わりで次のステージへ
		stage.OnEndStageClear();
		Assert.Equal(1, GameDataManager.GameData.clearedStageCount);
		Assert.True(TestGame.RunUntil(() => EnemyManager.Instance.Enemy is Enemy e && !(e is Boss)));
	}

	// 時間切れ: ボスが攻撃する. ボムを持ち HP がボムの威力より少なければ, その前に使うか聞く
	static DetonatingTagConfirmDialogManager TimeOutWithLowHP(Boss boss)
	{
		Shoot(boss, () => Field<InfiniteFloat>(boss, "hpCounter") < GameLogic.BombAttack(Field<InfiniteFloat>(boss, "maxHp")));
		Host.Step(31, 1f);
		Assert.True(StageManager.Instance.IsBossAttacking);
		Assert.True(Player.Instance.IsDead);
		return Wait<DetonatingTagConfirmDialogManager>(120);
	}

	[Fact]
	public void BombOfferedAtTimeOutYesUsesOneAndBeatsTheBoss()
	{
		var stage = BootMain(phase: 98, bombs: 1);
		// 使うボタンはボス戦の間だけ出るパネルの中. 数はパネルに出る
		var button = Field<ButtonWithText[]>(BombManager.Instance, "useButtonArray")[0];
		Assert.False(button.gameObject.activeInHierarchy);
		var boss = BringBoss(stage);
		Assert.True(button.gameObject.activeInHierarchy);
		Assert.Equal("1", Text(BombManager.Instance, "bombCountTextArray"));
		var dialog = TimeOutWithLowHP(boss);
		// OnYes answers the dialog and OnClosed stands for its closing clip event. After both, the
		// bomb count must reach 0.
		dialog.OnYes();
		dialog.OnClosed();
		Assert.True(TestGame.RunUntil(() => GameDataManager.GameData.bombItemCount == 0, 120));
		Assert.Equal("0", Text(BombManager.Instance, "bombCountTextArray"));
		var hp = Field<InfiniteFloat>(boss, "hpCounter");
		// 爆発のクリップのイベント: ダメージ, 終わり
		BombManager.Instance.OnBombDamage();
		// One OnBombDamage takes a tenth of BombAttack(maxHp). For example, a bomb attack of 1000
		// lowers HP by 100.
		Assert.Equal((hp - GameLogic.BombAttack(Field<InfiniteFloat>(boss, "maxHp")) * 0.1f).ToString(), Field<InfiniteFloat>(boss, "hpCounter").ToString());
		BombManager.Instance.OnUsedBomb();
		Assert.True(boss.IsDead);
		// Time scale must return to 1 within 300 once the bomb sequence is over.
		Assert.True(TestGame.RunUntil(() => Time.timeScale == 1f, 300));
		// 爆弾が消えるクリップの終わり: もう持っていないので使うボタンは戻らない
		BombManager.Instance.OnDisabledBombCallback();
		Assert.False(button.interactable);
	}

	[Fact]
	public void BombOfferDeclinedByTheCountdown()
	{
		var stage = BootMain(phase: 98, bombs: 1);
		var boss = BringBoss(stage);
		var dialog = TimeOutWithLowHP(boss);
		// No answer is given: 360 frame steps let the dialog's countdown start closing it on its
		// own.
		Host.Step(6 * 60, TestGame.Frame);
		Assert.True(Field<bool>(dialog, "isClosing"));
		dialog.OnClosed();
		Assert.True(TestGame.RunUntil(() => Time.timeScale == 1f, 120));
		// Declining keeps the bomb and leaves the boss alive.
		Assert.Equal(1, GameDataManager.GameData.bombItemCount);
		Assert.False(boss.IsDead);
	}

	[Fact]
	public void BossAttackDefeatsThenRestartAndRevenge()
	{
		var stage = BootMain(phase: 98);
		var boss = BringBoss(stage);
		// ボムが無いので使えず, 時間切れでも使うかは聞かない
		Assert.False(Field<ButtonWithText[]>(BombManager.Instance, "useButtonArray")[0].interactable);
		Host.Step(31, 1f);
		Assert.True(stage.IsBossAttacking);
		// With no bombs the dialog never appears, so Find gives null.
		Assert.Null(Find<DetonatingTagConfirmDialogManager>());
		// 攻撃がプレイヤーに当たる (物理), 倒れる演出の終わりで失敗の画面
		Message(Player.Instance, "OnTriggerEnter2D", boss.gameObject.GetComponentsInChildren<Collider2D>()[0]);
		Assert.True(stage.IsDefeated);
		Assert.True(Player.Instance.IsDead);
		// EndDefeat, OnClose and OnClosed stand for the clip ends that lead from the fall to the
		// failure dialog and then close it.
		stage.EndDefeat();
		var failed = Wait<FailedDialogManager>(60);
		failed.OnClose();
		failed.OnClosed();
		// 再開: ボスは消え, 波が戻り, 再戦のボタンが出る
		Assert.True(TestGame.RunUntil(() => EnemyManager.Instance.Enemy is Enemy e && !(e is Boss) && e != boss, 300));
		Assert.Null(Find<FailedDialogManager>());
		Assert.False(Player.Instance.IsDead);
		var revenge = Field<Button[]>(stage, "revengeButtonArray")[0];
		Assert.True(revenge.gameObject.activeSelf);

		// Revenge clears the defeat, goes straight back to the boss approach and hides its own
		// button.
		revenge.onClick.Invoke();
		Assert.False(stage.IsDefeated);
		Assert.True(stage.IsBoss);
		Assert.False(revenge.gameObject.activeSelf);
		stage.OnEndBossAppear();
		Assert.IsType<Boss>(EnemyManager.Instance.Enemy);
	}

	[Fact]
	public void RetreatLeavesTheBossForTheWavesWithTheRevengeButton()
	{
		var stage = BootMain(phase: 98);
		var boss = BringBoss(stage);
		// Retreat counts as a defeat. The player cannot act until retreating ends, after which the
		// waves return with the revenge button shown.
		stage.OnBeginRetreat();
		Assert.True(stage.IsDefeated);
		Assert.True(stage.IsRetreating);
		Assert.False(Player.Instance.IsActionable);
		Assert.True(TestGame.RunUntil(() => !stage.IsRetreating, 180));
		Assert.True(TestGame.RunUntil(() => EnemyManager.Instance.Enemy is Enemy e && !(e is Boss), 120));
		Assert.True(Field<Button[]>(stage, "revengeButtonArray")[0].gameObject.activeSelf);
		Assert.True(Player.Instance.IsActionable);
	}
}
