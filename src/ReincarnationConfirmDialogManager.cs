/*
 * Asks the player to confirm reincarnation and shows the points it would give for the current
 * stage. ShowDialog caches a fast callback and a second callback in LocalCacheManager and loads
 * the scene additively. Confirming runs the fast callback at once and marks the dialog, so
 * OnClosed runs the second callback before hiding and unloading. Without that mark, OnClosed only
 * hides and unloads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ReincarnationConfirmDialogManager : DialogManagerParent {
    private static readonly string ReincarnationFastCallbackTag = "ReincarnationFastCallback";
    private static readonly string ReincarnationCallbackTag = "ReincarnationCallback";
    private static readonly int ReincarnationPointTextFormatId = 28001;

    /// <summary>
    /// Set only by OnReincarnation; OnClosed reads it to decide whether the reincarnation callback
    /// runs.
    /// </summary>
    private bool isReincarnation;

    [SerializeField]
    private Text[] reincarnationPointTextArray;

    /// <summary>
    /// Subscribes to stage updates so the shown points follow the current stage; Yes and No
    /// unsubscribe, and so does the close (the back button closes with neither).
    /// </summary>
    void Awake() {
        UpdateUI(SingletonMonoBehaviour<StageManager>.Instance.StageCount);
        SingletonMonoBehaviour<StageManager>.Instance.OnUpdateStage.AddListener(UpdateUI);
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    public void UpdateUI(int stage) {
        // The points come from GameLogic.ReincarnationPoint, using the stage passed in and the
        // daily bonus count, and the same text is written into every point text.
        string text = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(ReincarnationPointTextFormatId), SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(GameLogic.ReincarnationPoint(stage, GameDataManager.GameData.dailyBonusCount)));
        foreach(var textComponent in reincarnationPointTextArray) {
            textComponent.text = text;
        }
    }

    public void OnReincarnation() {
        if(isClosing) {
            return;
        }
        isReincarnation = true;
        // The back-button action is popped and the stage listener removed before the fast callback
        // runs, so stage changes it causes no longer rewrite the text.
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
        SingletonMonoBehaviour<StageManager>.Instance.OnUpdateStage.RemoveListener(UpdateUI);
        LocalCacheManager.Load<System.Action>(ReincarnationFastCallbackTag).Invoke();
    }

    public void OnNo() {
        if(isClosing) {
            return;
        }
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
        SingletonMonoBehaviour<StageManager>.Instance.OnUpdateStage.RemoveListener(UpdateUI);
    }

    public void OnClosed() {
        // The listener is removed before the deferred work, so no stage update reaches this dialog
        // while it unloads.
        SingletonMonoBehaviour<StageManager>.Instance.OnUpdateStage.RemoveListener(UpdateUI);
        this.CallWaitForOneFrame(() => {
            if(isReincarnation) {
                LocalCacheManager.Load<System.Action>(ReincarnationCallbackTag).Invoke();
            }
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync(Const.ReincarnationConfirmDialog);
        });
    }

    public static void ShowDialog(System.Action reincarnationFastCallback, System.Action reincarnationCallback) {
        DialogManager.ShowDialog(() => {
            LocalCacheManager.Save(ReincarnationFastCallbackTag, reincarnationFastCallback);
            LocalCacheManager.Save(ReincarnationCallbackTag, reincarnationCallback);
            SceneManager.LoadSceneAsync(Const.ReincarnationConfirmDialog, LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
