/*
 * Data transfer dialog. Upload joins the local game data, wallet and wallet log into one
 * comma-separated string, sends it through NCMBRequestManager and shows the returned code and
 * pass. Download takes a six-character code and pass, overwrites local data and reloads the Main
 * scene. Awake gates the buttons: download buttons wait for a full code, and upload buttons are
 * disabled when there is no game data or the last inheritance is within
 * Const.InheritanceLimitTime. The graphicRaycasterArray objects are shown while a request is in
 * flight, and orientation picks which input field pair is read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

/// <summary>
/// ゲーム引継ぎの界面を管理するスクリプト
/// </summary>
public class InheritanceDialogManager : DialogManagerParent {

    /// <summary>
    /// GetWordUI key for the cooldown message; its format receives the remaining-time string as
    /// {0}.
    /// </summary>
    private static readonly int InheritanceLimitFormatId = 38001;
    /// <summary>
    /// 引継ぎコードを表示するテキスト
    /// </summary>
    [SerializeField]
    private Text[] codeTextArray;

    /// <summary>
    /// 引継ぎコードのベリファイファイルを表示するテキスト
    /// </summary>
    [SerializeField]
    private Text[] passTextArray;

    /// <summary>
    /// アップロードボタン
    /// </summary>
    [SerializeField]
    private Button[] inheritanceUploadButtonArray;

    /// <summary>
    /// 引継ぎコードを入力するインプットフィールドのリスト
    /// </summary>
    [SerializeField]
    private InputField[] codeInputFieldArray;

    /// <summary>
    /// 引継ぎコードのベリファイファイルを入力するインプットフィールドのリスト
    /// </summary>
    [SerializeField]
    private InputField[] passInputFieldArray;

    /// <summary>
    /// 引継ぎボタンのリスト
    /// </summary>
    [SerializeField]
    private Button[] inheritanceButtonArray;

    /// <summary>
    /// RaycastTargetを管理するイメージのリスト
    /// </summary>
    [SerializeField]
    private Image[] graphicRaycasterArray;

    /// <summary>
    /// 失敗ウィンドウのイメージ
    /// </summary>
    [SerializeField]
    private Image[] failedWindowArray;

    /// <summary>
    /// 引継ぎの制限時間を表示するテキスト
    /// </summary>
    [SerializeField]
    private Text[] limitTextArray;

    /// <summary>
    /// デバイスの向き
    /// </summary>
    private int orientation;

    /// <summary>
    /// コールバック関数を保存するタグ
    /// </summary>
    private static readonly string CallbackTag = "Callback";

    /// <summary>
    /// 引継ぎコードの桁数
    /// </summary>
    private static readonly int CodeLength = 6;

    private void Awake() {

        // Download buttons start disabled and are enabled only while a code field holds exactly
        // CodeLength characters: 5 characters disables them and 6 enables them. The pass length is
        // checked later, in OnDataDownload.
        foreach (Button button in inheritanceButtonArray) {
            button.interactable = false;
        }

        foreach (InputField inputField in codeInputFieldArray) {
            inputField.onValueChanged.AddListener((string result) => {
                foreach (Button button in inheritanceButtonArray) {
                    button.interactable = result.Length == CodeLength;
                }
            });
        }

        if (GameDataManager.ExistsGameData()) {

            // Seconds since lastInheritanceTime, which is stored as a UTC DateTime binary. If the
            // limit were 3600 and 600 seconds had passed, the message would show 3000 seconds
            // remaining and upload would stay disabled.
            float interval = (float)(System.DateTime.UtcNow - System.DateTime.FromBinary(GameDataManager.GameData.lastInheritanceTime)).TotalSeconds;
            if (interval < Const.InheritanceLimitTime) {

                string message = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(InheritanceLimitFormatId), SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizedTimerString(Const.InheritanceLimitTime - interval, false));

                foreach (Text text in limitTextArray) {
                    text.text = message;
                }

                foreach (Button button in inheritanceUploadButtonArray) {
                    button.interactable = false;
                }

            } else {

                // Once the cooldown has passed, the limit text is hidden and the upload buttons
                // keep their scene state.
                foreach (Text text in limitTextArray) {
                    text.gameObject.SetActive(false);
                }
            }

        } else {

            // With no saved game data, upload is disabled and no limit text is shown.
            foreach (Button button in inheritanceUploadButtonArray) {
                button.interactable = false;
            }

            foreach (Text text in limitTextArray) {
                text.gameObject.SetActive(false);
            }
        }

        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    /// <summary>
    /// RaycastTargetの変更
    /// </summary>
    /// <param name="enable">RaycastTargetを有効にするか</param>
    private void UpdateGraphicRaycaster(bool enable) {
        // Activates or deactivates the images' GameObjects; every request path sets them active at
        // the start and inactive on completion, except a successful download, which leaves them
        // active through the scene change.
        foreach (Image image in graphicRaycasterArray) {
            image.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// 失敗ウィンドウを表示
    /// </summary>
    private void ShowFailedWindow() {
        foreach (Image image in failedWindowArray) {
            image.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// データのアップロードボタンが押されたとき
    /// </summary>
    public void OnDataUpload() {
        UpdateGraphicRaycaster(true);

        // タイトルから開いたときは GameManager が無いので, 読み込んだままのデータを預ける
        if (SingletonMonoBehaviour<GameManager>.ExistsInstance) {
            SingletonMonoBehaviour<GameManager>.Instance.SaveData(false);
        }

        // The three parts are joined with commas, and download splits on commas and reads indices
        // 0 to 2, so the parts only line up if none of them contains a comma.
        string data = $"{GameDataManager.GetGameDataString()},{GameMoneyWalletManager.GetWalletDataString()},{GameMoneyWalletManager.GetWalletLogDataString()}";

        // If an object id is stored from an earlier upload, that server object is overwritten.
        // Otherwise a new one is created and its id is saved for later overwrites and for the
        // self-download check.
        if (DataManager.Exists(Const.NCMBDataObjectIdTag)) {
            Debug.Log("Begin Test Overwrite");
            string id = DataManager.Load<string>(Const.NCMBDataObjectIdTag);
            SingletonMonoBehaviour<NCMBRequestManager>.Instance.NCMBDataOverwrite(
                id,
                data,
                (result, code, pass) => {
                    if (result == NCMBRequestResult.Success) {
                        Debug.Log("Upload COMPLEATE!");

                        foreach (Text text in codeTextArray) {
                            text.text = code;
                        }

                        foreach (Text text in passTextArray) {
                            text.text = pass;
                        }
                    } else {
                        Debug.LogWarning("Upload Failed...");
                    }

                    // Input is unblocked whether or not the overwrite succeeded; on failure the
                    // code and pass texts stay unchanged.
                    UpdateGraphicRaycaster(false);
                });
        } else {
            Debug.Log("Begin Test Upload");
            SingletonMonoBehaviour<NCMBRequestManager>.Instance.NCMBDataUpload(data, (result, objectId, code, pass) => {
                if (result == NCMBRequestResult.Success) {
                    Debug.Log("Upload COMPLEATE!");

                    // The new object id is saved only on success.
                    DataManager.Save(Const.NCMBDataObjectIdTag, objectId);

                    foreach (Text text in codeTextArray) {
                        text.text = code;
                    }

                    foreach (Text text in passTextArray) {
                        text.text = pass;
                    }
                } else {
                    Debug.LogWarning("Upload Failed...");
                }

                UpdateGraphicRaycaster(false);
            });
        }
    }

    /// <summary>
    /// データのダウンロードボタンが押されたとき
    /// </summary>
    public void OnDataDownload() {
        // orientation is 0 for landscape and 1 for portrait, set by OnChangeDeviceOrientation; it
        // is 0 until the first notification arrives.
        string code = codeInputFieldArray[orientation].text;
        string pass = passInputFieldArray[orientation].text;

        // Both fields must be exactly CodeLength long; otherwise the method returns without
        // showing any message.
        if (code.Length != CodeLength || pass.Length != CodeLength) {
            return;
        }

        UpdateGraphicRaycaster(true);
        Debug.Log("Begin Test Download");
        SingletonMonoBehaviour<NCMBRequestManager>.Instance.NCMBDataDownload(code, pass, 5, (result1, data, objId) => {
            // Downloading the object whose id this device stored from its own upload counts as
            // failure. This check runs before result1 is examined; with no stored id, an empty
            // string is compared.
            string originObjectId = DataManager.LoadOrDefault(Const.NCMBDataObjectIdTag, string.Empty);
            if (originObjectId == objId) {
                UpdateGraphicRaycaster(false);
                ShowFailedWindow();
                Debug.LogWarning("Download Failed...");
                return;
            }

            if (result1 == NCMBRequestResult.Success) {
                Debug.Log("Download COMPLEATE! id : " + objId + ", data : " + data);

                Debug.Log("Begin Test DownloadFlag");
                // After a successful download, NCMBDataComplete is called on the object, and the
                // local data is overwritten only when that call succeeds.
                SingletonMonoBehaviour<NCMBRequestManager>.Instance.NCMBDataComplete(objId, result2 => {
                    if (result2 == NCMBRequestResult.Success) {

                        Debug.Log("DownloadFlag COMPLEATE!");

                        // The catch covers failures such as fewer than three comma-separated parts
                        // or an exception thrown by an overwrite method.
                        string[] datas = data.Split(',');
                        try {
                            // The && chain stops at the first overwrite that returns false and
                            // skips the ones after it.
                            bool success = GameDataManager.OverWriteGameData(datas[0]);
                            success = success && GameMoneyWalletManager.OverWriteWalletData(datas[1]);
                            success = success && GameMoneyWalletManager.OverWriteWalletLogData(datas[2]);

                            if (success) {

                                // The new cooldown start is stamped on the freshly loaded data,
                                // which TransitionToMain then saves.
                                GameDataManager.GameData.lastInheritanceTime = System.DateTime.UtcNow.ToBinary();

                                TransitionToMain();
                            } else {
                                UpdateGraphicRaycaster(false);
                                ShowFailedWindow();
                                Debug.LogWarning("Illegal Data");
                            }

                        } catch {
                            UpdateGraphicRaycaster(false);
                            ShowFailedWindow();
                            Debug.LogWarning("Illegal Data");
                        }

                    } else {
                        UpdateGraphicRaycaster(false);
                        ShowFailedWindow();
                        Debug.LogWarning("DownloadFlag Failed...");
                    }
                });
            } else {
                UpdateGraphicRaycaster(false);
                ShowFailedWindow();
                Debug.LogWarning("Download Failed...");
            }
        });
    }

    /// <summary>
    /// メインシーンに遷移
    /// </summary>
    private void TransitionToMain() {

        // After a 0.5 fade: dialogs are reset, SetNoSave is called on GameManager if one exists,
        // and the three stores are saved before Main is loaded.
        SingletonMonoBehaviour<FadeManager>.Instance.FadeOut(0.5f, () => {

            DialogManager.ResetAll();

            if (SingletonMonoBehaviour<GameManager>.ExistsInstance) {
                SingletonMonoBehaviour<GameManager>.Instance.SetNoSave();
            }

            GameDataManager.SaveGameData();
            GameMoneyWalletManager.SaveWallet();
            GameMoneyWalletManager.SaveWalletLog();

            SceneManager.LoadScene("Main");
        });
    }

    /// <summary>
    /// 閉じるボタンが押されたとき
    /// </summary>
    public void OnClose() {
        // Closes through the back-button stack, the same route as the Hide action registered in
        // Awake.
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    /// <summary>
    /// 閉じたときに呼ばれるコールバック関数
    /// </summary>
    public void OnClosed() {
        // One frame later the stored callback runs, then the dialog is hidden and this scene
        // unloaded.
        this.CallWaitForOneFrame(() => {
            LocalCacheManager.Load<System.Action>(CallbackTag).Invoke();

            DialogManager.HideDialog();

            SceneManager.UnloadSceneAsync("InheritanceDialog");
        });
    }

    /// <summary>
    /// ダイアログを表示する
    /// </summary>
    /// <param name="callback">閉じたときに呼ばれるコールバック関数</param>
    public static void ShowDialog(System.Action callback) {
        DialogManager.ShowDialog(() => {
            LocalCacheManager.Save(CallbackTag, callback);
            SceneManager.LoadSceneAsync("InheritanceDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }

    /// <summary>
    /// 画面が回転したとき
    /// </summary>
    /// <param name="deviceOrientation">向き</param>
    public override void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation) {
        // Face-up, face-down and unknown orientations match no case and leave orientation
        // unchanged.
        base.OnChangeDeviceOrientation(deviceOrientation);
        switch (deviceOrientation) {
            case DeviceOrientation.Portrait:
            case DeviceOrientation.PortraitUpsideDown:
                orientation = 1;
                break;

            case DeviceOrientation.LandscapeLeft:
            case DeviceOrientation.LandscapeRight:
                orientation = 0;
                break;
        }
    }
}
