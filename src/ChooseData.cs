/// <summary>
/// 抽選の対象になるデータ。ratio は抽選の重み。
/// </summary>
[System.Serializable]
public class ChooseData
{
	public float ratio;
}
