/*
 * Base for components that animate something over time. Subclasses pass a per-frame action to
 * Begin. Update then advances a progress value from 0 to 1 at a rate of one over the interval,
 * feeds it through the chosen easing, and runs the callback once on the frame it reaches 1.
 */
using System;
using UnityEngine;

public abstract class SomethingTo : MonoBehaviour
{
    /// <summary>
    /// Starts at 1 so Update does nothing until Begin resets it to 0.
    /// </summary>
    float lerp = 1f;
    float speed = 1f;

    protected Action<float> update = ActionExtensions.EmptyActionFloat;
    protected Action callback = ActionExtensions.EmptyAction;

    protected void Begin(Action<float> update, float interval, Action callback, EasingType easingType = EasingType.Linear)
    {
        SetUpdate(update, easingType);
        this.callback = callback;
        // For an interval of 0.5 seconds, speed is 2, so progress reaches 1 after about half a
        // second of frame time.
        speed = 1f / interval;
        lerp = 0f;
    }

    void SetUpdate(Action<float> update, EasingType easingType)
    {
        switch (easingType)
        {
            default:
                this.update = update;
                break;
            case EasingType.Smooth:
                // Smooth eases the progress through a curve before the subclass sees it; the
                // default case passes it unchanged.
                this.update = lerp => update(AnimationCurveExtensions.Smooth01.Evaluate(lerp));
                break;
        }
    }

    public void Stop()
    {
        // Ends the animation where it stands; neither the update action nor the callback runs.
        lerp = 1f;
    }

    void Update()
    {
        if (lerp >= 1f) return;
        lerp += Time.deltaTime * speed;

        if (lerp >= 1f)
        {
            // Clamped so the final frame lands exactly on the target before the callback fires.
            lerp = 1f;
            update(lerp);
            callback();
        }
        else
        {
            update(lerp);
        }
    }
}
