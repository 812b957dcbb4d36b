/*
 * Extension methods on StatisticsCategory. IsIntValue marks the categories shown as whole numbers,
 * and the two name methods map a category to a localized text id by adding its enum value to a
 * base id. Achievement names format the goal as a localized integer, except TotalPlayTime, which
 * is formatted as a time string.
 */
using UnityEngine;

public static class StatisticsCategoryExtension {
	/// <summary>
	/// Base ids; e.g. a category with value 5 reads UI word 33005 for its name and 33105 for its
	/// achievement format.
	/// </summary>
	private static readonly int StatisticsNameTextDefaultId = 33000;

	private static readonly int AchievementNameTextFormatDefaultId = 33100;

	/// <summary>
	/// Any category not listed, such as TotalPlayTime, returns false.
	/// </summary>
	public static bool IsIntValue(this StatisticsCategory category) {
		return
			(category == StatisticsCategory.TapAttack) ||
			(category == StatisticsCategory.Critical) ||
			(category == StatisticsCategory.DestroyEnemy) ||
			(category == StatisticsCategory.DestroyBoss) ||
			(category == StatisticsCategory.Reincarnation) ||
			(category == StatisticsCategory.ClearedStage) ||
			(category == StatisticsCategory.Skill) ||
			(category == StatisticsCategory.Bonus) ||
			(category == StatisticsCategory.Ad) ||
			(category == StatisticsCategory.Bomb) ||
			(category == StatisticsCategory.Share) ||
			(category == StatisticsCategory.MaxAldafenLevel) ||
			(category == StatisticsCategory.ReincarnationAccessory)  ||
			(category == StatisticsCategory.CostumeGacha) ||
			(category == StatisticsCategory.DestroyPointEnemy)
		;
	}
		
	public static string ToStatusName(this StatisticsCategory category) {
		return LanguageManager.Instance.GetWordUI(StatisticsNameTextDefaultId + (int)category);
	}
		
	public static string ToAchievementName(this StatisticsCategory category, InfiniteFloat norma) {
		if (category != StatisticsCategory.TotalPlayTime) {
			return string.Format(LanguageManager.Instance.GetWordUI(AchievementNameTextFormatDefaultId + (int)category), LanguageManager.Instance.ToLocalizeInt(norma));
		}
		else {
			return string.Format(LanguageManager.Instance.GetWordUI(AchievementNameTextFormatDefaultId + (int)category), LanguageManager.Instance.ToLocalizedTimeString(norma.ToFloat(), true, true, true, true, false));
		}
	}
}
