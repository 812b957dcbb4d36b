using UnityEngine;

[System.Serializable]
public class CutInData
{
	//| データ

	public int id;

	/// <summary>
	/// Compared in Check against the int value of CutInCategory.
	/// </summary>
	public int category;

	/// <summary>
	/// 特定のステージか（-1の場合は関係ない）
	/// </summary>
	public int stage;

	/// <summary>
	/// 転生１回目以上で対応するものか？（-1の場合は関係ない）
	/// </summary>
	public int reincarnation = -1;

	/// <summary>
	/// テキスト送りの自動化の延長時間
	/// </summary>
	public float autoNext = -1;

	/// <summary>
	/// 左側キャラクターのId
	/// </summary>
	public int characterIdLeft;

	/// <summary>
	/// 右側キャラクターのId
	/// </summary>
	public int characterIdRight;

	/// <summary>
	/// キャラクターの左側アニメーション名
	/// </summary>
	public string characterAnimationLeft;

	/// <summary>
	/// キャラクターの右側アニメーション名
	/// </summary>
	public string characterAnimationRight;

	/// <summary>
	/// 効果音の名前
	/// </summary>
	public string seName;

	/// <summary>
	/// テキストID
	/// </summary>
	public int textId;

	//| プロパティ

	//| パブリック関数

	/// <summary>
	/// 表示する左側キャラクターのId
	/// </summary>
	/// <returns></returns>
	public int getCharcterIdLeft()
	{
		return getCharacterId(characterIdLeft);
	}
	/// <summary>
	/// 表示する右側キャラクターのId
	/// </summary>
	/// <returns></returns>
	public int getCharacterIdRight()
	{
		return getCharacterId(characterIdRight);
	}

	//| プライベート関数

	/// <summary>
	/// デビッド ⇒ デビッド男にしておく
	/// </summary>
	/// <param name="checkId"></param>
	/// <returns></returns>
	private int getCharacterId(int checkId)
	{
		// Character id 8 is shown as id 2; every other id passes through unchanged.
		var checkId_david = 8;
		var checkId_doudou = 2;
		return (checkId == checkId_david) ? checkId_doudou : checkId;
	}

	public bool Check(CutInCategory category, int stage, int reincarnation)
	{
		// ステージ, 転生回数とも -1 (0 未満) の行はどの値にも合う
		return this.category == (int)category && (this.stage < 0 || this.stage == stage) && (this.reincarnation < 0 || this.reincarnation == reincarnation);
	}
}
