/*
 * Keeps the player's paid and free currency balances and a log of charges and consumptions. Both
 * are loaded from DataManager on first access and then cached in static fields. Every change goes
 * through Charge or Consume, which update the cached wallet, save it with a backup, append a log
 * entry, save the log and pass it to SendWalletLog. The wallet is stored as AES-encrypted XML and
 * the log as AES-encrypted JSON wrapped in Serialization<WalletLog>. The OverWrite methods only
 * replace a cache, and a later Save call persists it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using AvoEx;

public static class GameMoneyWalletManager
{
	[DataContract]
	public class Wallet
	{
		[DataMember]
		public int free;

		[DataMember]
		public int payd;
	}
	public enum WalletLogType {
		None,
		Charge,
		Consume
	}
	[Serializable]
	public class WalletLog{
		//日付
		public long date = DateTime.UtcNow.ToBinary();

		//ログの種類
		public WalletLogType logType;

		//消費、入手した無料石数量
		public int free;

		//消費,入手した有料石数量
		public int payd;

		//購入金額
		public double price;

		//課金ID
		public string transactionId;
	}

	private static readonly string WalletTag = "Wallet";
	private static readonly string WalletLogPoolTag = "WalletLogPool";

	private static Wallet dataCache = null;
	private static List<WalletLog> walletLogPoolCache = null;

	private static Wallet UserWallet
	{
		get
		{
			// Storage is read only on first access. After that, every read and write goes to this
			// cached instance, so a change is kept only once SaveWallet runs.
			return dataCache ?? (dataCache = LoadWallet());
		}
	}

	private static List<WalletLog> WalletLogPool
	{
		get
		{
			return walletLogPoolCache ?? (walletLogPoolCache = LoadWalletLog());
		}
	}


	public static int OwnGameMoney
	{
		get { return UserWallet.payd + UserWallet.free; }
	}

	private static Wallet LoadWallet()
	{
		// The primary copy is tried first, and the backup is used if decrypting or parsing throws;
		// if the backup also fails, its exception escapes. With no saved data at all, a new wallet
		// with both balances at zero is returned.
		if (DataManager.Exists(WalletTag)) {
			try {
				return StringToWallet(DataManager.Load<string>(WalletTag));
			} catch(Exception e) {
				Debug.LogError("Load Wallet is Clashed!!");
				return StringToWallet(DataManager.LoadBackup(WalletTag));
			}

		} else if (DataManager.ExistsBackup(WalletTag)) {
			Debug.LogError("Load Wallet is Clashed!!");
			return StringToWallet(DataManager.LoadBackup(WalletTag));
		}
		else
		{
			return new Wallet();
		}
	}

	//StreamingAssetで移行するデータを上書きする
	public static bool OverWriteWalletData(string dataString){
		try
		{
			// The cache is assigned only after StringToWallet succeeds, so a string that can't be
			// decoded leaves the current wallet untouched.
			dataCache = StringToWallet( dataString);
			return true;
		}
		catch
		{
			return false;
		}
	}

	public static void SaveWallet()
	{
		string dataString = WalletToString(UserWallet);
		DataManager.SaveAndBackup (WalletTag, dataString);
	}

	public static string GetWalletDataString()
	{
		return WalletToString(UserWallet);
	}


	static private string WalletToString(Wallet data){
		return AesEncryptor.Encrypt(data.DataToXML());
	}
	static private Wallet StringToWallet(string str){
		return AesEncryptor.DecryptString(str).XMLToData<Wallet>();
	}


//MARK: Transaction log
	private static List<WalletLog> LoadWalletLog()
	{

		if (DataManager.Exists(WalletLogPoolTag)) {
			try {
				return StringToWalletLog(DataManager.Load<string>(WalletLogPoolTag));
			} catch(Exception e) {
				Debug.LogError("Load WalletLog is Clashed!!");
				return StringToWalletLog(DataManager.LoadBackup(WalletLogPoolTag));
			}

		} else if (DataManager.ExistsBackup(WalletLogPoolTag)) {
			Debug.LogError("Load WalletLog is Clashed!!");
			return StringToWalletLog(DataManager.LoadBackup(WalletLogPoolTag));
		}
		else
		{
			return new List<WalletLog>();
		}
	}

	//StreamingAssetで移行するデータを上書きする
	public static bool OverWriteWalletLogData(string dataString){
		try
		{
			walletLogPoolCache = StringToWalletLog(dataString);
			return true;
		}
		catch
		{
			return false;
		}
	}

	public static void SaveWalletLog()
	{
		var dataString = WalletLogToString(WalletLogPool);
		DataManager.SaveAndBackup(WalletLogPoolTag, dataString);
	}

	public static string GetWalletLogDataString()
	{
		return WalletLogToString(WalletLogPool);
	}


	static private string WalletLogToString(List<WalletLog> data){
		var stringData = new Serialization<WalletLog>(data);
		return AesEncryptor.Encrypt(JsonUtility.ToJson(stringData));
	}
	static private List<WalletLog> StringToWalletLog(string str){
		var stringData = JsonUtility.FromJson<Serialization<WalletLog>>(AesEncryptor.DecryptString(str));
		return stringData.ToList();
	}



	//MARK: 購入処理
	//MARK: Store Method
	//チャージ
	public static void Charge(int count)
	{
		Charge(count, 0, null);
	}

	//チャージ
	public static void Charge(int count, double price, string transactionId)
	{
		var log = new WalletLog ();

		log.logType = WalletLogType.Charge;
		// Any positive price counts the amount as paid currency and records the price and
		// transaction id. A price of zero or less adds free currency only.
		if (price > 0) {
			UserWallet.payd += count;
			log.payd = count;
			log.price = price;
			log.transactionId = transactionId;	
		} else {
			UserWallet.free += count;
			log.free = count;
		}


		SaveWallet ();

		WalletLogPool.Add (log);
		SaveWalletLog ();

		SendWalletLog ();

	}

	//消費
	public static bool Consume(int count, ConsumeType type)
	{
		// If the total balance is too small, the wallet and log stay unchanged and the call
		// returns false.
		if (OwnGameMoney < count) {
			return false;
		}

		// Paid currency is spent first. With payd 3, free 10 and count 5, paydUsed is 3 and
		// freeUsed is 2, leaving payd 0 and free 8. Only the paid part is reported to
		// Gs2RequestManager.
		var paydUsed = Mathf.Min(UserWallet.payd, count);
		var freeUsed = count - paydUsed;

		UserWallet.payd -= paydUsed;
		UserWallet.free -= freeUsed;

		SaveWallet();

		if (paydUsed > 0) {
			Gs2RequestManager.Instance.ConsumeGameMoney (paydUsed, (int)type);	
		}

		//Logを取る
		var log = new WalletLog();
		log.logType = WalletLogType.Consume;
		log.payd = paydUsed;
		log.free = freeUsed;

		WalletLogPool.Add(log);
		SaveWalletLog();

		SendWalletLog();

		return true;
	}

	static void SendWalletLog(){

		var log = WalletLogPool[0];

		var result = false;

		if(!result)	return;

		WalletLogPool.RemoveAt(0);

		SaveWalletLog();

		if (WalletLogPool.Count > 0) {
			SendWalletLog ();
		}
	}

}
