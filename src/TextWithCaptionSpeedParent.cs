using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 文字送りで表示するテキストの親クラス
/// 表示のしかた（表示済みの文字数から text を作る）は子クラスが決める
/// </summary>
public abstract class TextWithCaptionSpeedParent : Text
{
	private Coroutine coroutine;

	/// <summary>
	/// 1文字ずつ表示を始める (timeScale が 0 でも進むよう実時間で送る)
	/// </summary>
	/// <param name="caption">表示する文章</param>
	/// <param name="secondsPerCharacter">1文字あたりの秒数</param>
	/// <param name="callback">全文表示後の処理</param>
	public void BeginChangingCaption(string caption, float secondsPerCharacter, Action callback)
	{
		this.SafeStopCoroutine(coroutine);
		coroutine = StartCoroutine(ChangingCaption(caption, secondsPerCharacter, callback));
	}

	private IEnumerator ChangingCaption(string caption, float secondsPerCharacter, Action callback)
	{
		float time = 0f;
		int count = 0;
		UpdateText(caption, 0);
		while (count < caption.Length)
		{
			yield return null;
			time += Time.unscaledDeltaTime;
			count = Mathf.Min(caption.Length, Mathf.FloorToInt(time / secondsPerCharacter));
			UpdateText(caption, count);
		}
		coroutine = null;
		callback();
	}

	/// <summary>
	/// 表示する文字数に合わせて text を更新する
	/// </summary>
	protected abstract void UpdateText(string currentText, int displayCharacterCount);
}
