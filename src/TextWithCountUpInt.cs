/*
 * Shows an int in a Text component, either set at once or counted toward a new value over time.
 * The value field follows what is on screen, so a new animation starts from the last shown number.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextWithCountUpInt : Text
{
    int value;
    Coroutine coroutine;

    public void ChangeValue(string format, int value)
    {
        this.SafeStopCoroutine(coroutine);
        this.value = value;
        text = string.Format(format, value);
    }

    public void CountUpAnimation(string format, int toValue, float duration)
    {
        this.SafeStopCoroutine(coroutine);
        coroutine = _CountUpAnimation(format, value, toValue, duration);
    }

    Coroutine _CountUpAnimation(string format, int oldValue, int toValue, float duration)
    {
        // An inactive object cannot run a coroutine, so the target is shown at once and null is
        // returned instead of a handle.
        if (gameObject.activeInHierarchy)
        {
            return this.CallLerpSmooth(duration, lerp =>
            {
                // The cast truncates, so going from 0 to 3 at lerp 0.5 stores and shows 1.
                value = (int)Mathf.Lerp(oldValue, toValue, lerp);
                text = string.Format(format, value);
            });
        }
        else
        {
            value = toValue;
            text = string.Format(format, toValue);
            return null;
        }
    }
}
