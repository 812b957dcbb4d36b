/*
 * Shows a new-area screen in its own additively loaded scene. The static ShowDialog stores the
 * area, the stage and a callback in LocalCacheManager and then loads the scene. Awake in that
 * scene reads back the area and stage to set the sky, ground and name. OnClosed reads the
 * callback, runs it and unloads the scene. ShowDialog must run first, because Awake depends on the
 * saved values.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NewAreaManager : MonoBehaviour
{
    [SerializeField]
    private Image[] skyImageArray;
    [SerializeField]
    private Image[] groundFarImageArray;
    [SerializeField]
    private Image[] groundImageArray;
    [SerializeField]
    private Text[] areaNameTextArray;

    /// <summary>
    /// The first orientation notification is ignored, and any later one closes the screen.
    /// </summary>
    private bool isFirstChangeDeviceOrientation = true;

    /// <summary>
    /// Keys shared by ShowDialog and the loaded scene; both sides must use the same ones.
    /// </summary>
    private static readonly string AreaDataTag = "AreaData";
    private static readonly string StageDataTag = "StageData";
    private static readonly string CallbackTag = "Callback";

    private void Awake()
    {
        var areaData = LocalCacheManager.Load<AreaData>(AreaDataTag);
        var stageData = LocalCacheManager.Load<StageData>(StageDataTag);
        // Each array's images all get the same sprite, and the sky and ground names come from the
        // stage data under Resources/Backgrounds.
        var skySprite = Resources.Load<Sprite>(string.Format("Backgrounds/Skys/{0}", stageData.skyName));
        foreach (var image in skyImageArray)
        {
            image.sprite = skySprite;
        }
        var groundFarSprite = Resources.Load<Sprite>(string.Format("Backgrounds/Grounds/{0}", stageData.groundFarName));
        foreach (var image in groundFarImageArray)
        {
            image.sprite = groundFarSprite;
        }
        var groundSprite = Resources.Load<Sprite>(string.Format("Backgrounds/Grounds/{0}", stageData.groundName));
        foreach (var image in groundImageArray)
        {
            image.sprite = groundSprite;
        }

        foreach (var text in areaNameTextArray)
        {
            text.text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(areaData.nameId);
        }
    }

    public void OnClosed()
    {
        this.CallWaitForOneFrame(() =>
        {
            // One frame after closing, runs the callback saved by ShowDialog and then unloads the
            // scene.
            LocalCacheManager.Load<Action>(CallbackTag)();
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("NewArea");
        });
    }

    public static void ShowDialog(AreaData areaData, StageData stageData, Action callback)
    {
        LocalCacheManager.Save(AreaDataTag, areaData);
        LocalCacheManager.Save(StageDataTag, stageData);
        LocalCacheManager.Save(CallbackTag, callback);
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("NewArea", UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    public void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation)
    {
        if (isFirstChangeDeviceOrientation)
        {
            isFirstChangeDeviceOrientation = false;
            return;
        }

        OnClosed();
    }
}
