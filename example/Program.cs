/*
 * Runs one headless first session. It registers the scene builders, starts in Story and advances
 * the host in fixed 1/60 s steps. Along the way it feeds in the taps, button presses and clip-end
 * events that a player and the animator would produce. Every wait goes through Run, which checks a
 * condition between frames, so each phase ends as soon as its manager or enemy exists. At the end
 * it pauses, quits and logs whether game data was saved.
 */
using System;
using UnityEngine;

// ホスト側 (Unity の役): シーン一覧を登録して起動し, フレームを進め, 新しいプレイヤーのタップとクリップのイベントを送る.
public static class Program
{
	const float Frame = 1f / 60f;

	public static void Main(string[] args)
	{
		// Scenes must be registered before Start builds its first scene by name.
		Scenes.Register();
		Host.Start("Story", typeof(GameManager).Assembly);
		Host.Step(Frame);

		// 初めてなら物語: 画面をタップしてスキップボタンを出し, 押す. 物語の後はタイトル
		if (UnityEngine.Object.FindObjectOfType<StoryManager>() is StoryManager story)
		{
			Debug.Log("Story: tap and skip");
			story.OnTapWindow();
			story.OnSkip();
			// Waits at most 300 frames, which is five seconds at this frame length.
			Run("Title", () => UnityEngine.Object.FindObjectOfType<TitleManager>() != null, 300);
			// UI の無い所をタップ. 遷移のクリップの終わりで OnTransition が呼ばれる
			Debug.Log("Title: tap");
			Host.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
			Host.Step(60, Frame);
			UnityEngine.Object.FindObjectOfType<TitleManager>().OnTransition();
		}
		Run("Main", () => UnityEngine.Object.FindObjectOfType<GameManager>() != null, 300);
		Debug.Log($"Main: stage {GameDataManager.GameData.stageCount}, phase {GameDataManager.GameData.phaseCount}");

		// カットインは飛ばし, 窓を閉じるクリップの終わりのイベントを送る. 最初の敵が出るまで
		Run("first enemy", () =>
		{
			if (UnityEngine.Object.FindObjectOfType<CutInManager>() is CutInManager cutIn)
			{
				cutIn.OnSkip();
				foreach (var receiver in cutIn.gameObject.GetComponentsInChildren<AnimationEventReceiver>()) receiver.OnEvent1();
			}
			return UnityEngine.Object.FindObjectOfType<EnemyManager>()?.Enemy != null;
		}, 60 * 60);
		Debug.Log($"Enemy: {UnityEngine.Object.FindObjectOfType<EnemyManager>()?.Enemy?.name}");
		Host.Step(60 * 5, Frame);

		// 閉じる: 端末はまずアプリを止め (保存), それから終わる
		Host.Pause(true);
		Application.Quit();
		Host.Step(Frame);
		Debug.Log($"Quit: saved {GameDataManager.ExistsGameData()}, stage {GameDataManager.GameData.stageCount}, phase {GameDataManager.GameData.phaseCount}");
	}

	// 条件が成り立つまでフレームを進める
	static void Run(string what, Func<bool> done, int maxFrames)
	{
		// The condition is tested before each step, so a condition that is already true costs no
		// frame. The loop also stops early once a quit has been requested.
		for (var i = 0; i < maxFrames && !Host.QuitRequested; i++)
		{
			if (done()) return;
			Host.Step(Frame);
		}
		// A final check covers the frame stepped on the last pass. Only a condition that is still
		// false then is reported.
		if (!done()) Debug.LogWarning($"{what}: not reached after {maxFrames} frames");
	}
}
