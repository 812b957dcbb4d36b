/*
 * Blacks out the screen with a full-screen image. FadeOut enables the image, lerps its alpha
 * through CallLerpRealtime and runs the callback at full black. One frame later it clears the
 * alpha and disables the image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画面を暗転させてから次の処理を行う。
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
	[SerializeField] private Image fadeImage;

	/// <summary>
	/// duration 秒かけて暗転し、callback を呼ぶ。次のフレームで幕を戻し、遷移先のシーンを見せる。
	/// </summary>
	public void FadeOut(float duration, Action callback)
	{
		fadeImage.gameObject.SetActive(true);
		// SetAlpha is passed as the lerp step, so the alpha follows the lerp value.
		this.CallLerpRealtime(duration, SetAlpha, () =>
		{
			callback();
			this.CallWaitForOneFrame(() =>
			{
				SetAlpha(0f);
				fadeImage.gameObject.SetActive(false);
			});
		});
	}

	void SetAlpha(float alpha)
	{
		var color = fadeImage.color;
		color.a = alpha;
		fadeImage.color = color;
	}
}
