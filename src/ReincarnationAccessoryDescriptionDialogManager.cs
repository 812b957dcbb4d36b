/*
 * Shows a reincarnation accessory description dialog in an additive scene with the back button
 * bound to Hide. OnClose pops that action, and OnClosed, through CallWaitForOneFrame, hides the
 * dialog and unloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ReincarnationAccessoryDescriptionDialogManager : DialogManagerParent {

    private void Awake() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    public void OnClose() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed() {
        this.CallWaitForOneFrame(() => {
			DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync(Const.ReincarnationAccessoryDescriptionDialog);
        });
    }

    public static void ShowDialog() {
        DialogManager.ShowDialog(() => {
            SceneManager.LoadSceneAsync(Const.ReincarnationAccessoryDescriptionDialog, LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
