/// <summary>
/// 音量設定の種類
/// </summary>
public enum SoundType
{
	BGM,
	SE,
	Voice,
}
