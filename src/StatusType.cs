/// <summary>
/// ステータスの表示形式 (割合, 整数, 時間)
/// </summary>
public enum StatusType
{
	Percent = 0,
	Int = 1,
	Time = 2,
}
