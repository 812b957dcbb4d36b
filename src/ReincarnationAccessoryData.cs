/*
 * Serializable reincarnation accessory row and a ChooseData, holding its power-up category,
 * magnification settings and text ids; LoadIcon loads its Sprite from Resources by iconName.
 */
using System;
using UnityEngine;

/// <summary>
/// 転生アクセサリ
/// </summary>
[System.Serializable]
public class ReincarnationAccessoryData : ChooseData
{
	//| データ

	public int id;

	public string iconName;

	public PowerUpCategory powerUpCategory;

	/// <summary>
	/// レベルアップ上限（デフォルトは無限）
	/// </summary>
	public int levelLimit = -1;

	public float defaultMagnification;

	public float magnification;

	public float lvUpRate = 1;

	public int nameId;

	public int explanationId;

	public int releaseCount;

	//| プロパティ

	//| パブリック関数

	public Sprite LoadIcon()
	{
		// Resources.Load returns null when no sprite exists at that path.
		return Resources.Load<Sprite>(string.Format("ReincarnationAccessoryIcons/{0}", iconName));
	}

	//| プライベート変数

	//| コールバック
}
