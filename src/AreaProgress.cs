/*
 * Shows how far the current stage is through its area on every gauge. Initialize sets that ratio
 * at once, while ChangeStage animates to it over duration seconds. Both compute the ratio from the
 * stage data sheet.
 */
using UnityEngine;

/// <summary>
/// 今のエリアをどこまで進んだかをゲージで表示する
/// </summary>
public class AreaProgress : MonoBehaviour
{
	[SerializeField] private GaugeX[] gaugeArray;   // ゲージ（横・縦）
	[SerializeField] private float duration = 0.5f;

	public void Initialize(int stage)
	{
		foreach (GaugeX gauge in gaugeArray)
		{
			gauge.Initialize(Progress(stage));
		}
	}

	public void ChangeStage(int stage)
	{
		foreach (GaugeX gauge in gaugeArray)
		{
			gauge.GaugeAnimation(Progress(stage), duration);
		}
	}

	/// <summary>
	/// エリア内でクリアしたステージの割合。ステージデータの各行は stageCount までのステージで、
	/// 最後の行を超えると周回する (StageManager と同じ)。例: エリアが 11〜20 ならステージ 15 は 0.4
	/// </summary>
	private float Progress(int stage)
	{
		var list = SpreadsheetDataManager.Instance.GetBaseDataList<StageData>(Const.StageDataSheet);
		int lastStage = list[list.Count - 1].stageCount;
		// Wraps the stage into the sheet's range. With a last stageCount of 50, stage 73 gives 73
		// - 72 / 50 * 50 = 23 in integer math.
		int local = stage - (stage - 1) / lastStage * lastStage;
		// local never exceeds the last row's stageCount, so at least the last row satisfies the
		// test.
		int index = list.FindIndex(data => data.stageCount >= local);
		int areaId = list[index].areaId;

		int begin = index;
		while (begin > 0 && list[begin - 1].areaId == areaId)
		{
			begin--;
		}
		int end = index;
		while (end < list.Count - 1 && list[end + 1].areaId == areaId)
		{
			end++;
		}

		// An area starts one past the previous row's stageCount, or at 1 for the first row.
		int first = begin > 0 ? list[begin - 1].stageCount + 1 : 1;
		// The numerator counts stages cleared before this one, so an area's first stage shows 0
		// and its last of n stages shows (n - 1) / n.
		return (float)(local - first) / (list[end].stageCount - first + 1);
	}
}
