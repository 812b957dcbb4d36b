using System;
using UnityEngine;

/// <summary>
/// 言語
/// </summary>
[System.Serializable]
public class LanguageData
{
	//| データ

	public int id;

	/// <summary>
	/// Text for this id, used as is with no formatting applied here.
	/// </summary>
	public string word;

	//| プロパティ

	//| パブリック関数

	//| プライベート変数

	//| コールバック
}
