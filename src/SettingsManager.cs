/*
 * Settings dialog, loaded additively as the SettingsDialog scene, that keeps two copies of most
 * controls; the volume sliders use index 0 in landscape and 1 in portrait. Awake fills the version
 * and language labels, wires each language button to rebuild a language list, registers Hide with
 * the back-button manager and restores the notification, low-power and rotation indicators from
 * DataManager. Each toggle saves its choice and flips paired on/off indicator objects; language
 * and low-power changes fade out and reload the Main scene. Links to other dialogs close this one,
 * several passing ShowDialog as a callback so settings can reopen, and OnClosed saves the three
 * volumes and unloads one frame later.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsManager : DialogManagerParent {
    /// <summary>
    /// Voice clip names; OnPlayVoice plays a randomly chosen one.
    /// </summary>
    [SerializeField] private string[] voiceList;
    [SerializeField] private Button languageButtonNodePrefab;
    [SerializeField] private Slider[] sliderArrayBGM;
    [SerializeField] private Slider[] sliderArraySE;
    [SerializeField] private Slider[] sliderArrayVoice;
    [SerializeField] private Button[] languageButtonArray;
    [SerializeField] private RectTransform[] languageScrollViewArray;
    [SerializeField] private RectTransform[] languageContentArray;
    [SerializeField] private RectTransform[] localNotificationOnEffectArray;
    [SerializeField] private RectTransform[] localNotificationOffEffectArray;
    [SerializeField] private RectTransform[] screenRotateAutoEffectArray;
    [SerializeField] private RectTransform[] screenRotateLandscapeEffectArray;
    [SerializeField] private RectTransform[] screenRotatePortraitEffectArray;
    [SerializeField] private RectTransform[] lowPowerOnEffectArray;
    [SerializeField] private RectTransform[] lowPowerOffEffectArray;
    [SerializeField] private Text[] versionTextArray;

    void Awake() {
        foreach(var version in versionTextArray) {
            version.text = Application.version;
        }

        var selectedLanguageType = SingletonMonoBehaviour<LanguageManager>.Instance.GetDeviceLanguageDataType();
        var selectedLanguage = SingletonMonoBehaviour<LanguageManager>.Instance.ToLanguageName(selectedLanguageType);
        foreach(var languageButton in languageButtonArray) {
            // Each language button shows the name of the language from GetDeviceLanguageDataType,
            // the same value the list below uses to mark the selected entry.
            languageButton.transform.FindChildComponent<Text>(text => {
                text.text = selectedLanguage;
            });

            // Opening the list rebuilds it from scratch in both copies, so repeated opens never
            // leave duplicate entries.
            languageButton.onClick.AddListener(() => {
                    for(int i = 0; i < 2; i++) {
                        languageScrollViewArray[i].gameObject.SetActive(true);
                        // DestroyImmediate rather than Destroy: Destroy only detaches the child at
                        // the end of the frame, so childCount would never drop and this loop would
                        // not end.
                        while(languageContentArray[i].childCount > 0) {
                            DestroyImmediate(languageContentArray[i].GetChild(0).gameObject);
                        }

                        // The ints 0, 1 and 2 are cast to LanguageDataType, so the list always has
                        // three entries in that enum order.
                        for(int j = 0; j < 3; j++) {
                            // Declared inside the loop so each button's closure captures its own
                            // language; capturing j instead would give every closure its final
                            // value of 3.
                            var language = (LanguageDataType)j;
                            var languageButtonNode = Instantiate<Button>(languageButtonNodePrefab, languageContentArray[i]);
                            languageButtonNode.transform.FindChildComponent<Text>(text => {
                                text.text = SingletonMonoBehaviour<LanguageManager>.Instance.ToLanguageName(language);
                            });

                            // Clears any runtime listeners on the fresh clone before the single
                            // listener below is added.
                            languageButtonNode.onClick.RemoveAllListeners();
                            // Tapping the current language only closes the list, and all children
                            // of that node are activated as its selected marks; any other language
                            // triggers a language change and a scene reload.
                            if(selectedLanguageType == language) {
                                languageButtonNode.onClick.AddListener(() => {
                                    foreach(var languageScrollView in languageScrollViewArray) {
                                        languageScrollView.gameObject.SetActive(false);
                                    }
                                });

                                foreach(Transform mark in languageButtonNode.transform) {
                                    mark.gameObject.SetActive(true);
                                }
                            } else {
                                languageButtonNode.onClick.AddListener(() => {
                                        ChangeLanguageDataType(language);
                                });
                            }
                        }
                    }
            });
        }

        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
        // Defaults when nothing is saved: notifications on, low power off, rotation state 0.
        UpdateLocalNotification(DataManager.LoadOrDefault<bool>(Const.LocalNotificationTag, true));
        UpdateLowPower(DataManager.LoadOrDefault<bool>(Const.LowPowerTag, false));
        UpdateScreenRotate((ScreenRotateState)DataManager.LoadOrDefault<int>(Const.ScreenRotateStateTag, 0));
    }

    /// <summary>
    /// Shows the stored volume scaled to the slider range and converts back on change: with volume
    /// 0.5 and maxValue 10 the slider shows 5, and dragging to 8 stores 0.8. A value of 0 turns the
    /// sound type off and any other value turns it on, calling EnabledSound only when the state
    /// differs. Listeners are removed first so setting value does not fire an old handler and
    /// repeated calls do not stack handlers.
    /// </summary>
    void InitializeVolumeSlider(SoundType soundType, Slider slider) {
        slider.onValueChanged.RemoveAllListeners();
        slider.value = SingletonMonoBehaviour<SoundManager>.Instance.GetVolume(soundType) * slider.maxValue;
        slider.onValueChanged.AddListener(volume => {
            var enabled = SingletonMonoBehaviour<SoundManager>.Instance.IsEnabled(soundType);
            if(Mathf.Approximately(volume, 0f)) {
                if(enabled)
                    SingletonMonoBehaviour<SoundManager>.Instance.EnabledSound(soundType, false);
            } else {
                if(!enabled)
                    SingletonMonoBehaviour<SoundManager>.Instance.EnabledSound(soundType, true);
            }
            SingletonMonoBehaviour<SoundManager>.Instance.ChangeVolume(soundType, volume / slider.maxValue);
        });
    }

    /// <summary>
    /// Only the slider set for the current layout is bound; face-up, face-down and unknown
    /// orientations bind none.
    /// </summary>
    public override void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation) {
        base.OnChangeDeviceOrientation(deviceOrientation);
        switch(deviceOrientation) {
        case DeviceOrientation.LandscapeLeft:
        case DeviceOrientation.LandscapeRight:
            InitializeVolumeSlider(SoundType.BGM, sliderArrayBGM[0]);
            InitializeVolumeSlider(SoundType.SE, sliderArraySE[0]);
            InitializeVolumeSlider(SoundType.Voice, sliderArrayVoice[0]);
            break;
        case DeviceOrientation.Portrait:
        case DeviceOrientation.PortraitUpsideDown:
            InitializeVolumeSlider(SoundType.BGM, sliderArrayBGM[1]);
            InitializeVolumeSlider(SoundType.SE, sliderArraySE[1]);
            InitializeVolumeSlider(SoundType.Voice, sliderArrayVoice[1]);
            break;
        }
    }

    public void OnPlayVoice() {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceList.RandomChoose(), 1, 1f, 1f);
    }

    public void ChangeScreenRotateStateAuto() {
        ChangeScreenRotateState(ScreenRotateState.Free);
    }

    public void ChangeScreenRotateStateLandscape() {
        ChangeScreenRotateState(ScreenRotateState.LandscapeOnly);
    }

    public void ChangeScreenRotateStatePortrait() {
        ChangeScreenRotateState(ScreenRotateState.PortraitOnly);
    }

    public void ChangeScreenRotateState(ScreenRotateState state) {
        // Choosing the state that is already saved returns early, so nothing is saved or
        // re-applied.
        if((int)state == DataManager.LoadOrDefault<int>(Const.ScreenRotateStateTag, 0)) return;
        DataManager.Save(Const.ScreenRotateStateTag, (int)state);
        UpdateScreenRotate(state);
        ScreenExtensions.ChangeScreenRotateState(this, state);
    }

    /// <summary>
    /// For Free, LandscapeOnly or PortraitOnly, exactly one group of indicators is active.
    /// </summary>
    void UpdateScreenRotate(ScreenRotateState state) {
        foreach(var objects in screenRotateAutoEffectArray) {
            objects.gameObject.SetActive(state == ScreenRotateState.Free);
        }
        foreach(var objects in screenRotateLandscapeEffectArray) {
            objects.gameObject.SetActive(state == ScreenRotateState.LandscapeOnly);
        }
        foreach(var objects in screenRotatePortraitEffectArray) {
            objects.gameObject.SetActive(state == ScreenRotateState.PortraitOnly);
        }
    }

    public void OnChangeLocalNotification(bool enable) {
        DataManager.Save(Const.LocalNotificationTag, enable);
        UpdateLocalNotification(enable);
    }

    void UpdateLocalNotification(bool enable) {
        foreach(var objects in localNotificationOnEffectArray) {
            objects.gameObject.SetActive(enable);
        }
        foreach(var objects in localNotificationOffEffectArray) {
            objects.gameObject.SetActive(!enable);
        }
    }

    public void OnClose() {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    /// <summary>
    /// Volumes are written here on close rather than on each slider change; hiding and unloading
    /// wait one frame.
    /// </summary>
    public void OnClosed() {
        SingletonMonoBehaviour<SoundManager>.Instance.SaveVolumeBGM();
        SingletonMonoBehaviour<SoundManager>.Instance.SaveVolumeSE();
        SingletonMonoBehaviour<SoundManager>.Instance.SaveVolumeVoice();
        this.CallWaitForOneFrame(() => {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("SettingsDialog");
        });
    }

    /// <summary>
    /// When the bonus is receivable it is granted first, and the bonus dialog appears only if
    /// DailyBonus reports false; settings close in both branches, in the first only inside the
    /// callback.
    /// </summary>
    public void OnTransitionToDailyBonus() {
        if(GameDataManager.GameData.IsReceivableDailyBonus) {
            SingletonMonoBehaviour<GameManager>.Instance.DailyBonus(result => {
                if(!result) DailyBonusDialogManager.ShowDialog(false, ActionExtensions.EmptyAction);
                OnClose();
            });
        } else {
            DailyBonusDialogManager.ShowDialog(false, ActionExtensions.EmptyAction);
            OnClose();
        }
    }

    public void OnTransitionToStatistics() {
        StatisticsDialogManager.ShowDialog();
        OnClose();
    }

    public void OnTransitionToCredit() {
        CreditDialogManager.ShowDialog();
        OnClose();
    }

    /// <summary>
    /// ShowDialog is passed as the callback that reopens settings; this dialog closes right away.
    /// </summary>
    public void OnTransitionToInheritance() {
        InheritanceDialogManager.ShowDialog(() => {
            ShowDialog();
        });
        OnClose();
    }

     /// <summary>
     /// Ids passed to GetWordUI to get the web-view titles.
     /// </summary>
     static readonly int PolicyTextId = 39001;
     static readonly int TokushoTextId = 39002;
     static readonly int LicenseTextId = 39003;
     static readonly int HelpTextId = 39004;

    public void OnTransitionToPolicy() {
        WebViewDialogManager.ShowWebViewDialog(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(PolicyTextId), Const.PolicyURL, () => {
            ShowDialog();
        });
        OnClose();
    }

    public void OnTransitionToTokusho() {
        WebViewDialogManager.ShowWebViewDialog(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(TokushoTextId), Const.TokushoURL, () => {
                ShowDialog();
        });
        OnClose();
    }

    public void OnTransitionToLicense() {
        WebViewDialogManager.ShowWebViewDialog(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(LicenseTextId), Const.LicenseURL, () => {
                ShowDialog();
        });
        OnClose();
    }

    public void OnTransitionToHelp() {
        WebViewDialogManager.ShowWebViewDialog(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(HelpTextId), Const.HelpURL, () => {
                ShowDialog();
        });
        OnClose();
    }

    /// <summary>
    /// Everything runs after the half-second fade: the replay flag is cached, rotation is forced to
    /// landscape, dialogs are reset and Story replaces the loaded scenes.
    /// </summary>
    public void OnTransitionToStory() {
        SingletonMonoBehaviour<FadeManager>.Instance.FadeOut(0.5f, () => {
            LocalCacheManager.Save(Const.ReplayStoryTag, true);
            ScreenExtensions.ChangeScreenRotateState(this, ScreenRotateState.LandscapeOnly);
            DialogManager.ResetAll();
            SceneManager.LoadSceneAsync("Story");
        });
    }

    /// <summary>
    /// Indicators flip at once, but resolution, frame rate and the saved flag change only after the
    /// fade: if NativeUtils reports 1920x1080, low power gives 960x540 at 24 fps, otherwise full
    /// size at 60 fps. Main is then reloaded.
    /// </summary>
    public void OnLowPower(bool enable) {
        UpdateLowPower(enable);
        SingletonMonoBehaviour<FadeManager>.Instance.FadeOut(0.5f, () => {
            if(enable) {
                Screen.SetResolution(NativeUtils.getWidth() / 2, NativeUtils.getHeight() / 2, false);
                Application.targetFrameRate = 24;
            } else {
                Screen.SetResolution(NativeUtils.getWidth(), NativeUtils.getHeight(), false);
                Application.targetFrameRate = 60;
            }
            DataManager.Save(Const.LowPowerTag, enable);
            DialogManager.ResetAll();
            SceneManager.LoadSceneAsync("Main");
        });
    }

    void UpdateLowPower(bool enable) {
        foreach(var objects in lowPowerOnEffectArray) {
            objects.gameObject.SetActive(enable);
        }
        foreach(var objects in lowPowerOffEffectArray) {
            objects.gameObject.SetActive(!enable);
        }
    }

    public static void ShowDialog() {
        DialogManager.ShowDialog(() => {
            SceneManager.LoadSceneAsync("SettingsDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }

    /// <summary>
    /// The choice is saved before the fade, and UpdateLang runs after it, before Main reloads.
    /// </summary>
    void ChangeLanguageDataType(LanguageDataType lang) {
        DataManager.Save(Const.LanguageDataTypeTag, (int)lang);
        SingletonMonoBehaviour<FadeManager>.Instance.FadeOut(0.5f, () => {
            SingletonMonoBehaviour<LanguageManager>.Instance.UpdateLang();
            DialogManager.ResetAll();
            SceneManager.LoadSceneAsync("Main");
        });
    }

    /// <summary>
    /// Subject and body are percent-escaped for the mailto link; the address is inserted as is.
    /// </summary>
    public void OnOpenMailer() {
        Application.OpenURL($"mailto:{Const.MailAdress}?subject={Uri.EscapeDataString(Const.MailSubject)}&body={Uri.EscapeDataString(Const.MailBody())}");
    }
}
