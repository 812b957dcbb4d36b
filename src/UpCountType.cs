/// <summary>
/// 1回のタップで上げるレベル数の選択
/// </summary>
public enum UpCountType
{
	One = 0,
	Ten = 1,
	Hundred = 2,
}
