/// <summary>
/// カットインの種類 (CutInData.category の値)
/// </summary>
public enum CutInCategory
{
	Tutorial = 0,
	BeginStage = 1,
	BeginBoss = 2
}
