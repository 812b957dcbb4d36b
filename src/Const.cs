/*
 * Gathers fixed game settings in one static class: tuning numbers, key strings, dialog scene
 * names, data sheet names, contact and store links, and two methods that build share text and an
 * inquiry mail body. The sheet name strings are reused to build two SheetData arrays, one for game
 * data sheets and one for language sheets. Apart from three const character IDs, every value is a
 * static readonly field. These fields are set once during type initialization, in the order
 * written, and the arrays at the end rely on that order.
 */
using UnityEngine;

public static class Const {
	// 定数
	public const int CharacterIdKonasu = 1; // ナスコ
	/// <summary>
	/// This ID and the ones on the lines just before and after it are const, so their values are
	/// compiled into every place that uses them, and changing one means rebuilding that code.
	/// </summary>
	public const int CharacterIdNasukami = 2; // 茄子チャン
	public const int CharacterIdNeko = 8;
	/// <summary>
	/// From here on the numbers are static readonly. They cannot be reassigned after type
	/// initialization, but they are not compile-time constants, so they cannot serve as switch case
	/// labels, attribute arguments or default parameter values.
	/// </summary>
	public static readonly int StageLimit = 300; // ステージ上限
	public static readonly int PhaseCount = 100; // フェーズ数
	public static readonly int PhasePointEnemy = 7; // フェーズポイントメインエネミー
	public static readonly int PhasePointSubEnemy = 2; // フェーズポイントサブエネミー
	public static readonly int MaxSubEnemyCount = 4; // 最大サブエネミー出現数
	public static readonly float BossBattleTime = 30f; // ボス戦の制限時間
	public static readonly float UnUsableBombTime = 5f; // ボム使用不可時間
	public static readonly float BombConfirmTime = 5f; // ボム実施確認時間
	public static readonly int ReincarnableStageCount = 31; // 転生可能となるまでのステージクリア回数
	public static readonly int ReincarnableStageBlockSize = 5; // 転生可能とならなくなる際のブロックサイズ
	public static readonly float MinComebackBonusTime = 60f; // カムバックボーナス最低時間
	public static readonly float MaxComebackBonusTime = 14400f; // カムバックボーナス最大時間
	public static readonly float MinBonusIntervalTime = 180f; // ボーナス実施最低インターバル時間
	public static readonly float BonusIntervalTime = 900f; // ボーナス実施インターバル時間
	public static readonly int MaxMissionCount = 3; // ミッション最大数
	public static readonly float MissionIntervalTime = 21600f; // ミッション更新インターバル時間
	public static readonly float SpecialItemAutoTapTime = 3600f; // 拾う系アイテム自動取得時間
	public static readonly float SleepTime = 120f; // アプリスリープ時間
	public static readonly int UpgradeCriticalLevelLimit = 20; // クリティカルアップグレードレベル上限
	/// <summary>
	/// Unlock levels rise in this order: laser 50, machine gun 100, power-up 170, critical 250,
	/// point-up 290, cutter 350.
	/// </summary>
	public static readonly int SkillLockLevelLaser = 50; // レーザースキル解放レベル
	public static readonly int SkillLockLevelMachineGun = 100; // マシンガンスキル解放レベル
	public static readonly int SkillLockLevelPowerUp = 170; // パワーアップスキル解放レベル
	public static readonly int SkillLockLevelCritical = 250; // クリティカルスキル解放レベル
	public static readonly int SkillLockLevelPointUp = 290; // ポントアップスキル解放レベル
	public static readonly int SkillLockLevelCutter = 350; // カッタースキル解放レベル
	public static readonly float SkillPowerUpEffectiveTime = 30f; // パワーアップスキル効果時間
	public static readonly float SkillPointUpEffectiveTime = 60f; // ポイントアップスキル効果時間
	public static readonly float SkillMachineGunEffectiveTime = 3f; // マシンガンスキル効果時間
	public static readonly float SkillCutterEffectiveTime = 10f; // カッタースキル効果時間
	public static readonly float SkillCriticalUpEffectiveTime = 30f; // クリティカルアップスキル効果時間
	/// <summary>
	/// Written as 1 / 100f so the division is done in float and gives 0.01. With 1 / 100 both
	/// operands would be int and the result would be 0. The stored value is a fraction of one, not
	/// a number out of 100.
	/// </summary>
	public static readonly float DefaultCriticalPercentage = 1 / 100f; // デフォルトクリティカル発生確率
	public static readonly float SkillCoolDownTimeLaser = 600f; // レーザースキルクールダウン時間
	public static readonly float SkillCoolDownTimeMachineGun = 360f; // マシンガンスキルクールダウン時間
	public static readonly float SkillCoolDownTimePowerUp = 1800f; // パワーアップスキルクールダウン時間
	public static readonly float SkillCoolDownTimeCritical = 900f; // クリティカルスキルクールダウン時間
	public static readonly float SkillCoolDownTimePointUp = 1800f; // ポイントアップスキルクールダウン時間
	public static readonly float SkillCoolDownTimeCutter = 1200f; // カッタースキルクールダウン時間
	public static readonly int SpecialItemCostEarnPointNow = 60; // すぐに拾う特別アイテム使用費用
	public static readonly int SpecialItemCostSkillRecovery = 30; // スキル即時回復特別アイテム使用費用
	public static readonly int SpecialItemCostAutoTap = 30; // 拾う系アイテム自動取得特別アイテム使用費用
	public static readonly int SpecialItemCostDoublePoint = 100; // ポイント倍増ブースト特別アイテム使用費用
	public static readonly int SpecialItemCostBomb = 150; // ボム特別アイテム使用費用
	public static readonly int SpecialItemAddBombCount = 2; // ボム取得数
	public static readonly int ReincarnationAccessoryGachaPoolCount = 2; // 転生アクセサリーガチャ輩出数
	public static readonly float ReincarnationAccessoryPointAfter = 10f; // 転生アクセWO反映後の固定割合
	public static readonly float VipRewardIntervalTime = 3600f; // VIPボーナス待機時間
	public static readonly int ShareBonus = 10; // シェアで得られる小枝の数
	public static readonly int CostumeGachaCost = 400; // コスチュームガチャ費用
	public static readonly int CostumeGachaTicketCost = 1; // コスチュームガチャチケット消費数
	public static readonly int MaxCostumeLevel = 5; // コスチュームの最大レベル
	public static readonly int MaxPointEffectCount = 10; // ポイントエフェクト表示最大数
	/// <summary>
	/// The product 10 × 24 × 60 × 60 is computed in float as 864000, which is ten days if these
	/// times count seconds.
	/// </summary>
	public static readonly float InheritanceLimitTime = 10f * 24f * 60f * 60f; // 引き継ぎ時間期限
	public static readonly float ShotRandomRotate = 8f; // 弾発射時の回転
	public static readonly float ShotRandomAngle = 22f; // 弾射出時の着弾角度調整
	public static readonly float PeriodicSaveTime = 60f; // 定期的なセーブを行う間隔時間
	public static readonly float PeriodicUnloadAssetsTime = 123f; // 定期的なアセットアンロードを行う間隔時間
	public static readonly int BonusSubEnemyID = 666; // ボーナスタップ出現サブエネミー固定ID

	public static readonly int DefaultCostumeId = 1002; // デフォルトで装備するコスチュームID
	public static readonly int DefaultCostumeHeadgearId = 1; // デフォルトで装備する頭飾りID

	/// <summary>
	/// Each tag string equals its field name. Renaming a field leaves its string unchanged, while
	/// editing a string changes the key that every reader of that field gets.
	/// </summary>
	public static readonly string FirstPlayTag = "FirstPlay"; // 初回起動判定タグ
	public static readonly string ReplayStoryTag = "ReplayStory"; // ストーリー再生判定タグ
	public static readonly string TransitionFromLandscapeSceneTag = "TransitionFromLandscapeScene"; // ランドスケープシーンからの遷移判定タグ
	public static readonly string ScreenRotateStateTag = "ScreenRotateState"; // スクリーンの回転状態取得タグ
	public static readonly string GameDataTag = "GameData"; // セーブデータ判定タグ
	public static readonly string LastShareDateTag = "LastShareDate"; // 最後に共有した日時判定タグ
	public static readonly string PlayerUpCountTag = "PlayerUpCount"; // プレイヤー取得アップグレード数保持タグ
	public static readonly string CompanionUpCountTag = "CompanionUpCount"; // コンパニオン取得アップグレード数保持タグ
	public static readonly string ReincarnationTag = "Reincarnation"; // 転生回数保持タグ
	public static readonly string LanguageDataTypeTag = "LanguageDataType"; // 言語データタイプ保持タグ
	public static readonly string GS2AccountIDTag = "GS2AccountID"; // GS2用アカウントID保持タグ
	public static readonly string GS2AccountPASSTag = "GS2AccountPASS"; // GS2用アカウントパスワード保持タグ
	public static readonly string LocalNotificationTag = "LocalNotification"; // ローカルプッシュ通知保持タグ
	public static readonly string LowPowerTag = "LowPower"; // 省電力保持タグ
	public static readonly string ReleasedVersionTag = "ReleasedVersion"; // リリースバージョン
	public static readonly string NCMBDataObjectIdTag = "NCMBDataObjectId"; // NCMB用データオブジェクトID保持タグ

	public static readonly string PresentDialog = "PresentDialog"; // プレゼントダイアログのシーン名
	public static readonly string RankingDialog = "RankingDialog"; // ランキングダイアログのシーン名
	public static readonly string RegularlyBonusConfirmDialog = "RegularlyBonusConfirmDialog"; // 定期ボーナス確認ダイアログのシーン名
	public static readonly string ReincarnationAccessoryDescriptionDialog = "ReincarnationAccessoryDescriptionDialog"; // 転生アクセサリー説明ダイアログのシーン名
	public static readonly string ReincarnationAccessoryDetailsDialog = "ReincarnationAccessoryDetailsDialog"; // 転生アクセサリー詳細ダイアログのシーン名
	public static readonly string ReincarnationAccessoryTradeDialog = "ReincarnationAccessoryTradeDialog"; // 転生アクセサリー交換ダイアログのシーン名
	public static readonly string ReincarnationConfirmDialog = "ReincarnationConfirmDialog"; // 転生確認ダイアログのシーン名

	/// <summary>
	/// Each sheet name string here is used again in BaseSheetNameList, where the one-argument
	/// SheetData constructor copies it into both name and className.
	/// </summary>
	public static readonly string CutInDataSheet = "CutInData"; // カットインシート名
	public static readonly string CharacterDataSheet = "CharacterData"; // キャラクターデータシート名
	public static readonly string CostumeDataSheet = "CostumeData"; // コスチュームデータシート名
	public static readonly string CompanionDataSheet = "CompanionData"; // コンパニオンデータシート名
	public static readonly string CompanionEvolutionDataSheet = "CompanionEvolutionData"; // コンパニオン進化データシート名
	public static readonly string CompanionSkillDataSheet = "CompanionSkillData"; // コンパニオンスキルデータシート名
	public static readonly string ReincarnationAccessoryDataSheet = "ReincarnationAccessoryData"; // 転生アクセサリーシート名
	public static readonly string EnemyDataSheet = "EnemyData"; // エネミーデータシート名
	public static readonly string SubEnemyDataSheet = "SubEnemyData"; // サブエネミーデータシート名
	public static readonly string BossDataSheet = "BossData"; // ボスデータシート名
	public static readonly string AreaDataSheet = "AreaData"; // エリアデータシート名
	public static readonly string StageDataSheet = "StageData"; // ステージデータシート名
	public static readonly string StageEnemyDataSheet = "StageEnemyData"; // ステージエネミーデータシート名
	public static readonly string MissionDataSheet = "MissionData"; // ミッションデータシート名
	public static readonly string AchievementDataSheet = "AchievementData"; // 実績データシート名
	public static readonly string RegularlyBonusDataSheet = "RegularlyBonusData"; // 定期的なボーナスデータシート名
	public static readonly string DailyBonusDataSheet = "DailyBonusData"; // 日ごとに実施するボーナスデータシート名
	public static readonly string BonusDataSheet = "BonusData"; // ボーナスデータシート名
	public static readonly string CriticalDataSheet = "CriticalData"; // クリティカルデータシート名
	
	/// <summary>
	/// Language sheets come in three groups of three, for text, UI text and notice text, each
	/// listed Japanese, English, Chinese. LanguageSheetNameList keeps the same order.
	/// </summary>
	public static readonly string LangJapanDataSheet = "LangJapanData"; // 日本語テキストデータシート名
	public static readonly string LangEnglishDataSheet = "LangEnglishData"; // 英語テキストデータシート名
	public static readonly string LangChinaDataSheet = "LangChinaData"; // 中国語テキストデータシート名
	public static readonly string UILangJapanDataSheet = "UILangJapanData"; // 日本語UIテキストデータシート名
	public static readonly string UILangEnglishDataSheet = "UILangEnglishData"; // 英語UIテキストデータシート名
	public static readonly string UILangChinaDataSheet = "UILangChinaData"; // 中国語UIテキストデータシート名
	public static readonly string NecoLangJapanDataSheet = "NecoLangJapanData"; // 日本語お知らせテキストデータシート名
	public static readonly string NecoLangEnglishDataSheet = "NecoLangEnglishData"; // 英語お知らせテキストデータシート名
	public static readonly string NecoLangChinaDataSheet = "NecoLangChinaData"; // 中国語お知らせテキストデータシート名
	// 文字列
	public static string ShareText () {
		// Joins the four share lines with Environment.NewLine, which differs by platform.
		// string.Format then fills {0} with ShareURLiOS and {1} with ShareURLAndroid. Any literal
		// brace added to these texts must be doubled, or string.Format throws FormatException.
		string formatText = _ShareText;
		formatText = formatText + System.Environment.NewLine + _ShareIOSText;
		formatText = formatText + System.Environment.NewLine + _ShareAndroidText;
		formatText = formatText + System.Environment.NewLine + _ShareTagText;
		return string.Format (formatText, ShareURLiOS, ShareURLAndroid);
	}
	/// <summary>
	/// These texts are read only when ShareText runs, after type initialization has set them, so
	/// their place after the method does not matter.
	/// </summary>
	private static readonly string _ShareText = "私、茄子で飛びます。";
	/// <summary>
	/// The digit in each placeholder picks the argument, so the lines can be reordered as long as
	/// {0} stays with iOS and {1} with Android.
	/// </summary>
	private static readonly string _ShareIOSText = "iOS：{0}";
	private static readonly string _ShareAndroidText = "Android：{1}";
	private static readonly string _ShareTagText = "#flynasu";
	/// <summary>
	/// Builds the inquiry mail body: three leading newlines leave blank lines above a divider,
	/// followed by device model, OS, app version and the language from GetDeviceLanguageDataType.
	/// The labels are padded so the colons line up. Lines break with a literal newline escape
	/// rather than Environment.NewLine, and the LanguageManager singleton is read on every call.
	/// </summary>
	public static string MailBody () {
		string deviceModel = SystemInfo.deviceModel;
		// お問い合わせメール送信先内容
		return string.Format ("\n\n\n---------端末情報---------\nDevice   : {0}\nOS       : {1}\nVer      : {2}\nLanguage : {3}\n", deviceModel, SystemInfo.operatingSystem, Application.version, SingletonMonoBehaviour<LanguageManager>.Instance.GetDeviceLanguageDataType());
	}
	public static readonly string PolicyURL = "http://www.studio-sample.example/public/privacy/"; // プライバシーポリシーURL
	public static readonly string TokushoURL = "http://www.studio-sample.example/public/tokusyouho/"; // 特商法準拠表記URL
	public static readonly string LicenseURL = "http://www.studio-sample.example/public/license/aldafen/"; // ライセンスURL
	public static readonly string HelpURL = "http://www.studio-sample.example/public/help/aldafen/"; // ヘルプURL
	public static readonly string ShareURLiOS = "https://itunes.apple.com/app/id0000000000"; // iOSストアURL
	public static readonly string ShareURLAndroid = "https://play.google.com/store/apps/details?id=com.example.aldafen"; // AndroidストアURL
	public static readonly string MailAdress = "support@studio-sample.example"; // お問い合わせメール送信先アドレス
	public static readonly string MailSubject = "【私、茄子で飛びます。】に関するお問い合わせ"; // お問い合わせメール送信先件名
	public static readonly string ReviewURL = "market://details?id=com.example.aldafen"; // レビューURL
	public static readonly string VersionUpURL = "market://details?id=com.example.aldafen"; // ストアURL
	// シート群
	public class SheetData {
		/// <summary>
		/// Pairs a sheet name with a class name. Both are public mutable fields, so any holder of
		/// an entry in the arrays below can change it.
		/// </summary>
		public string name;
		public string className;
		/// <summary>
		/// Chains to the two-argument constructor with the same string twice, so "StageData"
		/// becomes both name and className.
		/// </summary>
		public SheetData(string name) : this(name, name) {}
		public SheetData(string name, string className) {
			this.name = name;
			this.className = className;
		}
	}
	/// <summary>
	/// Static readonly fields initialize in text order, so this array must stay below the sheet
	/// name fields it reads; if it were moved above them, its entries would get null names.
	/// readonly protects only the array reference, not its 19 elements.
	/// </summary>
	public static readonly Const.SheetData[] BaseSheetNameList = {
		new Const.SheetData(CutInDataSheet),
		new Const.SheetData(CharacterDataSheet),
		new Const.SheetData(CostumeDataSheet),
		new Const.SheetData(CompanionDataSheet),
		new Const.SheetData(CompanionEvolutionDataSheet),
		new Const.SheetData(CompanionSkillDataSheet),
		new Const.SheetData(ReincarnationAccessoryDataSheet),
		new Const.SheetData(EnemyDataSheet),
		new Const.SheetData(SubEnemyDataSheet),
		new Const.SheetData(BossDataSheet),
		new Const.SheetData(AreaDataSheet),
		new Const.SheetData(StageDataSheet),
		new Const.SheetData(StageEnemyDataSheet),
		new Const.SheetData(MissionDataSheet),
		new Const.SheetData(AchievementDataSheet),
		new Const.SheetData(RegularlyBonusDataSheet),
		new Const.SheetData(DailyBonusDataSheet),
		new Const.SheetData(BonusDataSheet),
		new Const.SheetData(CriticalDataSheet),
	};
	/// <summary>
	/// Nine entries, three languages for each of three text groups, in field order. The same
	/// declaration-order rule applies here.
	/// </summary>
	public static readonly Const.SheetData[] LanguageSheetNameList = {
		new Const.SheetData(LangJapanDataSheet),
		new Const.SheetData(LangEnglishDataSheet),
		new Const.SheetData(LangChinaDataSheet),
		new Const.SheetData(UILangJapanDataSheet),
		new Const.SheetData(UILangEnglishDataSheet),
		new Const.SheetData(UILangChinaDataSheet),
		new Const.SheetData(NecoLangJapanDataSheet),
		new Const.SheetData(NecoLangEnglishDataSheet),
		new Const.SheetData(NecoLangChinaDataSheet),
	};
}
