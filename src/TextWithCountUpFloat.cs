/*
 * Shows a float in a Text component, either set at once or counted toward a new value over time.
 * The value field follows what is on screen, so a new animation starts from the last shown number,
 * even if it was mid-animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextWithCountUpFloat : Text
{
    float value;
    Coroutine coroutine;

    public void ChangeValue(string format, float value)
    {
        this.SafeStopCoroutine(coroutine);
        this.value = value;
        // Stopping the coroutine first keeps a running animation from overwriting this value on
        // later frames.
        text = string.Format(format, value);
    }

    public void CountUpAnimation(string format, float toValue, float duration)
    {
        this.SafeStopCoroutine(coroutine);
        coroutine = _CountUpAnimation(format, value, toValue, duration);
    }

    Coroutine _CountUpAnimation(string format, float oldValue, float toValue, float duration)
    {
        // Coroutines cannot run on an inactive object, so in that case the end value is shown at
        // once and no handle is returned.
        if (gameObject.activeInHierarchy)
        {
            return this.CallLerpSmooth(duration, lerp =>
            {
                value = Mathf.Lerp(oldValue, toValue, lerp);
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
