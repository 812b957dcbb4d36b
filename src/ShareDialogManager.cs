/*
 * Share dialog, loaded additively as the ShareDialog scene, that previews the current screenshot
 * and shares it. Awake registers Hide with the back-button manager and resizes each preview's
 * parent to the screen's aspect ratio. OnShare posts through one of two share services chosen by
 * device language, and on success records a statistic, logs analytics and closes. OnClosed hides
 * and unloads one frame later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShareDialogManager : DialogManagerParent {
    [SerializeField] Image[] shareImageArray;

    void Awake() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
        var sprite = SingletonMonoBehaviour<ScreenShotManager>.Instance.GetSprite();
        // Screens wider than 1.775:1 keep the preview width and change its height, others keep
        // height and change width: 1920x1080 gives 1.777, so a 1000-wide frame becomes 1000x562.5;
        // 1440x1080 gives 1.333, so a 600-tall frame becomes 800 wide.
        if((float)Screen.width / (float)Screen.height > 1.775f) {
            foreach(var shareImage in shareImageArray) {
                shareImage.sprite = sprite;
                var rectTransform = shareImage.transform.parent.GetComponent<RectTransform>();
                var sizeDelta = rectTransform.sizeDelta;
                sizeDelta.y = sizeDelta.x * ((float)Screen.height / (float)Screen.width);
                rectTransform.sizeDelta = sizeDelta;
            }
        } else {
            foreach(var shareImage in shareImageArray) {
                shareImage.sprite = sprite;
                var rectTransform = shareImage.transform.parent.GetComponent<RectTransform>();
                var sizeDelta = rectTransform.sizeDelta;
                sizeDelta.x = sizeDelta.y * ((float)Screen.width / (float)Screen.height);
                rectTransform.sizeDelta = sizeDelta;
            }
        }
    }

    public void OnShare() {
        // A false result leaves the dialog open and records nothing.
        var onShareFinished = new System.Action<bool>(result => {
            if(result) {
                SingletonMonoBehaviour<StatisticsManager>.Instance.AddStatistics(StatisticsCategory.Share);
                if(SingletonMonoBehaviour<LanguageManager>.Instance.GetDeviceLanguageDataType() == LanguageDataType.JP) {
                    AnalyticsManager.Share("twitter");
                } else {
                    AnalyticsManager.Share("facebook");
                }
                OnClose();
            }
        });

        // Japanese device language uses the Twitter share and every other language Facebook; the
        // analytics label in the callback follows the same test.
        if(SingletonMonoBehaviour<LanguageManager>.Instance.GetDeviceLanguageDataType() == LanguageDataType.JP) {
            SingletonMonoBehaviour<ShareManager>.Instance.ShareTwitter(Const.ShareText(), SingletonMonoBehaviour<ScreenShotManager>.Instance.GetTexture(), onShareFinished);
        } else {
            SingletonMonoBehaviour<ShareManager>.Instance.ShareFacebook(Const.ShareText(), SingletonMonoBehaviour<ScreenShotManager>.Instance.GetTexture(), onShareFinished);
        }
    }

    public void OnClose() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed() {
        this.CallWaitForOneFrame(() => {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("ShareDialog");
        });
    }

    public static void ShowDialog() {
        DialogManager.ShowDialog(() => {
            SceneManager.LoadSceneAsync("ShareDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
