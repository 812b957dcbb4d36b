/// <summary>
/// TimeManager で時間の速さをまとめて変えるグループ. None はどのグループにも入らない.
/// </summary>
public enum TimeGroup
{
	None = 0,
	PlayerPosition = 1,
	Enemy = 2,
	EnemyPosition = 3,
	CutterBullet = 4,
}
