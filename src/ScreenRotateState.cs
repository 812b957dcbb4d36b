/// <summary>
/// 画面の回転設定 (保存値)。0 が初期値の自動回転。
/// </summary>
public enum ScreenRotateState
{
	Free,
	LandscapeOnly,
	PortraitOnly,
}
