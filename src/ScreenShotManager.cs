/*
 * Captures the screen into a texture and sprite kept for sharing: beforeCapture runs at once, then
 * after rendering a coroutine copies the pixels and runs afterCapture and callback. The getters
 * return null before the first capture, and each capture replaces both.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面を撮影して、共有用にテクスチャとスプライトを保持する
/// </summary>
public class ScreenShotManager : SingletonMonoBehaviour<ScreenShotManager>
{
	private Texture2D texture;
	private Sprite sprite;

	/// <summary>
	/// フレームの描画後に画面を撮影する
	/// </summary>
	/// <param name="beforeCapture">撮影前の処理</param>
	/// <param name="afterCapture">撮影直後の処理</param>
	/// <param name="callback">撮影完了後の処理</param>
	public void CaptureScreenShot(Action beforeCapture, Action afterCapture, Action callback)
	{
		beforeCapture();
		StartCoroutine(Capture(afterCapture, callback));
	}

	private IEnumerator Capture(Action afterCapture, Action callback)
	{
		// ReadPixels reads the current render target, so waiting for the end of the frame makes it
		// copy the finished frame.
		yield return new WaitForEndOfFrame();

		texture = new Texture2D(Screen.width, Screen.height);
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();
		sprite = Sprite.Create(texture, new Rect(0, 0, Screen.width, Screen.height), new Vector2(0.5f, 0.5f));
		afterCapture();
		callback();
	}

	public Sprite GetSprite()
	{
		return sprite;
	}

	public Texture2D GetTexture()
	{
		return texture;
	}
}
