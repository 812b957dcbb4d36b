/*
 * A Text that shows an InfiniteFloat through a format string, either at once or with a smooth
 * count-up from the last shown value. One of four styles is picked by isFloat and
 * isChineseNumerals.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// InfiniteFloat でのカンストアップ機能つきテキスト
/// </summary>
public class TextWithCountUpInfiniteFloatLocalize : Text
{
	[SerializeField]
	private bool isChineseNumerals; // 漢数字表示か

	[SerializeField]
	private bool isFloat = true;

	/// <summary>
	/// This is the last value written to the text. CountUpAnimation starts from it and each
	/// animation step updates it, so an interrupted count-up resumes from where it stopped.
	/// </summary>
	private InfiniteFloat value;

	// 実行中のアニメーション
	private Coroutine coroutine;

	/// <summary>
	/// 値を変更
	/// </summary>
	/// <param name="format"></param>
	/// <param name="value"></param>
	public void ChangeValue(string format, InfiniteFloat value)
	{
		// Stops a running count-up first, so it cannot overwrite this value on a later frame.
		this.SafeStopCoroutine(coroutine);
		this.value = value;

		if (isFloat)
		{
			if (isChineseNumerals)
			{
				this.text = string.Format(format, value.ToChineseNumerals());
			}
			else
			{
				this.text = string.Format(format, value);
			}
		}
		else
		{
			if (isChineseNumerals)
			{
				// Integer display with the Chinese numerals flag goes through
				// LanguageManager.ToLocalizeInt rather than a method on the value.
				this.text = string.Format(format, SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(value));
			}
			else
			{
				this.text = string.Format(format, value.ToStringInt());
			}
		}
	}

	/// <summary>
	/// 値を変更
	/// </summary>
	/// <param name="format"></param>
	/// <param name="toValue"></param>
	/// <param name="duration"></param>
	public void CountUpAnimation(string format, InfiniteFloat toValue, float duration)
	{
		this.SafeStopCoroutine(coroutine);

		// The current value field is passed as the start, so the animation runs from what is on
		// screen to toValue.
		coroutine = _CountUpAnimation(format, value, toValue, duration);
	}

	private Coroutine _CountUpAnimation(string format, InfiniteFloat oldValue, InfiniteFloat toValue, float duration)
	{
		if (isFloat)
		{
			if (isChineseNumerals)
			{
				// No animation is started on an object that is inactive in the hierarchy; the text
				// jumps straight to toValue and no coroutine is kept.
				if (gameObject.activeInHierarchy)
				{
					return this.CallLerpSmooth(duration, t =>
					{
						value = InfiniteFloat.Lerp(oldValue, toValue, t);
						this.text = string.Format(format, value.ToChineseNumerals());
					});
				}
				else
				{
					value = toValue;
					this.text = string.Format(format, toValue.ToChineseNumerals());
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
						this.text = string.Format(format, value);
					});
				}
				else
				{
					value = toValue;
					this.text = string.Format(format, toValue);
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
						this.text = string.Format(format, SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(value));
					});
				}
				else
				{
					value = toValue;
					this.text = string.Format(format, SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(toValue));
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
						this.text = string.Format(format, value.ToStringInt());
					});
				}
				else
				{
					value = toValue;
					this.text = string.Format(format, toValue.ToStringInt());
					return null;
				}
			}
		}
	}
}
