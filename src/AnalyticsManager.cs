/*
 * Sends Unity Analytics custom events for game milestones, purchases, gacha pulls and checks.
 * Every method clears one shared static dictionary, fills it and calls Analytics.CustomEvent, so
 * no two calls may fill it at the same time. Counts are mostly sent as formatted strings such as
 * "Stage 50". Money, play days and bonus counts are first collapsed into bucket indexes, which
 * keeps the number of distinct values small.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public static class AnalyticsManager {
	/// <summary>
	/// Reused by every event. NewStage sends its event before SpecificNewStage clears this
	/// dictionary and refills it.
	/// </summary>
	private static Dictionary<string, object> analysisParametersDic= new Dictionary<string, object>();

	/// <summary>
	/// Only these stage numbers also produce a SpecificNewStage event.
	/// </summary>
	private static readonly int[] specificNewStageArray = new int[] {
		50, 100, 200, 300
	};

	/// <summary>
	/// DailyBonus counts above this are all reported as 101.
	/// </summary>
	private static readonly int bonusCountUpper = 100;

	/// <summary>
	/// 初期化成功時成功
	/// </summary>
	public static void Initialize()
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "version", string.Format("Ver {0}", Application.version));
		AnalyticsManager.analysisParametersDic.Add( "Genuine", Application.genuine );
		AnalyticsManager.analysisParametersDic.Add( "GenuineCheckAvailable", Application.genuineCheckAvailable );
		Analytics.CustomEvent ("Initialize", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// 新規ステージに進んだ時
	/// </summary>
	public static void NewStage(GameData gameData, int stage)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "stage", string.Format("Stage {0}", stage));
		Analytics.CustomEvent( "NewStage", AnalyticsManager.analysisParametersDic);

		// Called after the NewStage event has been sent, because SpecificNewStage clears the
		// shared dictionary.
		AnalyticsManager.SpecificNewStage (gameData, stage);
	}

	/// <summary>
	/// 特定のステージ進んだ時
	/// </summary>
	public static void SpecificNewStage(GameData gameData, int stage)
	{
		bool isSpecificStage = false;

		foreach (int specificStage in specificNewStageArray) {
			if (specificStage == stage) {
				isSpecificStage = true;
			}
		}

		if (!isSpecificStage) {
			return;
		}

		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "stage", string.Format("Stage {0}", stage));
		// Elapsed whole days since beginPlayTime, which is decoded with DateTime.FromBinary.
		// Example: 8.7 days truncates to 8, PlayTimeMapping(8) returns 6, and the value sent is
		// "Days 6".
		AnalyticsManager.analysisParametersDic.Add( "days", string.Format("Days {0}", AnalyticsManager.PlayTimeMapping ((int)((DateTime.UtcNow - DateTime.FromBinary(gameData.beginPlayTime)).TotalDays))));
		Analytics.CustomEvent( "SpecificNewStage", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// 撤退
	/// </summary>
	public static void Retreat(GameData gameData, int stage)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "stage", string.Format("Stage {0}", stage));
		Analytics.CustomEvent( "Retreat", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// 死亡
	/// </summary>
	public static void Defeat(GameData gameData, int stage)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "stage", string.Format("Stage {0}", stage));
		Analytics.CustomEvent( "Defeat", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// 転生
	/// </summary>
	public static void Reincarnation(GameData gameData)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "reincarnation_count", string.Format("Reincarnation {0}", gameData.reincarnationCount));
		Analytics.CustomEvent( "Reincarnation", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// 末裔の宝物箱を開けた
	/// </summary>
	public static void ReincarnationGacha(GameData gameData, int ownGameMoney, int count)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "own_gamemoney_count", string.Format("Count {0}",AnalyticsManager.GameMoneyCountMapping(ownGameMoney)) );
		AnalyticsManager.analysisParametersDic.Add( "count", string.Format("Count {0}",count));
		Analytics.CustomEvent( "ReincarnationGacha", AnalyticsManager.analysisParametersDic );
	}

	/// <summary>
	/// 衣装ガチャを開けた
	/// </summary>
	public static void CostumeGacha(GameData gameData, int ownGameMoney, int count, bool useTicket)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "own_gamemoney_count", string.Format("Count {0}",AnalyticsManager.GameMoneyCountMapping(ownGameMoney)) );
		AnalyticsManager.analysisParametersDic.Add( "count", string.Format("Count {0}", count));
		AnalyticsManager.analysisParametersDic.Add( "use_ticket", useTicket );
		Analytics.CustomEvent( "CostumeGacha", AnalyticsManager.analysisParametersDic );
	}

	/// <summary>
	/// シェアした
	/// </summary>
	public static void Share(string snsName)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "sns_name", snsName);
		Analytics.CustomEvent( "Share", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// レビューの誘導実行時
	/// </summary>
	public static void ReviewTransition(bool transition)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "transition", transition);
		Analytics.CustomEvent( "ReviewTransition", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// 開発者への取引
	/// </summary>
	public static void DeveloperStore(GameData gameData)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		Analytics.CustomEvent( "DeveloperStore", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// アイテムを購入した
	/// </summary>
	public static void Purchase(GameData gameData, string productName)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "product_name", productName);
		Analytics.CustomEvent( "Purchase", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// 特別な目的のアイテムを購入した
	/// </summary>
	public static void PurchaseSpecialItem(GameData gameData, int stage, string productName)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "product_name", productName);
		AnalyticsManager.analysisParametersDic.Add( "stage", string.Format("Stage {0}", stage));
		Analytics.CustomEvent( "PurchaseSpecialItem", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// 連続ボーナスを受け取った
	/// </summary>
	public static void DailyBonus(GameData gameData, int count)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		// The bucket comes from gameData.dailyBonusCount through BounsCountMapping. For example,
		// 150 is sent as "Count 101".
		AnalyticsManager.analysisParametersDic.Add( "count", string.Format("Count {0}", AnalyticsManager.BounsCountMapping(gameData.dailyBonusCount)));
		Analytics.CustomEvent( "DailyBonus", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// 時間整合性チェックは行われた
	/// </summary>
	public static void TimeValidate(GameData gameData, TimeValidationResult result)
	{
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add( "result", result.ToString() );
		Analytics.CustomEvent( "TimeValidate", AnalyticsManager.analysisParametersDic);
	}
		
	/// <summary>
	/// 爆弾の使用
	/// </summary>
	public static void UseBomb(GameData gameData, int ownCount) {
		AnalyticsManager.analysisParametersDic.Clear();
		AnalyticsManager.analysisParametersDic.Add ("own_count", string.Format ("Count {0}", ownCount));
		Analytics.CustomEvent ("UseBomb", AnalyticsManager.analysisParametersDic);
	}

	/// <summary>
	/// Mathf.Log10で扱える「数字 ~ 数字未満までの間」とする集計の数字
	/// </summary>
	private static int GameMoneyCountMapping(int count)
	{
		// Thresholds must stay in ascending order for the counting loop below to work.
		int[] mapping = new int[]
		{
			0,
			1,
			2,
			3,
			5,
			8,
			12,
			20,
			30,
			50,
			80,
			120,
			200,
			300,
			500,
			800,
			1200,
			2000,
			3000,
			5000
		};

		int i = 0;

		for( ; i < mapping.Length && mapping[i] <= count; i++ );

		// The result is the number of thresholds less than or equal to count. Examples: 10 gives 6
		// (0, 1, 2, 3, 5, 8), 0 gives 1, a negative count gives 0, and 5000 or more gives 20.
		return i;
	}

	/// <summary>
	/// Mathf.Log10で扱える「数字 ~ 数字未満までの間」とする集計の数字
	/// </summary>
	private static int PlayTimeMapping(int days)
	{
		int[] mapping = new int[]
		{
			0,
			1,
			2,
			3,
			5,
			7,
			10,
			14,
			17,
			21,
			30,
			40,
			60,
			75,
			90,
			120,
			200,
			300,
			400
		};

		int i = 0;

		// Same counting as GameMoneyCountMapping: 400 or more days gives 19, and negative days
		// give 0.
		for( ; i < mapping.Length && mapping[i] <= days; i++ );

		return i;
	}

	private static int BounsCountMapping(int count)
	{
		// Examples: 100 stays 100, while 101 and 150 both become 101. So 101 means "over 100".
		return AnalyticsManager.bonusCountUpper < count ? AnalyticsManager.bonusCountUpper + 1 : count;
	}
}
