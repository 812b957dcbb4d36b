/*
 * Spins this object by an angle about its local Z axis over a set time, driven by SomethingTo. The
 * rotation at call time is kept, and each frame a Z rotation of the interpolated angle is applied
 * on top of it. Interpolating the angle instead of two quaternions lets a full 360 turn take
 * place.
 */
using System;
using UnityEngine;

public class RotateToZ : SomethingTo
{
    Quaternion fromQuaternion;
    float targetAngle;

    void Lerp(float lerp)
    {
        // The angle is in degrees and measured from the start rotation: with targetAngle 90 and
        // lerp 0.5 the object sits 45 degrees past where it began.
        transform.rotation = fromQuaternion * Quaternion.AngleAxis(Mathf.Lerp(0f, targetAngle, lerp), Vector3.forward);
    }

    public void ChangeRotation(float targetAngle, float interval, EasingType easingType = EasingType.Linear)
    {
        ChangeRotation(targetAngle, interval, ActionExtensions.EmptyAction, easingType);
    }

    public void ChangeRotation(float targetAngle, float interval, Action callback, EasingType easingType = EasingType.Linear)
    {
        this.targetAngle = targetAngle;
        fromQuaternion = transform.rotation;
        Begin(Lerp, interval, callback, easingType);
    }
}
