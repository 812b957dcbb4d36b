/*
 * Runs one check per TimeValidation call as a coroutine and reports through the callback; on
 * success the current UTC time is stored so later checks can reject a clock set back before it.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 端末の時計を確かめる。実時間で SampleSeconds 待つ間に端末の時計も同じだけ進み、
/// かつ前回確かめた時刻より戻っていなければ Success。
/// 待つ間にアプリが止まるなどして TimeOutSeconds を超えたら TimeOut。
/// </summary>
public class TimeValidator : SingletonMonoBehaviour<TimeValidator>
{
	private static readonly string LastValidTimeTag = "LastValidTime";   // 最後に正しいと確かめた時刻
	private static readonly float SampleSeconds = 1f;                    // 時計を見比べる間隔
	private static readonly float TimeOutSeconds = 5f;                   // 判定を待つ上限
	private static readonly double ToleranceSeconds = 2.0;               // 許すずれ

	public void TimeValidation(Action<TimeValidationResult> callback)
	{
		StartCoroutine(Validate(callback));
	}

	private IEnumerator Validate(Action<TimeValidationResult> callback)
	{
		var beginTime = DateTime.UtcNow;
		var beginRealtime = Time.realtimeSinceStartup;
		yield return new WaitForSecondsRealtime(SampleSeconds);

		var now = DateTime.UtcNow;
		var realElapsed = Time.realtimeSinceStartup - beginRealtime;
		if (realElapsed > TimeOutSeconds)
		{
			callback(TimeValidationResult.TimeOut);
			yield break;
		}

		// With nothing stored the minimum date is used, so the first check cannot fail the
		// set-back test.
		var lastValidTime = DateTime.FromBinary(DataManager.LoadOrDefault(LastValidTimeTag, DateTime.MinValue.ToBinary()));
		// e.g. a real wait of 1.0 s during which the device clock moved 4 s differs by 3 s, beyond
		// the 2 s tolerance.
		if (now < lastValidTime || Math.Abs((now - beginTime).TotalSeconds - realElapsed) > ToleranceSeconds)
		{
			callback(TimeValidationResult.InvalidTime);
			yield break;
		}

		DataManager.Save(LastValidTimeTag, now.ToBinary());
		callback(TimeValidationResult.Success);
	}
}
