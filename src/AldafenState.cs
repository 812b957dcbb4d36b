/// <summary>
/// アルダフェンの進化段階. 段階は進むだけ (Aldafen.Upgrade), 値はプレハブ名の配列の添字.
/// </summary>
public enum AldafenState
{
	None = -1,
	Default = 0,
	Laser = 1,
	MachineGun = 2,
	PowerUp = 3,
	Critical = 4,
	PointUp = 5,
	Cutter = 6,
}
