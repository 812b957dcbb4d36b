using System;
using UnityEngine;

[System.Serializable]
public class AchievementData
{
	//| 定数

	//| クラス

	//| イベントハンドラ

	//| デリゲート

	//| データ

	public int id;

	/// <summary>
	/// 目標区分
	/// </summary>
	public int category;

	/// <summary>
	/// 目標数
	/// </summary>
	public float normaValue;

	/// <summary>
	/// 目標数の桁数
	/// </summary>
	public int normaIndex;

	public int bonusDataId;

	//| プロパティ

	public StatisticsCategory Category => (StatisticsCategory)category;

	/// <summary>
	/// A new InfiniteFloat is built from normaValue and normaIndex on every read, so edits to
	/// either field show up at once.
	/// </summary>
	public InfiniteFloat Norma => new InfiniteFloat(normaValue, normaIndex);

	//| パブリック変数

	//| プライベート変数

	//| Inspector

	//| MonoBehaviourメソッド

	//| パブリック関数

	//| プロテクト関数

	//| プライベート関数

	//| コルーチン

	//| コールバック
}
