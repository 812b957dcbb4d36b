/*
 * A special item whose nodes show a countdown. SetTimer lowers the remaining time to zero and
 * sends it to every node at each step; when it ends, it marks the nodes unused and runs the
 * caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特別アイテム（ナスを自動でタップするアイテム）
/// </summary>
public class SpecialItemAutoTap : SpecialItemParent<SpecialItemAutoTapNode>
{
	public float RemainingTime { get { return remainingTime; } }
	private float remainingTime;

	private void SetUsing(bool isUsing)
	{
		foreach (SpecialItemAutoTapNode node in nodeList)
		{
			node.SetUsing(isUsing);
		}
	}

	/// <summary>
	/// 実効時間が完了したときの処理をセットする
	/// </summary>
	/// <param name="remainingTime">実効時間</param>
	/// <param name="callback">実効完了時のコールバック</param>
	public void SetTimer(float remainingTime, System.Action callback)
	{
		this.CallLerp(remainingTime, (float t) => 
		{
			// The start value is the parameter, not the field, so each step is worked out from the
			// full duration: with 60 and t = 0.5 this gives 30.
			this.remainingTime = Mathf.Lerp(remainingTime, 0, t);
			foreach (SpecialItemAutoTapNode node in nodeList)
			{
				node.UpdateTimer(this.remainingTime);
			}
		}, () => 
		{
			// After the countdown, RemainingTime reads -1 rather than 0.
			this.remainingTime = -1;
			SetUsing(false);
			callback();
		});
	}
}
