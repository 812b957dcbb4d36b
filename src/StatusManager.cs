using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Damage gathered during one second, kept separately for the player and for companions.
/// </summary>
public class DPSSet
{
	public InfiniteFloat playerDPS = InfiniteFloat.Zero;
	public InfiniteFloat companionDPS = InfiniteFloat.Zero;
}

public class StatusManager : SingletonMonoBehaviour<StatusManager>
{
	// Id of UI
	private static readonly int PlayerDPSTextFormatId = 16001; 
	private static readonly int CompanionDPSTextFormatId = 16002;

	// Serialize Field -------------------------------------
	// Text
	[SerializeField] private Text[] playerDPSTextArray;
	[SerializeField] private Text[] companionDPSTextArray;
	// ------------------------------------- Serialize Field

	// Private Field ----------------------------------------
	private string playerDPSTextFormat;
	private string companionDPSTextFormat;

	// Average dps out of several times.
	// DPSを何回分か平均したもの
	private List<DPSSet> dpsList = new List<DPSSet>();

	// 計測中のDPS
	// DPS data being measured
	private DPSSet latestDPSSet = new DPSSet();

	// Count
	// 計測用
	private float timer = 1f;
	// --------------------------------- Private Field

	void Awake()
	{
		if (CheckInstance())
		{
			return;
		}
		playerDPSTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(PlayerDPSTextFormatId);
		companionDPSTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(CompanionDPSTextFormatId);

		// The set being filled is also in the averaging list, so the most recent second is part of
		// every average.
		dpsList.Add(latestDPSSet);
	}

	/// <summary>
	/// Records the damage.
	/// ダメージを記録するメソッド
	/// </summary>
	/// <param name="damage">Damege.</param>
	public void AddPlayerDamage(InfiniteFloat damage)
	{
		latestDPSSet.playerDPS += damage;
	}

	/// <summary>
	/// Records the damage.
	/// ダメージを記録するメソッド
	/// </summary>
	/// <param name="damage">Damege.</param>
	public void AddCompanionDamage(InfiniteFloat damage)
	{
		latestDPSSet.companionDPS += damage;
	}
	
	void LateUpdate()
	{
		timer += Time.deltaTime;
		// The timer starts at 1, so the first frame updates at once. Subtracting 1 instead of
		// zeroing keeps any overshoot, so ticks stay about one second apart.
		if (timer >= 1)
		{
			timer--;
			// 平均の算出
			// Calculation of average
			InfiniteFloat playerDps = InfiniteFloat.Zero;
			InfiniteFloat companionDPS = InfiniteFloat.Zero;
			foreach (DPSSet set in dpsList)
			{
				playerDps += set.playerDPS;
				companionDPS += set.companionDPS;
			}
			// This averages at most five one-second sets. For example, sets of 10, 20 and 30 show
			// 20.
			playerDps /= dpsList.Count;
			companionDPS /= dpsList.Count;

			// UI.
			string playerTextTmp = string.Format(playerDPSTextFormat, SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(playerDps));
			foreach (Text item in playerDPSTextArray)
			{
				item.text = playerTextTmp;
			}
			string companionTextTmp = string.Format(companionDPSTextFormat, SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(companionDPS));
			foreach (Text item in companionDPSTextArray)
			{
				item.text = companionTextTmp;
			}

			// Update statistics
			//統計の更新
			SingletonMonoBehaviour<StatisticsManager>.Instance.ReplaceMaxStatistics(StatisticsCategory.DPS, playerDps + companionDPS);

			// Once five sets exist, the oldest is reset and reused as the new current set. This
			// keeps the window at five without allocating.
			if (dpsList.Count >= 5)
			{
				// Normal-time process.
				// 通常時の処理
				DPSSet data = dpsList[0];
				dpsList.RemoveAt(0);
				// Reset.
				// リセット
				data.playerDPS.Reset();
				data.companionDPS.Reset();
				// transfer.
				// 受け渡し
				latestDPSSet = data;
				// Move to the end of the elements
				// 要素の最後尾に移動
				dpsList.Add(data);
			}
			else
			{
				// Temporary change（Number of Elements 5 or less）.
				// 一時的な変更（要素数5以下）
				latestDPSSet = new DPSSet();
				dpsList.Add(latestDPSSet);
			}
		}
	}
}
