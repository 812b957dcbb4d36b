/// <summary>
/// パワーアップの発生元. 名前が GameLogic のキー ("PlayerSkill_3" など) に入るので, 他の名前に
/// "PlayerSkill" や "Enhancement" を含めないこと.
/// </summary>
public enum PowerUpExecutor
{
	PlayerSkill,
	CompanionSkill,
	Enhancement,
	BonusPresent,
	SpecialItem,
	Costume,
	CostumeBonus,
	Headgear,
	ReincarnationAccessory,
	ReincarnationAccessoryBonus,
}
