/*
 * Limits screen rotation to portrait, landscape or free, and recognises two device models by their
 * identifier string.
 */
using UnityEngine;

/// <summary>
/// 画面の回転と端末の判定
/// </summary>
public static class ScreenExtensions
{
	/// <summary>
	/// 許す向きに一度固定し、次のフレームでその範囲の自動回転に戻す。
	/// </summary>
	public static void ChangeScreenRotateState(this MonoBehaviour self, ScreenRotateState state)
	{
		Screen.autorotateToLandscapeLeft = Screen.autorotateToLandscapeRight = state != ScreenRotateState.PortraitOnly;
		Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = state != ScreenRotateState.LandscapeOnly;
		if (state == ScreenRotateState.Free)
		{
			Screen.orientation = ScreenOrientation.AutoRotation;
			return;
		}
		// Forcing one allowed orientation first moves the screen into range; switching to
		// AutoRotation a frame later then lets the device turn only among the enabled
		// orientations.
		Screen.orientation = state == ScreenRotateState.LandscapeOnly ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
		self.CallWaitForOneFrame(() => Screen.orientation = ScreenOrientation.AutoRotation);
	}

	/// <summary>
	/// 画面上下に安全領域がある iPhone X か
	/// </summary>
	public static bool IsiPhoneX()
	{
		var model = SystemInfo.deviceModel;
		return model == "iPhone10,3" || model == "iPhone10,6";
	}
}
