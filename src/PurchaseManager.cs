/*
 * Purchase-side UI and data: a serializable two-string UnityEvent, a dialog that writes one title
 * and explanation into two copies of an information panel, a record pairing an internal product id
 * with Apple and Google Play ids, static gem amounts and product tables, and an
 * inspector-serializable group of UI pieces for one product. In the dialog, OnUpdateInfomation
 * shows both copies and registers Hide with the back-button manager. OnClose pops that action
 * unless the dialog is already closing, and OnClosed hides both copies and clears isClosing.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

/// <summary>
/// Marked Serializable so it can be set up in the inspector; its (string, string) signature matches
/// OnUpdateInfomation, so that method can be wired as a listener.
/// </summary>
[Serializable] public class PurchaseInfomationEvent : UnityEvent<string, string> { }

public class PurchaseInformation : DialogManagerParent {
    /// <summary>
    /// These three arrays are parallel and indexed 0 and 1; every loop below touches exactly two
    /// entries, so each array needs at least two.
    /// </summary>
    [SerializeField] RectTransform[] informationObjectArray;
    [SerializeField] Text[] titleTextArray;
    [SerializeField] Text[] explanationTextArray;
    /// <summary>
    /// True from OnUpdateInfomation until OnClosed; orientation changes are ignored while it is
    /// false.
    /// </summary>
    bool isEnabled = false;

    public void OnUpdateInfomation(string title, string explanation) {
        isEnabled = true;
        for(int i = 0; i < 2; i++) {
            informationObjectArray[i].gameObject.SetActive(true);
            titleTextArray[i].text = title;
            explanationTextArray[i].text = explanation;
        }
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    public void OnClose() {
        if(isClosing)
            return;

        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed() {
        isEnabled = false;
        for(int i = 0; i < 2; i++) {
            informationObjectArray[i].gameObject.SetActive(false);
        }
        // Clearing the inherited flag here lets OnClose act again the next time the panel is
        // shown.
        isClosing = false;
    }

    public override void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation) {
        if(!isEnabled)
            return;
        base.OnChangeDeviceOrientation(deviceOrientation);
    }
}

public class PurchaseItem {
    public string productId;
    public string productNameWithApple;
    public string productNameWithGooglePlay;
    public PurchaseItem(string productId, string productNameWithApple, string productNameWithGooglePlay) {
        this.productId = productId;
        this.productNameWithApple = productNameWithApple;
        this.productNameWithGooglePlay = productNameWithGooglePlay;
    }
}

public static class PurchaseConst {
    public static readonly int Gem1Count = 100;
    public static readonly int Gem2Count = 540;
    public static readonly int Gem3Count = 1200;
    public static readonly int Gem4Count = 4800;
    public static readonly int Gem5Count = 10000;
    public static readonly int GemSpecialPackCount = 480;

    /// <summary>
    /// The first id is the ProductType member's name via ToString(), so renaming an enum member
    /// changes the id; the other two are the per-store product identifiers.
    /// </summary>
    public static readonly PurchaseItem[] ConsumableItems = new PurchaseItem[] {
            new PurchaseItem(AldafenPurchasing.ProductType.Gem1.ToString(),  "jp.zalrara.aldafen.gem1",  "aldafen_gem_1"),
            new PurchaseItem(AldafenPurchasing.ProductType.Gem2.ToString(),  "jp.zalrara.aldafen.gem2",  "aldafen_gem_2"),
            new PurchaseItem(AldafenPurchasing.ProductType.Gem3.ToString(),  "jp.zalrara.aldafen.gem3",  "aldafen_gem_3"),
            new PurchaseItem(AldafenPurchasing.ProductType.Gem4.ToString(),  "jp.zalrara.aldafen.gem4",  "aldafen_gem_4"),
            new PurchaseItem(AldafenPurchasing.ProductType.Gem5.ToString(),  "jp.zalrara.aldafen.gem5",  "aldafen_gem_5"),
            new PurchaseItem(AldafenPurchasing.ProductType.SpecialPack.ToString(),  "jp.zalrara.aldafen.sp_pack",  "aldafen_sp_pack"),
    };

    /// <summary>
    /// Empty, so anything that iterates it does nothing.
    /// </summary>
    public static readonly PurchaseItem[] NonConsumableItems = new PurchaseItem[] {
    };

    public static readonly string PurchasedDataTag = "PurchasedData";
    public static readonly string PurchasedNonConsumableItemIdListTag = "PurchasedNonConsumableItemIdList";
    public static readonly string PendingProductDictionaryTag = "PendingProductDictionary";
}

[System.Serializable]
public class ProductUISet {
    public AldafenPurchasing.ProductType itemId;
    public GameObject[] itemObjects;
    public GameObject soldOutObject;
    public Button button;
    public Text priceText;
    public Text ownCountText;
}
