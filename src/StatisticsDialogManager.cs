/*
 * Builds a statistics dialog with label and value columns. Awake collects each category in
 * categoryArray, then total play time, active play time and the start time, into one
 * newline-joined label string and one matching value string, and writes both to the left and right
 * text pairs. ShowDialog refreshes StatisticsManager before loading the scene additively, so Awake
 * reads fresh values. OnClose pops the back-button action that Awake pushed, and OnClosed hides
 * the dialog and unloads the scene one frame later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// ステータスダイアログのシーン管理クラス
/// </summary>
public class StatisticsDialogManager : DialogManagerParent
{
	/// <summary>
	/// 名称テキスト(0:左,1:右)
	/// </summary>
	[SerializeField]
	Text[] nameTextArray;

	/// <summary>
	/// ステータステキスト(0:左,1:右)
	/// </summary>
	[SerializeField]
	Text[] statusTextArray;

	/// <summary>
	/// プレイ時間のフォーマット [32001]
	/// </summary>
	static readonly int PlayTimeTextFormatId = 32001;

	/// <summary>
	/// ゲーム開始時間のフォーマット [32002]
	/// </summary>
	static readonly int BeginPlayTimeTextFormatId = 32002;

	/// <summary>
	/// ダイアログに表示するカテゴリー配列
	/// </summary>
	static readonly StatisticsCategory[] categoryArray =
	{
        StatisticsCategory.Point,
		StatisticsCategory.ReincarnationPoint,
		StatisticsCategory.TapAttack,
		StatisticsCategory.Critical,
        StatisticsCategory.Damage,
        StatisticsCategory.DestroyEnemy,
        StatisticsCategory.DestroyBoss,
        StatisticsCategory.Reincarnation,
        StatisticsCategory.ClearedStage,
        StatisticsCategory.Skill,
        StatisticsCategory.DPS
	};

	/// <summary>
	/// オブジェクトが生き始めた時に実行
	/// </summary>
	private void Awake()
	{
		var statistics = SingletonMonoBehaviour<StatisticsManager>.Instance;
		var gameData = GameDataManager.GameData;

		string nameText = string.Empty;
		string statusText = string.Empty;
		
		// Rows are joined with a newline and the first row has no leading one, so labels and
		// values stay line-aligned. For example, rows ("A","1") and ("B","2") give "A\nB" and
		// "1\n2".
		System.Action<string, string> addRow = (name, status) =>
		{
			if (nameText.Length == 0)
			{
				nameText = name;
				statusText = status;
			}
			else
			{
				nameText = string.Format("{0}\n{1}", nameText, name);
				statusText = string.Format("{0}\n{1}", statusText, status);
			}
		};

		//バトル情報
		foreach (var category in categoryArray)
		{
			addRow(category.ToStatusName(),
				LanguageManager.Instance.ToLocalizeInt(
					SingletonMonoBehaviour<StatisticsManager>.Instance.GetStatistics(category)));
		}

		//ゲーム時間情報
		addRow(LanguageManager.Instance.GetWordUI(PlayTimeTextFormatId),
			LanguageManager.Instance.ToLocalizedTimeString((float)(System.DateTime.UtcNow - System.DateTime.FromBinary(gameData.beginPlayTime)).TotalSeconds, true, true, true, true, false));

		// Active play time is a tracked statistic converted to seconds as a float. The row above
		// instead measures the seconds from beginPlayTime, stored as DateTime binary, up to
		// UtcNow.
		addRow(StatisticsCategory.ActivePlayTime.ToStatusName(),
			LanguageManager.Instance.ToLocalizedTimeString( SingletonMonoBehaviour<StatisticsManager>.Instance.GetStatistics(StatisticsCategory.ActivePlayTime).ToFloat(), true, true, true, true, false));

		// The start time uses DateTime's default ToString formatting for the current culture.
		addRow(LanguageManager.Instance.GetWordUI(BeginPlayTimeTextFormatId),
			System.DateTime.FromBinary(gameData.beginPlayTime).ToString());

		// Both arrays need at least two elements, and both columns receive identical text.
		for (int i = 0; i < 2; ++i)
		{
			nameTextArray[i].text = nameText;
			statusTextArray[i].text = statusText;
		}

		// バックボタン管理マネージャーに処理を積む
		SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(() => Hide());
	}

	/// <summary>
	/// カテゴリー名と現在値を文字列に
	/// </summary>
	/// <param name="category"></param>
	/// <returns></returns>
	private string CategoryToString(StatisticsCategory category)
	{
		return string.Format("{0} {1}",
			category.ToStatusName(),
			LanguageManager.Instance.ToLocalizeInt(
				SingletonMonoBehaviour<StatisticsManager>.Instance.GetStatistics(category)));
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnClose()
	{
		//戻るボタンの処理を削除
		SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
	}

	/// <summary>
	/// ダイアログを閉じた時
	/// </summary>
	public void OnClosed()
	{
		// Hiding and unloading run one frame after the close so the dialog can finish closing
		// first.
		this.CallWaitForOneFrame(() =>
		{
			DialogManager.HideDialog();

			//シーンのアンロード
			SceneManager.UnloadSceneAsync("StatisticsDialog");
		});
	}

	/// <summary>
	/// ステータスダイアログを表示
	/// </summary>
	public static void ShowDialog()
	{
		// The statistics are recalculated before the scene loads, because Awake reads them only
		// once.
		DialogManager.ShowDialog(() =>
		{
			//表示瞬間にステータス計算しておく
			SingletonMonoBehaviour<StatisticsManager>.Instance.UpdateStatistics();

			//シーンの追加
			SceneManager.LoadSceneAsync("StatisticsDialog", LoadSceneMode.Additive);
		}, DialogCategory.Other);
	}
}
