/// <summary>
/// Maps each enhancement category to the targets it affects and answers whether a given target is
/// among them.
/// </summary>
public static class EnhancementCategoryExtensions {
  public static bool CheckTarget(this EnhancementCategory category, EnhancementTarget target) {
    switch (category) {
      case EnhancementCategory.DoubleAldafen:
      case EnhancementCategory.PlayerPower:
        return target == EnhancementTarget.Player;
      case EnhancementCategory.CompanionPower1:
        return target == EnhancementTarget.Companion1;
      case EnhancementCategory.CompanionPower2:
        return target == EnhancementTarget.Companion2;
      case EnhancementCategory.CompanionPower3:
        return target == EnhancementTarget.Companion3;
      case EnhancementCategory.CompanionPower4:
        return target == EnhancementTarget.Companion4;
      case EnhancementCategory.CompanionPower5:
        return target == EnhancementTarget.Companion5;
      case EnhancementCategory.EnemyHP:
      case EnhancementCategory.EnemyPoint:
        // Enemy-side categories apply to both main and sub enemies.
        return target == EnhancementTarget.Enemy || target == EnhancementTarget.SubEnemy;
      // Unlisted categories match no target.
      default:
        return false;
    }
  }
}
