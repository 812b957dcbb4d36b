/// <summary>
/// 統計のカテゴリ
/// 1〜20 は GameData.statisticsDictionary のキー、テキストIDは 33000/33100 + 値
/// </summary>
public enum StatisticsCategory
{
	Point = 1,
	ReincarnationPoint = 2,
	TapAttack = 3,
	Critical = 4,
	Damage = 5,
	DestroyEnemy = 6,
	DestroyBoss = 7,
	Reincarnation = 8,
	ClearedStage = 9,
	Skill = 10,
	DPS = 11,
	ActivePlayTime = 12,
	Bonus = 13,
	Ad = 14,
	Bomb = 15,
	Share = 16,
	MaxAldafenLevel = 17,
	ReincarnationAccessory = 18,
	CostumeGacha = 19,
	DestroyPointEnemy = 20,
	// 保存しない (beginPlayTime からの経過時間)
	TotalPlayTime = 21
}
