/*
 * Confirmation dialog shown before using a detonating tag, loaded as an additive scene. ShowDialog
 * stores the yes and no callbacks in LocalCacheManager and starts loading the scene. Awake fills
 * the explanation with the current bomb item count and starts a countdown that drains every gauge
 * and picks No when it runs out. Yes, No, the back action and the timeout all lead to closing, and
 * OnClosed runs the stored callback that matches isYes before hiding and unloading the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// 起爆タグ使用前のダイアログを管理するスクリプト
/// </summary>
public class DetonatingTagConfirmDialogManager : DialogManagerParent {

    /// <summary>
    /// GetWordUI key for the explanation text; its format receives GameData.bombItemCount as {0}.
    /// </summary>
    private static readonly int ExplanationTextFormatId = 8001;
    /// <summary>
    /// 説明を表示するテキスト
    /// </summary>
    [SerializeField]
    private Text[] explanationTextArray;

    /// <summary>
    /// カウントダウンゲージのリスト
    /// </summary>
    [SerializeField]
    private GaugeX[] gaugeArray;

    /// <summary>
    /// YesかNoの結果
    /// </summary>
    private bool isYes;

    /// <summary>
    /// ゲージを減らすコルーチン
    /// </summary>
    private Coroutine gaugeCoroutine;


    private void Awake() {

        string message = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(ExplanationTextFormatId), GameDataManager.GameData.bombItemCount);
        foreach (Text text in explanationTextArray) {
            text.text = message;
        }

        foreach (GaugeX gauge in gaugeArray) {
            // Every gauge starts full at 1 before the countdown begins.
            gauge.Initialize(1f);
        }

        // The lerp value it rises across Const.BombConfirmTime, so each gauge shows 1 - it and
        // drains toward 0; when the lerp finishes, OnNo is called, which answers No.
        gaugeCoroutine = this.CallLerpRealtime(Const.BombConfirmTime, it => {
            foreach (GaugeX gauge in gaugeArray) {
                gauge.UpdateGauge(1f - it);
            }
        }, OnNo);

        // The back action stops the countdown first, so OnNo cannot fire afterwards, and then
        // hides; isYes is still false, so the No callback runs on close.
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(() => {
            this.SafeStopCoroutine(gaugeCoroutine);
            Hide();
        });
    }

    /// <summary>
    /// Yesボタンが押されたとき
    /// </summary>
    public void OnYes() {
        // isClosing ignores a second answer once closing has begun, for example a tap arriving
        // just as the countdown ends.
        if( isClosing ){ return; }
        isYes = true;
        // Closes through BackButtonManager.PopAction rather than calling Hide directly; isYes must
        // be set before this so OnClosed reads it.
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    /// <summary>
    /// Noボタンが押されたとき
    /// </summary>
    public void OnNo() {
        if( isClosing ){ return; }
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    /// <summary>
    /// 閉じたときに呼ばれるコールバック関数
    /// </summary>
    public void OnClosed() {

        // Waits one frame, then invokes the callback chosen by isYes, hides the dialog layer and
        // unloads this scene, in that order.
        this.CallWaitForOneFrame(() => {
            LocalCacheManager.Load<System.Action>(isYes ? YesCallbackTag : NoCallbackTag).Invoke();
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("DetonatingTagConfirmDialog");
        });
    }

    /// <summary>
    /// ダイアログを表示する関数
    /// </summary>
    /// <param name="yesCallback">Yesが押されたときのコールバック関数</param>
    /// <param name="noCallback">Noが押されたときのコールバック関数</param>
    public static void ShowDialog(System.Action yesCallback, System.Action noCallback) {
        // The callbacks are saved inside the action handed to DialogManager.ShowDialog, in the
        // same step that starts loading the scene that later reads them.
        DialogManager.ShowDialog( () => {
            LocalCacheManager.Save(YesCallbackTag, yesCallback);
            LocalCacheManager.Save(NoCallbackTag, noCallback);
            SceneManager.LoadSceneAsync("DetonatingTagConfirmDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other ); 
    }

    /// <summary>
    /// Yes時のコールバック関数を保存するタグ
    /// </summary>
    private static readonly string YesCallbackTag = "YesCallback";

    /// <summary>
    /// No時のコールバック関数を保存するタグ
    /// </summary>
    private static readonly string NoCallbackTag = "NoCallback";
}
