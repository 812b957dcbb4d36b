/// <summary>
/// 勾玉の使い道 (値をサーバーに送る)
/// </summary>
public enum ConsumeType
{
	CostumeGacha = 0,
	SellReincarnationAccessory = 1,
	SpecialItem = 2
}
