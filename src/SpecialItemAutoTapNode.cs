/*
 * Shows the auto-tap item row, switching its in-use marker and printing the remaining time.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特別アイテム（オートタップ）の表示ノード。使用中は残り時間を出す
/// </summary>
public class SpecialItemAutoTapNode : SpecialItemNode
{
	[SerializeField] private GameObject usingObject;   // 使用中の表示
	[SerializeField] private Text timerText;           // 残り時間

	public void SetUsing(bool isUsing)
	{
		usingObject.SetActive(isUsing);
	}

	/// <summary>
	/// 残り時間を「分:秒」で表示する (例: 65.2秒 → 1:06)
	/// </summary>
	public void UpdateTimer(float remainingTime)
	{
		SetUsing(true);
		// Rounding up shows any fraction as a whole second, so 0.1 reads 0:01 and only 0 reads
		// 0:00.
		int seconds = (int)System.Math.Ceiling(remainingTime);
		timerText.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
	}
}
