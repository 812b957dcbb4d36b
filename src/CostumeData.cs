/*
 * Serializable costume row and a ChooseData; LoadImagePrefab builds a Resources path from
 * folderName and the headgear flag, then loads that prefab's RectTransform.
 */
using System;
using UnityEngine;

/// <summary>
/// コスチューム
/// </summary>
[System.Serializable]
public class CostumeData : ChooseData
{
	//| データ

	public int id;

	public string folderName;

	public bool isHeadgear;

	public int rarity;

	public PowerUpCategory powerUpCategory;

	public float defaultMagnification;

	public float magnification;

	public int nameId;

	//| プロパティ

	//| パブリック関数

	/// <summary>
	/// スプライトをロードする
	/// </summary>
	/// <returns></returns>
	public RectTransform LoadImagePrefab()
	{
		// Headgear and body share a folder name and differ only by suffix, e.g. folderName "cat"
		// with isHeadgear true gives "Costumes/Images/cat_hed".
		var path = string.Format("Costumes/Images/{0}_{1}", folderName, isHeadgear ? "hed" : "body");
		return Resources.Load<RectTransform>(path);
	}

	//| プライベート変数

	//| コールバック
}
