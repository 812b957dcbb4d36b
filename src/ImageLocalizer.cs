/*
 * On Awake, swaps scene images to the sprites for the device language. Japanese and None keep the
 * images as placed in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[Serializable]
public class ImageLocalizeData
{
    [SerializeField]
    private Image image = null;
    [SerializeField]
    private Sprite[] localizeSpriteArray = null;

    public void Localize(int index)
    {
        this.image.sprite = this.localizeSpriteArray[index];
    }
}

public class ImageLocalizer : MonoBehaviour
{
    [SerializeField]
    private ImageLocalizeData[] localizeDataArray = null;

    void Awake()
    {
        LanguageDataType type = SingletonMonoBehaviour<LanguageManager>.Instance.GetDeviceLanguageDataType();
        // 日本語はシーンに置かれた画像のまま
        if (type == LanguageDataType.None || type == LanguageDataType.JP) return;

        // The enum value minus one picks the sprite, so a type with value 2 uses element 1. Every
        // sprite array must therefore be long enough for every language handled here.
        var index = (int)type - 1;
        for (int i = 0; i < this.localizeDataArray.Length; i++)
        {
            this.localizeDataArray[i].Localize(index);
        }
    }
}
