using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// ショップのシーン管理クラス
/// </summary>
public class ShopManager : DialogManagerParent {

	/// <summary>
	/// タイトル・詳細とキャンセルボタン無効用CanvasGroup
	/// </summary>
	[SerializeField]
	CanvasGroup[] canvasGroupArray;

    /// <summary>
    /// スペシャルパック表示用オブジェクト
    /// </summary>
    [SerializeField]
	GameObject[] specialPackArray;

    /// <summary>
    /// 所有通貨数表示テキスト
    /// </summary>
    [SerializeField]
	TextWithCountUp[] ownGameMoneyCountArray;

    /// <summary>
    /// 消耗品アイテム情報UIセット
    /// </summary>
    public ProductUISet[] productUISets;

    /// <summary>
    /// 購入復元ボタン配列
    /// </summary>
    public Button[] restoreButtonArray;

	/// <summary>
	/// 課金初期化開始イベント
	/// </summary>
	public UnityEvent onBeginInitializePurchaserEvent;

	/// <summary>
	/// 課金初期化成功イベント
	/// </summary>
	public UnityEvent onInitializePurchaserSucceedEvent;

	/// <summary>
	/// 課金初期化失敗イベント
	/// </summary>
	public PurchaseInfomationEvent onInitializePurchaserFailedEvent;

	/// <summary>
	/// 課金開始イベント
	/// </summary>
	public UnityEvent onBeginPurchaseEvent;

	/// <summary>
	/// 課金成功イベント
	/// </summary>
	public UnityEvent onPurchaseSucceedEvent;

	/// <summary>
	/// 課金失敗イベント
	/// </summary>
	public PurchaseInfomationEvent onPurchaseFailedEvent;

	/// <summary>
	/// 課金復元処理終了イベント
	/// </summary>
	public PurchaseInfomationEvent onRestoreResultEvent;

    /// <summary>
	/// 課金用OS依存部分の抽象化アクセス用コントローラー
	/// </summary>
    public static IStoreController storeController;

	/// <summary>
	/// 課金用プラットフォーム依存アクセス用コントローラー
	/// </summary>
	public static IExtensionProvider storeExtensionProvider;

	/// <summary>
	/// スペシャルパック表示用オブジェクト
	/// </summary>
	public GameObject[] SpecialPackArray { get { return specialPackArray; } }

	/// <summary>
	/// 所有通貨数表示テキスト
	/// </summary>
	public TextWithCountUp[] OwnGameMoneyCountArray { get { return ownGameMoneyCountArray; } }

	/// <summary>
	/// The instance properties wrap static fields, so every ShopManager instance shares one
	/// controller.
	/// </summary>
	public IStoreController StoreController{get{ return storeController; } set { storeController = value; } }
	public IExtensionProvider StoreExtensionProvider { get { return storeExtensionProvider; } set { storeExtensionProvider = value; } }

	private void Awake()
	{
		//スペシャルパック購入済みならスペシャルパックボタンを非表示に
        foreach (var specialPack in specialPackArray)
			specialPack.SetActive(!GameDataManager.GameData.isPurchasedSpecialPack);

		//所有ゲーム内通貨数をセット
		var ownCount = GameMoneyWalletManager.OwnGameMoney.ToString();

        // Shows the plain number; Purchaser later replaces it with the count-up animation.
        foreach (var ownGameMoneyCount in ownGameMoneyCountArray)
			ownGameMoneyCount.text = ownCount;

		//バックボタン管理マネージャーに処理を積む
		SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(() => Hide());
	}

	/// <summary>
	/// 子オブジェクトのインタラクト設定
	/// </summary>
	/// <param name="interactable"></param>
	public void SetCanvasGroupInteractable(bool interactable)
	{
		foreach (var canvasGroup in canvasGroupArray)
		{
			canvasGroup.interactable = interactable;
		}
	}

	/// <summary>
	/// This method does nothing.
	/// </summary>
	public void UpdateNode()
	{
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public void OnClose()
	{
		//戻るボタンの処理を削除
		SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
	}

	/// <summary>
	/// ダイアログを閉じた時
	/// </summary>
	public void OnClosed()
	{
		// Waits one frame so the close animation finishes before the dialog is released and the
		// scene is unloaded.
		this.CallWaitForOneFrame(() =>
		{
			DialogManager.HideDialog();

			//シーンのアンロード
			SceneManager.UnloadSceneAsync("Shop");
		});
	}

	/// <summary>
	/// ショップを表示
	/// </summary>
	public static void ShowDialog()
	{
		// The scene name must match the one unloaded in OnClosed.
		DialogManager.ShowDialog(() =>
		{
			//シーンの追加
			SceneManager.LoadSceneAsync("Shop", LoadSceneMode.Additive);
		}, DialogCategory.Other);
	}
}
