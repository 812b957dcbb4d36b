/// <summary>
/// ランキングの種類
/// </summary>
public enum RankingMode
{
	Stage
}
