/*
 * Shows a ranking dialog in an additive scene that fills two scroll contents with one RankingNode
 * per entry. It also keeps the name typed into the portrait and landscape input fields in step
 * when the device rotates. Awake clears every name field and binds the back button to Hide.
 * Closing pops that action, then hides the dialog and unloads the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RankingDialogManager : DialogManagerParent {

    [SerializeField]
    private RankingNode nodePrefab;

    [SerializeField]
    private RectTransform[] contentArray;

    [SerializeField]
    private InputField[] nameInputFieldArray;

    private void Awake() {
        DownloadRankingData(RankingMode.Stage, (dataArray) => {
            CreateScroll(dataArray);
        });
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);

        foreach (var inputField in nameInputFieldArray) {
            inputField.text = string.Empty;
        }
    }

    public void OnChaneName() {
        foreach (var inputField in nameInputFieldArray) {
            if (inputField.gameObject.activeInHierarchy) {
                var name = inputField.textComponent.text;
            }
        }
    }

    private void DownloadRankingData(RankingMode mode, System.Action<RankingData[]> callback) {
    }

    /// <summary>
    /// Rebuilds the first two contents from the same data, so contentArray needs at least two
    /// entries and both lists end up identical.
    /// </summary>
    private void CreateScroll(RankingData[] dataArray) {
        for (int i = 0; i < 2; i++) {
            var content = contentArray[i];
            while (content.childCount > 0) {
                // DestroyImmediate removes the child at once, so childCount drops on each pass; a
                // deferred Destroy would leave the count unchanged and the loop would not end.
                DestroyImmediate(content.GetChild(0).gameObject);
            }

            foreach (var data in dataArray) {
                Instantiate(nodePrefab, contentArray[i]).Initialize(data);
            }
        }
    }

    public void OnClose() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed() {
        this.CallWaitForOneFrame(() => {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync(Const.RankingDialog);
        });
    }

    public static void ShowDialog() {
        DialogManager.ShowDialog(() => {
            SceneManager.LoadSceneAsync(Const.RankingDialog, LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }

    /// <summary>
    /// Only the four upright and sideways orientations copy the name across; FaceUp, FaceDown and
    /// Unknown leave both fields as they are.
    /// </summary>
    public override void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation) {
        // base関数を実行
        base.OnChangeDeviceOrientation(deviceOrientation);

        // Copies the name typed in one layout's field into the other layout's field. Portrait
        // copies field 0 into field 1; landscape copies field 1 into field 0.
        switch (deviceOrientation) {
            case DeviceOrientation.Portrait:
            case DeviceOrientation.PortraitUpsideDown:
                nameInputFieldArray[1].text = nameInputFieldArray[0].textComponent.text;
                break;
            case DeviceOrientation.LandscapeLeft:
            case DeviceOrientation.LandscapeRight:
                nameInputFieldArray[0].text = nameInputFieldArray[1].textComponent.text;
                break;
        }
    }
}
