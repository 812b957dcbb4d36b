/// <summary>
/// 課金アイテム (UnityEngine.Purchasing.ProductType と区別するため入れ子にする)
/// </summary>
public static class AldafenPurchasing
{
	/// <summary>
	/// 名前がそのままストアに登録する商品IDになる
	/// </summary>
	public enum ProductType
	{
		Gem1,
		Gem2,
		Gem3,
		Gem4,
		Gem5,
		SpecialPack
	}
}
