/// <summary>
/// int の表示
/// </summary>
public static class IntExtensions
{
	/// <summary>
	/// 漢数字の単位つき (1万2345). InfiniteFloat.ToChineseNumeralsInt と同じ形
	/// </summary>
	public static string ToChineseNumerals(this int self)
	{
		return new InfiniteFloat(self, 0).ToChineseNumeralsInt();
	}
}
