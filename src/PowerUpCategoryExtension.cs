/*
 * Gets a power-up category's UI name from LanguageManager using text id 35000 plus the enum value,
 * so value 2 reads 35002.
 */
using UnityEngine;

public static class PowerUpCategoryExtension {
	/// <summary>
	/// パワーアップステータスの名前取得
	/// </summary>
	public static string ToStatusName (this PowerUpCategory powerUpCategory) {
		return SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI (PowerUpNameTextDefaultId + (int)powerUpCategory);
	}
	private static readonly int PowerUpNameTextDefaultId = 35000;
}
