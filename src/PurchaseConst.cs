/// <summary>
/// 課金処理コンスタント
/// </summary>
public static class PurchaseConst
{
	#region TEST_URL

	// WebView起動時サーバーから課金のテストモード判定を行うAPI(true:テストモード)
	public static readonly string
		PURCHASE_GET_TEST_MODE_URL = "http://test-server.example/test/pokopoko.json";

	// サーバーから取得したレシートの確認サーバー(true:正常)
	public static readonly string PURCHASE_RECEIPT_CHECK_URL = "http://test-server.example/test/step01.json";

	// サーバーから購入テストを許可するユーザーサーバーから取得した
	public static readonly string[] PURCHASE_TEST_USER_ID_ARRAY = { "aldafen", "test" };

	#endregion

	// ゲーム内通貨1の個数
	public static readonly int Gem1Count = 200;

	// ゲーム内通貨2の個数
	public static readonly int Gem2Count = 500;

	// ゲーム内通貨3の個数
	public static readonly int Gem3Count = 1220;

	// ゲーム内通貨4の個数
	public static readonly int Gem4Count = 3300;

	// ゲーム内通貨5の個数
	public static readonly int Gem5Count = 8800;

	// スペシャルパックゲーム内通貨の個数
	public static readonly int GemSpecialPackCount = 10000;

	// 非消費型アイテムのプロダクトリスト
	public static readonly PurchaseItem[] NonConsumableItems = new PurchaseItem[]
	{

	};

	// 消費型アイテムのプロダクトリスト
	public static readonly PurchaseItem[] ConsumableItems = new[]
	{
        // ゲーム内通貨1 [200]
        new PurchaseItem { productId = "Gem1", productNameWithApple = "Gem1_AppStore", productNameWithGooglePlay = "Gem1_GooglePlay"},

		// ゲーム内通貨2 [500]
		new PurchaseItem { productId = "Gem2", productNameWithApple = "Gem2_AppStore", productNameWithGooglePlay = "Gem2_GooglePlay" },

		// ゲーム内通貨3 [1220]
		new PurchaseItem { productId = "Gem3", productNameWithApple = "Gem3_AppStore", productNameWithGooglePlay = "Gem3_GooglePlay" },

		// ゲーム内通貨4 [3300]
		new PurchaseItem { productId = "Gem4", productNameWithApple = "Gem4_AppStore", productNameWithGooglePlay = "Gem4_GooglePlay" },

		// ゲーム内通貨5 [8800]
		new PurchaseItem { productId = "Gem5", productNameWithApple = "Gem5_AppStore", productNameWithGooglePlay = "Gem5_GooglePlay" },

        // スペシャルパック [10000]
        new PurchaseItem { productId = "SpecialPack", productNameWithApple = "SpecialPack_AppleAppStore", productNameWithGooglePlay = "SpecialPack_GooglePlay" },
    };

	/// <summary>
	/// The subscription items are never registered with the builder.
	/// </summary>
	public static readonly PurchaseItem[] SubscriptionItems = new[]
	{
		new PurchaseItem { productId = "ReactorIAP", productNameWithApple = "ReactorIAP_AppleAppStore", productNameWithGooglePlay = "ReactorIAP_GooglePlay" },
	};

	/// <summary>
	/// 購入済みアイテムを保存するデータマネージャー用キー
	/// </summary>
	public static readonly string PurchasedDataTag = "PurchasedDataTag";

	/// <summary>
	/// 非消費型購入済みリストを保存するデータマネージャー用キー
	/// </summary>
	public static readonly string PurchasedNonConsumableItemIdListTag = "PurchasedNonConsumableItemIdListTag";
}
