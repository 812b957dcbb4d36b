/// <summary>
/// Lists the mission categories with fixed integer values and turns each one into UI text by adding
/// its value to one of two base text ids, so the values must stay stable.
/// </summary>
public enum MissionCategory
{
	ClearedStage = 0,
	AdventDevaCount = 1,
	UseBonusGachaTicket =2,
	UseNormalGachaTicket = 3,
	UseManyGachaTicket = 4,
	GetGold = 5,
	ChangeDamageSource = 6,
	UseAurite=7,
	GetAurite = 8,
	MissionCompleted = 9,
	ParalleledPlayCount=10,
	ActivePlayTime = 11,
	CraftGachaPlayCount = 12,
	CraftEquipmentCount = 13,
	CheckDailyEvent = 14,
	TapTreasureBox = 15,
	UpgradeCraftStatus = 16,
	CheckSkillTree = 17,
	UseFairyCount = 18,
	ArmorsmithLevelUp = 19,
	CheckCostumeBook =20,
	CheckReincarnationEquipmentBook = 21,
	ReincarnationEquipmentGachaPlayCount = 22,
	DestroyEnemy = 23,
	DestroyBoss = 24,
	Reincarnation = 25
}

public static class MissionCategoryExtension
{
	/// <summary>
	/// Example: GetGold (5) reads text id 34005 for its status name and 34105 for its mission name.
	/// </summary>
	private static readonly int StatusNameTextDefaultId = 34000;
	private static readonly int MissionNameTextDefaultId = 34100;

	/// <summary>
	/// ミッションカテゴリから、ミッション種別名の文章を取得する
	/// </summary>
	public static string ToStatusName(this MissionCategory category)
	{
		return SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(StatusNameTextDefaultId + ((int)category));
	}

	/// <summary>
	/// ミッションカテゴリから、ミッション名の文章を取得する
	/// </summary>
	public static string ToMissionName(this MissionCategory category, int norma)
	{
		// The ActivePlayTime goal is first turned into a localized time string and then placed in
		// the format text; the other categories insert the goal number as it is.
		if (category == MissionCategory.ActivePlayTime)
			return string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(MissionNameTextDefaultId + ((int)category)), SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizedTimeString(norma, true, true, true, true, false));

		return string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(MissionNameTextDefaultId + ((int)category)), norma);
	}
}
