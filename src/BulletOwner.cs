/// <summary>
/// 弾の持ち主
/// </summary>
public enum BulletOwner
{
	Player = 0,
	Companion = 1,
}
