/*
 * Checks the GameLogic formulas that upgrades rely on. Every cost function must grow with level,
 * and a multi-level price must equal the sum of its single steps. Overwrite multipliers must not
 * stack and must be removed exactly by PowerDown. Add multipliers must stack, survive PowerDown,
 * and vanish only on AllReset. Each test starts a new run and clears multipliers, because
 * GameLogic keeps them between calls.
 */
using System;
using System.Linq;
using Xunit;

// 育成が頼る GameLogic の式: レベルで増えるコスト, アップカウント, PowerUp/PowerDown の倍率
public class GameLogicTests
{
	public GameLogicTests()
	{
		TestGame.NewRun();
		GameLogic.AllReset(); // 前のテストが掛けた倍率を消す
	}

	/// <summary>
	/// Every entry takes (level, upCount). The companion entry fixes companion id 1 and that
	/// companion's evolution rows.
	/// </summary>
	static readonly Func<int, int, InfiniteFloat>[] CostFuncs =
	{
		GameLogic.PlayerAttackCost, GameLogic.PlayerBuffSkillPowerUpCost, GameLogic.PlayerBuffSkillPointUpCost, GameLogic.PlayerSkillMachineGunCost,
		GameLogic.PlayerSkillLaserCost, GameLogic.PlayerSkillCutterCost, GameLogic.PlayerBuffSkillCriticalCost,
		(level, upCount) => GameLogic.SupporterAttackCost(1, level, upCount, SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CompanionEvolutionData>(Const.CompanionEvolutionDataSheet).FindAll(d => d.companionId == 1)),
	};

	/// <summary>
	/// Relative tolerance of ±0.01% around a, which assumes a is positive. For example, with a at
	/// 10000, b passes from 9999 to 10001.
	/// </summary>
	static bool Near(InfiniteFloat a, InfiniteFloat b) => a * 0.9999f <= b && b <= a * 1.0001f;

	[Fact]
	public void CostsGrowWithLevelAndUpCountIsTheSumOfSingleSteps()
	{
		foreach (var cost in CostFuncs)
		{
			foreach (var level in new[] { 1, 9, 24, 60, 150 })
			{
				// Non-decreasing from one level to the next, and strictly higher ten levels on.
				Assert.True(cost(level + 1, 1) >= cost(level, 1) && cost(level + 10, 1) > cost(level, 1));
				// Adds the ten single-level prices starting at level. For example, from 24 it adds
				// cost(24,1) through cost(33,1), which must match cost(24,10).
				var sum = Enumerable.Range(0, 10).Aggregate(InfiniteFloat.Zero, (total, i) => total + cost(level + i, 1));
				Assert.True(Near(sum, cost(level, 10)), $"{level}: {sum} vs {cost(level, 10)}");
			}
		}
	}

	[Fact]
	public void OverwriteIsRemovedByPowerDownAndAddStays()
	{
		var attack = GameLogic.PlayerAttack(100);
		GameLogic.PowerUp(PowerUpExecutor.PlayerSkill, 3, PowerUpState.Overwrite, PowerUpCategory.PlayerPower, 2f);
		// Applied twice under the same executor and id, yet attack is only doubled: Overwrite
		// replaces the value instead of stacking.
		GameLogic.PowerUp(PowerUpExecutor.PlayerSkill, 3, PowerUpState.Overwrite, PowerUpCategory.PlayerPower, 2f);
		Assert.True(Near(attack * 2f, GameLogic.PlayerAttack(100)));
		GameLogic.PowerDown(PowerUpExecutor.PlayerSkill, 3, PowerUpCategory.PlayerPower);
		Assert.Equal(attack.ToString(), GameLogic.PlayerAttack(100).ToString());

		// 負の値は 1 からの割引: -0.2 でコストは 0.8 倍
		var cost = GameLogic.PlayerAttackCost(100, 1);
		GameLogic.PowerUp(PowerUpExecutor.ReincarnationAccessory, 1, PowerUpState.Overwrite, PowerUpCategory.PlayerUpgradeCost, -0.2f);
		// The expected cost is floored, because the discounted cost is compared as a whole number.
		Assert.True(Near((cost * 0.8f).Floor(), GameLogic.PlayerAttackCost(100, 1)));
		GameLogic.PowerDown(PowerUpExecutor.ReincarnationAccessory, 1, PowerUpCategory.PlayerUpgradeCost);
		Assert.Equal(cost.ToString(), GameLogic.PlayerAttackCost(100, 1).ToString());

		// Add は掛け続けられ, PowerDown では外れない (転生の AllReset で消える)
		GameLogic.PowerUp(PowerUpExecutor.CompanionSkill, 1, PowerUpState.Add, PowerUpCategory.PlayerPower, 1.5f);
		GameLogic.PowerUp(PowerUpExecutor.CompanionSkill, 1, PowerUpState.Add, PowerUpCategory.PlayerPower, 1.5f);
		GameLogic.PowerDown(PowerUpExecutor.CompanionSkill, 1, PowerUpCategory.PlayerPower);
		// Two Adds of 1.5 stack to 1.5 × 1.5 = 2.25, and the PowerDown before the check leaves
		// them in place.
		Assert.True(Near(attack * 2.25f, GameLogic.PlayerAttack(100)));
		var critical = GameLogic.CriticalMagnification(attack);
		GameLogic.PowerUp(PowerUpExecutor.CompanionSkill, 1, PowerUpState.Add, PowerUpCategory.CriticalDamage, 1.5f);
		Assert.True(Near(critical * 1.5f, GameLogic.CriticalMagnification(attack)));
		// AllReset must restore both attack and critical magnification to their exact starting
		// text.
		GameLogic.AllReset();
		Assert.Equal(attack.ToString(), GameLogic.PlayerAttack(100).ToString());
		Assert.Equal(critical.ToString(), GameLogic.CriticalMagnification(attack).ToString());
	}
}
