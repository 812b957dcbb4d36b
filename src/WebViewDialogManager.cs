/*
 * Shows a URL in one of two UniWebViews: index 0 is used for landscape and 1 for portrait.
 * ShowWebViewDialog stores the title, URL and close callback in LocalCacheManager, then loads the
 * scene additively. Awake sets the titles. Each orientation change hides the current view, picks
 * the view for the new orientation, then one frame later sets its insets and loads the URL.
 * OnClose hides the view and pops the back-button action. OnClosed then runs the stored callback
 * and unloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WebViewDialogManager : DialogManagerParent
{
    private static readonly string TitleTag = "WebViewDialogTitle";
    private static readonly string URLTag = "WebViewDialogURL";
    private static readonly string CallbackTag = "WebViewDialogCallback";

    [SerializeField] private UniWebView[] webViewArray;
    [SerializeField] private Canvas[] canvasArray;
    [SerializeField] private Text[] titleTextArray;
    /// <summary>
    /// Index of the web view and canvas currently in use. It starts at 0 and keeps its value for
    /// orientations other than landscape or portrait.
    /// </summary>
    private int lastOpen;

    private void Awake()
    {
        foreach (Text text in titleTextArray)
        {
            text.text = LocalCacheManager.Load<string>(TitleTag);
        }

        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    public void OnClose()
    {
        // Hides the native web view, with a 0.4 s duration, before the back-button action runs.
        webViewArray[lastOpen].Hide(false, UniWebViewTransitionEdge.None, 0.4f);
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed()
    {
        this.CallWaitForOneFrame(() =>
        {
            LocalCacheManager.Load<System.Action>(CallbackTag)();
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("WebViewDialog");
        });
    }

    public static void ShowWebViewDialog(string title, string url, System.Action callback)
    {
        DialogManager.ShowDialog(() =>
        {
            LocalCacheManager.Save(TitleTag, title);
            LocalCacheManager.Save(URLTag, url);
            LocalCacheManager.Save(CallbackTag, callback);
            SceneManager.LoadSceneAsync("WebViewDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }

    public override void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation)
    {
        // The base handles the animator triggers and ignores the first call. Everything below runs
        // on every call, including the first.
        base.OnChangeDeviceOrientation(deviceOrientation);

        float nativeHeight = Screen.height;
        float nativeWidth = Screen.width;

        // The old view is hidden before lastOpen may switch to the other one.
        webViewArray[lastOpen].Hide(false, UniWebViewTransitionEdge.None, 0.4f);

        float magnificationX = 1f;
        float magnificationY = 1f;
        // pixel offset applied to the vertical insets below, derived from the chosen view's local
        // y position.
        int pivotY = 0;

        switch (deviceOrientation)
        {
            case DeviceOrientation.LandscapeLeft:
            case DeviceOrientation.LandscapeRight:
                if (ScreenExtensions.IsiPhoneX())
                {
                    magnificationX = 1.2173913f;
                }

                lastOpen = 0;
                // Scales local y from a 640-unit range to screen pixels. Example: a y of 64 on a
                // 1280-pixel-tall screen gives 128.
                pivotY = (int)(webViewArray[lastOpen].transform.localPosition.y / 640 * nativeHeight);
                break;
            case DeviceOrientation.Portrait:
            case DeviceOrientation.PortraitUpsideDown:
                if (ScreenExtensions.IsiPhoneX())
                {
                    magnificationY = 1.106267f;
                }

                lastOpen = 1;
                // Same scaling with a 1136-unit range. Example: a y of 113.6 on a 2272-pixel-tall
                // screen gives 227.
                pivotY = (int)(webViewArray[lastOpen].transform.localPosition.y / 1136 * nativeHeight);
                break;
        }

        this.CallWaitForOneFrame(() =>
        {
            RectTransform webRect = webViewArray[lastOpen].GetComponent<RectTransform>();
            RectTransform canvasRect = canvasArray[lastOpen].GetComponent<RectTransform>();

            // Each margin is half the gap between the canvas and view sizes, converted to pixels.
            // Example: canvas height 1136, view height 936 and screen height 2272 give 100 * 2 =
            // 200, which is then multiplied by magnificationY.
            int bottomWidth = Mathf.FloorToInt((canvasRect.rect.height - webRect.sizeDelta.y) / 2 * (nativeHeight / canvasRect.rect.height) * magnificationY);
            int horizontalWidth = Mathf.FloorToInt((canvasRect.rect.width - webRect.sizeDelta.x) / 2 * (nativeWidth / canvasRect.rect.width) * magnificationX);

            // pivotY is subtracted from the first inset and added to the third, which moves the
            // view vertically while keeping its height. The two horizontal insets are always
            // equal.
            webViewArray[lastOpen].insets = new UniWebViewEdgeInsets(bottomWidth - pivotY, horizontalWidth, bottomWidth + pivotY, horizontalWidth);
            // The URL is loaded again after every orientation change, into whichever view is now
            // active.
            webViewArray[lastOpen].Load(LocalCacheManager.Load<string>(URLTag));
        });
    }
}
