/*
 * Localizes UI text on Awake. TextLocalizer passes the LanguageManager to each
 * TextFontLocalizeData, which first swaps fonts for non-Japanese device languages. Then each
 * TextLocalizeData writes the UI word for its id into all of its Text components.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テキストローカライズの補助クラス
/// </summary>
[System.Serializable]
public class TextLocalizeData
{
	[SerializeField]
	private int localizeTextId;

	[SerializeField]
	private Text[] textArray;

	public Text[] TextArray => textArray;

	public void Localize(LanguageManager manager)
	{
		var text = manager.GetWordUI(localizeTextId);

		foreach (var it in textArray)
		{
			it.text = text;
		}
	}
}

/// <summary>
/// テキストフォントローカライズの補助クラス
/// </summary>
[System.Serializable]
public class TextFontLocalizeData
{
	[SerializeField]
	private TextLocalizeData[] textLocalizeDataArray;

	[SerializeField]
	private Font[] localizeFontArray = new Font[2];

	public void Localize(LanguageManager manager)
	{
		var deviceLanguageDataType = manager.GetDeviceLanguageDataType();

		if (deviceLanguageDataType != LanguageDataType.JP)
		{
			foreach (var it in textLocalizeDataArray)
			{
				foreach (var text in it.TextArray)
				{
					// The font index is the language type value minus one, so a type whose value
					// is 1 uses the first font; Japanese leaves the assigned fonts unchanged.
					text.font = localizeFontArray[(int)deviceLanguageDataType - 1];
				}
			}
		}

		foreach (var it in textLocalizeDataArray)
		{
			it.Localize(manager);
		}
	}
}

/// <summary>
/// テキストローカライゼーション
/// </summary>
public class TextLocalizer : MonoBehaviour
{
	/// <summary>
	/// 登録する
	/// </summary>
	[SerializeField]
	private TextFontLocalizeData[] localizeDataArray;

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		var manager = SingletonMonoBehaviour<LanguageManager>.Instance;
		foreach (var it in localizeDataArray)
		{
			it.Localize(manager);
		}
	}
}
