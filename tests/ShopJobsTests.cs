/*
 * Exercises purchases, the game-money wallet, special items, ads, the Gs2 account and version
 * checks by booting Main and pressing shop and item buttons directly. A purchase goes through only
 * when UnityPurchasing.PayNextPurchaseForTest is called just before the tap. Money is checked both
 * through GameMoneyWalletManager.OwnGameMoney and through the saved, encrypted wallet. Restart
 * followed by Boot shows what survives a relaunch. Frames are advanced with Host.Step, or with
 * RunUntil and a frame budget.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// 課金, ゲームマネー, 特別アイテム, 広告, オンラインサービスの仕事
public class ShopJobsTests
{
	/// <summary>
	/// This is internal so other test classes can use it. It boots Main without NewRun, so the
	/// caller must set up the run first.
	/// </summary>
	internal static ShopManager OpenShop()
	{
		// Gs2 のアカウント作成とログインが済むまで待ってから店を開く
		TestGame.Boot("Main");
		Host.Step(60, TestGame.Frame);
		Find<GameManager>().OnOpenShop();
		return Wait<ShopManager>();
	}

	/// <summary>
	/// Passing true includes inactive children, so texts in hidden parts of a message are still
	/// found.
	/// </summary>
	static string[] Texts(Component c) => c.gameObject.GetComponentsInChildren<Text>(true).Select(t => t.text).ToArray();

	[Fact]
	public void ShopSellsPacksForPaidPurchasesOnly()
	{
		TestGame.NewRun();
		var shop = OpenShop();
		var gem1 = shop.productUISets.First(s => s.itemId == AldafenPurchasing.ProductType.Gem1);
		Assert.Equal("¥120", gem1.priceText.text);

		// 店が払わない購入: 失敗のお知らせが出て, 何も増えない
		gem1.button.onClick.Invoke();
		Host.Step(3, TestGame.Frame);
		Assert.Contains(LanguageManager.Instance.GetWordUI(30014), Texts(Find<PurchaseInformation>()));
		Assert.Equal(0, GameMoneyWalletManager.OwnGameMoney);

		// 払われたスペシャルパック: レシートを Gs2 で確かめ, ゲームマネーが増え, パックは隠れる
		UnityPurchasing.PayNextPurchaseForTest();
		shop.productUISets.First(s => s.itemId == AldafenPurchasing.ProductType.SpecialPack).button.onClick.Invoke();
		// The pack is hidden only once the purchase has been handled, so this wait also covers the
		// receipt check.
		Assert.True(TestGame.RunUntil(() => !shop.SpecialPackArray[0].activeSelf, 60));
		Assert.Equal(PurchaseConst.GemSpecialPackCount, GameMoneyWalletManager.OwnGameMoney);
		Assert.True(GameDataManager.GameData.isPurchasedSpecialPack);

		// 財布: 有償 (購入, Gs2 の財布にも入る) と無償 (報酬) は別. 有償から先に使い, Gs2 に伝える
		GameMoneyManager.Instance.Charge(50);
		GameMoneyManager.Instance.SubCount(PurchaseConst.GemSpecialPackCount + 20, ConsumeType.SpecialItem);
		int? serverPaid = null;
		Host.Step(5, TestGame.Frame);
		// serverPaid stays null until the server answers, which is what RunUntil waits for.
		Gs2RequestManager.Instance.GetGameMoney(w => serverPaid = w.Paid);
		Assert.True(TestGame.RunUntil(() => serverPaid != null, 30));
		Assert.Equal(0, serverPaid);
		var saved = DataManager.Load<string>("Wallet");
		// The saved wallet is encrypted, so the field name payd never appears in plain text.
		// Decrypting and parsing the XML recovers the two amounts.
		Assert.DoesNotContain("payd", saved);
		var wallet = AvoEx.AesEncryptor.DecryptString(saved).XMLToData<GameMoneyWalletManager.Wallet>();
		Assert.Equal((0, 30), (wallet.payd, wallet.free));

		// 壊れた財布はバックアップから読む
		DataManager.Save("Wallet", "broken");
		TestGame.Restart();
		Assert.Equal(30, GameMoneyWalletManager.OwnGameMoney);
	}

	[Fact]
	public void ReopenedShopTakesPurchasesAndAProductItCannotSellUnlocksIt()
	{
		TestGame.NewRun();
		var shop = OpenShop();
		shop.OnClose();
		shop.OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<ShopManager>() == null, 10));
		Find<GameManager>().OnOpenShop();
		shop = Wait<ShopManager>();
		Assert.Null(Find<Purchaser>().GetPendingProducts());

		// 開き直した店で払われた購入: この店の所持数が増える
		UnityPurchasing.PayNextPurchaseForTest();
		shop.productUISets.First(s => s.itemId == AldafenPurchasing.ProductType.Gem1).button.onClick.Invoke();
		// The count shown by the reopened shop must reach Gem1Count within 120 frames, so purchase
		// results reach the new shop instance.
		Assert.True(TestGame.RunUntil(() => shop.OwnGameMoneyCountArray[0].text == PurchaseConst.Gem1Count.ToString(), 120));
		Assert.Null(Find<Purchaser>().GetPendingProducts());

		// 店が売れない商品: お知らせが出て, 店はまた押せる
		var canvasGroup = Field<CanvasGroup[]>(shop, "canvasGroupArray")[0];
		// The canvas group must be interactable again before the next tap, otherwise the button
		// press could be blocked.
		Assert.True(TestGame.RunUntil(() => canvasGroup.interactable, 10));
		// Once Gem3 is marked unavailable, tapping it must show message 30013 and leave the shop
		// interactable.
		ShopManager.storeController.products.WithID("Gem3").availableToPurchase = false;
		shop.productUISets.First(s => s.itemId == AldafenPurchasing.ProductType.Gem3).button.onClick.Invoke();
		Assert.True(TestGame.RunUntil(() => canvasGroup.interactable, 10));
		Assert.Contains(LanguageManager.Instance.GetWordUI(30013), Texts(Find<PurchaseInformation>()));
	}
}

public class SpecialItemJobsTests
{
	// 特別アイテムの最初の (横画面の) ボタン
	static Button ItemButton(string item) => ((SpecialItemNode)Field<System.Collections.IList>(Field<object>(SpecialItemManager.Instance, item), "nodeList")[0]).Button;

	[Fact]
	public void SpecialItemsDoTheirWorkAndTakeTheirCost()
	{
		TestGame.NewRun();
		GameDataManager.GameData.aldafenLevel = Const.SkillLockLevelLaser;
		TestGame.Boot("Main");
		Host.Step(60, TestGame.Frame);
		// With no money the bomb button is disabled; charging 1000 enables it.
		Assert.False(ItemButton("specialItemBomb").interactable);
		GameMoneyManager.Instance.Charge(1000);
		Assert.True(ItemButton("specialItemBomb").interactable);

		var point = PointManager.Instance.OwnPoint.ToFloat();
		ItemButton("specialItemEarnPointNow").onClick.Invoke();
		Assert.True(PointManager.Instance.OwnPoint.ToFloat() > point);
		var bombs = GameDataManager.GameData.bombItemCount;
		ItemButton("specialItemBomb").onClick.Invoke();
		Assert.Equal(bombs + 2, GameDataManager.GameData.bombItemCount);
		ItemButton("specialItemDoublePoint").onClick.Invoke();
		Assert.True(GameDataManager.GameData.isEnableSpecialItemDoublePoint);

		// 解放されたスキルがレーザーだけでも, それが冷める間は回復アイテムが使える
		var skill = Field<Skill[]>(Player.Instance, "skillArray")[0];
		var laser = Field<Button[]>(skill, "buttonArray")[0];
		laser.onClick.Invoke();
		Assert.True(skill.IsCooldowning);
		// Skill recovery is usable while the laser cools down. Using it ends the cooldown and
		// re-enables the laser, and firing again starts a new cooldown.
		Assert.True(ItemButton("specialItemSkillRecovery").interactable);
		ItemButton("specialItemSkillRecovery").onClick.Invoke();
		Assert.False(skill.IsCooldowning);
		Assert.True(laser.interactable);
		laser.onClick.Invoke();
		Assert.True(skill.IsCooldowning);
		Assert.True(ItemButton("specialItemSkillRecovery").interactable);

		ItemButton("specialItemAutoTap").onClick.Invoke();
		// Five items have been used, leaving 1000 − 60 − 150 − 100 − 30 − 30 = 630.
		Assert.Equal(1000 - 60 - 150 - 100 - 30 - 30, GameMoneyWalletManager.OwnGameMoney);
		Host.Step(60, TestGame.Frame);

		// 自動タップは起動し直しても続く
		TestGame.Restart();
		TestGame.Boot("Main");
		Host.Step(2, TestGame.Frame);
		// After 60 frames and a relaunch, the remaining auto-tap time lies between 3500 and 3600
		// and the player is still auto-tapping.
		Assert.InRange(Find<SpecialItemAutoTap>().RemainingTime, 3500f, 3600f);
		Assert.True(Field<bool>(Player.Instance, "isAutoTap"));
	}
}

public class ServiceJobsTests
{
	[Fact]
	public void AdsKeepTheirIntervalAndPurchasedOptOuts()
	{
		TestGame.NewRun();
		TestGame.Boot("Main");
		Host.Step(60, TestGame.Frame);
		var ads = AdManager.Instance;
		var log = Logged(() =>
		{
			// Two interstitial requests 5 frames apart must produce only one logged interstitial.
			ads.ShowInterstitial();
			Host.Step(5, TestGame.Frame);
			ads.ShowInterstitial();
			Host.Step(5, TestGame.Frame);
		});
		Assert.Single(log.Split('\n'), l => l.Contains("[GoogleMobileAds] interstitial"));

		bool? watched = null;
		// The reward video pauses the game with timeScale 0, and timeScale is back to 1 once the
		// callback has reported true.
		ads.ShowRewardVideo(r => watched = r);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(TestGame.RunUntil(() => watched != null, 10));
		Assert.True(watched);
		Assert.Equal(1f, Time.timeScale);

		// 広告を消す購入と動画を飛ばす購入の後
		GameDataManager.GameData.isSkipRewardVideo = true;
		watched = null;
		ads.ShowRewardVideo(r => watched = r);
		Assert.True(watched);
		// isDeleteAd is saved before Restart, so the relaunched AdManager shows no interstitial.
		GameDataManager.GameData.isDeleteAd = true;
		GameManager.Instance.SaveData();
		TestGame.Restart();
		log = Logged(() =>
		{
			TestGame.Boot("Main");
			Host.Step(60, TestGame.Frame);
			AdManager.Instance.ShowInterstitial();
			Host.Step(5, TestGame.Frame);
		});
		Assert.DoesNotContain("[GoogleMobileAds] interstitial", log);
	}

	[Fact]
	public void Gs2AccountIsCreatedOnceAndLoggedInWithLater()
	{
		TestGame.NewRun();
		TestGame.Boot("Main");
		Host.Step(10, TestGame.Frame);
		// The account id is saved on the first boot, and a session exists within 10 frames.
		var userId = DataManager.Load<string>(Const.GS2AccountIDTag);
		Assert.NotNull(userId);
		Assert.NotNull(Field<object>(Gs2RequestManager.Instance, "session"));

		// 次の起動: 保存したアカウントでログインし, 偽のレシートは通らない
		TestGame.Restart();
		TestGame.Boot("Main");
		bool? valid = null;
		// A receipt with a made-up transaction must be rejected. The session and user id must
		// match the account saved on the first boot.
		Gs2RequestManager.Instance.StoreReceiptCheck("{\"Store\":\"StandIn\",\"TransactionID\":\"forged\"}", r => valid = r);
		Assert.True(TestGame.RunUntil(() => valid != null, 20));
		Assert.False(valid);
		Assert.NotNull(Field<object>(Gs2RequestManager.Instance, "session"));
		Assert.Equal(userId, Gs2RequestManager.Instance.Gs2UserId);
		Assert.Equal(userId, DataManager.Load<string>(Const.GS2AccountIDTag));
	}

	[Fact]
	public void NewerReleasedVersionOpensTheVersionUpDialog()
	{
		TestGame.NewRun();
		// The released version is read from saved data at boot. The first value opens no dialog
		// within 180 frames, the higher one does, and that dialog's first button opens the update
		// URL.
		DataManager.Save(Const.ReleasedVersionTag, "1.0.0");
		TestGame.Boot("Main");
		Host.Step(60 * 3, TestGame.Frame);
		Assert.Null(Find<VersionUpDialogManager>());

		TestGame.Restart();
		DataManager.Save(Const.ReleasedVersionTag, "1.0.1");
		TestGame.Boot("Main");
		var log = Logged(Wait<VersionUpDialogManager>(60 * 3).gameObject.GetComponentsInChildren<Button>()[0].onClick.Invoke);
		Assert.Contains("OpenURL: " + Const.VersionUpURL, log);
	}

	// チュートリアルを最後まで (カットインは飛ばす)
	static string PlayTutorial() => Logged(() =>
	{
		// FirstPlayTag in the local cache starts the tutorial. The run ends once an enemy exists,
		// within 3600 frames, and cut-ins are skipped along the way.
		LocalCacheManager.Save(Const.FirstPlayTag, true);
		TestGame.Boot("Main");
		TestGame.RunUntil(() => { SkipCutIn(); return Find<EnemyManager>()?.Enemy != null; }, 60 * 60);
	});

	[Fact]
	public void TutorialEndRegistersNotificationsUnlessTurnedOff()
	{
		TestGame.NewRun();
		Assert.Contains("LocalNotification: registered", PlayTutorial());
		TestGame.NewRun();
		// Saving LocalNotificationTag as false before the tutorial stops the registration.
		DataManager.Save(Const.LocalNotificationTag, false);
		Assert.DoesNotContain("LocalNotification: registered", PlayTutorial());
	}
}
