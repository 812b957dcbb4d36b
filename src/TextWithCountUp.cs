/*
 * Animates a Text component counting from one number to another, with separate int and float
 * versions. Each public method stops any animation still running and starts a new one through
 * CallLerpSmooth. The coroutine field holds the handle both versions share.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextWithCountUp : Text
{
    Coroutine coroutine;

    public void CountUpAnimation(string format, int oldCount, int count, float duration)
    {
        // Stopping first keeps two animations from writing the text at once.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = _CountUpAnimation(format, oldCount, count, duration);
    }

    Coroutine _CountUpAnimation(string format, int oldCount, int count, float duration)
    {
        return this.CallLerpSmooth(duration, lerp =>
        {
            // The cast truncates, so going from 0 to 10 at lerp 0.55 shows 5, not 6.
            text = string.Format(format, (int)Mathf.Lerp(oldCount, count, lerp));
        }, () =>
        {
            // Sets the text to the exact target count when the animation ends.
            text = string.Format(format, count);
        });
    }

    public void CountUpAnimation(string format, float oldCount, float count, float duration)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = _CountUpAnimation(format, oldCount, count, duration);
    }

    Coroutine _CountUpAnimation(string format, float oldCount, float count, float duration)
    {
        return this.CallLerpSmooth(duration, lerp =>
        {
            // The float goes to string.Format unrounded, so the format string decides how many
            // decimals show.
            text = string.Format(format, Mathf.Lerp(oldCount, count, lerp));
        }, () =>
        {
            text = string.Format(format, count);
        });
    }
}
