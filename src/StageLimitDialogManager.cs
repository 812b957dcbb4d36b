using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ステージ解放条件ダイアログのシーン管理クラス
/// </summary>
public class StageLimitDialogManager : DialogManagerParent
{
	/// <summary>
	/// オブジェクトが生き始めた時に実行
	/// </summary>
	private void Awake()
	{
		// バックボタン管理マネージャーに処理を積む
		SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(() => Hide());
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnClose()
	{
		// 戻るボタンの処理を削除
		SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
	}

	/// <summary>
	/// ダイアログを閉じた時
	/// </summary>
	public void OnClosed()
	{
		// Waits one frame before releasing the dialog and unloading, in the same way as the other
		// dialogs.
		this.CallWaitForOneFrame(() =>
		{
			DialogManager.HideDialog();

			// シーンのアンロード
            SceneManager.UnloadSceneAsync("StageLimitDialog");
		});
	}

	/// <summary>
	/// ステージ解放条件ダイアログを表示
	/// </summary>
	public static void ShowDialog()
	{
		// The scene name must match the one unloaded in OnClosed.
		DialogManager.ShowDialog(() =>
		{
			// シーンの追加
			SceneManager.LoadSceneAsync("StageLimitDialog", LoadSceneMode.Additive);
		}, DialogCategory.Other);
	}
}
