// ビルドのシーン一覧 (Unity のシーンファイルの代役): シーン名 -> ルートのコンポーネントと, 代役の汎用の埋め込みでは出せない値だけ.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds each scene and prefab by name for Host. Every builder receives an empty root GameObject
/// and adds the root components. It then uses reflection to fill only the serialized fields that
/// need real children, counts or cross references.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Must run before Host.Start. Besides registering the scene builders, it fills the store price
	/// table and the per-product currency counts that the purchase code reads.
	/// </summary>
	public static void Register()
	{
		// InitializeUnitySettings が起動時に作り, シーンをまたいで残す物
		Host.RegisterPrefab("DontDestroyObject", go => Add(go, typeof(SoundManager), typeof(LanguageManager), typeof(BackButtonManager), typeof(FadeManager),
			typeof(SpreadsheetDataManager), typeof(LocalNotificationManager), typeof(AdManager), typeof(AdbrixManager), typeof(FirebaseManager),
			typeof(Gs2RequestManager), typeof(NCMBRequestManager), typeof(TimeValidator), typeof(ShareManager), typeof(ScreenShotManager)));

		Host.RegisterScene("Story", root => root.AddComponent<StoryManager>());
		Host.RegisterScene("Title", root => { root.AddComponent<TitleManager>(); Child(root, "Main Camera").AddComponent<Camera>(); });
		Host.RegisterScene("Main", Main);
		Host.RegisterScene("CutIn", root =>
		{
			// セリフの窓は横画面用と縦画面用. それぞれの向きの親 (向きのイベントで今の向きの方だけが有効) の下にあり, 文字は窓の中
			var cutIn = root.AddComponent<CutInManager>();
			// Index 0 is the landscape window and index 1 the portrait one. Each window has an
			// AnimationEventReceiver next to its Animator, and that receiver is what Program fires
			// OnEvent1 on.
			var windows = Kids<Animator>(root, "SerifWindow", 2, typeof(AnimationEventReceiver));
			var layouts = new[] { Child(root, "Landscape"), Child(root, "Portrait") };
			// Passing false to SetParent keeps each window's local position under its new
			// orientation parent.
			for (var i = 0; i < 2; i++) windows[i].transform.SetParent(layouts[i].transform, false);
			// The landscape object is passed first and the portrait one second, the same order
			// used for the canvases in Main.
			Host.RegisterLayout(layouts[0], layouts[1]);
			Set(cutIn, "serifWindowAnimatorArray", windows);
			// The texts are created in window order, so serifTextArray[i] sits inside
			// serifWindowAnimatorArray[i].
			Set(cutIn, "serifTextArray", windows.Select(w => Child(w.gameObject, "SerifText").AddComponent<TextWithCaptionSpeed>()).ToArray());
		});
		Host.RegisterScene("DailyBonusDialog", root =>
		{
			// 1 レベル 14 日. 日ごとのアイコンは 4 つ (ポイント, 勾玉, ボム, コスチュームチケット)
			foreach (var list in (DailyBonusNodeList[])Get(root.AddComponent<DailyBonusDialogManager>(), "nodeListArray"))
			{
				// The lists come from the array the component already holds. Each list gets its
				// own 14 new nodes, named DailyBonusNode0 to DailyBonusNode13.
				var nodes = Kids<DailyBonusNode>(root, "DailyBonusNode", 14);
				foreach (var node in nodes) Set(node, "iconArray", Kids<UnityEngine.UI.Image>(node.gameObject, "Icon", 4));
				// Set replaces the list and destroys any nodes the field held before that have a
				// parent.
				Set(list, "nodeList", nodes);
			}
		});
		// アイコンは 1 レイアウト 3 つ (ポイント, 勾玉, ボム)
		Host.RegisterScene(Const.RegularlyBonusConfirmDialog, root =>
		{
			var confirm = root.AddComponent<RegularlyBonusConfirmDialogManager>();
			// Each field name doubles as the child name prefix, giving iconArrayLandscape0 to
			// iconArrayLandscape2 and the matching three portrait icons.
			foreach (var name in new[] { "iconArrayLandscape", "iconArrayPortrait" }) Set(confirm, name, Kids<UnityEngine.UI.Image>(root, name, 3));
		});
		Host.RegisterScene("CostumeGachaDialog", root =>
		{
			// レアリティは 1 レイアウト 3 つ
			var gacha = root.AddComponent<CostumeGachaDialogManager>();
			// Six objects cover both layouts at three each.
			Set(gacha, "recomendHeadgearRarityArray", Kids(root, "HeadgearRarity", 6));
			Set(gacha, "recomendRarityArray", Kids(root, "Rarity", 6));
		});
		Host.RegisterScene("CostumeGachaResult", root =>
		{
			var result = root.AddComponent<CostumeGachaResultManager>();
			Set(result, "rarityArray", Kids(root, "Rarity", 6));
			// Each voice list holds one path under Sounds/VOICE. For example, costume_rare becomes
			// Sounds/VOICE/costume_rare.
			Set(result, "voiceListRare", Voices("costume_rare"));
			Set(result, "voiceList", Voices("costume"));
		});
		Host.RegisterScene("SettingsDialog", root =>
		{
			// 言語のボタンと, 言語を選ぶ一覧のノードは言語名の文字を子に持つ
			var settings = root.AddComponent<SettingsManager>();
			Set(settings, "voiceList", Voices("settings"));
			// The node prefab's button is appended so it gets the same Text child as the fixed
			// language buttons.
			foreach (var button in ((UnityEngine.UI.Button[])Get(settings, "languageButtonArray")).Append((UnityEngine.UI.Button)Get(settings, "languageButtonNodePrefab")))
				Child(button.gameObject, "Text").AddComponent<UnityEngine.UI.Text>();
		});
		Host.RegisterScene("FailedDialog", root => Set(root.AddComponent<FailedDialogManager>(), "voiceList", Voices("failed")));
		// VIP レベルごとのアイコン
		Host.RegisterScene("VipDialog", root => Set(root.AddComponent<VipDialogManager>(), "iconSpriteArray", Enumerable.Range(1, 3).Select(i => Resources.Load<Sprite>("VipIcons/vip_" + i)).ToArray()));
		// バージョンアップのボタンはストアを開く
		Host.RegisterScene("VersionUpDialog", root =>
		{
			var versionUp = root.AddComponent<VersionUpDialogManager>();
			// Every button in exitButtonArray calls OnOpenStore when clicked.
			foreach (var button in (UnityEngine.UI.Button[])Get(versionUp, "exitButtonArray")) button.onClick.AddListener(versionUp.OnOpenStore);
		});
		Host.RegisterScene("EvolutionScene", root =>
		{
			var evolution = root.AddComponent<EvolutionSceneManager>();
			Set(evolution, "voiceListEvolutionCompanion", new[] { "evolution_companion" });
			Set(evolution, "voiceListEvolutionAldafen", new[] { "evolution_aldafen" });
		});
		// ストアに登録した商品の値段 (ストアの商品カタログ). 課金の代役はここから値段を出す
		foreach (var (id, price) in new[] { ("Gem1", 120m), ("Gem2", 610m), ("Gem3", 1220m), ("Gem4", 4900m), ("Gem5", 9800m), ("SpecialPack", 480m) })
			UnityEngine.Purchasing.UnityPurchasing.Prices[id] = price;
		// Gs2 のサーバーに登録した商品 (レシート検証で有償通貨を加える数)
		var counts = new[] { PurchaseConst.Gem1Count, PurchaseConst.Gem2Count, PurchaseConst.Gem3Count, PurchaseConst.Gem4Count, PurchaseConst.Gem5Count, PurchaseConst.GemSpecialPackCount };
		// Count i is paired with ConsumableItems[i]. Both lists must follow the same product
		// order, and ConsumableItems needs at least six entries.
		for (int i = 0; i < counts.Length; i++)
			Gs2.Money.Gs2MoneyClient.ProductCounts[PurchaseConst.ConsumableItems[i].productId] = counts[i];
		Host.RegisterScene("Shop", root =>
		{
			// 商品ごとの組 (ボタンと値段は代役が埋める). 失敗はお知らせに出す
			var shop = root.AddComponent<ShopManager>();
			// Creates one UI set per ProductType value, in enum order; each set is given only its
			// item id.
			Set(shop, "productUISets", Enum.GetValues(typeof(AldafenPurchasing.ProductType)).Cast<AldafenPurchasing.ProductType>().Select(id => new ProductUISet { itemId = id }).ToArray());
			var purchaser = root.AddComponent<Purchaser>();
			Set(purchaser, "voiceList", Voices("purchase"));
			Set(purchaser, "shopManager", shop);
			var information = root.AddComponent<PurchaseInformation>();
			// Purchase failures and purchaser setup failures go to the same information handler.
			shop.onPurchaseFailedEvent.AddListener(information.OnUpdateInfomation);
			shop.onInitializePurchaserFailedEvent.AddListener(information.OnUpdateInfomation);
		});
		Host.RegisterScene("WebViewDialog", root =>
		{
			// キャンバスは基準の解像度 (横 1136x640, 縦 640x1136). ページの枠はその中で四方に余白を残す
			var web = root.AddComponent<WebViewDialogManager>();
			var canvases = (Canvas[])Get(web, "canvasArray");
			var views = (UniWebView[])Get(web, "webViewArray");
			// Each pair is the canvas size, then the page size. Landscape leaves 50 px on each
			// side and 70 at top and bottom, from (1136 - 1036) / 2 and (640 - 500) / 2. Portrait
			// leaves 40 and 100.
			var sizes = new[] { (new Vector2(1136, 640), new Vector2(1036, 500)), (new Vector2(640, 1136), new Vector2(560, 936)) };
			// Index 0 of canvasArray and webViewArray is landscape, index 1 portrait; both arrays
			// need at least two entries.
			for (var i = 0; i < sizes.Length; i++)
			{
				((RectTransform)canvases[i].transform).sizeDelta = sizes[i].Item1;
				((RectTransform)views[i].transform).sizeDelta = sizes[i].Item2;
			}
		});
		Host.RegisterScene("MissionDialog", root =>
		{
			// 次のミッションを待つ枠は出るクリップと残り時間の文字を持つ
			var waiting = ((RectTransform)Get(root.AddComponent<MissionDialogManager>(), "waitingNodePrefab")).gameObject;
			waiting.AddComponent<Animator>();
			Child(waiting, "RemainingTime").AddComponent<UnityEngine.UI.Text>();
		});
		// These dialogs need nothing beyond their root component.
		foreach (var (name, type) in new[]
		{
			("AchievementDialog", typeof(AchievementDialogManager)), ("ApplicationExitConfirmDialog", typeof(ApplicationExitConfirmDialogManager)),
			("ComebackBonusConfirmDialog", typeof(ComebackBonusConfirmDialogManager)), ("CompanionDetailsDialog", typeof(CompanionDetailsDialogManager)),
			("CreditDialog", typeof(CreditDialogManager)), ("DetonatingTagConfirmDialog", typeof(DetonatingTagConfirmDialogManager)),
			("InheritanceDialog", typeof(InheritanceDialogManager)), ("NewArea", typeof(NewAreaManager)),
			("PlayerDetailsDialog", typeof(PlayerDetailsDialogManager)), ("ReviewRequestDialog", typeof(ReviewRequestDialogManager)),
			("ShareDialog", typeof(ShareDialogManager)), ("StageLimitDialog", typeof(StageLimitDialogManager)), ("StatisticsDialog", typeof(StatisticsDialogManager)),
			(Const.PresentDialog, typeof(PresentDialogManager)), (Const.RankingDialog, typeof(RankingDialogManager)),
			(Const.ReincarnationAccessoryDescriptionDialog, typeof(ReincarnationAccessoryDescriptionDialogManager)),
			(Const.ReincarnationAccessoryDetailsDialog, typeof(ReincarnationAccessoryDetailsDialogManager)),
			(Const.ReincarnationAccessoryTradeDialog, typeof(ReincarnationAccessoryTradeDialogManager)),
			(Const.ReincarnationConfirmDialog, typeof(ReincarnationConfirmDialogManager)),
		})
			Host.RegisterScene(name, root => root.AddComponent(type));
	}

	// メインシーン: GameManager をルートに (シーンを閉じるときに最初に OnDestroy で保存する), 各マネージャーはその子
	static void Main(GameObject root)
	{
		var game = root.AddComponent<GameManager>();
		Set(game, "voiceListRegularlyBonus", Voices("bonus"));
		// 時々出るボーナスキャラ: タップはその当たり判定 "aldafenBou" へのレイで見る
		Child(((Animator)Get(game, "bonusCharacterAnimator")).gameObject, "aldafenBou").AddComponent<Collider2D>();
		var camera = Child(root, "Main Camera");
		// Add returns the components in the order given. Index 1 is therefore the
		// MainCameraManager, and its _camera becomes the Camera added at index 0.
		Set(Add(camera, typeof(Camera), typeof(MainCameraManager), typeof(CameraMover), typeof(CameraSizeFitter))[1], "_camera", camera.GetComponent<Camera>());
		// Each manager gets its own child named after its type. Of later returns the first
		// instance of a type under the root, so each of these is added only once.
		foreach (var type in new[]
		{
			typeof(StageManager), typeof(EnemyManager), typeof(MenuManager), typeof(PointManager), typeof(ReincarnationPointManager), typeof(CompanionManager),
			typeof(ReincarnationAccessoryManager), typeof(CostumeManager), typeof(CostumeTicketManager), typeof(SpecialItemManager), typeof(BombManager),
			typeof(TutorialManager), typeof(StatisticsManager), typeof(AchievementManager), typeof(MissionManager), typeof(BonusPresentManager),
			typeof(StatusManager), typeof(TelopManager), typeof(BackgroundManager), typeof(CanvasManager), typeof(PointEffectManager),
			typeof(DamageEffectManager), typeof(HitEffectManager), typeof(BulletManager), typeof(EnhancementManager), typeof(GameMoneyManager),
			typeof(TimeManager), typeof(UICameraManager),
		})
			Child(root, type.Name).AddComponent(type);

		// プレイヤーと, GameManager と共有するアップグレードとスキル (id 1:レーザー 2:マシンガン 3:パワーアップ 4:クリティカル 5:ポイントアップ 6:カッター)
		var player = Child(root, "Player").AddComponent<Player>();
		var aldafen = Child(player.gameObject, "Aldafen").AddComponent<Aldafen>();
		// Every AldafenState name except None becomes a lowercased name with an aldafen_ prefix.
		// For example, a state named Idle would map to aldafen_idle.
		Set(aldafen, "prefabNameArray", Enum.GetNames(typeof(AldafenState)).Where(s => s != "None").Select(s => "aldafen_" + s.ToLower()).ToArray());
		Set(player, "aldafenTransform", aldafen.transform);
		var upgradeAldafen = Child(root, "UpgradeAldafen").AddComponent<Upgrade>();
		var skillUpgrades = Kids<UpgradeSkill>(root, "UpgradeSkill", 6);
		var skills = Kids<Skill>(root, "Skill", 6);
		// Ids start at 1, so skills[0] has id 1 and skills[5] has id 6.
		for (var i = 0; i < skills.Length; i++) Set(skills[i], "id", i + 1);
		// GameManager and Player receive the same Upgrade, UpgradeSkill and Skill instances, so
		// both hold references to the same objects.
		foreach (Component owner in new Component[] { game, player })
		{
			Set(owner, "upgradeAldafen", upgradeAldafen);
			var names = new[] { "upgradeLaser", "upgradeMachineGun", "upgradePowerUp", "upgradeCritical", "upgradePointUp", "upgradeCutter" };
			// The field names are in skill id order, so upgradeLaser gets skillUpgrades[0], the
			// slot for id 1.
			for (var i = 0; i < names.Length; i++) Set(owner, names[i], skillUpgrades[i]);
			Set(owner, "skillArray", skills);
		}
		// 特別アイテムは SpecialItemManager の直下. 所持数が変わるとボタンを確かめ, スキルを使うか回復すると回復のボタンを確かめる
		var special = Of<SpecialItemManager>(root);
		// Items are looked up under the manager's own transform, and skills under the scene root.
		Set(special, "itemsParent", special.transform);
		Set(special, "skillsParent", root.transform);
		// Each item is read from its field and bound by name to its CheckInteractable method.
		// CreateDelegate throws if that method does not fit UnityAction<int>.
		foreach (var name in new[] { "specialItemEarnPointNow", "specialItemSkillRecovery", "specialItemAutoTap", "specialItemDoublePoint", "specialItemBomb" })
			Of<GameMoneyManager>(root).OnUpdateOwnCount.AddListener((UnityEngine.Events.UnityAction<int>)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction<int>), Get(special, name), "CheckInteractable"));
		// Every skill in the shared array is wired, so all six report to the same manager.
		foreach (var skill in skills) ((UnityEngine.Events.UnityEvent)Get(skill, "onUseOrRecovery")).AddListener(special.OnCheckSkill);
		// アップカウントのトグルは x1, x10, x100 の 3 つ (プレイヤーとコンパニオン)
		foreach (var group in root.GetComponentsInChildren<UpCountToggleGroup>(true)) Set(group, "toggleArray", Kids<UnityEngine.UI.Toggle>(group.gameObject, "Toggle", 3));
		// 弾のプレハブ
		foreach (var name in new[] { "bulletPrefab", "criticalBulletPrefab", "laserBulletPrefab", "machineGunBulletPrefab", "cutterBulletPrefab" })
			Set(player, name, Prefab<Bullet>("Bullets/" + name, typeof(Rigidbody2D), typeof(Collider2D), typeof(Animator)));
		// カッターは敵を貫き, 当たると敵の時間を止める
		Set(Get(player, "cutterBulletPrefab"), "isPenetrate", true);
		// Reads back the bullet prefab that the loop above loaded, so it must come after that
		// loop. These values are set on the prefab component that Resources returned.
		Set(Get(player, "cutterBulletPrefab"), "timeGroup", TimeGroup.CutterBullet);

		// チュートリアルのガイドは TutorialType の値で引く
		var tutorial = Of<TutorialManager>(root);
		// The cast plus one sizes the arrays so that every TutorialType value from 0 through
		// EndReincarnationAccessoryGacha is a valid index.
		var steps = (int)TutorialType.EndReincarnationAccessoryGacha + 1;
		Set(tutorial, "guidLandscapeArray", Kids<RectTransform>(tutorial.gameObject, "GuidLandscape", steps));
		Set(tutorial, "guidPortraitArray", Kids<RectTransform>(tutorial.gameObject, "GuidPortrait", steps));

		// 育成メニューのタブは 5 つ (0:アルダフェン 2:転生アクセサリー 4:コスチューム)
		var menu = Of<MenuManager>(root);
		// Five tabs per orientation. Landscape tabs pair with plain panels; portrait tabs pair
		// with panel animators.
		Set(menu, "landscapeTabButtonArray", Kids<UnityEngine.UI.Button>(menu.gameObject, "LandscapeTab", 5));
		Set(menu, "landscapeUpgradePanelArray", Kids<RectTransform>(menu.gameObject, "LandscapePanel", 5));
		Set(menu, "portraitTabButtonArray", Kids<UnityEngine.UI.Button>(menu.gameObject, "PortraitTab", 5));
		Set(menu, "portraitUpgradePanelAnimatorArray", Kids<Animator>(menu.gameObject, "PortraitPanel", 5));

		// 空は 4 枚重ね
		var background = Of<BackgroundManager>(root);
		Set(background, "skyFadeArray", Kids<CustomFadeMaterial>(background.gameObject, "Sky", 4));

		// コンパニオンの立ち位置と, ノードの置き場 (パネルの子 id 番目が空き)
		var companions = Sheet<CompanionData>(Const.CompanionDataSheet).Count;
		var companionManager = Of<CompanionManager>(root);
		// Creates one stand position per companion sheet row. Each node panel gets one more
		// placeholder than that: with 5 companions, Placeholder0 to Placeholder5 exist, so child
		// index 5 is valid for id 5.
		Kids(((Transform)Get(companionManager, "companionPositionsTransform")).gameObject, "Position", companions);
		foreach (Transform panel in (Transform[])Get(Get(companionManager, "upgradeNodeCreator"), "companionParentArray"))
			Kids(panel.gameObject, "Placeholder", companions + 1);
		// Icons are numbered from 1, companion_1 to companion_N, where N is the sheet's row count.
		Set(companionManager, "iconSpriteArray", Enumerable.Range(1, companions).Select(i => Resources.Load<Sprite>("CompanionIcons/companion_" + i)).ToArray());

		// キャンバスは UI カメラで描く. 横画面用と縦画面用 (後ろの UI の親も) は向きのイベントで今の向きの方だけが有効
		var canvases = (Canvas[])Get(Of<CanvasManager>(root), "canvasArray");
		// Every canvas renders through the camera of the UICameraManager found under this root.
		foreach (var canvas in canvases) canvas.worldCamera = Of<UICameraManager>(root).Camera;
		// Only elements 0 and 1 are registered, landscape first, both for the canvases and for the
		// back UI parents below.
		Host.RegisterLayout(canvases[0].gameObject, canvases[1].gameObject);
		var backUIs = (RectTransform[])Get(Of<CanvasManager>(root), "backUITransformArray");
		Host.RegisterLayout(backUIs[0].gameObject, backUIs[1].gameObject);
		// ダメージの数字は動く文字を子に持つ
		foreach (var name in new[] { "damageEffectPrefab", "criticalDamageEffectPrefab" })
			Add(Child(((Component)Get(Of<DamageEffectManager>(root), name)).gameObject, "Text"), typeof(UnityEngine.UI.Text), typeof(TypefaceAnimator));

		var stage = Of<StageManager>(root);
		Set(stage, "voiceListRevenge", Voices("revenge"));
		// 背景とテロップはシーンに一つ. ステージが変わると背景と BGM を替える
		foreach (var owner in new Component[] { game, stage }) { Set(owner, "backgroundManager", background); Set(owner, "telopManager", Of<TelopManager>(root)); }
		// Every stage update calls OnUpdateBackground.
		stage.OnUpdateStage.AddListener(background.OnUpdateBackground);
		// プレイヤーの強化の残り時間ゲージ (EnhancementCategory ごと)
		var gauges = Child(player.gameObject, "EnhancementGauge");
		// One gauge per EnhancementCategory value; EnhancementGaugeManager reads them at index
		// value minus one.
		Set(gauges.AddComponent<EnhancementGaugeManager>(), "gaugeArray", Kids<GaugeY>(gauges, "Gauge", Enum.GetValues(typeof(EnhancementCategory)).Length));
		// 親ごと表示を切り替えるボタンと文字は, それぞれパネルの中にある
		InPanels(game, "comebackBonusButtonArray");
		// InPanels gives each element of the array its own new parent, so deactivating that parent
		// hides the element.
		InPanels(stage, "reincarnationButtonArray");
		InPanels(stage, "enemyCountTextArray");
		// ボムの数の書式と, 使うボタンと数の文字はそれぞれのボムのパネルの中
		var bomb = Of<BombManager>(root);
		// The bomb count is shown as the bare number.
		Set(bomb, "bombCountTextFormat", "{0}");
		var bombPanels = (Animator[])Get(bomb, "bombPanelAnimatorArray");
		// The i-th use button and the i-th count text move into the i-th bomb panel. Both arrays
		// need at least as many entries as bombPanelAnimatorArray.
		foreach (var name in new[] { "useButtonArray", "bombCountTextArray" })
			for (var i = 0; i < bombPanels.Length; i++) ((Component[])Get(bomb, name))[i].transform.SetParent(bombPanels[i].transform, false);

		// 敵とコンパニオンのプレハブは Animator を持つ. 敵には弾の当たる所, コンパニオンには自分の弾のプレハブ
		foreach (var d in Sheet<EnemyData>(Const.EnemyDataSheet)) Hittable(Prefab<Enemy>("Enemies/" + d.prefabName, typeof(Animator)));
		// コンパニオンを解放するステージのボスは EnemyCompanion (捕まえる演出のクリップのイベントを受ける)
		var companionBosses = Sheet<StageEnemyData>(Const.StageEnemyDataSheet).Where(s => s.releaseCompanionId > 0).SelectMany(s => s.bossesId.Split(',')).ToList();
		// Matching compares ids as text against the comma-split bossesId values; for example,
		// "3,7" yields "3" and "7". Matched bosses become EnemyCompanion with an event receiver;
		// all others become Boss.
		foreach (var d in Sheet<BossData>(Const.BossDataSheet))
			Hittable(companionBosses.Contains(d.id.ToString()) ? Prefab<EnemyCompanion>("Bosses/" + d.prefabName, typeof(Animator), typeof(AnimationEventReceiver)) : Prefab<Boss>("Bosses/" + d.prefabName, typeof(Animator)));
		// サブエネミーの種類はプレハブ名から (sub_player_power なら PlayerPower. 通常とボーナスは Normal)
		foreach (var d in Sheet<SubEnemyData>(Const.SubEnemyDataSheet))
		{
			var sub = Prefab<SubEnemy>("SubEnemies/" + d.prefabName, typeof(Animator));
			Hittable(sub);
			// Substring(4) drops the first four characters, underscores are removed and the parse
			// ignores case. A name that matches no SubEnemyType falls back to Normal, and a name
			// shorter than four characters throws.
			Set(sub, "subEnemyType", Enum.TryParse(d.prefabName.Substring(4).Replace("_", ""), true, out SubEnemyType type) ? type : SubEnemyType.Normal);
		}
		foreach (var d in Sheet<CompanionEvolutionData>(Const.CompanionEvolutionDataSheet))
		{
			// Each evolution row gets a companion-owned bullet prefab. It is assigned to the
			// companion prefab with the same prefabName.
			var bullet = Prefab<CompanionBullet>("CompanionBullets/" + d.prefabName, typeof(Rigidbody2D), typeof(Collider2D));
			Set(bullet, "bulletOwner", BulletOwner.Companion);
			Set(Prefab<Companion>("Companions/" + d.prefabName, typeof(Animator)), "bulletPrefab", bullet);
		}
	}

	/// <summary>
	/// Rows come from the SpreadsheetDataManager singleton, and the sheet sizes decide how many
	/// children and prefabs Main creates.
	/// </summary>
	static List<T> Sheet<T>(string sheet) => SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<T>(sheet);

	/// <summary>
	/// Returns the first match, inactive objects included; with no match the indexer throws.
	/// </summary>
	static T Of<T>(GameObject root) where T : Component => root.GetComponentsInChildren<T>(true)[0];

	/// <summary>
	/// Returns a one-entry list holding the voice resource path.
	/// </summary>
	static string[] Voices(string name) => new[] { "Sounds/VOICE/" + name };

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		// Passing false keeps the new object's local transform at its defaults under the parent.
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static Component[] Add(GameObject go, params Type[] types) => types.Select(go.AddComponent).ToArray();

	/// <summary>
	/// Children are numbered from 0; for example, Kids(root, "Rarity", 6) makes Rarity0 to Rarity5.
	/// </summary>
	static GameObject[] Kids(GameObject parent, string name, int count) => Enumerable.Range(0, count).Select(i => Child(parent, $"{name}{i}")).ToArray();

	// 子を count 個作り, with と T を付ける
	static T[] Kids<T>(GameObject parent, string name, int count, params Type[] with) where T : Component =>
		Kids(parent, name, count).Select(go => { Add(go, with); return go.AddComponent<T>(); }).ToArray();

	// Resources のプレハブ (シーンに入らない). with と T を持つ
	static T Prefab<T>(string path, params Type[] with) where T : Component
	{
		// The builder adds the extra types first and then T. It is registered before Load so the
		// load can build the prefab, and Load returns the T component.
		Host.RegisterPrefab(path, go => Add(go, with.Append(typeof(T)).ToArray()));
		return Resources.Load<T>(path);
	}

	// 弾が当たる所 (コライダー) は敵の子
	static void Hittable(EnemyParent enemy) => Set(Kids<DamageTrigger>(enemy.gameObject, "DamageTrigger", 1, typeof(Collider2D))[0], "enemy", enemy);

	static void InPanels(Component owner, string name)
	{
		// A new child named name plus "Panel" is created for every element, rather than one shared
		// panel.
		foreach (Component c in (Array)Get(owner, name)) c.transform.SetParent(Child(owner.gameObject, name + "Panel").transform, false);
	}

	static FieldInfo Field(Type type, string name)
	{
		// With DeclaredOnly, each lookup checks one class at a time. The loop climbs the base
		// types so that private fields declared on a base class are found.
		for (; type != null; type = type.BaseType)
			if (type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
		// Reached when no class in the chain declares the field.
		throw new MissingFieldException(name);
	}

	static object Get(object target, string name) => Field(target.GetType(), name).GetValue(target);

	// シリアライズされる値を置き換え, 代役が埋めていた子は消す
	static void Set(object target, string name, object value)
	{
		// The old value is read before the write so the objects it referenced can be compared with
		// the new ones.
		var old = Get(target, name);
		Field(target.GetType(), name).SetValue(target, value);
		// A single value is wrapped in a one-element array so arrays and plain fields take the
		// same path.
		var keep = value is Array a ? a.Cast<object>().ToArray() : new[] { value };
		foreach (var o in old is Array b ? b.Cast<object>() : new[] { old })
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			// Only objects the new value dropped are destroyed, and objects without a parent are
			// kept. For example, replacing two old icons with three new ones destroys the two old
			// ones. Null entries are skipped.
			if (go != null && !keep.Contains(o) && go.transform.parent != null) UnityEngine.Object.DestroyImmediate(go);
		}
	}
}
