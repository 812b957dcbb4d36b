/*
 * Returns localized text by id for the active language. On the first lookup for a language, it
 * loads that language's sheets into two dictionaries, one for data words and one for UI words. The
 * active language is cached after the first read of the saved setting, with the system language as
 * the fallback, until UpdateLang clears it. Number and time formatting are built on the same
 * lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 言語管理. 設定で保存した言語 (無ければ端末の言語) のテキストを返す.
/// </summary>
public class LanguageManager : SingletonMonoBehaviour<LanguageManager>
{
	// LanguageDataType の値の順 (日本語, 英語, 中国語) に データ, UI, お知らせ のシート
	static readonly string[][] SheetNameArray = {
		new [] { Const.LangJapanDataSheet, Const.UILangJapanDataSheet, Const.NecoLangJapanDataSheet },
		new [] { Const.LangEnglishDataSheet, Const.UILangEnglishDataSheet, Const.NecoLangEnglishDataSheet },
		new [] { Const.LangChinaDataSheet, Const.UILangChinaDataSheet, Const.NecoLangChinaDataSheet },
	};

	// お知らせシートの共通UIテキスト
	const int LanguageNameId = 99000;      // その言語での言語名
	/// <summary>
	/// Unit i of TimeUnitSeconds uses the format at id 99001 + i.
	/// </summary>
	const int TimeUnitFormatId = 99001;    // 日, 時間, 分, 秒 の書式 (99001〜99004)
	static readonly int[] TimeUnitSeconds = { 86400, 3600, 60, 1 };

	/// <summary>
	/// None means the language is not yet resolved; GetDeviceLanguageDataType fills it on demand.
	/// </summary>
	LanguageDataType languageDataType = LanguageDataType.None;
	/// <summary>
	/// Indexed by the LanguageDataType value; a null slot means that language has not been loaded
	/// yet.
	/// </summary>
	readonly Dictionary<int, string>[] wordDictionaryArray = new Dictionary<int, string>[3];
	readonly Dictionary<int, string>[] wordUIDictionaryArray = new Dictionary<int, string>[3];

	/// <summary>
	/// 漢数字 (万, 億...) で数を表す言語か
	/// </summary>
	public bool IsChineseCharacters => GetDeviceLanguageDataType() != LanguageDataType.EN;

	/// <summary>
	/// 使う言語. 設定で保存した言語, 無ければ端末の言語.
	/// </summary>
	public LanguageDataType GetDeviceLanguageDataType()
	{
		if (languageDataType == LanguageDataType.None)
		{
			// A saved value of None, or nothing saved at all, falls through to the system
			// language.
			languageDataType = (LanguageDataType)DataManager.LoadOrDefault(Const.LanguageDataTypeTag, (int)LanguageDataType.None);
			if (languageDataType == LanguageDataType.None)
			{
				languageDataType = ToLanguageDataType(Application.systemLanguage);
			}
		}
		return languageDataType;
	}

	/// <summary>
	/// 保存した言語を読み直す (設定で言語を変えたとき)
	/// </summary>
	public void UpdateLang()
	{
		// Loaded dictionaries are kept; only the choice of language is re-read on the next call.
		languageDataType = LanguageDataType.None;
	}

	public string GetWordUI(int id)
	{
		return Find(wordUIDictionaryArray, GetDeviceLanguageDataType(), id);
	}

	public string getWord(int id)
	{
		return Find(wordDictionaryArray, GetDeviceLanguageDataType(), id);
	}

	/// <summary>
	/// その言語で書いた言語名
	/// </summary>
	public string ToLanguageName(LanguageDataType type)
	{
		return Find(wordUIDictionaryArray, type, LanguageNameId);
	}

	public string ToLocalizeInt(InfiniteFloat value)
	{
		// English uses the three-digit suffixes, and every other language uses the four-digit
		// units.
		return IsChineseCharacters ? value.ToChineseNumeralsInt() : value.ToStringInt();
	}

	/// <summary>
	/// 時間の文字列 (例: 1時間5分). 0 の単位は isOmitZero なら省く. 表示しない単位は下の単位に繰り入れる.
	/// </summary>
	public string ToLocalizedTimeString(float time, bool isOmitZero = true, bool isDay = true, bool isHour = true, bool isMinute = true, bool isSecond = true)
	{
		var flags = new [] { isDay, isHour, isMinute, isSecond };
		var rest = Math.Max(0, (int)Math.Floor(time));
		var result = string.Empty;
		// Units after the last enabled one are never visited, and if no flag is set the result is
		// empty.
		var last = Array.LastIndexOf(flags, true);
		for (int i = 0; i <= last; i++)
		{
			if (!flags[i])
			{
				continue;
			}
			// Larger units that are skipped leave their seconds in rest, so 90000 seconds without
			// days gives 25 hours.
			var value = rest / TimeUnitSeconds[i];
			rest -= value * TimeUnitSeconds[i];
			// Example: 3900 seconds yields 1 hour and 5 minutes, leaving out zero days and zero
			// seconds; 0 seconds still prints the last enabled unit once.
			if (value > 0 || !isOmitZero || (i == last && result.Length == 0))
			{
				result += string.Format(GetWordUI(TimeUnitFormatId + i), value);
			}
		}
		return result;
	}

	/// <summary>
	/// タイマー表示 (時:分:秒, isSecond が false なら 時:分)
	/// </summary>
	public string ToLocalizedTimerString(float time, bool isSecond = true)
	{
		var total = Math.Max(0, (int)Math.Floor(time));
		// Hours are not wrapped: 90000 gives "25:00:00" and 3725 gives "1:02:05".
		var hourMinute = string.Format("{0}:{1:00}", total / 3600, total / 60 % 60);
		return isSecond ? string.Format("{0}:{1:00}", hourMinute, total % 60) : hourMinute;
	}

	static LanguageDataType ToLanguageDataType(SystemLanguage language)
	{
		switch (language)
		{
			case SystemLanguage.Japanese:
				return LanguageDataType.JP;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				return LanguageDataType.CN;
			default:
				return LanguageDataType.EN;
		}
	}

	string Find(Dictionary<int, string>[] dictionaryArray, LanguageDataType type, int id)
	{
		// The first lookup for a language loads all of its sheets.
		if (dictionaryArray[(int)type] == null)
		{
			Load(type);
		}
		string word;
		// 無い id は空文字 (カットインは空文字で文の終わりを見る)
		return dictionaryArray[(int)type].TryGetValue(id, out word) ? word : string.Empty;
	}

	void Load(LanguageDataType type)
	{
		var sheetNames = SheetNameArray[(int)type];
		var spreadsheetDataManager = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance;
		var words = new Dictionary<int, string>();
		var wordsUI = new Dictionary<int, string>();
		// Order matters: entries from the third sheet are written last and replace the same ids
		// from the first two sheets.
		spreadsheetDataManager.GetBaseDataList<LanguageData>(sheetNames[0]).ForEach(data => words[data.id] = data.word);
		spreadsheetDataManager.GetBaseDataList<LanguageData>(sheetNames[1]).ForEach(data => wordsUI[data.id] = data.word);
		// Each row goes to the UI dictionary or the data dictionary according to its isUI flag.
		spreadsheetDataManager.GetBaseDataList<NecoLanguageData>(sheetNames[2]).ForEach(data => (data.isUI ? wordsUI : words)[data.id] = data.word);
		wordDictionaryArray[(int)type] = words;
		wordUIDictionaryArray[(int)type] = wordsUI;
	}
}
