/*
 * Confirms quitting the application. Awake registers Hide as the back-button action, OnExit quits
 * and OnHide pops that action. OnClosed waits one frame, then hides the dialog and unloads its
 * additively loaded scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ApplicationExitConfirmDialogManager : DialogManagerParent {

    private void Awake()
    {
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    public void OnExit()
    {
        Application.Quit();
    }

    public void OnHide()
    {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed()
    {
        this.CallWaitForOneFrame(() =>
        {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("ApplicationExitConfirmDialog");
        });
    }

    public static void ShowDialog()
    {
        DialogManager.ShowDialog(() =>
        {
            SceneManager.LoadSceneAsync("ApplicationExitConfirmDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
