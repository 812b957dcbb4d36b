// GS2 SDK の Gs2.Money (有償・無償通貨のウォレット, レシート検証) の代役.
// レシート検証: 課金の代役 (UnityEngine.Purchasing) が出したレシートだけが通り, その商品の数を有償で加える. 二度目は使用済み (Conflict).
using System.Collections;
using Gs2.Core.Exception;
using Gs2.Core.Model;
using Gs2.Money.Control;
using UnityEngine.Events;

namespace Gs2.Money.Model
{
	public class Wallet
	{
		public string userId;
		public int slot;
		public int paid;
		public int free;
	}
}

namespace Gs2.Money
{
	public class Wallet
	{
		public Wallet(Model.Wallet wallet)
		{
			UserId = wallet.userId;
			Slot = wallet.slot;
			Paid = wallet.paid;
			Free = wallet.free;
		}

		public string UserId { get; private set; }
		public int Slot { get; private set; }
		public int Paid { get; private set; }
		public int Free { get; private set; }
	}

	public class Client
	{
		public IEnumerator GetWallet(UnityAction<AsyncResult<Wallet>> callback, GameSession session, string moneyName, int slot)
		{
			return Gs2Server.Call(null, callback, data => new Wallet(Gs2MoneyClient.Find(data, session.accessToken, moneyName, slot)));
		}
	}

	public class Gs2MoneyClient
	{
		// サーバーに登録した商品 (商品ID → 有償通貨の数). ホストが設定する
		public static readonly System.Collections.Generic.Dictionary<string, int> ProductCounts = new System.Collections.Generic.Dictionary<string, int>();

		[System.Serializable]
		class Receipt { public string Payload; }

		IGs2Credential credential;

		public Gs2MoneyClient(IGs2Credential credential)
		{
			this.credential = credential;
		}

		// ウォレットは初めて触れたときに空で作られる
		internal static Model.Wallet Find(Gs2Data data, string accessToken, string moneyName, int slot)
		{
			var userId = data.User(accessToken);
			var key = userId + "/" + moneyName + "/" + slot;
			Model.Wallet wallet;
			if (!data.wallets.TryGetValue(key, out wallet))
			{
				data.wallets[key] = wallet = new Model.Wallet { userId = userId, slot = slot };
			}
			return wallet;
		}

		// 価格つきは有償, 価格0は無償として加える. 同じトランザクションIDは二度加えない
		public IEnumerator ChargeWallet(UnityAction<AsyncResult<ChargeWalletResult>> callback, ChargeWalletRequest request)
		{
			return Gs2Server.Call(credential, callback, data =>
			{
				var wallet = Find(data, request.accessToken, request.moneyName, request.slot);
				var transaction = request.moneyName + "/" + request.transactionId;
				if (request.transactionId != null)
				{
					if (data.transactions.Contains(transaction))
					{
						throw new ConflictException("transaction already charged");
					}
					data.transactions.Add(transaction);
				}
				if (request.price > 0) wallet.paid += request.count;
				else wallet.free += request.count;
				return new ChargeWalletResult { item = wallet };
			});
		}

		// paidOnly なら有償だけから, でなければ無償から先に使う
		public IEnumerator ConsumeWallet(UnityAction<AsyncResult<ConsumeWalletResult>> callback, ConsumeWalletRequest request)
		{
			return Gs2Server.Call(credential, callback, data =>
			{
				var wallet = Find(data, request.accessToken, request.moneyName, request.slot);
				var free = request.paidOnly ? 0 : System.Math.Min(wallet.free, request.count);
				if (request.count < 0 || wallet.paid < request.count - free)
				{
					throw new Gs2Exception("BadRequest: insufficient balance");
				}
				wallet.free -= free;
				wallet.paid -= request.count - free;
				return new ConsumeWalletResult { item = wallet };
			});
		}

		public IEnumerator Verify(UnityAction<AsyncResult<VerifyResult>> callback, VerifyRequest request)
		{
			return Gs2Server.Call<VerifyResult>(credential, callback, data =>
			{
				var wallet = Find(data, request.accessToken, request.moneyName, request.slot);
				if (!UnityEngine.Purchasing.UnityPurchasing.IssuedReceipts.Contains(request.receipt))
				{
					throw new Gs2Exception("BadRequest: unknown receipt");
				}
				if (data.transactions.Contains(request.moneyName + "/" + request.receipt))
				{
					throw new ConflictException("receipt already used");
				}
				data.transactions.Add(request.moneyName + "/" + request.receipt);
				// 検証が通ったレシートの商品の数だけ有償で加える (サーバーの商品設定)
				int count;
				if (ProductCounts.TryGetValue(UnityEngine.JsonUtility.FromJson<Receipt>(request.receipt).Payload, out count)) wallet.paid += count;
				return new VerifyResult { item = wallet };
			});
		}
	}
}

namespace Gs2.Money.Control
{
	public class ChargeWalletRequest : Gs2Request<ChargeWalletRequest>
	{
		internal string moneyName, transactionId;
		internal int slot, count;
		internal double price;

		public ChargeWalletRequest WithMoneyName(string moneyName) { this.moneyName = moneyName; return this; }
		public ChargeWalletRequest WithSlot(int slot) { this.slot = slot; return this; }
		public ChargeWalletRequest WithCount(int count) { this.count = count; return this; }
		public ChargeWalletRequest WithPrice(double price) { this.price = price; return this; }
		public ChargeWalletRequest WithTransactionId(string transactionId) { this.transactionId = transactionId; return this; }
	}

	public class ConsumeWalletRequest : Gs2Request<ConsumeWalletRequest>
	{
		internal string moneyName;
		internal int slot, count;
		internal bool paidOnly;

		public ConsumeWalletRequest WithMoneyName(string moneyName) { this.moneyName = moneyName; return this; }
		public ConsumeWalletRequest WithSlot(int slot) { this.slot = slot; return this; }
		public ConsumeWalletRequest WithCount(int count) { this.count = count; return this; }
		/// <summary>
		/// The use value is dropped here, whereas the GS2 SDK sends it to the server with the
		/// request.
		/// </summary>
		public ConsumeWalletRequest WithUse(int use) { return this; }
		public ConsumeWalletRequest WithPaidOnly(bool paidOnly) { this.paidOnly = paidOnly; return this; }
	}

	public class VerifyRequest : Gs2Request<VerifyRequest>
	{
		internal string moneyName, receipt;
		internal int slot;

		public VerifyRequest WithMoneyName(string moneyName) { this.moneyName = moneyName; return this; }
		public VerifyRequest WithSlot(int slot) { this.slot = slot; return this; }
		public VerifyRequest WithReceipt(string receipt) { this.receipt = receipt; return this; }
	}

	public class ChargeWalletResult { public Model.Wallet item; }
	public class ConsumeWalletResult { public Model.Wallet item; }
	public class VerifyResult { public Model.Wallet item; }
}
