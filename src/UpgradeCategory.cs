/// <summary>
/// アップグレードノードの種類
/// </summary>
public enum UpgradeCategory
{
	Companion,
	ReincarnationAccessory,
}
