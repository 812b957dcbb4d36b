/*
 * Parses all listed sheets at once on the first GetBaseDataList call, keeping rows as objects
 * keyed by sheet name; each call then casts one sheet's rows to T into a new list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// シートデータ管理. Resources/Data/シート名 の JSON 配列を読み込み, シートごとの行を返す.
/// </summary>
public class SpreadsheetDataManager : SingletonMonoBehaviour<SpreadsheetDataManager>
{
	Dictionary<string, object[]> sheetDictionary;

	public List<T> GetBaseDataList<T>(string sheetName)
	{
		if (sheetDictionary == null)
		{
			Load();
		}
		// An unknown sheet name throws, and Cast throws if a row is not a T.
		return sheetDictionary[sheetName].Cast<T>().ToList();
	}

	void Load()
	{
		sheetDictionary = new Dictionary<string, object[]>();
		foreach (var sheetData in Const.BaseSheetNameList)
		{
			// Add throws on a duplicate sheet name across both lists.
			sheetDictionary.Add(sheetData.name, JsonHelper.GetJsonArray(LoadJson(sheetData.name), sheetData.className));
		}
		// 言語シートはシート名のクラスが無いので行のクラスで読む (お知らせ Neco〜 は NecoLanguageData)
		foreach (var sheetData in Const.LanguageSheetNameList)
		{
			var type = sheetData.name.StartsWith("Neco") ? typeof(NecoLanguageData) : typeof(LanguageData);
			sheetDictionary.Add(sheetData.name, JsonHelper.GetJsonArray(LoadJson(sheetData.name), type));
		}
	}

	static string LoadJson(string sheetName)
	{
		return Resources.Load<TextAsset>("Data/" + sheetName).text;
	}
}
