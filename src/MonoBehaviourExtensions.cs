/*
 * Extension methods that start coroutines on a MonoBehaviour, either to run an action after a
 * delay or to feed a 0–1 progress value each frame. The returned Coroutine can be passed to
 * SafeStopCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 待ち時間や補間をコルーチンで行う。
/// </summary>
public static class MonoBehaviourExtensions
{
	public static Coroutine CallWaitForOneFrame(this MonoBehaviour self, Action action)
	{
		// A null wait still yields once, so the action runs on the next frame.
		return self.StartCoroutine(WaitAndCall(null, action));
	}

	public static Coroutine CallWaitForSeconds(this MonoBehaviour self, float seconds, Action action)
	{
		return self.StartCoroutine(WaitAndCall(new WaitForSeconds(seconds), action));
	}

	public static Coroutine CallWaitForRealTimeSeconds(this MonoBehaviour self, float seconds, Action action)
	{
		// Unaffected by Time.timeScale, unlike CallWaitForSeconds.
		return self.StartCoroutine(WaitAndCall(new WaitForSecondsRealtime(seconds), action));
	}

	static IEnumerator WaitAndCall(object wait, Action action)
	{
		yield return wait;
		action();
	}

	/// <summary>
	/// duration 秒かけて 0 から 1 までの値を update に渡し、最後に callback を呼ぶ。
	/// </summary>
	public static Coroutine CallLerp(this MonoBehaviour self, float duration, Action<float> update, Action callback = null)
	{
		return self.StartCoroutine(Lerp(duration, update, callback, false));
	}

	/// <summary>
	/// CallLerp の値を滑らかに加減速させる。
	/// </summary>
	public static Coroutine CallLerpSmooth(this MonoBehaviour self, float duration, Action<float> update, Action callback = null)
	{
		return self.StartCoroutine(Lerp(duration, t => update(AnimationCurveExtensions.Smooth01.Evaluate(t)), callback, false));
	}

	/// <summary>
	/// timeScale に関係なく実時間で進む CallLerp。
	/// </summary>
	public static Coroutine CallLerpRealtime(this MonoBehaviour self, float duration, Action<float> update, Action callback = null)
	{
		return self.StartCoroutine(Lerp(duration, update, callback, true));
	}

	static IEnumerator Lerp(float duration, Action<float> update, Action callback, bool isRealtime)
	{
		// With a duration of 0 or less the loop is skipped, and update(1) and the callback run at
		// once inside StartCoroutine.
		for (float time = 0f; time < duration; time += isRealtime ? Time.unscaledDeltaTime : Time.deltaTime)
		{
			update(time / duration);
			yield return null;
		}
		// update always ends with exactly 1, even when the last frame step overshoots the
		// duration.
		update(1f);
		if (callback != null)
		{
			callback();
		}
	}

	public static void SafeStopCoroutine(this MonoBehaviour self, Coroutine coroutine)
	{
		// Lets callers pass a handle that was never started.
		if (coroutine != null)
		{
			self.StopCoroutine(coroutine);
		}
	}
}
