/*
 * Version-up dialog. ShowDialog queues an additive load of the VersionUpDialog scene through
 * DialogManager. OnOpenStore opens Const.VersionUpURL.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VersionUpDialogManager : DialogManagerParent
{
    [SerializeField] private Button[] exitButtonArray;

    private void Awake()
    {
    }

    public void OnClosed()
    {
    }

    public void OnOpenStore()
    {
        Application.OpenURL(Const.VersionUpURL);
    }

    public static void ShowDialog()
    {
        DialogManager.ShowDialog(() => { SceneManager.LoadSceneAsync("VersionUpDialog", LoadSceneMode.Additive); }, DialogCategory.Other);
    }
}
