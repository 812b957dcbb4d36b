using System;
using UnityEngine;

/// <summary>
/// 定期ボーナス
/// </summary>
[System.Serializable]
public class RegularlyBonusData : ChooseData
{
	//| データ

	public int id;

	/// <summary>
	/// ボーナスの基礎になるデータ
	/// </summary>
	public int bonusDataId;

	/// <summary>
	/// 広告見たらの場合 true
	/// </summary>
	public bool isAdOnly;

	/// <summary>
	/// ステージを起動できる = 境界突破回数
	/// </summary>
	public int stageCount;

	/// <summary>
	/// 名前ID
	/// </summary>
	public int nameId;

	/// <summary>
	/// カード説明文ID
	/// </summary>
	public int explanationId;

	//| プロパティ

	//| パブリック関数

	//| プライベート変数

	//| コールバック
}
