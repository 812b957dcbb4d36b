/*
 * Shows a present dialog by loading its scene additively through DialogManager and binds the back
 * button to Hide while it is open. OnClose pops that action, and OnClosed, through
 * CallWaitForOneFrame, hides the dialog and unloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PresentDialogManager : DialogManagerParent {

    private void Awake() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    public void OnClose() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed() {
        this.CallWaitForOneFrame(() => {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync(Const.PresentDialog);
        });
    }

    public static void ShowDialog() {
        DialogManager.ShowDialog(() => {
            SceneManager.LoadSceneAsync(Const.PresentDialog, LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
