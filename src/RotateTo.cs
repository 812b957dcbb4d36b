/*
 * Turns this object from its current rotation to a target rotation over a set time, driven by
 * SomethingTo. Both overloads end in the one with a callback, which records the start rotation and
 * calls Begin. Lerp then blends the two quaternions with Quaternion.Lerp.
 */
using System;
using UnityEngine;

public class RotateTo : SomethingTo
{
    Quaternion fromQuaternion;
    Quaternion targetQuaternion;

    void Lerp(float lerp)
    {
        transform.rotation = Quaternion.Lerp(fromQuaternion, targetQuaternion, lerp);
    }

    public void ChangeRotation(Quaternion targetQuaternion, float interval, EasingType easingType = EasingType.Linear)
    {
        ChangeRotation(targetQuaternion, interval, ActionExtensions.EmptyAction, easingType);
    }

    public void ChangeRotation(Quaternion targetQuaternion, float interval, Action callback, EasingType easingType = EasingType.Linear)
    {
        this.targetQuaternion = targetQuaternion;
        // The start rotation is read at call time, so a new call made mid-turn continues from
        // wherever the object currently is.
        fromQuaternion = transform.rotation;
        Begin(Lerp, interval, callback, easingType);
    }
}
