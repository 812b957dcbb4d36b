/*
 * Shows an InfiniteFloat in a Text component, either set at once or counted toward a new value
 * over time. Two serialized flags choose among four renderings: isFloat picks the full form or the
 * Int form, and isChineseNumerals picks the Chinese numeral methods or plain strings. The value
 * field follows what is on screen, so each new animation starts from the last shown number. Each
 * of the four animation branches follows the same pattern: lerp while the object is active in the
 * hierarchy, else jump to the end.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextWithCountUpInfiniteFloat : Text
{
    [SerializeField]
    bool isChineseNumerals;
    [SerializeField]
    bool isFloat = true;
    
    /// <summary>
    /// Updated on every animation step, not only at the end.
    /// </summary>
    InfiniteFloat value;

    Coroutine coroutine;

    public void ChangeValue(string format, InfiniteFloat value)
    {
        this.SafeStopCoroutine(coroutine);
        this.value = value;
        if (isFloat)
        {
            if (isChineseNumerals)
            {
                text = string.Format(format, value.ToChineseNumerals());
            }
            else
            {
                // The InfiniteFloat itself goes to string.Format here, so its own string
                // conversion decides the output.
                text = string.Format(format, value);
            }
        }
        else
        {
            if (isChineseNumerals)
            {
                text = string.Format(format, value.ToChineseNumeralsInt());
            }
            else
            {
                text = string.Format(format, value.ToStringInt());
            }
        }
    }

    public void CountUpAnimation(string format, InfiniteFloat toValue, float duration)
    {
        this.SafeStopCoroutine(coroutine);
        // The start value is read now, so a call made during another animation continues from the
        // number shown at that moment.
        coroutine = _CountUpAnimation(format, value, toValue, duration);
    }

    Coroutine _CountUpAnimation(string format, InfiniteFloat oldValue, InfiniteFloat toValue, float duration)
    {
        if (isFloat)
        {
            if (isChineseNumerals)
            {
                // If the object is inactive, no coroutine is started; the target is shown directly
                // and null becomes the stored handle.
                if (gameObject.activeInHierarchy)
                {
                    return this.CallLerpSmooth(duration, t =>
                    {
                        // InfiniteFloat.Lerp is called with the raw t given by CallLerpSmooth.
                        value = InfiniteFloat.Lerp(oldValue, toValue, t);
                        text = string.Format(format, value.ToChineseNumerals());
                    });
                }
                else
                {
                    value = toValue;
                    text = string.Format(format, toValue.ToChineseNumerals());
                    return null;
                }
            }
            else
            {
                if (gameObject.activeInHierarchy)
                {
                    return this.CallLerpSmooth(duration, t =>
                    {
                        value = InfiniteFloat.Lerp(oldValue, toValue, t);
                        // As in ChangeValue, the plain float form is left to the type's own string
                        // conversion.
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
        else
        {
            if (isChineseNumerals)
            {
                if (gameObject.activeInHierarchy)
                {
                    return this.CallLerpSmooth(duration, t =>
                    {
                        value = InfiniteFloat.Lerp(oldValue, toValue, t);
                        text = string.Format(format, value.ToChineseNumeralsInt());
                    });
                }
                else
                {
                    value = toValue;
                    text = string.Format(format, toValue.ToChineseNumeralsInt());
                    return null;
                }
            }
            else
            {
                // The fourth combination, neither float nor Chinese numerals, formats through
                // ToStringInt.
                if (gameObject.activeInHierarchy)
                {
                    return this.CallLerpSmooth(duration, t =>
                    {
                        value = InfiniteFloat.Lerp(oldValue, toValue, t);
                        text = string.Format(format, value.ToStringInt());
                    });
                }
                else
                {
                    value = toValue;
                    text = string.Format(format, toValue.ToStringInt());
                    return null;
                }
            }
        }
    }
}
