/*
 * Shows the credits in an additive scene: it registers Hide with the back button on load, pops
 * that action on close, then hides the dialog and unloads the scene.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CreditDialogManager : DialogManagerParent
{
	private void Awake()
	{
		SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
	}

	public void OnClose()
	{
		SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
	}

	public void OnClosed()
	{
		this.CallWaitForOneFrame(() =>
		{
			DialogManager.HideDialog();

			SceneManager.UnloadSceneAsync("CreditDialog");
		});
	}

	public static void ShowDialog()
	{
		DialogManager.ShowDialog(() => { SceneManager.LoadSceneAsync("CreditDialog", LoadSceneMode.Additive); }, DialogCategory.Other);
	}
}
