/*
 * A shared ease-in-out curve from (0, 0) to (1, 1), held as one static instance.
 */
using UnityEngine;

public static class AnimationCurveExtensions
{
	// 0 から 1 へ滑らかに加減速する曲線
	public static readonly AnimationCurve Smooth01 = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
}
