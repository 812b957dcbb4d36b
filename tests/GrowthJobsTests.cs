/*
 * Tests the growth screens of the Main scene: paid upgrades, the timed power-up skill, companion
 * upgrades and evolution, the Aldafen evolution and the player details dialog. Each test sets up a
 * new run's game data, boots Main, then presses buttons by invoking their onClick. It checks
 * levels, remaining points, lock objects and dialog texts. Evolution and dialog clip events are
 * fired by hand in their required order, and the test waits for scenes to appear or go away.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// 育成の仕事: シーン一覧で Main を起動し, ボタンを押して結果を見る
public class GrowthJobsTests
{
	/// <summary>
	/// Read on every access, so after a restart and a new boot these give whatever instance is
	/// current then.
	/// </summary>
	static PointManager Points => SingletonMonoBehaviour<PointManager>.Instance;
	static Player Player => SingletonMonoBehaviour<Player>.Instance;

	// x10 を選び, 足りないポイントでは何も起きず, 足りれば 10 レベル上がってコストが引かれ, 解放レベルでスキルが解放される. 上限を越えず, 上限でボタンが消える
	[Fact]
	public void PointPaidUpgrade()
	{
		TestGame.NewRun();
		// From level 245, one x10 purchase reaches 255. A critical level of 9 puts the critical
		// skill ten levels short of its limit.
		GameDataManager.GameData.aldafenLevel = 245;
		GameDataManager.GameData.buffSkillCriticalLevel = 9;
		TestGame.Boot("Main");
		var aldafen = Field<Upgrade>(Player, "upgradeAldafen");
		var node = Field<UpgradeNode[]>(Player, "aldafenNodeArray")[0];
		// Selects x10, so every upgrade click from now on asks for ten levels.
		Field<Toggle[]>(Field<UpCountToggleGroup>(Player, "upCountToggleGroup"), "toggleArray")[(int)UpCountType.Ten].isOn = true;
		var cost = GameLogic.PlayerAttackCost(245, 10);
		var criticalSkill = Field<Button[]>(Field<Skill[]>(Player, "skillArray")[3], "buttonArray")[0];
		Assert.False(criticalSkill.interactable);

		Points.ChangePoint(cost - InfiniteFloat.One);
		Assert.False(node.UpgradeButton.interactable);
		// onClick.Invoke runs its listeners even when the button is not interactable, so the
		// unchanged level shows the upgrade itself refused for lack of points.
		node.UpgradeButton.onClick.Invoke();
		Assert.Equal(245, aldafen.Level);

		Points.ChangePoint(cost + InfiniteFloat.CreateInstance(5));
		node.UpgradeButton.onClick.Invoke();
		Assert.Equal(255, aldafen.Level);
		// The balance was set to cost plus 5, so exactly 5 must remain after one x10 purchase.
		Assert.Equal(5f, Points.OwnPoint.ToFloat());
		var critical = Field<UpgradeSkill>(Player, "upgradeCritical");
		var criticalNode = Field<UpgradeNode[]>(Player, "criticalNodeArray")[0];
		Assert.False(criticalNode.LockObject.activeSelf);
		Assert.True(criticalSkill.interactable);
		// The point-up node must still be locked at level 255.
		Assert.True(Field<UpgradeNode[]>(Player, "pointUpNodeArray")[0].LockObject.activeSelf);

		// 上限 20 の手前では 1 つだけ上がり, ボタンが消える
		Points.ChangePoint(GameLogic.PlayerBuffSkillCriticalCost(9, 10));
		criticalNode.UpgradeButton.onClick.Invoke();
		Assert.Equal(19, critical.Level);
		// At 19 only one level fits under the limit, so the single-step cost must be exactly
		// enough, leaving 0.
		Points.ChangePoint(GameLogic.PlayerBuffSkillCriticalCost(19, 1));
		criticalNode.UpgradeButton.onClick.Invoke();
		Assert.Equal(Const.UpgradeCriticalLevelLimit, critical.Level);
		Assert.Equal(0f, Points.OwnPoint.ToFloat());
		Assert.False(criticalNode.UpgradeButton.gameObject.activeSelf);
	}

	// パワーアップは効果時間だけ攻撃力を上げ, 終わるとクールダウン. クールダウン中は押せず, 保存と再起動を越え, Recovery で終わる
	[Fact]
	public void ActiveSkill()
	{
		TestGame.NewRun();
		GameDataManager.GameData.aldafenLevel = Const.SkillLockLevelPowerUp;
		GameDataManager.GameData.buffSkillPowerUpLevel = 1;
		TestGame.Boot("Main");
		var skill = Field<Skill[]>(Player, "skillArray")[2];
		var button = Field<Button[]>(skill, "buttonArray")[0];
		var power = Player.GetAldafenPower();
		Assert.True(button.interactable);

		button.onClick.Invoke();
		Assert.True(Player.GetAldafenPower() > power);
		Assert.False(button.interactable);
		// Steps in quarter seconds up to EffectiveTime × 4 + 4 times, stopping as soon as the buff
		// ends. With an effective time of 10, that is at most 44 steps, or 11 seconds.
		for (int i = 0; i < skill.EffectiveTime * 4 + 4 && skill.IsUsingBuff; i++) Host.Step(0.25f);
		Assert.False(skill.IsUsingBuff);
		Assert.Equal(power.ToString(), Player.GetAldafenPower().ToString());
		Assert.True(skill.IsCooldowning);
		// The cooldown has only just begun, so the time left must be within one of
		// SkillCooldownTime(3).
		Assert.True(skill.CooldowningTime > GameLogic.SkillCooldownTime(3) - 1);
		Assert.False(button.interactable);

		// The game is paused before the restart. After Boot, the skill and button are fetched
		// again instead of reusing references from the previous run.
		Host.Pause(true);
		TestGame.Restart();
		TestGame.Boot("Main");
		skill = Field<Skill[]>(Player, "skillArray")[2];
		button = Field<Button[]>(skill, "buttonArray")[0];
		Assert.True(skill.IsCooldowning);
		Assert.False(button.interactable);

		skill.Recovery();
		Assert.False(skill.IsCooldowning);
		Assert.True(button.interactable);
	}

	// 解放したコンパニオンに行ができ, x10 で 24 -> 34: ポイントを払い, 攻撃力が上がり, 30 のスキル (全ポイント x1.1) がかかり, 25 で進化演出の後に姿と行の名前が替わる. 詳細ダイアログ
	[Fact]
	public void Companion()
	{
		TestGame.NewRun();
		GameDataManager.GameData.companionLevelDictionary[1] = 24;
		TestGame.Boot("Main");
		var manager = SingletonMonoBehaviour<CompanionManager>.Instance;
		Field<Toggle[]>(Field<UpCountToggleGroup>(manager, "upCountToggleGroup"), "toggleArray")[(int)UpCountType.Ten].isOn = true;
		Assert.NotNull(manager.ReleaseCompanion(1));
		// A companion that is already released gives null.
		Assert.Null(manager.ReleaseCompanion(1));
		var upgrade = (Upgrade)manager.UpgradeList[0];
		var node = Field<UpgradeNode[]>(upgrade, "upgradeNodeArray")[0];
		var slot = Field<Transform>(manager, "companionPositionsTransform").GetChild(0);
		Assert.Equal(1, slot.gameObject.GetComponentsInChildren<Companion>(true)[0].ID);
		var attack = upgrade.GetStatus();
		// Captured before the purchase, so the asserts can show that both the companion's attack
		// and the enemy point value rose.
		var enemyPoint = GameLogic.EnemyPoint(50);
		var list = manager.GetEvolutionDataList(1);
		// The balance is the x10 price from 24 plus 3, so 3 must remain after reaching 34.
		Points.ChangePoint(GameLogic.SupporterAttackCost(1, 24, 10, list) + InfiniteFloat.CreateInstance(3));

		node.UpgradeButton.onClick.Invoke();
		Assert.Equal(34, upgrade.Level);
		Assert.Equal(3f, Points.OwnPoint.ToFloat());
		Assert.True(upgrade.GetStatus() > attack);
		Assert.True(GameLogic.EnemyPoint(50) > enemyPoint);
		var evolution = Wait<EvolutionSceneManager>(10);
		// Time scale is 0 while the evolution scene is open.
		Assert.Equal(0f, Time.timeScale);
		// The voice, evolution and closing clip events are fired in this order. Only after the
		// scene is gone does the slot show companion 2.
		evolution.OnPlayVoise();
		evolution.OnEvolution();
		evolution.OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<EvolutionSceneManager>() == null, 10));
		Assert.Equal(2, slot.gameObject.GetComponentsInChildren<Companion>(true)[0].ID);
		Assert.Equal(34, GameDataManager.GameData.companionMaxLevelDictionary[1]);
		var name = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(302);
		Assert.Equal(name, node.NameText.text);

		node.Button.onClick.Invoke();
		var details = Wait<CompanionDetailsDialogManager>(10);
		Assert.Equal(name, Field<Text[]>(details, "nameTextArray")[0].text);
		Assert.Contains("34", Field<Text[]>(details, "levelTextArray")[0].text);
		Assert.Contains(SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(upgrade.GetStatus()), Field<Text[]>(details, "statusTextArray")[0].text);
		Assert.Equal(3, Field<RectTransform[]>(details, "contentArray")[0].gameObject.GetComponentsInChildren<CompanionSkillNode>(true).Length);
	}

	// レベル 50 で進化演出が開き, 閉じるとアルダフェンがレーザーの姿に替わる
	[Fact]
	public void AldafenEvolution()
	{
		TestGame.NewRun();
		GameDataManager.GameData.aldafenLevel = Const.SkillLockLevelLaser - 1;
		TestGame.Boot("Main");
		var aldafen = SingletonMonoBehaviour<Aldafen>.Instance.transform;
		// The model child is spawned after boot, so the test waits for it before reading its name.
		Assert.True(TestGame.RunUntil(() => aldafen.childCount > 0, 3));
		Assert.Equal("aldafen_default(Clone)", aldafen.GetChild(0).name);
		Points.ChangePoint(GameLogic.PlayerAttackCost(Const.SkillLockLevelLaser - 1, 1));

		Field<UpgradeNode[]>(Player, "aldafenNodeArray")[0].UpgradeButton.onClick.Invoke();
		var evolution = Wait<EvolutionSceneManager>(10);
		evolution.OnEvolution();
		// The model must still be the default one after OnEvolution. It changes only once the
		// scene closes.
		Assert.Equal("aldafen_default(Clone)", aldafen.GetChild(0).name);
		evolution.OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<EvolutionSceneManager>() == null, 10));
		Assert.Equal("aldafen_laser(Clone)", aldafen.GetChild(0).name);
		Assert.Equal(1, aldafen.childCount);
		Assert.Equal(1f, Time.timeScale);
	}

	// 詳細ダイアログにレベル, 攻撃力, 次の進化, 所持数と持っている転生アクセサリーが出る
	[Fact]
	public void PlayerDetails()
	{
		TestGame.NewRun();
		var data = GameDataManager.GameData;
		data.aldafenLevel = 60;
		data.reincarnationPoint = InfiniteFloat.CreateInstance(1234);
		data.bombItemCount = 3;
		data.costumeTicketCount = 2;
		data.reincarnationAccessoryLevelDictionary[2] = 1;
		TestGame.Boot("Main");
		// チケットで 1 枚引いてから開く
		var game = SingletonMonoBehaviour<GameManager>.Instance;
		// One draw paid with a ticket takes the count from 2 to 1, which the dialog must then
		// show.
		game.OnOpenCostumeGacha();
		var gacha = Wait<CostumeGachaDialogManager>(10);
		Field<Button[]>(gacha, "gachaButtonWithCostumeTicketArray")[0].onClick.Invoke();
		gacha.OnClosed();
		Wait<CostumeGachaResultManager>().OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<CostumeGachaResultManager>() == null));

		game.OnOpenPlayerDetails();
		var dialog = Wait<PlayerDetailsDialogManager>(10);
		var language = SingletonMonoBehaviour<LanguageManager>.Instance;
		// Shadows the class helper and reads the second element of each array, not the first.
		string Text(string name) => Field<Text[]>(dialog, name)[1].text;
		Assert.Equal("Lv.60", Text("levelTextArray"));
		Assert.Contains(language.ToLocalizeInt(Player.GetAldafenPower()), Text("statusTextArray"));
		Assert.Contains(Const.SkillLockLevelMachineGun.ToString(), Text("nextEvolutionTextArray"));
		Assert.Equal(language.ToLocalizeInt(InfiniteFloat.CreateInstance(1234)), Text("ownReincarnationPointTextArray"));
		Assert.Equal(GameMoneyWalletManager.OwnGameMoney.ToString(), Text("ownGameMoneyTextArray"));
		Assert.Equal("3", Text("ownTagCountTextArray"));
		Assert.Equal("1", Text("ownCostumeTicketCountTextArray"));
		var icons = Field<RectTransform[]>(dialog, "contentArray")[1].gameObject.GetComponentsInChildren<ReincarnationAccessoryIconNode>(true);
		// Only the accessory under key 2 is owned, so only the second icon may be other than
		// black.
		Assert.Equal(new[] { false, true, false, false, false, false }, Array.ConvertAll(icons, n => !Field<Image>(n, "icon").color.Equals(Color.black)));
	}
}
