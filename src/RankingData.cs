/// <summary>
/// ランキングの1行
/// </summary>
[System.Serializable]
public class RankingData
{
	public int rank;
	public string name;
	public string score;
}
