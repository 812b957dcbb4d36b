// Stand-in for Unity IAP (UnityEngine.Purchasing): the billing service. It initializes with the
// products the builder was given and answers every purchase unpaid (PaymentDeclined). Only a test's
// own call (UnityPurchasing.PayNextPurchaseForTest) makes one purchase succeed with a receipt; the receipts
// it issued are kept where the Gs2 stand-in's receipt check finds them. Prices come from Prices (the host's catalogue).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }

	public enum FakeStoreUIMode { Default, StandardUser }

	// 初期化は失敗しないので値は無い
	public enum InitializationFailureReason { }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IExtensionProvider { }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public static class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		private readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
			{
				storeIds[store] = id;
			}
		}

		public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
		{
			return storeIds.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class ProductDefinition
	{
		public string id { get; }

		public ProductDefinition(string id)
		{
			this.id = id;
		}
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; internal set; }
		public string localizedPriceString { get; internal set; }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
		public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; }

		public Product WithID(string id)
		{
			return all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public class StandardPurchasingModule
	{
		private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

		public FakeStoreUIMode useFakeStoreUIMode { get; set; }

		public static StandardPurchasingModule Instance()
		{
			return instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			// Unity keeps the product type and the per-store IDs; here both arguments are dropped
			// and only the id is stored.
			products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// 店の値段表 (商品ID → 価格). ホストかテストが設定する. 無い商品は 0.
		public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();

		// 出したレシート (Gs2 の代役のレシート検証が見る)
		internal static readonly HashSet<string> IssuedReceipts = new HashSet<string>();

		private static bool payNextPurchase;

		/// <summary>テストだけが呼ぶ (テストのアセンブリにだけ見える): 次の購入一件を支払い済みにする.</summary>
		internal static void PayNextPurchaseForTest()
		{
			payNextPurchase = true;
		}

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var products = builder.products.Select(definition =>
			{
				decimal price;
				Prices.TryGetValue(definition.id, out price);
				// Unity takes prices and their localized text from the store; here they come from
				// Prices and are always written with a yen sign.
				return new Product
				{
					definition = definition,
					metadata = new ProductMetadata { localizedPrice = price, localizedPriceString = "¥" + price.ToString("#,0") },
					availableToPurchase = true
				};
			}).ToArray();
			// Unity reports initialization later and asynchronously; here the listener is called
			// before Initialize returns.
			listener.OnInitialized(new StoreController(listener, new ProductCollection { all = products }), new ExtensionProvider());
		}

		internal static bool TakePayment()
		{
			bool paid = payNextPurchase;
			payNextPurchase = false;
			return paid;
		}
	}

	internal class ExtensionProvider : IExtensionProvider { }

	internal class StoreController : IStoreController
	{
		private readonly IStoreListener listener;

		public ProductCollection products { get; }

		public StoreController(IStoreListener listener, ProductCollection products)
		{
			this.listener = listener;
			this.products = products;
		}

		public void InitiatePurchase(Product product)
		{
			// Unity finishes purchases later, through the store; here the listener learns the
			// outcome before InitiatePurchase returns.
			if (!UnityPurchasing.TakePayment())
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			product.transactionID = Guid.NewGuid().ToString("N");
			product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
			UnityPurchasing.IssuedReceipts.Add(product.receipt);
			listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
		}

		// 保留の購入を次の起動で渡し直すことはしないので, 確定で消すものは無い
		public void ConfirmPendingPurchase(Product product)
		{
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	// レシート検証は全て拒否する
	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public object[] Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException("receipt refused");
		}
	}

	// 生成される鍵クラス: 鍵は持たない
	public static class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public static class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}
}
