/*
 * Moves this object's world position from a start point to a target over a set time, using the
 * frame loop and easing from SomethingTo. Each ChangePosition overload funnels into the last one,
 * which stores both endpoints and then calls Begin. From then on Lerp is called with a progress
 * value from 0 to 1. Overloads without a start point use the current position.
 */
using System;
using UnityEngine;

public class MoveTo : SomethingTo
{
    Vector3 fromPosition;
    Vector3 targetPosition;

    public Vector3 InitializePosition
    {
        get
        {
            return initializePosition;
        }
    }

    /// <summary>
    /// Captured once in Awake, so it holds the position the object had when it was created,
    /// whatever moves follow.
    /// </summary>
    Vector3 initializePosition;

    void Awake()
    {
        initializePosition = transform.position;
    }

    void Lerp(float lerp)
    {
        transform.position = Vector3.Lerp(fromPosition, targetPosition, lerp);
    }

    public void ChangePosition(Vector3 targetPosition, float interval, EasingType easingType = EasingType.Linear)
    {
        ChangePosition(transform.position, targetPosition, interval, ActionExtensions.EmptyAction, easingType);
    }

    public void ChangePosition(Vector3 fromPosition, Vector3 targetPosition, float interval, EasingType easingType = EasingType.Linear)
    {
        ChangePosition(fromPosition, targetPosition, interval, ActionExtensions.EmptyAction, easingType);
    }

    public void ChangePosition(Vector3 targetPosition, float interval, Action callback, EasingType easingType = EasingType.Linear)
    {
        ChangePosition(transform.position, targetPosition, interval, callback, easingType);
    }

    /// <summary>
    /// The endpoints must be assigned before Begin, because Lerp reads these fields on every later
    /// frame; calling this again mid-move replaces them and restarts progress at 0.
    /// </summary>
    public void ChangePosition(Vector3 fromPosition, Vector3 targetPosition, float interval, Action callback, EasingType easingType = EasingType.Linear)
    {
        this.targetPosition = targetPosition;
        this.fromPosition = fromPosition;
        Begin(Lerp, interval, callback, easingType);
    }
}
