/*
 * Per-stage row of comma-separated enemy and boss ids, with helpers that pick one id from each
 * list.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// ステージに出現する雑魚敵ID
/// </summary>
[System.Serializable]
public class StageEnemyData
{
	//| データ

	public int stage;

	public string enemiesId;

	public string bossesId;

	/// <summary>
	/// クリアするとゲットできる
	/// </summary>
	public int clearedBossId;

	/// <summary>
	/// クリアすると解放されるcompanion
	/// </summary>
	public int releaseCompanionId;

	//| プロパティ

	//| パブリック関数

	public int ChooseEnemyId(int prevEnemyId)
	{
		var ids = enemiesId.Split(',');
		if (ids.Length == 1)
		{
			return ids[0].ToInt();
		}
		var prev = prevEnemyId.ToString();
		// The previous enemy is dropped by string comparison so it is not picked twice in a row,
		// e.g. "3,5,7" with prev 5 picks from 3 and 7.
		var new_id = ids.ToList().FindAll(str => str != prev).RandomChoose();
		return new_id.ToInt();
	}

	public int ChooseBossId(int seed)
	{
		return bossesId.Split(',').ToList().RandomChoose(seed).ToInt();
	}

	//| プライベート変数

	//| コールバック
}
