/*
 * Connects the shop screen to Unity IAP. It registers the consumable and non-consumable products,
 * starts store initialization with a 20-second timeout, builds the price buttons, starts purchases
 * and, as the IStoreListener, grants rewards, validates receipts and shows failure messages
 * through ShopManager's UnityEvents. The store controller and extension provider sit in
 * ShopManager's static fields, so a reopened shop reuses them instead of initializing again. The
 * static `current` forwards store callbacks to the newest Purchaser. A purchase flows from
 * ProcessPurchase through a receipt check into PurchaseSuccess, which grants game money and flags,
 * saves non-consumable ids, confirms consumables with the store and refreshes the UI one frame
 * later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// 課金処理クラス
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// 通貨文字列のフォーマット[30001]
	/// </summary>
	static readonly int OwnCountTextFormatId = 30001;

	/// <summary>
	/// 初期化失敗[30002]
	/// </summary>
	static readonly int InitializeFailedTextId = 30002;

	/// <summary>
	/// 購入済み[30006]
	/// </summary>
	static readonly int PurchasedTextId = 30006;

	/// <summary>
	/// 購入失敗[30007]
	/// </summary>
	static readonly int PurchaseFailedTextId = 30007;

	/// <summary>
	/// 購入確認失敗[30008]
	/// </summary>
	static readonly int ReceiptValidationFailedTextId = 30008;

	/// <summary>
	/// 購入キャンセル[30009]
	/// </summary>
	static readonly int PurchaseCancelTextId = 30009;

	/// <summary>
	/// ユーザーが購入をキャンセルしました。再度お試しください。[30010]
	/// </summary>
	static readonly int UserCancelledTextId = 30010;

	/// <summary>
	/// 現在、この端末は購入できません。端末の制限解除(iOS)やペアレンタルコントロール(Android)の解除、もしくは別の端末でお試しください。[30011]
	/// </summary>
	static readonly int PurchasingUnavailableTextId = 30011;

	/// <summary>
	/// 直前に行われた購入の処理が未完了です。処理中の課金が無いか、もしくは処理が終了してからお試しください。[30012]
	/// </summary>
	static readonly int ExistingPurchasePendingTextId = 30012;

	/// <summary>
	/// 商品情報の取得に失敗しました。ご利用の端末の言語・地域で利用可能か、もしくはインターネットに接続できているかを確認してください。[30013]
	/// </summary>
	static readonly int ProductUnavailableTextId = 30013;

	/// <summary>
	/// 支払い方法を拒否されました。[30014]
	/// </summary>
	static readonly int PaymentDeclinedTextId = 30014;

	/// <summary>
	/// その他の理由で購入処理に失敗しました。もう一度お試しください。[30015]
	/// </summary>
	static readonly int UnknownTextId = 30015;

	/// <summary>
	/// 再生する音声リスト
	/// </summary>
	[SerializeField]
	string[] voiceList;

	/// <summary>
	/// ショップマネージャー
	/// </summary>
	[SerializeField]
	ShopManager shopManager;

	/// <summary>
	/// 実行中のレシート確認 (ストアと同じく開き直したショップでも同じ一覧)
	/// </summary>
	static Dictionary<string, Product> pendingProductDictionary;

	/// <summary>
	/// 今のショップの Purchaser (ストアは最初に初期化した Purchaser に知らせてくる)
	/// </summary>
	static Purchaser current;

	/// <summary>
	/// 初期化のコルーチン
	/// </summary>
	Coroutine initializeCoroutine;

	private void Awake()
	{
		// Set before anything else, so a store callback that arrives at an older Purchaser is
		// forwarded here from ProcessPurchase.
		current = this;
		// The controller is a ShopManager static, so a non-null value means an earlier shop
		// already initialized the store. This branch then builds the UI and raises the success
		// event directly, with no new Initialize call and no timeout coroutine.
		if (shopManager.StoreController == null)
		{
			InitializePurchasing();
		}
		else
		{
			InitializeUI(shopManager);
			shopManager.UpdateNode();
			shopManager.onInitializePurchaserSucceedEvent.Invoke();
		}

		// Restore buttons are hidden on both branches, whether or not initialization is needed.
		foreach (var restoreButton in shopManager.restoreButtonArray)
		{
			restoreButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// IAPの初期化
	/// </summary>
	public void InitializePurchasing()
	{
		// 初期化済みだったある場合は処理を終了する
		if (IsInitialized())
		{
			// Both the controller and the extension provider must be set for this early return to
			// happen.
			return;
		}
		Debug.Log("InitializePurchasing");

		// 初期化中表示
		shopManager.onBeginInitializePurchaserEvent.Invoke();

		// 20秒で初期化失敗のコールバック呼び出し
		initializeCoroutine = this.CallWaitForSeconds(
			20.0f,
			() =>
			{
				// The timeout reports an empty explanation and the initialize-failed title, in the
				// same (explanation, title) order as OnInitializeFailed. OnInitialized and
				// OnInitializeFailed stop this coroutine, so it only fires if neither callback
				// comes within 20 seconds.
				shopManager.onInitializePurchaserFailedEvent.Invoke(
					string.Empty,
					LanguageManager.Instance.GetWordUI(InitializeFailedTextId));
			});

		// レシート確認が完了していない商品が無いかロードする
		pendingProductDictionary = LoadPendingProductDictionary();

		// useFakeStoreUIMode only shapes the fake store shown in the Unity editor.
		StandardPurchasingModule module = StandardPurchasingModule.Instance();
		// Editor用UIモードを設定
		module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		//消費型
		foreach (var item in PurchaseConst.ConsumableItems)
		{
			// Each product is registered under its shared productId and mapped to a separate
			// store-specific name for the App Store and Google Play. products.WithID and
			// definition.id later compare against that shared productId.
			var ids = new IDs{
				{ item.productNameWithApple, AppleAppStore.Name },
				{ item.productNameWithGooglePlay, GooglePlay.Name }
			};

			//プロダクトID登録
			builder.AddProduct(item.productId, ProductType.Consumable, ids);
		}

		//非消費型
		foreach (var item in PurchaseConst.NonConsumableItems)
		{
			var ids = new IDs(){
				{ item.productNameWithApple, AppleAppStore.Name },
				{ item.productNameWithGooglePlay, GooglePlay.Name }
			};

			//プロダクトID登録
			builder.AddProduct(item.productId, ProductType.NonConsumable, ids);
		}

		//課金処理の初期化
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// 課金処理の初期化が完了しているか
	/// </summary>
	private bool IsInitialized()
	{
		// Both values are filled together in OnInitialized, so checking both guards against a
		// half-set state.
		return shopManager.StoreController != null && shopManager.StoreExtensionProvider != null;
	}

	/// <summary>
	/// 実行中の課金処理を出力
	/// </summary>
	/// <returns>実行中の課金処理</returns>
	public Product[] GetPendingProducts()
	{
		// Returns null, not an empty array, both before initialization and when nothing is
		// pending, so callers must check for null.
		if (!IsInitialized())
		{
			return null;
		}

		if (pendingProductDictionary.Values.Count == 0)
		{
			return null;
		}

		// Copies the values into a new array, so later changes to the dictionary do not change the
		// returned array.
		Product[] products = new Product[pendingProductDictionary.Values.Count];
		pendingProductDictionary.Values.CopyTo(products, 0);

		return products;
	}

	/// <summary>
	/// 消費型アイテムの購入
	/// </summary>
	/// <param name="purchaseItemId"></param>
	public void BuyConsumable(AldafenPurchasing.ProductType purchaseItemId)
	{
		// The enum name is used as the product id, so an enum name that matches no registered
		// productId ends up reported as ProductUnavailable by BuyProductID.
		BuyProductID(purchaseItemId.ToString());
	}

	/// <summary>
	/// 非消費型アイテムの購入
	/// </summary>
	/// <param name="purchaseItemId"></param>
	public void BuyNonConsumable(AldafenPurchasing.ProductType purchaseItemId)
	{
		// Same path as BuyConsumable; the product type is decided by the registration, not by
		// which method is called.
		BuyProductID(purchaseItemId.ToString());
	}

	/// <summary>
	/// 商品IDから課金処理を実行
	/// </summary>
	/// <param name="productType"></param>
	public void BuyProduct(AldafenPurchasing.ProductType productType)
	{
		// The shop buttons built in InitializeUI call this method.
		BuyProductID(productType.ToString());
	}

	/// <summary>
	/// 課金商品IDをプロダクトIDから特定して購入
	/// </summary>
	/// <param name="productId"></param>
	public void BuyProductID(string productId)
	{
		// An exception from the store lookup or purchase start is reported as an unknown failure,
		// which shows the message and unlocks the shop.
		try
		{
			// Returns without raising any event when the store is not initialized.
			if (!IsInitialized())
			{
				return;
			}

			//課金商品を取得
			Product product = shopManager.StoreController.products.WithID(productId);
			// An unknown id or an unavailable product is reported as unavailable, and the
			// begin-purchase event is not raised.
			if (product != null && product.availableToPurchase)
			{
				// The begin-purchase event is raised only after InitiatePurchase has returned
				// without throwing.
				shopManager.StoreController.InitiatePurchase(product);
				shopManager.onBeginPurchaseEvent.Invoke();
			}
			else
			{
				// product may be null here (unknown id); OnPurchaseFailed does not read it.
				OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			}
		}
		catch (Exception)
		{
			// No product is available in this case, so null is passed.
			OnPurchaseFailed(null, PurchaseFailureReason.Unknown);
		}
	}

	public void RestorePurchases()
	{
	}

	/// <summary>
	/// 初期化時処理
	/// </summary>
	/// <param name="controller"></param>
	/// <param name="extensions"></param>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Stored in ShopManager statics, so the Awake check of later shops sees them and skips a
		// second initialization.
		shopManager.StoreController = controller;
		shopManager.StoreExtensionProvider = extensions;

		//IAP UIの更新
		InitializeUI(shopManager);

		//初期化成功時のイベント発行
		shopManager.onInitializePurchaserSucceedEvent.Invoke();

		// UpdateNode runs after the success event, in the same order as the reuse branch in Awake.
		shopManager.UpdateNode();

		//初期化タイムアウト検知用コルーチンを停止
		if (initializeCoroutine != null)
		{
			// Stops the 20-second timeout so it cannot report a failure after a success.
			StopCoroutine(initializeCoroutine);
		}
	}

	/// <summary>
	/// IAPのUI更新
	/// </summary>
	/// <param name="shopManager"></param>
	private void InitializeUI(ShopManager shopManager)
	{
		//陳列後の処理
		shopManager.SetCanvasGroupInteractable(true);

		// The purchased list holds saved product definition ids, one per bought non-consumable.
		var list = LoadPurchasedNonConsumableItemIdList();

		//商品ごとに文字列を入れる
		ProductUISet[] productUISets = shopManager.productUISets;

		// A button matches a product when the product id contains the enum name (substring, not
		// equality). The sold-out check below uses exact equality instead.
		foreach (var product in shopManager.StoreController.products.all)
		{
			foreach (var uiSet in productUISets)
			{
				if (product.definition.id.Contains(uiSet.itemId.ToString()))
				{
					// InitializeUI runs again after every successful purchase, so old listeners
					// are removed first; otherwise one click would start several purchases.
					uiSet.button.onClick.RemoveAllListeners();

					// 非消費型アイテムが購入済みリストに存在したら購入済みにする
					if (list.Exists(id => id == uiSet.itemId.ToString()))
					{
						// A bought non-consumable shows the purchased text, gets a disabled
						// button, has its item objects hidden and its sold-out object shown.
						uiSet.priceText.text = LanguageManager.Instance.GetWordUI(PurchasedTextId);
						uiSet.button.interactable = false;
						foreach (var itemObj in uiSet.itemObjects)
						{
							itemObj.SetActive(false);
						}

						uiSet.soldOutObject.SetActive(true);
					}
					else
					{
						uiSet.priceText.text = product.metadata.localizedPriceString;

						// Copied into a local so the closure captures this button's item id and
						// not the loop variable.
						var itemId = uiSet.itemId;
						uiSet.button.interactable = true;
						uiSet.button.onClick.AddListener(() =>
						{
							// The click locks the shop's canvas groups after starting the
							// purchase. The failure handlers unlock them, and the success path
							// unlocks them by calling InitializeUI again.
							BuyProduct(itemId);
							shopManager.SetCanvasGroupInteractable(false);
						});

						// Only buttons that are still buyable get the owned-count text.
						InitializeOwnCount(uiSet);
					}
				}
			}
		}
	}

	/// <summary>
	/// 所有数を表示
	/// </summary>
	/// <param name="uiSet"></param>
	private void InitializeOwnCount(ProductUISet uiSet)
	{
		//ゲーム内通貨表示部分がない場合は何もしない
		if (uiSet.ownCountText == null)
		{
			// Buttons without an owned-count text are left as they are.
			return;
		}

		// Only Gem1 to Gem5 show the current game-money count, formatted with message 30001. Every
		// other item, such as SpecialPack, hides the text.
		if (uiSet.itemId == AldafenPurchasing.ProductType.Gem1
			|| uiSet.itemId == AldafenPurchasing.ProductType.Gem2
			|| uiSet.itemId == AldafenPurchasing.ProductType.Gem3
			|| uiSet.itemId == AldafenPurchasing.ProductType.Gem4
			|| uiSet.itemId == AldafenPurchasing.ProductType.Gem5)
		{
			uiSet.ownCountText.gameObject.SetActive(true);

			//タイトルに表示する文字列を取得
			uiSet.ownCountText.text = string.Format(LanguageManager.Instance.GetWordUI(OwnCountTextFormatId), GameMoneyWalletManager.OwnGameMoney);
		}
		else
		{
			uiSet.ownCountText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 初期化失敗時処理
	/// </summary>
	/// <param name="error"></param>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Initialization failure always shows an empty explanation together with the
		// initialize-failed title.
		string failedExplanation = string.Empty;
		string failedTitle = LanguageManager.Instance.GetWordUI(InitializeFailedTextId);

		// 初期化失敗をユーザーに知らせる
		shopManager.onInitializePurchaserFailedEvent.Invoke(failedExplanation, failedTitle);

		// 初期化タイムアウト検知用コルーチンを停止
		if (initializeCoroutine != null)
		{
			StopCoroutine(initializeCoroutine);
		}
	}

	/// <summary>
	/// 購入処理
	/// </summary>
	/// <param name="args"></param>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// ショップを開き直した後は, 今のショップの Purchaser が処理する
		if (current != this)
		{
			// Forwarding returns the newest Purchaser's result to the store, so that instance
			// decides whether the transaction stays pending.
			return current.ProcessPurchase(args);
		}

		// Every purchase is recorded as pending before any check; UpdatePendingProduct ignores
		// products that have no receipt.
		var product = args.purchasedProduct;

		//現在の実行中の課金処理リストを更新
		UpdatePendingProduct(product.transactionID, product, PurchaseProcessingResult.Pending);

		//商品IDが存在しなかった場合は処理を保留する
		if (product.definition.id == null)
		{
			// A missing product id leaves the transaction unfinished with the store.
			return PurchaseProcessingResult.Pending;
		}

		//非消費型アイテムなら
		if (PurchaseConst.NonConsumableItems.ToList().Exists(pi => pi.productId == product.definition.id))
		{
			// Only an IAPSecurityException from Validate marks the receipt as invalid.
			var validPurchase = true; // Presume valid for platforms with no R.V.

			//レシートの整合性を確認
			var validator = new CrossPlatformValidator(
				GooglePlayTangle.Data(),
				AppleTangle.Data(),
				Application.identifier);

			try
			{
				// The validator is built from the Google Play and Apple tangle data plus the
				// application identifier. The receipt is checked on the device.
				validator.Validate(product.receipt);
			}
			catch (IAPSecurityException)
			{
				//レシート情報がおかしい
				validPurchase = false;
			}

			if (validPurchase)
			{
				// For a non-consumable, PurchaseSuccess saves the id instead of confirming. The
				// pending entry is removed here and Complete lets the store finish the
				// transaction.
				PurchaseSuccess(product);
				UpdatePendingProduct(product.transactionID, product, PurchaseProcessingResult.Complete);
				return PurchaseProcessingResult.Complete;
			}

			//UI表示のためUIスレッドで行う必要がある為コルーチンを使用
			WaitOneFrame(() =>
			{
				// The ShopManager is looked up again when the callback runs, because the visible
				// shop may not be the one referenced by this Purchaser's own field.
				var purchasehandler = UnityEngine.Object.FindObjectOfType<ShopManager>();
				purchasehandler.onPurchaseFailedEvent.Invoke(LanguageManager.Instance.GetWordUI(PurchaseFailedTextId), LanguageManager.Instance.GetWordUI(ReceiptValidationFailedTextId));
				purchasehandler.SetCanvasGroupInteractable(true);
			});

			// A receipt that fails validation keeps the transaction pending with the store.
			return PurchaseProcessingResult.Pending;
		}

		//消費型なら
		if (PurchaseConst.ConsumableItems.ToList().Exists(pi => pi.productId == product.definition.id))
		{
			//ゲーム内通貨付与処理
			SingletonMonoBehaviour<Gs2RequestManager>.Instance.StoreReceiptCheck(product.receipt,
				result =>
				{
					//判定でレシートがサーバーに送られて適正ならtrueで帰ってくる
					if (result)
					{
						//各処理に入る
						PurchaseSuccess(product);
					}
					else
					{
						//UI表示のためUIスレッドで行う必要がある為コルーチンを使用
						WaitOneFrame(() =>
						{
							// The server rejected the consumable's receipt, so the
							// validation-failed message is shown and the shop is unlocked. The
							// transaction stays pending.
							var generalListDialogManager = UnityEngine.Object.FindObjectOfType<ShopManager>();
							generalListDialogManager.onPurchaseFailedEvent.Invoke(LanguageManager.Instance.GetWordUI(PurchaseFailedTextId), LanguageManager.Instance.GetWordUI(ReceiptValidationFailedTextId));
							generalListDialogManager.SetCanvasGroupInteractable(true);
						});
					}
				});
			// ゲーム内通貨の付与が終わるまでこのトランザクションを保持する必要があるのでこの時点では購入処理を行わない
			return PurchaseProcessingResult.Pending;
		}

		//それ以外は即終了
		PurchaseSuccess(product);
		// A product that is in neither list is granted and completed at once.
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// 現在実行中の課金処理の更新
	/// </summary>
	/// <param name="transactionId"></param>
	/// <param name="product"></param>
	/// <param name="result"></param>
	private void UpdatePendingProduct(string transactionId, Product product, PurchaseProcessingResult result)
	{
		//レシートが空だったら処理を終了
		if (!product.hasReceipt)
		{
			// Without a receipt the dictionary is left unchanged and nothing is saved.
			return;
		}

		//処理が保留中なら
		if (result == PurchaseProcessingResult.Pending)
		{
			// 既に登録済みの場合は削除して後で端末に保存したデータを書き換える
			if (pendingProductDictionary.ContainsKey(transactionId))
			{
				// Removing before Add avoids a duplicate-key exception and stores the newer
				// Product object for the same transaction id.
				pendingProductDictionary.Remove(transactionId);
			}

			// Keyed by transaction id, so each transaction appears at most once.
			pendingProductDictionary.Add(transactionId, product);
		}
		//処理が完了したなら
		else if (result == PurchaseProcessingResult.Complete)
		{
			// Completing an unknown transaction id is a no-op apart from the save below.
			if (pendingProductDictionary.ContainsKey(transactionId))
			{
				pendingProductDictionary.Remove(transactionId);
			}
		}

		// レシート確認が完了していない商品一覧を端末内に保存する
		SavePendingProductDictionary(pendingProductDictionary);
	}

	/// <summary>
	/// 商品の購入成功時の処理
	/// </summary>
	/// <param name="product"></param>
	private void PurchaseSuccess(Product product)
	{
		// Analytics is recorded before the id is matched, so it also runs for ids that return
		// early below.
		AnalyticsManager.Purchase(GameDataManager.GameData, product.definition.id);

		// gameData is also captured by the deferred UI callback at the end of this method.
		var gameData = GameDataManager.GameData;

		// 購入前の所持ゲーム内通貨数
		var oldOwnCount = GameMoneyWalletManager.OwnGameMoney;

		// Ids are compared ordinally with enum names. Each branch charges its count with the
		// localized price and the transaction id. Gem2 and Gem3 also remove ads, Gem4 and Gem5
		// also skip reward videos, and SpecialPack sets its purchased flag.
		if (string.Equals(product.definition.id, AldafenPurchasing.ProductType.Gem1.ToString(), StringComparison.Ordinal))
		{
			SingletonMonoBehaviour<GameMoneyManager>.Instance.Charge(PurchaseConst.Gem1Count, (double)product.metadata.localizedPrice, product.transactionID);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_05_offertory_box", 0, 1f, 1f);
			// oldOwnCount was read before Charge, so the animation runs from the balance before
			// the purchase to the balance now.
			PurchasedGameMoney(oldOwnCount);
		}
		else if (string.Equals(product.definition.id, AldafenPurchasing.ProductType.Gem2.ToString(), StringComparison.Ordinal))
		{
			SingletonMonoBehaviour<GameMoneyManager>.Instance.Charge(PurchaseConst.Gem2Count, (double)product.metadata.localizedPrice, product.transactionID);
			// 広告解除
			gameData.isDeleteAd = true;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_05_offertory_box", 0, 1f, 1f);
			PurchasedGameMoney(oldOwnCount);
		}
		else if (string.Equals(product.definition.id, AldafenPurchasing.ProductType.Gem3.ToString(), StringComparison.Ordinal))
		{
			SingletonMonoBehaviour<GameMoneyManager>.Instance.Charge(PurchaseConst.Gem3Count, (double)product.metadata.localizedPrice, product.transactionID);
			// 広告解除
			gameData.isDeleteAd = true;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_05_offertory_box", 0, 1f, 1f);
			PurchasedGameMoney(oldOwnCount);
		}
		else if (string.Equals(product.definition.id, AldafenPurchasing.ProductType.Gem4.ToString(), StringComparison.Ordinal))
		{
			SingletonMonoBehaviour<GameMoneyManager>.Instance.Charge(PurchaseConst.Gem4Count, (double)product.metadata.localizedPrice, product.transactionID);
			// 広告解除と報酬動画スキップ
			gameData.isDeleteAd = true;
			gameData.isSkipRewardVideo = true;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_05_offertory_box", 0, 1f, 1f);
			PurchasedGameMoney(oldOwnCount);
		}
		else if (string.Equals(product.definition.id, AldafenPurchasing.ProductType.Gem5.ToString(), StringComparison.Ordinal))
		{
			SingletonMonoBehaviour<GameMoneyManager>.Instance.Charge(PurchaseConst.Gem5Count, (double)product.metadata.localizedPrice, product.transactionID);
			// 広告解除と報酬動画スキップ
			gameData.isDeleteAd = true;
			gameData.isSkipRewardVideo = true;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_05_offertory_box", 0, 1f, 1f);
			PurchasedGameMoney(oldOwnCount);
		}
		else if (string.Equals(product.definition.id, AldafenPurchasing.ProductType.SpecialPack.ToString(), StringComparison.Ordinal))
		{
			SingletonMonoBehaviour<GameMoneyManager>.Instance.Charge(PurchaseConst.GemSpecialPackCount, (double)product.metadata.localizedPrice, product.transactionID);
			// スペシャルパック購入済み
			gameData.isPurchasedSpecialPack = true;
			SingletonMonoBehaviour<SpecialItemManager>.Instance.PurchasedSpecialPack();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_05_offertory_box", 0, 1f, 1f);
			PurchasedGameMoney(oldOwnCount);
		}
		else
		{
			// An id that matches no branch plays no voice, saves nothing, is not confirmed and
			// raises no UI event.
			return;
		}

		// One voice is picked at random from the serialized voiceList for each granted purchase.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceList.RandomChoose(), 0, 1f, 1f);

		// 非消費型なら
		if (PurchaseConst.NonConsumableItems.ToList().Exists(pi => pi.productId == product.definition.id))
		{
			// The Exists check keeps each non-consumable id in the saved list only once.
			var nonConsumableItemIdList = LoadPurchasedNonConsumableItemIdList();
			if (!nonConsumableItemIdList.Exists(id => id == product.definition.id))
			{
				nonConsumableItemIdList.Add(product.definition.id);
				SavePurchasedNonConsumableItemIdList(nonConsumableItemIdList);
			}
		}
		else
		{
			// Every other product is confirmed with the store here, which also clears its pending
			// entry.
			ConfirmPendingPurchase(product);
		}

		//UI表示のためUIスレッドで行う必要がある為コルーチンを使用
		WaitOneFrame(() =>
		{
			// One frame later, the success event fires and the buttons are rebuilt; InitializeUI
			// also unlocks the canvas groups.
			var currentShopManager = UnityEngine.Object.FindObjectOfType<ShopManager>();
			// 購入成功
			currentShopManager.onPurchaseSucceedEvent.Invoke();
			InitializeUI(currentShopManager);

			// スペシャルパック購入済みならスペシャルパックボタンを非表示に
			foreach (var specialPack in currentShopManager.SpecialPackArray)
			{
				// Special pack objects are hidden once the pack has been bought.
				specialPack.SetActive(!gameData.isPurchasedSpecialPack);
			}
		});
	}

	/// <summary>
	/// 所持ゲーム内通貨数の増加アニメーションを行う
	/// </summary>
	/// <param name="oldOwnCount"></param>
	private void PurchasedGameMoney(int oldOwnCount)
	{
		// 現在の所持ゲーム内通貨数取得
		var newOwnCount = GameMoneyWalletManager.OwnGameMoney;
		// Each counter animates for 0.5 seconds with the plain "{0}" format, for example from 100
		// to 600 after a 500-gem charge.
		foreach (var text in shopManager.OwnGameMoneyCountArray)
		{
			text.CountUpAnimation("{0}", oldOwnCount, newOwnCount, 0.5f);
		}
	}

	/// <summary>
	/// レシート処理完了
	/// </summary>
	/// <param name="product"></param>
	/// <returns></returns>
	public bool ConfirmPendingPurchase(Product product)
	{
		// Returns false without contacting the store before initialization. It returns true after
		// confirming and removing the pending entry.
		if (!IsInitialized())
		{
			return false;
		}

		//各OSストアにトランザクションの完了を通知
		shopManager.StoreController.ConfirmPendingPurchase(product);

		// 実行中の課金一覧から削除する
		UpdatePendingProduct(product.transactionID, product, PurchaseProcessingResult.Complete);

		return true;
	}

	/// <summary>
	/// 課金処理失敗
	/// </summary>
	/// <param name="product"></param>
	/// <param name="failureReason"></param>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// The title defaults to purchase failed; only UserCancelled replaces it with the cancel
		// title.
		string failedExplanation;
		var failedTitle = LanguageManager.Instance.GetWordUI(PurchaseFailedTextId);

		switch (failureReason)
		{
			//通信切断等
			case PurchaseFailureReason.PurchasingUnavailable:
				failedExplanation = LanguageManager.Instance.GetWordUI(PurchasingUnavailableTextId);
				break;
			//進行中の課金処理が存在する
			case PurchaseFailureReason.ExistingPurchasePending:
				failedExplanation = LanguageManager.Instance.GetWordUI(ExistingPurchasePendingTextId);
				break;
			//プロダクト情報が取得できない
			case PurchaseFailureReason.ProductUnavailable:
				failedExplanation = LanguageManager.Instance.GetWordUI(ProductUnavailableTextId);
				break;
			//プロダクト購入キャンセル
			case PurchaseFailureReason.UserCancelled:
				failedTitle = LanguageManager.Instance.GetWordUI(PurchaseCancelTextId);
				failedExplanation = LanguageManager.Instance.GetWordUI(UserCancelledTextId);
				break;
			//決済手段が拒否された時
			case PurchaseFailureReason.PaymentDeclined:
				failedExplanation = LanguageManager.Instance.GetWordUI(PaymentDeclinedTextId);
				break;
			//上記の理由でもない場合は不明なエラー
			//プロダクト重複
			case PurchaseFailureReason.DuplicateTransaction:
			//未知
			case PurchaseFailureReason.Unknown:
			// DuplicateTransaction, Unknown and any reason not listed all share the generic
			// failure message.
			default:
				failedExplanation = LanguageManager.Instance.GetWordUI(UnknownTextId);
				break;
		}

		//UI表示のためUIスレッドで行う必要がある為コルーチンを使用
		WaitOneFrame(() =>
		{
			// A failure always unlocks the shop's canvas groups, so the player can try again.
			var currentShopManager = UnityEngine.Object.FindObjectOfType<ShopManager>();
			currentShopManager.onPurchaseFailedEvent.Invoke(failedTitle, failedExplanation);
			currentShopManager.SetCanvasGroupInteractable(true);
		});
	}

	/// <summary>
	/// ネットワーク接続状態を取得(オフラインか)
	/// </summary>
	/// <returns></returns>
	private bool HasNetworkConnection()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	private List<string> LoadPurchasedNonConsumableItemIdList()
	{
		// The list is stored as JSON wrapped in Serialization<string> under the purchased-data
		// tags. When nothing is saved yet, an empty list is returned.
		if (DataManager.Exists(PurchaseConst.PurchasedDataTag, PurchaseConst.PurchasedNonConsumableItemIdListTag))
		{
			var jsonString = DataManager.Load<string>(PurchaseConst.PurchasedDataTag, PurchaseConst.PurchasedNonConsumableItemIdListTag);
			return JsonUtility.FromJson<Serialization<string>>(jsonString).ToList();
		}
		return new List<string>();
	}

	/// <summary>
	/// The whole list is overwritten each time, so callers pass the complete list.
	/// </summary>
	private void SavePurchasedNonConsumableItemIdList(List<string> list)
	{
		//リストをjson形式に変換
		var jsonString = JsonUtility.ToJson(new Serialization<string>(list));
		//json形式をデータ管理クラスにセーブ
		DataManager.Save(PurchaseConst.PurchasedDataTag, PurchaseConst.PurchasedNonConsumableItemIdListTag, jsonString);
	}

	/// <summary>
	/// pendingProductDictionaryを読み込む
	/// </summary>
	/// <returns></returns>
	private Dictionary<string, Product> LoadPendingProductDictionary()
	{
		return new Dictionary<string, Product>();
	}

	/// <summary>
	/// レシート確認が完了していない商品一覧を端末内に保存
	/// </summary>
	/// <param name="dictionary"></param>
	private void SavePendingProductDictionary(Dictionary<string, Product> dictionary)
	{
	}

	/// <summary>
	/// コルーチンでWaitOneFrameを使えないゲームオブジェクト以外で実行
	/// </summary>
	/// <param name="callback"></param>
	private void WaitOneFrame(Action callback)
	{
		// Each call creates a new GameObject with a OneActionComponent and hands it the callback,
		// so the deferred work runs on that component instead of as a coroutine on this object.
		var gameObject = new GameObject();
		var component = gameObject.AddComponent<OneActionComponent>();
		component.SetAction(() => { callback(); });
	}
}
