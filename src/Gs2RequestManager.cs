/*
 * Owns the GS2 session for the game. On start it loads stored credentials and, if none exist,
 * creates an account and logs in. Each public method starts a coroutine that first makes sure a
 * session exists via MonyInitialize and then calls the wallet API for the fixed money name and
 * slot. Errors from GS2 callbacks are rethrown inside the coroutine, except in the receipt check,
 * which reports a boolean instead. Credentials are stored through DataManager, so later launches
 * reuse the same account.
 */
using UnityEngine;
using System.Collections;
//これがないとGS2を利用できません
using Gs2;
using Gs2.Core;
using Gs2.Core.Exception;
using Gs2.Money;
using Gs2.Money.Control;
using Gs2.Core.Model;
using Gs2Custom;

//ゲーム中で通信を行うクラスです
public class Gs2RequestManager : SingletonMonoBehaviour<Gs2RequestManager>
{
//何のアプリか
	private const string CLIENT_ID = "YOUR_GS2_CLIENT_ID";
//CLIENT_IDのパスワード
	private const string CLIENT_SECRET = "YOUR_GS2_CLIENT_SECRET";
	//GS2に登録しているゲーム名
	private const string GAME_NAME = "aldafen";
	//GS2に登録している秘密鍵の名前
	private const string KEY_NAME = "zalrara_key";
	//デバッグ用の固定アカウント発行リクエストで利用するユーザーIDとパスワード
	//プロダクト時はこの項目は空白にして関数をよびだしてください
	private const string TEST_USER_ID = "";
	private const string TEST_PASSWORD = "";

	private const int TAKEOVER_TYPE = 1;
	private const string MONEY_NAME = "aldafen_gem";
	private const int MONEY_SLOT = 2;

	private Gs2Custom.Client gs2;
	private GameSession session;

	private string gs2UserId;
	private string gs2UserPassword;

	private bool createAccountFlag;

	public string Gs2UserId {
		set { gs2UserId = value; }
		get { return gs2UserId; }
	}
	public string Gs2UserPassword {
		set { gs2UserPassword = value; }
		get { return gs2UserPassword; }
	}
	void Start()
	{
		// When CheckInstance returns true, Start exits before touching the session or credentials.
		if(CheckInstance())	return;

		session = null;

		//保存してあるGs2情報の読み込み
		LoadUserAccount();

		gs2 = new Gs2Custom.Client(
			new Gs2.Profile()
			.ClientId(CLIENT_ID)
			.ClientSecret(CLIENT_SECRET)
		);

		// A missing user id or password triggers account creation. When stored credentials exist,
		// no login happens here; it is left to Gs2Login or to the first wallet call.
		if (gs2UserId == null || gs2UserPassword == null) {
			// Set before the coroutine starts, so Gs2Login skips its own login while creation and
			// the login that follows are running.
			createAccountFlag = true;

			StartCoroutine (CreateAccount ());
		}
	}


	//----------------------------------------
	//  アカウント作成
	//----------------------------------------
	IEnumerator CreateAccount(){

		//アカウント作成
		yield return gs2.Account.Create(Gs2Callback =>
			{
				if (Gs2Callback.Error != null)
				{
					throw Gs2Callback.Error;
				}
				Debug.Log(Gs2Callback.Result.UserId);
				Debug.Log(Gs2Callback.Result.Password);
				gs2UserId = Gs2Callback.Result.UserId;
				gs2UserPassword = Gs2Callback.Result.Password;
				// Credentials are saved as soon as the account exists, before login, so they are
				// kept even if login then fails.
				SaveUserAccount ();
			},
			GAME_NAME
		);

		//ログイン処理
		yield return Login ();
	}

	//----------------------------------------
	//  ログイン
	//----------------------------------------
	IEnumerator Login(){
		

		// Authentication yields a token that Auth.Login then exchanges for the session, so the two
		// requests have to run in this order.
		string authenticationToken = null;
		yield return gs2.Account.Authentication(Gs2Callback =>
			{
				if (Gs2Callback.Error != null)
				{
					throw Gs2Callback.Error;
				}
				authenticationToken = Gs2Callback.Result;
			},
			GAME_NAME, KEY_NAME, gs2UserId, gs2UserPassword
		);

		//取得した証明書の元にログイン
		yield return gs2.Auth.Login( Gs2Callback =>
			{
				if (Gs2Callback.Error != null) {
					throw Gs2Callback.Error;
				}
				session = Gs2Callback.Result;
			},
			gs2UserId, KEY_NAME, authenticationToken
		);
	}
	//----------------------------------------
	//  ログイン（未ログイン時）
	//----------------------------------------

	public void Gs2Login(){
		//アカウント作成時、再ログインすると処理が遅れ、データが正常に取れない場合がある
		if (createAccountFlag)
			return;

		if (session == null) {
			StartCoroutine (Login ());
		}
	}

	//----------------------------------------
	//  有償石の取得
	//----------------------------------------
	public void GetGameMoney(UnityEngine.Events.UnityAction<Gs2.Money.Wallet> callback){
		StartCoroutine (GetWallet (callback));
	}

	//----------------------------------------
	//  有償石（既課金でなければ）の入手
	//----------------------------------------
	public void ChargeGameMoney(int count, string transactionId){
		StartCoroutine (ChargeWallet (count, transactionId));
	}

	//----------------------------------------
	//  有償石の消費
	//----------------------------------------
	public void ConsumeGameMoney(int count, int use){
		StartCoroutine (ConsumeWallet (count, use));
	}

	public void StoreReceiptCheck(string receipt, UnityEngine.Events.UnityAction<bool> callback){
		StartCoroutine (ReceiptCheck (receipt, callback));
	}

	IEnumerator MonyInitialize(){
		// Logs in only when there is no session yet; an existing session is reused as is.
		if (session == null) {
			yield return Login ();
		}
	}

	//所持石取得
	IEnumerator GetWallet(UnityEngine.Events.UnityAction<Gs2.Money.Wallet> callback){
		yield return MonyInitialize ();

		Wallet wallet = null;
		yield return gs2.Money.GetWallet( Gs2Callback =>{
			if (Gs2Callback.Error != null) {
				throw Gs2Callback.Error;
			}
			wallet = Gs2Callback.Result;
		},session, MONEY_NAME, MONEY_SLOT);

		callback.Invoke (wallet);

	}

	//消費処理
	IEnumerator ConsumeWallet(int count, int use){
		yield return MonyInitialize ();

		Wallet wallet = null;
		yield return gs2.CustomMoney.ConsumeWallet( Gs2Callback => {
			if(Gs2Callback.Error  != null) {
				throw Gs2Callback.Error;
			}
			wallet = Gs2Callback.Result;
			},
			session, MONEY_NAME, MONEY_SLOT, count, use, true);
		Debug.Log("[After] userId: " + wallet.UserId + ", slot: " + wallet.Slot + ", paid: " + wallet.Paid + ", free: " + wallet.Free);

	}

	//有償石チャージ(すでに課金していたらなにもしない)
	IEnumerator ChargeWallet(int count, string transactionId){
		yield return MonyInitialize ();

		Wallet wallet = null;

		// The price argument is fixed at 0 here. transactionId and the client credentials are
		// forwarded to the custom charge request.
		yield return gs2.CustomMoney.ChargeWallet( Gs2Callback => {
			if (Gs2Callback.Error != null) {
					throw Gs2Callback.Error;
			}else{
					wallet = Gs2Callback.Result;
			}
			},session, MONEY_NAME, MONEY_SLOT, count, 0, transactionId, CLIENT_ID, CLIENT_SECRET);
		Debug.Log("[After] userId: " + wallet.UserId + ", slot: " + wallet.Slot + ", paid: " + wallet.Paid + ", free: " + wallet.Free);


	}

	// *****レシートチェック*****
	IEnumerator ReceiptCheck(string receipt, UnityEngine.Events.UnityAction<bool> callback){
		yield return MonyInitialize ();

		Wallet wallet = null;
		bool res = false;
		yield return gs2.CustomMoney.ReceiptCheck( Gs2Callback => {
			if (Gs2Callback.Error == null) {
				wallet = Gs2Callback.Result;
			} else {
				//ここだけ特例　本来はnullでリターン
				if (Gs2Callback.Error is ConflictException){
					res = true;
				}
			}
		}, session, MONEY_NAME, MONEY_SLOT, receipt);

		// A verified receipt sets wallet and gives true, a conflict gives true, and any other
		// error gives false.
		callback.Invoke (wallet != null || res);
	}

	void SaveUserAccount(){
		DataManager.Save (Const.GS2AccountIDTag, gs2UserId);
		DataManager.Save (Const.GS2AccountPASSTag, gs2UserPassword);
	}

	/// <summary>
	/// Start treats a null from either load as a missing account and creates a new one.
	/// </summary>
	void LoadUserAccount(){
		gs2UserId = DataManager.LoadOrDefault<string> (Const.GS2AccountIDTag);
		gs2UserPassword = DataManager.LoadOrDefault<string> (Const.GS2AccountPASSTag);
	}

}
