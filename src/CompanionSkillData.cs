using System;
using UnityEngine;

/// <summary>
/// 仲間のスキル
/// </summary>
[System.Serializable]
public class CompanionSkillData
{
	//| データ

	public int id;

	/// <summary>
	/// Refers to a companion by id; nothing in this class checks that the companion exists.
	/// </summary>
	public int companionId;

	/// <summary>
	/// レベル
	/// </summary>
	public int level;

	/// <summary>
	/// パワーアップの種類
	/// </summary>
	public PowerUpCategory powerUpCategory;

	/// <summary>
	/// 倍率
	/// </summary>
	public float magnification;

	/// <summary>
	/// 説明文ID
	/// </summary>
	public int nameId;

	//| プロパティ

	//| パブリック関数

	//| プライベート変数

	//| コールバック
}
