/// <summary>
/// 敵の種類
/// </summary>
public enum EnemyType
{
	Normal = 0,
	Sub = 1,
	Bonus = 2,
	Boss = 3,
	Companion = 4,
}
