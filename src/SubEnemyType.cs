/// <summary>
/// サブエネミーの種類. 倒すと同じ名前の EnhancementCategory の強化が付く (Bomb はボムのダメージ).
/// </summary>
public enum SubEnemyType
{
	Normal = 0,
	DoubleAldafen = 1,
	PlayerPower = 2,
	CompanionPower1 = 3,
	CompanionPower2 = 4,
	CompanionPower3 = 5,
	CompanionPower4 = 6,
	CompanionPower5 = 7,
	EnemyHP = 8,
	EnemyPoint = 9,
	Bomb = 10,
}
