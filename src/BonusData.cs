using UnityEngine;

[System.Serializable]
public class BonusData
{
	//| 定数

	//| クラス

	//| イベントハンドラ

	//| デリゲート

	//| データ

	public int id;

	/// <summary>
	/// Read through BonusPresentCategory; any int casts without error.
	/// </summary>
	public int category;

	public float value;

	//| プロパティ

	public BonusPresentCategory BonusPresentCategory => (BonusPresentCategory)category;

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
