/// <summary>
/// チュートリアルの段階 (順序で比較する。各段階は 0 から、End はその区切り)
/// </summary>
public enum TutorialType
{
	/// <summary>
	/// -1 sorts before every stage in numeric comparisons.
	/// </summary>
	None = -1,
	// アルダフェン強化
	UpgradeAldafenMenuButton = 0,
	UpgradeAldafenTabButton = 1,
	UpgradeAldafenUpgradeButton = 2,
	UpgradeAldafenMenuCloseButton = 3,
	/// <summary>
	/// Each End value closes its block and the next block starts one above it, so values keep
	/// rising across all stages.
	/// </summary>
	EndUpgradeAldafen = 4,
	// コスチュームガチャ
	CostumeGachaMenuButton = 5,
	CostumeGachaTabButton = 6,
	CostumeGachaDialogButton = 7,
	CostumeGachaGachaButton = 8,
	EndCostumeGacha = 9,
	// これより前ならコスチュームガチャのチュートリアルを始める
	Costume = EndCostumeGacha,
	// 転生アクセサリーガチャ
	ReincarnationAccessoryGachaMenuButton = 10,
	ReincarnationAccessoryGachaTabButton = 11,
	ReincarnationAccessoryGachaGachaButton = 12,
	EndReincarnationAccessoryGacha = 13
}
