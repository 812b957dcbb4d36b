/*
 * Holds a player's saved progress as a data contract whose members serialize under the fixed keys
 * "Data1" to "Data46", with timestamps kept as DateTime.ToBinary longs. The constructor sets
 * scalar defaults for a new player but leaves every collection null. OnDeserialized creates any
 * missing collection, seeding most with a -1 or empty-string placeholder entry, and pads the
 * statistics dictionary up to the current category range. The derived properties read these
 * collections and subtract or skip the placeholders, so they and Reincarnation expect
 * OnDeserialized to have run first. Reincarnation resets per-run progress to the same defaults the
 * constructor uses.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.Serialization;

/// <summary>
/// プレイヤーのゲーム進捗データ.
/// </summary>
[DataContract]
public class GameData
{
	/// <summary>
	/// These defaults are shared by the constructor and Reincarnation, so a new game and a
	/// reincarnated one start each level at the same value.
	/// </summary>
	const string DEFAULT_LAST_PLAYED_VERSION = "0.0";

	const int DEFAULT_STAGE_COUNT = 1;

	const int DEFAULT_ALDAFEN_LEVEL = 1;

	const int DEFAULT_BUFF_SKILL_POWERUP_LEVEL = 1;

	const int DEFAULT_BUFF_SKILL_POINTUP_LEVEL = 1;

	const int DEFAULT_SKILL_MACHINEGUN_LEVEL = 1;

	const int DEFAULT_SKILL_LASER_LEVEL = 1;

	const int DEFAULT_SKILL_CUTTER_LEVEL = 1;

	const int DEFAULT_BUFF_SKILL_CRITICAL_LEVEL = 1;

	/// <summary>
	/// プレイヤーの最終プレイバージョン.
	/// </summary>
	[DataMember(Name = "Data1")]
	public string lastPlayedVersion;

	/// <summary>
	/// 最終プレイ日時.
	/// </summary>
	[DataMember(Name = "Data2")]
	public long lastPlayTime;

	/// <summary>
	/// ステージ数.
	/// </summary>
	[DataMember(Name = "Data3")]
	public int stageCount;

	/// <summary>
	/// クリアしたステージ数.
	/// </summary>
	[DataMember(Name = "Data4")]
	public int clearedStageCount;

	/// <summary>
	/// フェーズ数.
	/// </summary>
	[DataMember(Name = "Data5")]
	public int phaseCount;

	/// <summary>
	/// ボスに敗北したかどうかを示す値.
	/// </summary>
	[DataMember(Name = "Data6")]
	public bool isDefeated;

	/// <summary>
	/// ポイント.
	/// </summary>
	[DataMember(Name = "Data7")]
	public InfiniteFloat point;

	/// <summary>
	/// 転生ポイント.
	/// </summary>
	[DataMember(Name = "Data8")]
	public InfiniteFloat reincarnationPoint;

	/// <summary>
	/// ナスレベル.
	/// </summary>
	[DataMember(Name = "Data9")]
	public int aldafenLevel;

	/// <summary>
	/// バフスキルのレベル.
	/// </summary>
	[DataMember(Name = "Data10")]
	public int buffSkillPowerUpLevel;

	/// <summary>
	/// ポイントアップのレベル.
	/// </summary>
	[DataMember(Name = "Data11")]
	public int buffSkillPointUpLevel;

	/// <summary>
	/// マシンガンレベル.
	/// </summary>
	[DataMember(Name = "Data12")]
	public int skillMachineGunLevel;

	/// <summary>
	/// レーザーレベル.
	/// </summary>
	[DataMember(Name = "Data13")]
	public int skillLaserLevel;

	/// <summary>
	/// カッターレベル.
	/// </summary>
	[DataMember(Name = "Data14")]
	public int skillCutterLevel;

	/// <summary>
	/// 会心レベル.
	/// </summary>
	[DataMember(Name = "Data15")]
	public int buffSkillCriticalLevel;

	/// <summary>
	/// スキル成長データ.
	/// </summary>
	[DataMember(Name = "Data16")]
	public Dictionary<int, SkillPlayData> skillPlayDataDictionary;

	/// <summary>
	/// コンパニオンレベル.
	/// </summary>
	[DataMember(Name = "Data17")]
	public Dictionary<int, int> companionLevelDictionary;

	/// <summary>
	/// 転生アクセサリレベル.
	/// </summary>
	[DataMember(Name = "Data18")]
	public Dictionary<int, int> reincarnationAccessoryLevelDictionary;

	/// <summary>
	/// 戻ってきたとき用のボーナスを獲得した時刻.
	/// </summary>
	[DataMember(Name = "Data19")]
	public long comebackBonusTime;

	/// <summary>
	/// 最後に time ボーナスを受け取った時刻.
	/// </summary>
	[DataMember(Name = "Data20")]
	public long lastkBonusReceivedTime;

	/// <summary>
	/// 最後にデイリーボーナスを受け取った時刻.
	/// </summary>
	[DataMember(Name = "Data21")]
	public long lastDailyBonusTime;

	/// <summary>
	/// 衣装ID.
	/// </summary>
	[DataMember(Name = "Data22")]
	public int costumeId;

	/// <summary>
	/// 転生回数.
	/// </summary>
	[DataMember(Name = "Data23")]
	public int reincarnationCount;

	/// <summary>
	/// ミッションの完了回数.
	/// </summary>
	[DataMember(Name = "Data24")]
	public Dictionary<int, int> missionDictionary;

	/// <summary>
	/// Like the other long time fields, this holds a DateTime.ToBinary value; the constructor sets
	/// it to DateTime.MinValue, so it starts out earlier than any real time.
	/// </summary>
	[DataMember(Name = "Data25")]
	public long nextMissionAddTime;

	/// <summary>
	/// 統計データ.
	/// </summary>
	[DataMember(Name = "Data26")]
	public Dictionary<int, InfiniteFloat> statisticsDictionary;

	/// <summary>
	/// プレイを開始した時刻.
	/// </summary>
	[DataMember(Name = "Data27")]
	public long beginPlayTime;

	/// <summary>
	/// 受け取り済みのアチーブメントIDリスト.
	/// </summary>
	[DataMember(Name = "Data28")]
	public List<int> receivedAchievementIdList;

	/// <summary>
	/// 爆弾の所持数.
	/// </summary>
	[DataMember(Name = "Data29")]
	public int bombItemCount;

	/// <summary>
	/// ポイント2倍のスペシャルアイテムを使用しているかどうかを示す値.
	/// </summary>
	[DataMember(Name = "Data30")]
	public bool isEnableSpecialItemDoublePoint;

	/// <summary>
	/// 自動タップのスペシャルアイテムの残り時間.
	/// </summary>
	[DataMember(Name = "Data31")]
	public float remainingTimeSpecialItemAutoTap;

	/// <summary>
	/// 連続受け取りしたデイリーボーナスの数.
	/// </summary>
	[DataMember(Name = "Data32")]
	public int dailyBonusCount;

	/// <summary>
	/// 既に獲得した転生アクセサリID.
	/// </summary>
	[DataMember(Name = "Data33")]
	public List<int> reincarnationAccessoryGachaResultIdList;

	/// <summary>
	/// 戻ってきたときボーナスの差分.
	/// </summary>
	[DataMember(Name = "Data34")]
	public float comebackBonusTimeDiff;

	/// <summary>
	/// 最後にVIPの報酬を受け取るポップアップを表示した時間.
	/// </summary>
	[DataMember(Name = "Data35")]
	public long lastShowedVipReward;

	/// <summary>
	/// 衣装レベル.
	/// </summary>
	[DataMember(Name = "Data36")]
	public Dictionary<int, int> costumeLevelDictionary;

	/// <summary>
	/// 衣装ガチャチケット.
	/// </summary>
	[DataMember(Name = "Data37")]
	public int costumeTicketCount;

	/// <summary>
	/// 頭装備ID(CostumeData.Id).
	/// </summary>
	[DataMember(Name = "Data38")]
	public int costumeHeadgearId;

	/// <summary>
	/// スペシャルパックを購入したことがあるかどうかを示す値.
	/// </summary>
	[DataMember(Name = "Data39")]
	public bool isPurchasedSpecialPack;

	/// <summary>
	/// コンパニオンの最大レベル.
	/// </summary>
	[DataMember(Name = "Data40")]
	public Dictionary<int, int> companionMaxLevelDictionary;

	/// <summary>
	/// 既に見たカットイン.
	/// </summary>
	[DataMember(Name = "Data41")]
	public List<string> showedCutInList;

	/// <summary>
	/// 見ていないカットインの表示リストの最初のID.
	/// </summary>
	[DataMember(Name = "Data42")]
	public int watchingCutInFirstId;

	/// <summary>
	/// 広告を消していたかどうかを示す値.
	/// </summary>
	[DataMember(Name = "Data43")]
	public bool isDeleteAd;

	/// <summary>
	/// スキップ広告を見たことがあるかどうかを示す値.
	/// </summary>
	[DataMember(Name = "Data44")]
	public bool isSkipRewardVideo;

	/// <summary>
	/// 最後に自分の転生アクセサリを継承した時刻.
	/// </summary>
	[DataMember(Name = "Data45")]
	public long lastInheritanceTime;

	/// <summary>
	/// 最後に開始したTutorialの種類.
	/// </summary>
	[DataMember(Name = "Data46")]
	public TutorialType lastTutorialType;

	#region 初期化処理
	public GameData()
	{
		this.lastPlayedVersion = DEFAULT_LAST_PLAYED_VERSION;
		// ToBinary also stores the DateTime Kind, so FromBinary later restores a UTC value that
		// can be converted to local time.
		this.lastPlayTime = DateTime.UtcNow.ToBinary();
		this.stageCount = DEFAULT_STAGE_COUNT;

		this.aldafenLevel = DEFAULT_ALDAFEN_LEVEL;
		this.buffSkillPowerUpLevel = DEFAULT_BUFF_SKILL_POWERUP_LEVEL;
		this.buffSkillPointUpLevel = DEFAULT_BUFF_SKILL_POINTUP_LEVEL;
		this.skillMachineGunLevel = DEFAULT_SKILL_MACHINEGUN_LEVEL;
		this.skillLaserLevel = DEFAULT_SKILL_LASER_LEVEL;
		this.skillCutterLevel = DEFAULT_SKILL_CUTTER_LEVEL;
		this.buffSkillCriticalLevel = DEFAULT_BUFF_SKILL_CRITICAL_LEVEL;
		this.comebackBonusTime = DateTime.UtcNow.ToBinary();
		this.lastkBonusReceivedTime = DateTime.UtcNow.ToBinary();
		// MinValue makes IsReceivableDailyBonus true on the first check, because any current date
		// is later than it.
		this.lastDailyBonusTime = DateTime.MinValue.ToBinary();
		this.costumeId = Const.DefaultCostumeId;

		this.nextMissionAddTime = DateTime.MinValue.ToBinary();
		this.beginPlayTime = DateTime.UtcNow.ToBinary();

		// Starts at -1 rather than 0; code that reads this field sees a negative value until it is
		// set elsewhere.
		this.remainingTimeSpecialItemAutoTap = -1f;
		this.costumeHeadgearId = Const.DefaultCostumeHeadgearId;

		this.lastInheritanceTime = DateTime.MinValue.ToBinary();
		this.lastTutorialType = TutorialType.None;
	}

	/// <summary>
	/// 現在の転生アクセサリ数.
	/// </summary>
	/// <value>The reincarnation accessory count.</value>
	public int ReincarnationAccessoryCount
	{
		get
		{
			// The -1 placeholder added by OnDeserialized is one of the entries, so it is
			// subtracted: {-1:-1, 3:2, 5:1} gives 2.
			return this.reincarnationAccessoryLevelDictionary.Count - 1;
		}
	}

	/// <summary>
	/// 転生アクセサリを獲得したガチャの合計回数.
	/// </summary>
	/// <value>The reincarnation accessory total gacha count.</value>
	public int ReincarnationAccessoryTotalGachaCount
	{
		get
		{
			var count = 0;
			foreach (var data in this.reincarnationAccessoryLevelDictionary)
			{
				// The placeholder's value of -1 is included in the sum: {-1:-1, 3:2, 5:1} gives -1
				// + 2 + 1 = 2.
				count += data.Value;
			}
			return count;
		}
	}

	/// <summary>
	/// ミッション達成数.
	/// </summary>
	/// <value>The mission count.</value>
	public int MissionCount
	{
		get
		{
			// Subtracts the -1 placeholder entry, as in ReincarnationAccessoryCount.
			return this.missionDictionary.Count - 1;
		}
	}

	/// <summary>
	/// 爆弾を持っているかどうかを示す値.
	/// </summary>
	/// <value><c>true</c> if has bomb; otherwise, <c>false</c>.</value>
	public bool HasBomb
	{
		get
		{
			return this.bombItemCount > 0;
		}
	}

	/// <summary>
	/// 衣装ガチャの合計回数.
	/// </summary>
	/// <value>The costume gacha total count.</value>
	public int CostumeGachaTotalCount
	{
		get
		{
			var count = 0;
			foreach (var data in this.costumeLevelDictionary)
			{
				// The default costume and headgear entries are seeded at level 1 by
				// OnDeserialized, so they are skipped: {default:1, headgear:1, 7:3} gives 3.
				if (data.Key == Const.DefaultCostumeId ||
				    data.Key == Const.DefaultCostumeHeadgearId)
				{
					continue;
				}
				count += data.Value;
			}
			return count;
		}
	}

	/// <summary>
	/// 衣装ガチャチケットを持っているかどうかを示す値
	/// </summary>
	/// <value><c>true</c> if has costume ticket; otherwise, <c>false</c>.</value>
	public bool HasCostumeTicket
	{
		get
		{
			return this.costumeTicketCount > 0;
		}
	}

	/// <summary>
	/// デイリーボーナスを受け取り可能かどうかを示す値.
	/// </summary>
	/// <value><c>true</c> if is receivable daily bonus; otherwise, <c>false</c>.</value>
	public bool IsReceivableDailyBonus
	{
		get
		{
			// Compares local calendar dates, not elapsed hours: a bonus taken at 23:50 local time
			// is receivable again at 00:10 the next day.
			return DateTime.Now.Date > DateTime.FromBinary(this.lastDailyBonusTime).ToLocalTime().Date;
		}
	}

	/// <summary>
	/// 既に獲得した転生アクセサリIDリストをリセットする.
	/// </summary>
	public void ResetReincarnationAccessoryGachaResultIdList()
	{
		this.reincarnationAccessoryGachaResultIdList.Clear();
		// Puts back the -1 placeholder, so the list has the same shape OnDeserialized gives it;
		// the list must already exist.
		this.reincarnationAccessoryGachaResultIdList.Add(-1);
	}

	/// <summary>
	/// デシリアライズ成功時のコールバック.
	/// </summary>
	public void OnDeserialized()
	{
		// コンパニオンレベルの辞書が存在していない場合は新規に作成する
		if (this.companionLevelDictionary == null)
		{
			// Only collections that are null are replaced, so data loaded from a save is kept. The
			// -1 placeholder means a new dictionary is never empty.
			this.companionLevelDictionary = new Dictionary<int, int>();
			this.companionLevelDictionary.Add(-1, -1);
		}

		// コンパニオンの最大レベルが存在していない場合は新規に作成する
		if (this.companionMaxLevelDictionary == null)
		{
			this.companionMaxLevelDictionary = new Dictionary<int, int>();
			this.companionMaxLevelDictionary.Add(-1, -1);
		}

		// 転生アクセサリレベルの辞書が存在していない場合は新規に作成する
		if (this.reincarnationAccessoryLevelDictionary == null)
		{
			this.reincarnationAccessoryLevelDictionary = new Dictionary<int, int>();
			this.reincarnationAccessoryLevelDictionary.Add(-1, -1);
		}

		// スキル成長データの辞書が存在していない場合は新規に作成する
		if (this.skillPlayDataDictionary == null)
		{
			this.skillPlayDataDictionary = new Dictionary<int, SkillPlayData>();
			this.skillPlayDataDictionary.Add(-1, new SkillPlayData());
		}

		// ミッションの進行状況の辞書が存在していない場合は新規に作成する
		if (this.missionDictionary == null)
		{
			this.missionDictionary = new Dictionary<int, int>();
			this.missionDictionary.Add(-1, -1);
		}

		// 不足している統計データを追加する
		if (this.statisticsDictionary == null)
		{
			this.statisticsDictionary = new Dictionary<int, InfiniteFloat>();
		}
		// Starts at Count + 1, so it assumes the existing keys run 1..Count without gaps; a gap
		// would make Add hit an existing key and throw. With Count 3, keys 4 up to TotalPlayTime -
		// 1 are added. Key 0 and TotalPlayTime itself are never added here.
		for (var i = this.statisticsDictionary.Count + 1; i < (int)StatisticsCategory.TotalPlayTime; i++)
		{
			if (((StatisticsCategory)i).IsIntValue())
			{
				// Categories whose IsIntValue returns true start from
				// InfiniteFloat.CreateInstance(0.4f); all others start from InfiniteFloat.Zero.
				this.statisticsDictionary.Add(i, InfiniteFloat.CreateInstance(0.4f));
			}
			else
			{
				this.statisticsDictionary.Add(i, InfiniteFloat.Zero);
			}
		}

		// アチーブメントのリストが存在していない場合は新規に作成する
		if (this.receivedAchievementIdList == null)
		{
			this.receivedAchievementIdList = new List<int>();
			this.receivedAchievementIdList.Add(-1);
		}

		// 消化した転生アクセサリガチャの結果のリストが存在していない場合は新規に作成する
		if (this.reincarnationAccessoryGachaResultIdList == null)
		{
			this.reincarnationAccessoryGachaResultIdList = new List<int>();
			this.reincarnationAccessoryGachaResultIdList.Add(-1);
		}

		// 衣装レベルの辞書が存在していない場合は新規に作成する
		if (this.costumeLevelDictionary == null)
		{
			this.costumeLevelDictionary = new Dictionary<int, int>();
			// Unlike the -1 placeholders, these are real entries: the default costume and headgear
			// start at level 1. CostumeGachaTotalCount leaves them out.
			this.costumeLevelDictionary.Add(Const.DefaultCostumeId, 1);
			this.costumeLevelDictionary.Add(Const.DefaultCostumeHeadgearId, 1);
		}

		// 読み終わったカットインのリストが存在していない場合は新規に作成する
		if (this.showedCutInList == null)
		{
			this.showedCutInList = new List<string>();
			// The placeholder here is string.Empty, since this list holds strings.
			this.showedCutInList.Add(string.Empty);
		}
	}
	#endregion

	#region リセット処理
	/// <summary>
	/// リインカネーション.
	/// </summary>
	public void Reincarnation(InfiniteFloat addReincarnationPoint)
	{
		// The new run starts at stage 1 plus GameLogic.StageSkipCount(), so with a skip count of 4
		// it begins at stage 5. clearedStageCount is not reset.
		this.stageCount = DEFAULT_STAGE_COUNT + GameLogic.StageSkipCount();
		this.phaseCount = 0;
		this.isDefeated = false;
		this.point = GameLogic.PointAfterReincarnationCount();
		// Reincarnation points add to the existing total instead of resetting. Fields not touched
		// here, such as costumes, missions, statistics and accessory levels, carry over.
		this.reincarnationPoint += addReincarnationPoint;
		this.aldafenLevel = DEFAULT_ALDAFEN_LEVEL;

		this.buffSkillPowerUpLevel = DEFAULT_BUFF_SKILL_POWERUP_LEVEL;
		this.buffSkillPointUpLevel = DEFAULT_BUFF_SKILL_POINTUP_LEVEL;
		this.skillMachineGunLevel = DEFAULT_SKILL_MACHINEGUN_LEVEL;
		this.skillLaserLevel = DEFAULT_SKILL_LASER_LEVEL;
		this.skillCutterLevel = DEFAULT_SKILL_CUTTER_LEVEL;
		this.buffSkillCriticalLevel = DEFAULT_BUFF_SKILL_CRITICAL_LEVEL;
		// The dictionary is cleared and its -1 placeholder put back, matching what OnDeserialized
		// creates; the dictionary must already exist.
		this.companionLevelDictionary.Clear();
		this.companionLevelDictionary.Add(-1, -1);
		this.skillPlayDataDictionary.Clear();
		this.skillPlayDataDictionary.Add(-1, new SkillPlayData());
		this.isEnableSpecialItemDoublePoint = false;

		// Incremented last, after the GameLogic calls above have computed the new stage and point
		// values.
		this.reincarnationCount++;
	}
	#endregion
}
