/*
 * Shows and updates the player's game money, whose balance lives in GameMoneyWalletManager. Every
 * charge or spend goes to the wallet first, then reads back the balance and passes it to the
 * ValueInformation widget, to the landscape and portrait texts, and to the onUpdateOwnCount event.
 * The two localized text formats are loaded in Awake, so they are ready before Start first fills
 * in the texts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class UpdateGameMoneyEvent : UnityEngine.Events.UnityEvent<int> { }

// 所有ゲームマネー管理
public class GameMoneyManager : SingletonMonoBehaviour<GameMoneyManager> {
	static readonly int OwnCountTextLandscapeFormatId = 11001;
	static readonly int OwnCountTextPortraitFormatId = 11002;
	[SerializeField]
	Text ownCountTextLandscape;
	[SerializeField]
	Text ownCountTextPortrait;
	
	[SerializeField]
	ValueInformation valueInformation;

	string ownCountTextLandscapeFormat;
	string ownCountTextPortraitFormat;	

	[SerializeField]
	UpdateGameMoneyEvent onUpdateOwnCount;
	public UpdateGameMoneyEvent OnUpdateOwnCount => onUpdateOwnCount;
	
	void Awake () {
		if (CheckInstance()) {
			return;
		}
		// Both strings are used as string.Format patterns with the balance as argument 0.
		ownCountTextLandscapeFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(OwnCountTextLandscapeFormatId);
		ownCountTextPortraitFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(OwnCountTextPortraitFormatId);		
	}
		
	void Start () {
		var ownCount = GameMoneyWalletManager.OwnGameMoney;
		valueInformation.Initialize(ownCount);
		UpdateOwnCount(ownCount);
	}
		
    // 購入した分を加算
    public void Charge(int count) {
		// The balance is read back from the wallet rather than computed here, so the display
		// always matches the wallet.
		GameMoneyWalletManager.Charge(count);
		var ownCount = GameMoneyWalletManager.OwnGameMoney;
		valueInformation.ChangeValue(ownCount);
		// UIに反映
		UpdateOwnCount(ownCount);
	}
    // 購入した分を加算(アナリティクス)
	public void Charge(int count, double price, string transactionId) {
		GameMoneyWalletManager.Charge(count, price, transactionId);
		var ownCount = GameMoneyWalletManager.OwnGameMoney;
		valueInformation.ChangeValue(ownCount);
		// UIに反映
		UpdateOwnCount(ownCount);
	}
	
	// 使用した分を減算
	public void SubCount(int count, ConsumeType consumeType) {
		GameMoneyWalletManager.Consume(count, consumeType);
		var ownCount = GameMoneyWalletManager.OwnGameMoney;
		valueInformation.ChangeValue(ownCount);
		// UIに反映
		UpdateOwnCount(ownCount);
    }
    
    /// <summary>
    /// Changes only the display and notifies listeners; the wallet is not touched, so callers pass
    /// in a balance that is already stored.
    /// </summary>
    public void UpdateOwnCount(int ownCount) {
		// 表示用テキストに反映
		UpdateUI(ownCount);
		// 取得通知用イベントの送信
		onUpdateOwnCount.Invoke(ownCount); 
    }

	// 表示テキストに反映
	void UpdateUI (int ownCount) {
		ownCountTextLandscape.text = string.Format(ownCountTextLandscapeFormat, ownCount);
		ownCountTextPortrait.text = string.Format(ownCountTextPortraitFormat, ownCount);
    }
}
