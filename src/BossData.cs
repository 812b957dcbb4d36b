using System;
using UnityEngine;

/// <summary>
/// 現在ステージのボスデータ
/// </summary>
[System.Serializable]
public class BossData : EnemyData
{
	//| データ

	public float magnification;

	//| プロパティ

	//| パブリック関数

	//| プライベート変数

	//| コールバック
}
