using System;
using UnityEngine;

[System.Serializable]
public class MissionData : ChooseData
{
	//| 定数

	//| クラス

	//| イベントハンドラ

	//| デリゲート

	//| データ

	//| プロパティ

	//| パブリック変数

	//| プライベート変数

	//| Inspector

	//| MonoBehaviourメソッド

	//| パブリック関数

	//| プロテクト関数

	//| プライベート関数

	//| コルーチン

	//| コールバック

	public int id;

	/// <summary>
	/// 目標区分
	/// </summary>
	public int category;

	/// <summary>
	/// 目標数の要素数
	/// </summary>
	public int normaCount;

	public int bonusDataId;

	public int clearStageMin;

	public int clearStageMax;

	/// <summary>
	/// The stored int is cast without checks; a value with no MissionCategory member still casts.
	/// </summary>
	public MissionCategory Category => (MissionCategory)category;
}
