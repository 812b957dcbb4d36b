using System;
using UnityEngine;

/// <summary>
/// 仲間の進化
/// </summary>
[System.Serializable]
public class CompanionEvolutionData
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
	/// このレベルに必要なコストの係数
	/// </summary>
	public float costUpRate;

	/// <summary>
	/// 購入時の名前ID
	/// </summary>
	public int nameId;

	/// <summary>
	/// Prefab名
	/// </summary>
	public string prefabName;

	//| プロパティ

	//| パブリック関数

	//| プライベート変数

	//| コールバック
}
