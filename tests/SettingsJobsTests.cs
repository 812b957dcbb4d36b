/*
 * Drives the Main scene through its settings screen and the dialogs reached from it, then checks
 * saved values, screen state, log output and which managers exist. Each test starts with
 * TestGame.NewRun and boots Main with BootMain. Dialogs are opened through manager calls and
 * closed with OnClose or the back key, followed by OnClosed. Restart stands for a relaunch, so
 * anything asserted after it must have been saved. RunUntil with a condition that never holds
 * simply runs its frame budget.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// 設定, Web ページ, データ引き継ぎ, 共有, レビュー依頼, 終了確認.
// ダイアログは閉じるボタン (または戻るキー) で Hide のクリップが始まり, テストがクリップの終わりのイベント OnClosed を呼ぶ.
// 読み込まれたシーンは今の向きを知らされる (端末は横: レイアウト 0).
public class SettingsJobsTests
{
	// Main を起動して 10 フレーム
	static GameManager BootMain()
	{
		TestGame.BootMain();
		// The condition never holds, so this just runs 10 frames and lets Main finish starting up
		// before the caller touches it.
		TestGame.RunUntil(() => false, 10);
		return Find<GameManager>();
	}

	// 新しい Main に読み直されるまで
	static GameManager Reloaded(GameManager old)
	{
		// Leaving out the outgoing instance means a GameManager that lingers from before cannot
		// satisfy the wait. Only a different instance counts as a reload.
		Assert.True(TestGame.RunUntil(() => Find<GameManager>() != null && Find<GameManager>() != old));
		return Find<GameManager>();
	}

	static SettingsManager OpenSettings(GameManager game)
	{
		game.OnOpenSettings();
		return Wait<SettingsManager>();
	}

	[Fact]
	public void SettingsAreSavedAndApplied()
	{
		TestGame.NewRun();
		var game = BootMain();
		var settings = OpenSettings(game);
		// A BGM volume of 0 is what makes IsEnabled(BGM) false after the relaunch below, so zero
		// volume means sound off.
		Field<Slider[]>(settings, "sliderArrayBGM")[0].value = 0f;
		Field<Slider[]>(settings, "sliderArraySE")[0].value = 0.5f;
		// 横画面で縦固定を選ぶと画面とレイアウトが縦になり, 端末を横にしても縦のまま
		var canvases = Field<Canvas[]>(Find<CanvasManager>(), "canvasArray");
		// Locking to portrait must swap the screen dimensions and switch CanvasManager to canvas 1
		// at once, before any frame runs.
		settings.ChangeScreenRotateStatePortrait();
		Assert.True(Screen.height > Screen.width);
		Assert.Same(canvases[1], CanvasManager.Instance.ActiveCanvas);
		TestGame.RunUntil(() => false, 2);
		// Rotating the device after two frames checks that the lock holds: the landscape canvas
		// stays inactive and landscape autorotation stays off.
		Host.Rotate(DeviceOrientation.LandscapeLeft);
		Assert.True(Screen.height > Screen.width);
		Assert.False(canvases[0].gameObject.activeSelf);
		Assert.False(Screen.autorotateToLandscapeLeft);
		settings.OnChangeLocalNotification(false);
		// The mail link must carry the device model escaped with Uri.EscapeDataString, so spaces
		// and symbols in the model name survive the URL.
		var mail = Logged(settings.OnOpenMailer);
		Assert.Contains("OpenURL: mailto:" + Const.MailAdress + "?subject=", mail);
		Assert.Contains(Uri.EscapeDataString(SystemInfo.deviceModel), mail);
		settings.OnClose();
		settings.OnClosed();
		// 通知を切ったので, 裏に回っても予約しない
		SingletonMonoBehaviour<LocalNotificationManager>.Instance.Enable();
		Assert.DoesNotContain("LocalNotification:", Logged(() => Host.Pause(true)));

		// 音量と音のオンオフは閉じたときに保存され, 次の起動でも同じ. 6 面なのでコンパニオン 1 (レベル 60: クリティカル率 +0.02) がいる
		TestGame.Restart();
		// These are set after Restart but before the boot, so the new Main sees stage 6 and
		// companion 1 at level 60.
		GameDataManager.GameData.stageCount = 6;
		GameDataManager.GameData.companionLevelDictionary[1] = 60;
		game = BootMain();
		var sound = SingletonMonoBehaviour<SoundManager>.Instance;
		Assert.False(sound.IsEnabled(SoundType.BGM));
		Assert.Equal(0.5f, sound.GetVolume(SoundType.SE));
		Assert.Equal((int)ScreenRotateState.PortraitOnly, DataManager.Load<int>(Const.ScreenRotateStateTag));

		// 別の言語を選ぶと保存して, その言語で Main を読み直す. 強化は一度だけ掛かる
		var critical = GameLogic.CriticalPercentage();
		settings = OpenSettings(game);
		// The first language button opens a list in which the child at index LanguageDataType.EN
		// is English, so the child order must follow the enum.
		var language = Field<Button[]>(settings, "languageButtonArray")[0];
		Assert.Equal("日本語", language.gameObject.GetComponentsInChildren<Text>()[0].text);
		language.onClick.Invoke();
		var english = Field<RectTransform[]>(settings, "languageContentArray")[0].GetChild((int)LanguageDataType.EN).GetComponent<Button>();
		Assert.Equal("English", english.gameObject.GetComponentsInChildren<Text>()[0].text);
		english.onClick.Invoke();
		game = Reloaded(game);
		Assert.Equal(LanguageDataType.EN, SingletonMonoBehaviour<LanguageManager>.Instance.GetDeviceLanguageDataType());
		TestGame.RunUntil(() => false, 10);
		Assert.Equal(critical, GameLogic.CriticalPercentage());

		// 省電力: 半分の解像度と 24 fps で Main を読み直す
		OpenSettings(game).OnLowPower(true);
		Reloaded(game);
		Assert.Equal(NativeUtils.getWidth() / 2, Screen.width);
		Assert.Equal(24, Application.targetFrameRate);
		Assert.True(DataManager.Load<bool>(Const.LowPowerTag));
	}

	[Fact]
	public void SettingsLinksOpenTheirDialogs()
	{
		TestGame.NewRun();
		var game = BootMain();
		// Opens one linked dialog from settings and closes it with the back key. Settings is
		// reused if the previous dialog returned to it, otherwise it is opened again. OnClosed is
		// found by name on T and invoked by reflection, and the last three frames let settings
		// reappear before the next link.
		void Link<T>(Action<SettingsManager> link) where T : DialogManagerParent
		{
			var settings = Find<SettingsManager>() ?? OpenSettings(game);
			link(settings);
			settings.OnClosed();
			var dialog = Wait<T>();
			Host.PressKey(KeyCode.Escape);
			TestGame.RunUntil(() => false, 2);
			typeof(T).GetMethod("OnClosed").Invoke(dialog, null);
			Assert.True(TestGame.RunUntil(() => Find<T>() == null));
			TestGame.RunUntil(() => false, 3);
		}
		Link<DailyBonusDialogManager>(s => s.OnTransitionToDailyBonus());
		Link<StatisticsDialogManager>(s => s.OnTransitionToStatistics());
		Link<CreditDialogManager>(s => s.OnTransitionToCredit());
		// データ引き継ぎと Web ページはそれぞれのテストが設定から開く. 最後に物語をもう一度
		(Find<SettingsManager>() ?? OpenSettings(game)).OnTransitionToStory();
		Wait<StoryManager>();
		Assert.True(LocalCacheManager.Load(Const.ReplayStoryTag, false));
	}

	[Fact]
	public void WebViewShowsThePageAndReturnsToSettings()
	{
		TestGame.NewRun();
		var settings = OpenSettings(BootMain());
		settings.OnTransitionToHelp();
		settings.OnClosed();
		var web = Wait<WebViewDialogManager>();
		TestGame.RunUntil(() => false, 2);
		var view = Field<UniWebView[]>(web, "webViewArray")[0];
		Assert.Equal(Const.HelpURL, view.url);
		Assert.True(view.isShown);
		// ページは枠の外の余白を除いて出る (1136x640 のキャンバスに 1036x500 の枠, 画面は 1920x1080)
		Assert.Equal((118, 84, 118, 84), (view.insets.top, view.insets.left, view.insets.bottom, view.insets.right));
		Assert.Equal(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(39004), Field<Text[]>(web, "titleTextArray")[0].text);
		// OnClose hides the page at once, before OnClosed ends the dialog and settings comes back.
		web.OnClose();
		Assert.False(view.isShown);
		web.OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<WebViewDialogManager>() == null && Find<SettingsManager>() != null));
	}

	static InheritanceDialogManager OpenInheritance()
	{
		// Opens the transfer dialog directly, without settings, with an empty completion callback.
		InheritanceDialogManager.ShowDialog(ActionExtensions.EmptyAction);
		return Wait<InheritanceDialogManager>();
	}

	static (string code, string pass) Upload(InheritanceDialogManager dialog)
	{
		dialog.OnDataUpload();
		// The code and pass are read straight after OnDataUpload, so the upload must have filled
		// both texts by then.
		return (Field<Text[]>(dialog, "codeTextArray")[0].text, Field<Text[]>(dialog, "passTextArray")[0].text);
	}

	static void Download(InheritanceDialogManager dialog, string code, string pass)
	{
		Field<InputField[]>(dialog, "codeInputFieldArray")[0].text = code;
		Field<InputField[]>(dialog, "passInputFieldArray")[0].text = pass;
		dialog.OnDataDownload();
	}

	[Fact]
	public void DataTransferMovesTheSaveToAFreshDevice()
	{
		// The run directory is kept so the second device's preferences file can sit beside the
		// first.
		var dir = TestGame.NewRun();
		var game = BootMain();
		GameMoneyWalletManager.Charge(7);
		GameDataManager.GameData.dailyBonusCount = 5;
		var settings = OpenSettings(game);
		settings.OnTransitionToInheritance();
		settings.OnClosed();
		var (code, pass) = Upload(Wait<InheritanceDialogManager>());
		Assert.Matches("^[0-9]{6}$", code);
		Assert.Equal(6, pass.Length);

		// 別の端末: 同じ NCMB の横の新しいセーブ
		TestGame.Restart();
		// A new prefs file gives an empty save, as the zero balance shows, while the transfer
		// server stays the same.
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_PATH", Path.Combine(dir, "OtherDevice.json"));
		game = BootMain();
		Assert.Equal(0, GameMoneyWalletManager.OwnGameMoney);
		Download(OpenInheritance(), code, pass);
		// A successful download reloads Main, after which the 7 charged coins and the daily bonus
		// count of 5 are present.
		Reloaded(game);
		Assert.Equal(7, GameMoneyWalletManager.OwnGameMoney);
		Assert.Equal(5, GameDataManager.GameData.dailyBonusCount);

		// 引き継いでから 10 日は預けられない
		var dialog = OpenInheritance();
		Assert.False(Field<Button[]>(dialog, "inheritanceUploadButtonArray")[0].interactable);
		Assert.True(Field<Text[]>(dialog, "limitTextArray")[0].gameObject.activeSelf);
	}

	[Fact]
	public void DataTransferRefusesAWrongPassAnUnknownCodeAndOnesOwnUpload()
	{
		TestGame.NewRun();
		BootMain();
		var dialog = OpenInheritance();
		var (code, pass) = Upload(dialog);
		// Picks a six-digit code that always differs from the issued one.
		var unknown = code == "123456" ? "654321" : "123456";
		var failedWindow = Field<Image[]>(dialog, "failedWindowArray")[0].gameObject;
		// Three downloads must each fail: the real code with the pass's first character changed to
		// x, an unknown code with the real pass, and this device's own code and pass. The failure
		// window is reset before each one, and the dialog must still exist after 40 frames.
		foreach (var (c, p) in new[] { (code, "x" + pass.Substring(1)), (unknown, pass), (code, pass) })
		{
			failedWindow.SetActive(false);
			Download(dialog, c, p);
			TestGame.RunUntil(() => false, 40);
			Assert.True(failedWindow.activeSelf);
			Assert.NotNull(Find<InheritanceDialogManager>());
		}
	}

	[Fact]
	public void ShareCapturesTheScreenAndCountsASuccessfulShare()
	{
		TestGame.NewRun();
		BootMain().OnShare();
		var dialog = Wait<ShareDialogManager>();
		var shots = SingletonMonoBehaviour<ScreenShotManager>.Instance;
		Assert.NotNull(shots.GetTexture());
		// Assert.Same requires the dialog to show the very sprite that ScreenShotManager holds.
		Assert.Same(shots.GetSprite(), Field<Image[]>(dialog, "shareImageArray")[0].sprite);
		var statistics = SingletonMonoBehaviour<StatisticsManager>.Instance;
		var shared = statistics.GetStatisticsInt(StatisticsCategory.Share);

		// 通信できずに失敗したら, 数えずに開いたまま
		Application.internetReachability = NetworkReachability.NotReachable;
		dialog.OnShare();
		TestGame.RunUntil(() => false, 5);
		Assert.NotNull(Find<ShareDialogManager>());
		Assert.Equal(shared, statistics.GetStatisticsInt(StatisticsCategory.Share));

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// With a network, sharing opens the tweet intent, logs an analytics event and raises Share
		// by exactly one.
		var log = Logged(dialog.OnShare);
		Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=", log);
		Assert.Contains("[Analytics] Share {sns_name=twitter}", log);
		Assert.Equal(shared + 1, statistics.GetStatisticsInt(StatisticsCategory.Share));
		dialog.OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<ShareDialogManager>() == null));
	}

	[Fact]
	public void ReviewRequestAtStage16OpensTheStoreOrCloses()
	{
		TestGame.NewRun();
		// 15 面のボスを初めて倒した: 面は 16 に進み, クリアのクリップの終わりで次の面が始まる
		GameDataManager.GameData.stageCount = 16;
		GameDataManager.GameData.clearedStageCount = 15;
		BootMain();
		// The request appears on both passes, so both answers can be checked. Only yes opens the
		// store URL, and both log the answer.
		foreach (var yes in new[] { true, false })
		{
			Find<StageManager>().OnEndStageClear();
			Assert.True(TestGame.RunUntil(() =>
			{
				SkipCutIn();
				return Find<ReviewRequestDialogManager>() != null;
			}));
			var dialog = Find<ReviewRequestDialogManager>();
			var log = Logged(yes ? dialog.OnYes : dialog.OnNo);
			Assert.Equal(yes, log.Contains("OpenURL: " + Const.ReviewURL));
			Assert.Contains($"[Analytics] ReviewTransition {{transition={yes}}}", log);
			dialog.OnClosed();
			Assert.True(TestGame.RunUntil(() => Find<ReviewRequestDialogManager>() == null));
		}
	}

	[Fact]
	public void BackKeyAsksBeforeQuitting()
	{
		TestGame.NewRun();
		BootMain();
		Host.PressKey(KeyCode.Escape);
		var dialog = Wait<ApplicationExitConfirmDialogManager>();
		// OnHide closes without quitting; only OnExit sets QuitRequested.
		dialog.OnHide();
		dialog.OnClosed();
		Assert.True(TestGame.RunUntil(() => Find<ApplicationExitConfirmDialogManager>() == null));
		Assert.False(Host.QuitRequested);
		Host.PressKey(KeyCode.Escape);
		Wait<ApplicationExitConfirmDialogManager>().OnExit();
		Assert.True(Host.QuitRequested);
	}
}
