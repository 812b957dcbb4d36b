using System;
using UnityEngine;

/// <summary>
/// 言語
/// </summary>
[System.Serializable]
public class NecoLanguageData
{
	//| データ

	public int id;

	/// <summary>
	/// Nothing in this class reads isUI; it is stored next to the word.
	/// </summary>
	public bool isUI;

	public string word;

	//| プロパティ

	//| パブリック関数

	//| プライベート変数

	//| コールバック
}
