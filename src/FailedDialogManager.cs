/*
 * Failure dialog in an additive scene. ShowDialog stores a close callback and loads the scene.
 * Awake registers Hide as the back action and plays a random failure voice, and Start requests an
 * interstitial ad. Closing runs the stored callback one frame later and then hides and unloads the
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 失敗画面を管理するスクリプト
/// </summary>
public class FailedDialogManager : DialogManagerParent {

    /// <summary>
    /// 失敗時のセリフリスト
    /// </summary>
    [SerializeField]
    private string[] voiceList;

    private void Awake() {

        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);

        // voiceList entries are passed to PlayVoice as they stand, with no path prefix added.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceList.RandomChoose(), 0, 1f, 1f);
    }

    private void Start() {
        // Start runs after Awake, so the ad is requested only after the voice has been started.
        SingletonMonoBehaviour<AdManager>.Instance.ShowInterstitial();
    }

    /// <summary>
    /// 閉じるボタンが押されたとき
    /// </summary>
    public void OnClose() {
        // Closes through the back-button stack, the same route as the back action registered in
        // Awake.
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    /// <summary>
    /// 閉じたときに呼ばれるコールバック関数
    /// </summary>
    public void OnClosed() {

        this.CallWaitForOneFrame(() => {

            // The callback runs before HideDialog and before the scene is unloaded.
            LocalCacheManager.Load<System.Action>(CallbackTag).Invoke();

            DialogManager.HideDialog();

            SceneManager.UnloadSceneAsync("FailedDialog");
        });
    }

    /// <summary>
    /// ダイアログを表示する関数
    /// </summary>
    /// <param name="callback">閉じたときに呼ばれるコールバック関数</param>
    public static void ShowDialog(System.Action callback) {
        DialogManager.ShowDialog(() => {
            LocalCacheManager.Save(CallbackTag, callback);
            SceneManager.LoadSceneAsync("FailedDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }

    /// <summary>
    /// コールバック関数を保存するタグ
    /// </summary>
    private static readonly string CallbackTag = "Callback";
}
