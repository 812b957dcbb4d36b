/// <summary>
/// ダイアログの種類。待ち行列では上にあるものから表示する。
/// </summary>
public enum DialogCategory
{
	CutIn,
	DailyBonus,
	Other,
}
