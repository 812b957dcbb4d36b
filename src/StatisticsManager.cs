using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Increments are buffered here on top of the values stored in GameData. Readers add both, and
/// UpdateStatistics folds the buffer into GameData.
/// </summary>
public class StatisticsManager : SingletonMonoBehaviour<StatisticsManager>
{
	// Serialize Field -------------------------------------
	// Achievement
	[SerializeField]
	private AchievementManager achievementManager;
	// ------------------------------------- Serialize Field

	// Private Field ----------------------------------------
	// Statistics, Management.
	private Dictionary<int, InfiniteFloat> statisticsDictionary = new Dictionary<int, InfiniteFloat>();
	// --------------------------------- Private Field

	// Public Method --------------------------------
	/// <summary>
	/// Pluss the variables from the statistics of the requested category.
	/// 指定したカテゴリの統計量を足し合わせる
	/// </summary>
	/// <param name="category">Category.</param>
	public void AddStatistics(StatisticsCategory category)
	{
		AddStatistics(category, InfiniteFloat.One);
	}

	/// <summary>
	/// 指定したカテゴリの統計量を足し合わせる
	/// </summary>
	/// <param name="category">カテゴリ</param>
	/// <param name="value">加算値</param>
	public void AddStatistics(StatisticsCategory category, InfiniteFloat value)
	{
		// Register data to statistics manager
		// 統計量登録
		int statisticsNumber = (int)category;
		GameData gameData = GameDataManager.GameData;
		if (!statisticsDictionary.ContainsKey(statisticsNumber))
		{
			// The first increment for a category creates its buffer entry at zero, so the += below
			// has a value to add to.
			statisticsDictionary.Add(statisticsNumber, InfiniteFloat.Zero);
		}
		// Achievements are checked against the stored total plus the whole buffer. For example, 10
		// stored and 3 buffered is checked as 13.
		statisticsDictionary[statisticsNumber] += value;
		// Conveyance to the achievement manager.
		// アチーブメントマネージャーに受け渡す。
		achievementManager.CheckAchievement(category, gameData.statisticsDictionary[statisticsNumber] + statisticsDictionary[statisticsNumber]);
	}

	/// <summary>
	/// 指定したカテゴリの統計量を、指定されたデータ以上だったら置き換える
	/// </summary>
	/// <param name="category">Category.</param>
	/// <param name="value">Value.</param>
	public void ReplaceMaxStatistics(StatisticsCategory category, int value)
	{
		// The int is passed on with 0.4 added, so 7 becomes 7.4. That is strictly greater than a
		// stored 7, so an equal whole value still replaces it.
		ReplaceMaxStatistics(category, InfiniteFloat.CreateInstance(value) + InfiniteFloat.CreateInstance(0.4f));
	}

	/// <summary>
	/// 指定したカテゴリの統計量を、指定されたデータ以上だったら置き換える
	/// </summary>
	/// <param name="category">Category.</param>
	/// <param name="value">Value.</param>
	public void ReplaceMaxStatistics(StatisticsCategory category, InfiniteFloat value)
	{
		GameData gameData = GameDataManager.GameData;
		int statisticsNumber = (int)category;
		// Only a strictly larger value is written, and only then is the achievement checked. This
		// writes to GameData directly, bypassing the buffer, and the category must already exist
		// there because the indexer is used without a key check.
		if (value > gameData.statisticsDictionary[statisticsNumber])
		{
			gameData.statisticsDictionary[statisticsNumber] = value;
			// アチーブメントマネージャーに受け渡す。
			achievementManager.CheckAchievement(category, value);
		}
	}

	/// <summary>
	/// Obtains statistics by specifying the requested category.
	/// 指定したカテゴリの統計量を取得する
	/// </summary>
	/// <returns>The statistics.</returns>
	/// <param name="category">Category.</param>
	public InfiniteFloat GetStatistics(StatisticsCategory category)
	{
		return GetStatistics((int)category);
	}

	/// <summary>
	/// 指定したカテゴリの統計量を取得する
	/// </summary>
	/// <returns>The statistics.</returns>
	/// <param name="category">カテゴリ</param>
	public InfiniteFloat GetStatistics(int category)
	{
		if (statisticsDictionary.ContainsKey(category))
		{
			return GameDataManager.GameData.statisticsDictionary[category] + statisticsDictionary[category];
		}
		else
		{
			return GameDataManager.GameData.statisticsDictionary[category];
		}
	}

	/// <summary>
	/// 	指定したカテゴリの統計量を取得する
	/// </summary>
	/// <returns>The statistics int.</returns>
	/// <param name="category">Category.</param>
	public int GetStatisticsInt(StatisticsCategory category)
	{
		return GetStatisticsInt((int)category);
	}

	/// <summary>
	/// 指定したカテゴリの統計量を取得する(int)
	/// </summary>
	/// <returns>The statistics int.</returns>
	/// <param name="category">カテゴリ</param>
	public int GetStatisticsInt(int category)
	{
		if (statisticsDictionary.ContainsKey(category))
		{
			// The sum is floored after adding. For example, 2.6 + 0.6 floors to 3, whereas
			// flooring each part first would give 2.
			return (GameDataManager.GameData.statisticsDictionary[category] + statisticsDictionary[category]).FloorToInt();
		}
		else
		{
			return GameDataManager.GameData.statisticsDictionary[category].FloorToInt();
		}
	}

	/// <summary>
	/// Apply Statistics to GameData.
	/// 統計量をGameDataに適用する
	/// </summary>
	public void UpdateStatistics()
	{
		GameData gameData = GameDataManager.GameData;
		foreach (KeyValuePair<int, InfiniteFloat> item in statisticsDictionary)
		{
			// Each buffered key must already exist in GameData, because += reads it first.
			gameData.statisticsDictionary[item.Key] += item.Value;
		}
		// Clearing after the merge stops the same increments from being counted twice by the
		// getters.
		statisticsDictionary.Clear();
	}
}
