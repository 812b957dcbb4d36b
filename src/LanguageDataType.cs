/// <summary>
/// 言語の種類. 0〜2 が設定画面で選べる言語. 日本語以外はフォント・画像の配列を (値 - 1) で引く.
/// </summary>
public enum LanguageDataType
{
	None = -1, // 未設定 (保存が無いとき)
	JP = 0,
	EN = 1,
	CN = 2,
}
