/*
 * Drives the game from boot through the Main scene and checks the startup routing, the save cycle,
 * the upgrade menu, screen rotation, localization and time groups. Each test boots a scene by
 * name, then advances simulated frames or time through Host and TestGame helpers. It reaches
 * private serialized fields through Field and SetField. The constructor gives every test an empty
 * save, so anything a test needs saved it writes before calling Boot.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// 起動から Main までと, Main の保存・メニュー・画面の向き・言語・時間グループ
public class StartJobsTests
{
	public StartJobsTests()
	{
		// Every test starts from a fresh PlayerPrefs folder with all in-memory game state cleared.
		TestGame.NewRun();
	}

	/// <summary>
	/// Used as a per-frame poll: it skips any running cut-in each time it is checked, and yields
	/// false while no EnemyManager exists, because of the ?. operator.
	/// </summary>
	static bool EnemyAppeared() { SkipCutIn(); return Find<EnemyManager>()?.Enemy != null; }

	[Fact]
	public void NewPlayerGetsStoryAndReturningPlayerGoesToMain()
	{
		// With no save, booting Story keeps the player in the story scene and caches the
		// first-play flag as true.
		TestGame.Boot("Story");
		Assert.NotNull(Find<StoryManager>());
		Assert.True(LocalCacheManager.Load(Const.FirstPlayTag, false));

		// Once game data is saved, the same Story boot after a restart lands on GameManager
		// instead of StoryManager.
		GameDataManager.SaveGameData();
		TestGame.Restart();
		TestGame.Boot("Story");
		Assert.Null(Find<StoryManager>());
		Assert.NotNull(Find<GameManager>());
	}

	[Fact]
	public void TitleOpensInheritanceAndATapFadesIntoMain()
	{
		TestGame.Boot("Title");
		var title = Find<TitleManager>();
		title.OnShowInheritance();
		// GameManager の無いタイトルからも預けられる
		var inheritance = Wait<InheritanceDialogManager>(10);
		inheritance.OnDataUpload();
		// The transfer code must be exactly six digits.
		Assert.Matches("^[0-9]{6}$", Field<Text[]>(inheritance, "codeTextArray")[0].text);
		Assert.False(SingletonMonoBehaviour<GameManager>.ExistsInstance);

		// A tap in the screen centre plus one frame should only set the BeginTransition trigger.
		// OnTransition is then called by hand to play the animation event, and GameManager has up
		// to 120 frames to appear.
		Host.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
		Host.Step(TestGame.Frame);
		Assert.True(Param(Field<Animator>(title, "animator"), "BeginTransition"));
		title.OnTransition();
		Wait<GameManager>(120);
	}

	[Fact]
	public void FirstPlayRunsTutorialCutInThenTheStage()
	{
		// The first-play flag is set before boot, so Main shows the tutorial cut-in within 30
		// frames, with no enemy yet.
		LocalCacheManager.Save(Const.FirstPlayTag, true);
		TestGame.Boot("Main");
		Wait<CutInManager>(30);
		Assert.Null(Find<EnemyManager>().Enemy);
		Assert.True(TestGame.RunUntil(EnemyAppeared, 600));
	}

	[Fact]
	public void MainSavesEveryMinuteAndOnPauseAndTheNextStartResumes()
	{
		// The data is changed in memory and saved before the first boot. Restart then drops the
		// in-memory copy, so the boot has to read these values back from the save.
		var data = GameDataManager.GameData;
		data.stageCount = 4;
		data.point = InfiniteFloat.CreateInstance(1234);
		GameDataManager.SaveGameData();
		TestGame.Restart();
		TestGame.Boot("Main");
		Assert.Equal(4, Find<StageManager>().StageCount);
		Same(1234, Find<PointManager>().OwnPoint);

		// 60 秒ごとの保存
		Find<PointManager>().AddPoint(InfiniteFloat.CreateInstance(1000));
		// After 59 one-second steps the save still holds 1234. Two more steps pass 60 s, and 1234
		// + 1000 = 2234 is written.
		Host.Step(59, 1f);
		Same(1234, Saved().point);
		Host.Step(2, 1f);
		Same(2234, Saved().point);

		// 一時停止で保存し, 次の起動はそれを読む
		Find<PointManager>().AddPoint(InfiniteFloat.CreateInstance(1000));
		Host.Pause(true);
		Same(3234, Saved().point);
		TestGame.Restart();
		TestGame.Boot("Main");
		Same(3234, Find<PointManager>().OwnPoint);
		Assert.Equal(4, Find<StageManager>().StageCount);
	}

	/// <summary>
	/// Equality is checked as both &gt;= and &lt;=, which needs only the comparison operators. On
	/// failure the actual value is printed.
	/// </summary>
	static void Same(float expected, InfiniteFloat actual) => Assert.True(actual >= expected && actual <= expected, actual.ToString());

	static GameData Saved()
	{
		// Reads what was persisted, not the live GameData: a Base64 string under GameDataTag,
		// decoded and deserialized with DataContractSerializer.
		var bytes = System.Convert.FromBase64String(DataManager.Load<string>(Const.GameDataTag));
		return (GameData)new System.Runtime.Serialization.DataContractSerializer(typeof(GameData)).ReadObject(new System.IO.MemoryStream(bytes));
	}

	/// <summary>
	/// Reads the Animator's private parameter dictionary. A missing name gives false, and the
	/// stored value is cast to bool.
	/// </summary>
	static bool Param(Animator animator, string name) =>
		Field<System.Collections.Generic.Dictionary<string, object>>(animator, "parameters").TryGetValue(name, out var v) && (bool)v;

	[Fact]
	public void UpgradeMenuOpensSwitchesTabsAndCloses()
	{
		TestGame.Boot("Main");
		var menu = Find<MenuManager>();
		var panel = Field<Animator>(menu, "landscapeUpgradePanelAnimator");
		Field<Button>(menu, "landscapeMenuButton").onClick.Invoke();
		Assert.True(menu.IsOpen);
		Assert.True(panel.gameObject.activeSelf && Param(panel, "IsOpen"));

		Field<Button[]>(menu, "landscapeTabButtonArray")[2].onClick.Invoke();
		var panels = Field<RectTransform[]>(menu, "landscapeUpgradePanelArray");
		Assert.Equal(2, menu.OpenIndex);
		// Only the third of the five landscape panels, index 2, is active after pressing tab 2.
		Assert.Equal(new[] { false, false, true, false, false }, panels.Select(p => p.gameObject.activeSelf));

		menu.OnCloseMenu();
		Assert.False(menu.IsOpen || Param(panel, "IsOpen"));
		menu.OnClosedMenu();
		Assert.False(panel.gameObject.activeSelf);
	}

	[Fact]
	public void DeviceRotationMovesTheOpenMenuToTheOtherLayout()
	{
		TestGame.Boot("Main");
		// 横画面のキャンバスとカメラで始まる
		var canvases = Field<Canvas[]>(Find<CanvasManager>(), "canvasArray");
		var camera = Find<CameraSizeFitter>().GetComponent<Camera>();
		Assert.Same(canvases[0], CanvasManager.Instance.ActiveCanvas);
		// The landscape camera size is 1080/1920 × 11.36 × 0.5 = 0.5625 × 11.36 × 0.5 ≈ 3.195.
		Assert.Equal(1080f / 1920f * 11.36f * 0.5f, camera.orthographicSize, 3);
		var menu = Find<MenuManager>();
		Field<Button>(menu, "landscapeMenuButton").onClick.Invoke();
		Field<Button[]>(menu, "landscapeTabButtonArray")[4].onClick.Invoke();

		Host.Rotate(DeviceOrientation.Portrait);
		Assert.Same(canvases[1], CanvasManager.Instance.ActiveCanvas);
		Assert.False(canvases[0].gameObject.activeSelf);
		// In portrait the size becomes 0.5 / 0.5625 × 11.36 ≈ 10.098.
		Assert.Equal(0.5f / (1080f / 1920f) * 11.36f, camera.orthographicSize, 3);
		var portraitPanels = Field<Animator[]>(menu, "portraitUpgradePanelAnimatorArray");
		// The open tab 4 is carried over to the portrait layout as the only active panel, and it
		// is opened.
		Assert.Equal(new[] { false, false, false, false, true }, portraitPanels.Select(p => p.gameObject.activeSelf));
		Assert.True(Param(portraitPanels[4], "IsOpen"));

		Host.Rotate(DeviceOrientation.LandscapeLeft);
		Assert.True(Screen.width > Screen.height);
		Assert.Same(canvases[0], CanvasManager.Instance.ActiveCanvas);
		var panel = Field<Animator>(menu, "landscapeUpgradePanelAnimator");
		// Rotating back shows the landscape panel through ImmediateShow, with tab 4 still
		// selected.
		Assert.True(panel.gameObject.activeSelf && Param(panel, "ImmediateShow"));
		Assert.True(Field<RectTransform[]>(menu, "landscapeUpgradePanelArray")[4].gameObject.activeSelf);
		Host.Rotate(DeviceOrientation.Portrait);
	}

	[Fact]
	public void LocalizersShowTheSavedLanguage()
	{
		DataManager.Save(Const.LanguageDataTypeTag, (int)LanguageDataType.CN);
		TestGame.Boot("Main");
		var go = new GameObject("Localized");
		// Components are added while the object is inactive so their data can be edited before
		// SetActive(true) runs their start-up code.
		go.SetActive(false);
		var text = go.AddComponent<TextLocalizer>();
		var image = go.AddComponent<ImageLocalizer>();
		var fonts = Field<TextFontLocalizeData[]>(text, "localizeDataArray");
		// Every text entry in every font group is pointed at word id 6002.
		foreach (var f in fonts) foreach (TextLocalizeData d in Field<TextLocalizeData[]>(f, "textLocalizeDataArray")) SetField(d, "localizeTextId", 6002);
		go.SetActive(true);

		var shown = Field<TextLocalizeData[]>(fonts[0], "textLocalizeDataArray")[0].TextArray[0];
		Assert.Equal(LanguageManager.Instance.GetWordUI(6002), shown.text);
		Assert.NotEqual("閉じる", shown.text);
		Assert.NotNull(shown.font);
		Assert.Same(Field<Font[]>(fonts[0], "localizeFontArray")[1], shown.font);
		var imageData = Field<ImageLocalizeData[]>(image, "localizeDataArray")[0];
		Assert.NotNull(Field<Image>(imageData, "image").sprite);
		Assert.Same(Field<Sprite[]>(imageData, "localizeSpriteArray")[1], Field<Image>(imageData, "image").sprite);

		// 日本語はシーンに置かれた画像のまま
		DataManager.Save(Const.LanguageDataTypeTag, (int)LanguageDataType.JP);
		LanguageManager.Instance.UpdateLang();
		go = new GameObject("Japanese");
		go.SetActive(false);
		imageData = Field<ImageLocalizeData[]>(go.AddComponent<ImageLocalizer>(), "localizeDataArray")[0];
		var sprite = Field<Image>(imageData, "image").sprite;
		// Activation must write nothing containing "Exception" to the console, and for JP the
		// scene's sprite must stay in place.
		Assert.DoesNotContain("Exception", Logged(() => go.SetActive(true)));
		Assert.Same(sprite, Field<Image>(imageData, "image").sprite);
	}

	[Fact]
	public void TimeGroupsFreezeAndRestore()
	{
		TestGame.Boot("Main");
		var go = new GameObject("EnemyBody");
		go.SetActive(false);
		var animator = go.AddComponent<Animator>();
		var managed = go.AddComponent<TimeManagedAnimator>();
		SetField(managed, "group", TimeGroup.Enemy);
		go.SetActive(true);
		var done = false;
		TimeManager.Instance.CreateWaitForSeconds(TimeGroup.Enemy, 0.5f, () => done = true);

		// 当たりの硬直: グループを止め, 戻す
		var groups = new[] { TimeGroup.PlayerPosition, TimeGroup.Enemy, TimeGroup.EnemyPosition };
		TimeManager.Instance.ChangeTimeScale(0f, groups);
		// 60 frames is one second, longer than the 0.5 s wait, yet with the Enemy group at scale 0
		// the callback must not fire.
		Host.Step(60, TestGame.Frame);
		Assert.False(done);
		Assert.Equal(0f, animator.speed);
		TimeManager.Instance.ChangeTimeScale(1f, groups);
		Assert.Equal(1f, animator.speed);
		// 40 frames is about 0.67 s, enough for the remaining 0.5 s once the scale is back to 1.
		Assert.True(TestGame.RunUntil(() => done, 40));
	}
}
