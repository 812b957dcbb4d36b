/*
 * Cross-fades between sprites using two stacked renderers. Change puts the new sprite on the fade
 * renderer, raises its alpha from 0 to 1 over duration, then moves the sprite to the base renderer
 * and hides the fade layer again. ChangeImmidiate skips the fade.
 */
using UnityEngine;

/// <summary>
/// 空の画像をクロスフェードで切り替える。手前に新しい画像を重ねて不透明にし、終わったら奥に移す
/// </summary>
public class CustomFadeMaterial : MonoBehaviour
{
	[SerializeField] private SpriteRenderer baseRenderer;   // 今の画像
	[SerializeField] private SpriteRenderer fadeRenderer;   // 重ねる新しい画像

	private Coroutine coroutine;

	public void Change(Sprite sprite, float duration)
	{
		// Stopping a running fade first means the newest call wins, and an earlier fade never
		// reaches its completion step.
		this.SafeStopCoroutine(coroutine);
		fadeRenderer.sprite = sprite;
		fadeRenderer.color = ColorExtensions.invisibleWhite;
		coroutine = this.CallLerpSmooth(duration,
			t => {
				fadeRenderer.color = Color.Lerp(ColorExtensions.invisibleWhite, Color.white, t);
			},
			() => {
				// Clears the handle before Set, so a later stop call has nothing left to stop.
				coroutine = null;
				Set(sprite);
			});
	}

	public void ChangeImmidiate(Sprite sprite)
	{
		this.SafeStopCoroutine(coroutine);
		Set(sprite);
	}

	private void Set(Sprite sprite)
	{
		baseRenderer.sprite = sprite;
		fadeRenderer.color = ColorExtensions.invisibleWhite;
	}
}
