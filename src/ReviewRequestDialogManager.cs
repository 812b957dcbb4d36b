/*
 * Review-request dialog, loaded additively as its own scene through DialogManager. Awake registers
 * Hide with the back-button manager. OnYes opens the review page and logs acceptance, OnNo logs
 * refusal, and both pop the back action unless already closing; OnClosed waits one frame before
 * hiding the dialog and unloading the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReviewRequestDialogManager : DialogManagerParent {
    void Awake() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    public void OnYes() {
        if(isClosing)
            return;

        Application.OpenURL(Const.ReviewURL);
        AnalyticsManager.ReviewTransition(true);
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnNo() {
        if(isClosing)
            return;

        AnalyticsManager.ReviewTransition(false);
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed() {
        this.CallWaitForOneFrame(() => {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("ReviewRequestDialog");
        });
    }

    public static void ShowDialog() {
        DialogManager.ShowDialog(() => {
            SceneManager.LoadSceneAsync("ReviewRequestDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
