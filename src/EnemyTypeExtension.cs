/// <summary>
/// Treats both Boss and Companion enemy types as bosses.
/// </summary>
public static class EnemyTypeExtension
{
	public static bool IsBoss(this EnemyType enemyType)
	{
		return enemyType == EnemyType.Boss || enemyType == EnemyType.Companion;
	}
}
