/// <summary>
/// NCMBへのリクエスト結果
/// </summary>
public enum NCMBRequestResult
{
	Unknown,
	Success,
	// 該当データなし
	NoData,
	// 該当データが複数
	ToManyData
}
