/// <summary>
/// ボーナスの種類 (BonusData.category の値)
/// </summary>
public enum BonusPresentCategory
{
	/// <summary>
	/// These explicit values are the numbers stored in BonusData.category, so each member must keep
	/// its value.
	/// </summary>
	ImmediatelyEarnPoints = 0,
	ImmediatelyEarnPointsExcludingMagnification = 1,
	PointUp = 2,
	PlayerPower = 3,
	Critical = 4,
	CompanionAttackSpeed = 5,
	GameMoney = 6,
	Bomb = 7,
	CostumeTicket = 8
}
