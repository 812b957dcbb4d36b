/// <summary>
/// Sorts a tutorial step into one of three sequences by its enum value. Each range lies strictly
/// between the previous End marker, or -1, and its own End marker.
/// </summary>
public static class TutorialTypeExtensions {
	public static bool IsUpgradeAldafen(this TutorialType type) {
		return (int)type > -1 && (int)type < (int)TutorialType.EndUpgradeAldafen;
	}

	public static bool IsCostumeGacha(this TutorialType type) {
		return (int)type > (int)TutorialType.EndUpgradeAldafen && (int)type < (int)TutorialType.EndCostumeGacha;
	}

	public static bool IsReincarnationAccessoryGacha(this TutorialType type) {
		return (int)type > (int)TutorialType.EndCostumeGacha && (int)type < (int)TutorialType.EndReincarnationAccessoryGacha;
	}
}
