/// <summary>
/// 強化がかかる対象
/// </summary>
public enum EnhancementTarget
{
	/// <summary>
	/// Values are implicit, from Player 0 to SubEnemy 7; Companion1–5 are 1–5.
	/// </summary>
	Player,
	Companion1,
	Companion2,
	Companion3,
	Companion4,
	Companion5,
	Enemy,
	SubEnemy,
}
