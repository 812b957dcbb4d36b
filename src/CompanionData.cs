using System;
using UnityEngine;

/// <summary>
/// 仲間
/// </summary>
[System.Serializable]
public class CompanionData
{
	//| データ

	public int id;

	/// <summary>
	/// 発射間隔
	/// </summary>
	public float shotInterval;

	/// <summary>
	/// 説明文
	/// </summary>
	public int explanationId;

	//| プロパティ

	//| パブリック関数

	//| プライベート変数

	//| コールバック
}
