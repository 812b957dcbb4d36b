/// <summary>
/// サブエネミーを倒して得る強化 (SubEnemyType と同じ並び)
/// </summary>
public enum EnhancementCategory
{
	/// <summary>
	/// Values equal SubEnemyType 1–9; its Normal (0) and Bomb (10) have no enhancement here.
	/// </summary>
	DoubleAldafen = 1,
	PlayerPower = 2,
	CompanionPower1 = 3,
	CompanionPower2 = 4,
	CompanionPower3 = 5,
	CompanionPower4 = 6,
	CompanionPower5 = 7,
	EnemyHP = 8,
	EnemyPoint = 9,
}
