/// <summary>
/// 端末の時計の検証結果 (名前は分析データに送る)
/// </summary>
public enum TimeValidationResult
{
	Success,
	TimeOut,
	// 前回確かめた時刻より戻っている、または実時間とずれて進んだ時計
	InvalidTime
}
