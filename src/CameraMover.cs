/*
 * Singleton that eases the camera's X over one real-time second along a smoothing curve, either to
 * a given X or back to the X recorded in Awake.
 */
using UnityEngine;

public class CameraMover : SingletonMonoBehaviour<CameraMover>
{
	private float defaultPositionX;

	private void Awake()
	{
		if (CheckInstance()) {
			return;
		}
		defaultPositionX = transform.position.x;
	}

	public void MoveToDefault(System.Action callback)
	{
		// The start X is read at call time, so the move begins wherever the camera currently is.
		MoveTo(transform.position.x, defaultPositionX, 1.0f, callback);
	}

	public void MoveToTarget(float targetPositionX)
	{
		MoveTo(transform.position.x, targetPositionX, 1.0f, ActionExtensions.EmptyAction);
	}

	private void MoveTo(float from, float to, float duration, System.Action callback)
	{
		this.CallLerpRealtime(duration, t =>
		{
			transform.SetPositionX(Mathf.Lerp(from, to, AnimationCurveExtensions.Smooth01.Evaluate(t)));
		}, callback);
	}
}
