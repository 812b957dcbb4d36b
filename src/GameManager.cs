/*
 * Runs the main game scene: on start it restores points, costume tickets and the reincarnation
 * point from the saved game data, then either plays the first-play tutorial, plays the
 * end-of-reincarnation animation, or speeds up the player and background before the first stage
 * begins. Each frame it counts play time, triggers periodic saves and asset unloads, and runs the
 * swappable updateAction, which polls for taps on the regularly appearing bonus character. It also
 * opens the menu dialogs, grants the daily, comeback and regular bonuses, and drives
 * reincarnation, which ends by reloading the Main scene. SaveData copies the live upgrade levels,
 * points and stage progress back into GameData, and is called from Update, on pause and on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using IgaworksUnityAOS;

public class GameManager : SingletonMonoBehaviour<GameManager> {
	#region serialize
	[SerializeField]
	float checkNetworkWaitTime = 2f;
	[SerializeField]
	string[] voiceListRegularlyBonus;
	[SerializeField]
	float startDelay = 2f;
	[SerializeField]
	Transform firstPlayStageEffectPrefab;
	[SerializeField]
	Transform stageEffectsParent;
	[SerializeField]
	EventSystem eventSystem;
	public EventSystem EventSystem  => eventSystem;
	[SerializeField]
	Upgrade upgradeAldafen;
	[SerializeField]
	UpgradeParent upgradePowerUp;
	[SerializeField]
	UpgradeParent upgradePointUp;
	[SerializeField]
	UpgradeParent upgradeMachineGun;
	[SerializeField]
	UpgradeParent upgradeLaser;
	[SerializeField]
	UpgradeParent upgradeCutter;
	[SerializeField]
	UpgradeParent upgradeCritical;
	[SerializeField]
	Skill[] skillArray;
	[SerializeField]
	PointManager pointManager;
	[SerializeField]
	PointEffectManager pointEffectManager;	
	[SerializeField]
	CostumeTicketManager costumeTicketManager;	
	[SerializeField]
	ReincarnationPointManager reincarnationPointManager;	
	[SerializeField]
	CompanionManager companionManager;
	[SerializeField]
	ReincarnationAccessoryManager reincarnationAccessoryManager;
	[SerializeField]
	Player player;
	[SerializeField]
	BackgroundManager backgroundManager;
	[SerializeField]
	StageManager stageManager;
	[SerializeField]
	StatisticsManager statisticsManager;
	[SerializeField]
	SpecialItemManager specialItemManager;
	[SerializeField]
	Button[] comebackBonusButtonArray;
	[SerializeField]
	Animator bonusCharacterAnimator;
	[SerializeField]
	TelopManager telopManager;
	[SerializeField]
	Animator reincarnationAnimator;
	[SerializeField]
    Animator[] achievementButtonAnimatorArray;
	[SerializeField]
    Animator[] missionButtonAnimatorArray;
    [SerializeField]
    RectTransform[] vipNodeArray;
	[SerializeField]
	Animator[] cutInHidableUIAnimatorArray;
	public Animator[] CutInHidableUIAnimatorArray => cutInHidableUIAnimatorArray;
	[SerializeField]
	Animator cameraAnimator;
	public Animator CameraAnimator => cameraAnimator;

	#endregion
	
	/// <summary>
	/// Set once the player confirms reincarnation and never cleared in this class; the state ends
	/// when the scene is reloaded. While true, Update skips periodic work and SaveData stops
	/// storing the current levels.
	/// </summary>
	bool isReincarnationing = false;
	// 転生のリセットをセーブに掛けたか (一時停止のセーブで掛けたら破棄のセーブでは掛けない)
	bool isReincarnationSaved = false;
	
	public bool IsReincarnationing => isReincarnationing;
	
	/// <summary>
	/// Holds the regularly bonus tap check while the bonus character is shown, and an empty action
	/// otherwise, so Update can call it unconditionally.
	/// </summary>
	System.Action updateAction = ActionExtensions.EmptyAction;
	
	float periodicSaveTimer = 0f;
	
	float periodicUnloadAssetsTimer = 0f;
	
	/// <summary>
	/// Seconds of play not yet reported; UpdatePlayTimer flushes it into statistics and missions
	/// and resets it.
	/// </summary>
	float playTimer = 0f;
	
	bool hasAchievementNotification = false;
	
	public bool HasAchievementNotification => hasAchievementNotification;
	
	bool hasMissionNotification = false;
	
	public bool HasMissionNotification => hasMissionNotification;
	
	/// <summary>
	/// Stays true until one frame after Start so that OnApplicationPause does not save before Start
	/// has loaded the game data.
	/// </summary>
	bool isOpening = true;
	
	bool isTutorial = false;
	
	bool isNoSave = false;
	
	/// <summary>
	/// Stops a second daily bonus flow from starting while time validation or the dialog of the
	/// first is still pending.
	/// </summary>
	bool isShowingDailyBonus = false;
	
	public void SetNoSave () {
		isNoSave = true;
	}
	
	void Awake () {
		// When CheckInstance returns true the rest of Awake is skipped, so none of the setup below
		// runs for that object.
		if (CheckInstance()) {
			return;
		}
		
		// The first-play flag is read and then removed at once, so the tutorial is chosen only on
		// the launch right after the flag was saved.
		isTutorial = LocalCacheManager.Load(Const.FirstPlayTag, false);
		LocalCacheManager.Remove(Const.FirstPlayTag);
		
		// After coming from the landscape scene the saved rotation preference is re-applied unless
		// it is LandscapeOnly.
		if (LocalCacheManager.Exists(Const.TransitionFromLandscapeSceneTag)) {
			LocalCacheManager.Remove(Const.TransitionFromLandscapeSceneTag);
			var screenRotateState = (ScreenRotateState)DataManager.LoadOrDefault(Const.ScreenRotateStateTag, 0);
			if (screenRotateState != ScreenRotateState.LandscapeOnly) {
				this.ChangeScreenRotateState(screenRotateState);
			}
		}
		bonusCharacterAnimator.gameObject.SetActive(false);
	}
	
	void Start () {
		IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("GameStart");
		
		var gameData = GameDataManager.GameData;
		
		pointManager.ChangePoint(gameData.point);
		
		costumeTicketManager.ChangeCount(gameData.costumeTicketCount);
		
		reincarnationPointManager.ChangePoint(gameData.reincarnationPoint);
		
		BeginRegularlyBonusTimer();
		
		HideComebackButton();
		// The comeback bonus check waits one frame, after HideComebackButton has cleared the
		// buttons.
		this.CallWaitForOneFrame(Comeback);
		
		// During the tutorial the network check is not scheduled here; OnEndTutorial schedules it
		// instead.
		if (!isTutorial) {
			this.CallWaitForSeconds(checkNetworkWaitTime, CheckNetwork);
		}
		
		// The reincarnation tag is set by OnEndReincarnation just before the scene reloads, so its
		// presence means this Start follows a reincarnation. It is removed at the end of that
		// branch so the next launch starts normally.
		if (!LocalCacheManager.Exists(Const.ReincarnationTag)) {
			if (isTutorial) {
				BeginTutorial();
			} else {
				backgroundManager.SpeedUp();
				player.SpeedUp();
				// レベル記録には時間がかかるため
				this.CallWaitForSeconds(startDelay, () => {
					// If the cut-in being watched is a boss-start cut-in, it is replayed before
					// the stage begins; otherwise the stage starts straight away.
					var cutInData = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CutInData>(Const.CutInDataSheet).Find(data => data.id == gameData.watchingCutInFirstId);
					if (cutInData != null && cutInData.category == (int)CutInCategory.BeginBoss) {
						CutInManager.ShowScene((CutInCategory)cutInData.category, cutInData.stage, cutInData.reincarnation, () => {
							OnBeginStage();
						});
					} else {
						OnBeginStage();
					}
				});
				// Players who have already reincarnated but have not finished the accessory gacha
				// tutorial get it started here.
				if (gameData.lastTutorialType < TutorialType.EndReincarnationAccessoryGacha && gameData.reincarnationCount > 0) {
					SingletonMonoBehaviour<TutorialManager>.Instance.BeginReincarnationAccessoryGacha();
				}
			}
		} else {
			backgroundManager.SpeedUp();
			player.SpeedUp();
			reincarnationAnimator.gameObject.SetActive(true);
			reincarnationAnimator.SetTrigger("EndReincarnation");
			if (GameDataManager.GameData.lastTutorialType < TutorialType.EndReincarnationAccessoryGacha) {
				SingletonMonoBehaviour<TutorialManager>.Instance.BeginReincarnationAccessoryGacha();
			}
			LocalCacheManager.Remove(Const.ReincarnationTag);
		}
		
		if (SingletonMonoBehaviour<AchievementManager>.Instance.CheckHasCompleted()) {
			SetAchievementNotification();
		}
		if (SingletonMonoBehaviour<MissionManager>.Instance.CheckHasCompleted()) {
			SetMissionNotification();
		}
		
		this.CallWaitForOneFrame(() => {
			isOpening = false;
		});
	}
	
	public void OnCheckGameMoneyNodes (bool enable) {
		if (!enable) {
			return;
		}
		// The VIP nodes are shown only when a reward video is loaded and strictly more than
		// VipRewardIntervalTime seconds have passed since lastShowedVipReward. A false enable
		// leaves the nodes as they are.
		var adResult = SingletonMonoBehaviour<AdManager>.Instance.IsLoadedRewardVideo() && (DateTime.UtcNow - DateTime.FromBinary(GameDataManager.GameData.lastShowedVipReward)).TotalSeconds > Const.VipRewardIntervalTime;
		foreach (var node in vipNodeArray) {
			node.gameObject.SetActive(adResult);
		}
	}
	
	/// <summary>
	/// Returns the longest CooldowningTime among the skills; with no skills, or none above zero,
	/// the result is 0.
	/// </summary>
	public float GetMaxSkillCooldownTime () {
		float result = 0f;
		foreach (var skill in skillArray) {
			var time = skill.CooldowningTime;
			if (time > result) {
				result = time;
			}
		}
		return result;
	}
	
	void BeginTutorial () {
		Instantiate(firstPlayStageEffectPrefab, stageEffectsParent);
		player.Begin();
		CutInManager.ShowScene(CutInCategory.Tutorial, () => {
			OnEndTutorial();
		});
	}
	
	/// <summary>
	/// The one-second delay runs before the tutorial flag is cleared, so Update keeps skipping
	/// saves until then. After that the network check and the first stage start as they would on a
	/// normal launch.
	/// </summary>
	public void OnEndTutorial () {
		SingletonMonoBehaviour<LocalNotificationManager>.Instance.RegisterNotification();
		this.CallWaitForSeconds(1f, () => {
			isTutorial = false;
			this.CallWaitForSeconds(checkNetworkWaitTime, CheckNetwork);
			OnBeginStage();
		});
	}
	
	public void OnBeginStage () {
		player.SpeedDown();
		backgroundManager.SpeedDown();
		stageManager.BeginStage();
	}
	
	/// <summary>
	/// When the stored released version is newer than the running one, the update dialog is shown
	/// and the daily bonus is not offered on this check.
	/// </summary>
	void CheckNetwork () {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			return;
		}
		// バージョンアップ判定
		if (DataManager.Exists(Const.ReleasedVersionTag) && Application.version.CompareVersion(DataManager.Load<string>(Const.ReleasedVersionTag)) < 0) {
			VersionUpDialogManager.ShowDialog();
		} else if (GameDataManager.GameData.IsReceivableDailyBonus) {
			DailyBonus();
		}
	}
	
	void DailyBonus () {
		DailyBonus(ActionExtensions.EmptyActionBool);
	}
	
	/// <summary>
	/// The callback receives true only on a successful time validation, and it is called right
	/// away, before the bonus dialog closes. On success the flag is cleared inside the dialog
	/// callback; on failure it is cleared at once.
	/// </summary>
	public void DailyBonus (Action<bool> callback) {
		if (isShowingDailyBonus) {
			return;
		}
		isShowingDailyBonus = true;
		// 時刻検証
		SingletonMonoBehaviour<TimeValidator>.Instance.TimeValidation(result => {
			if (result == TimeValidationResult.Success) {
				// ダイアログ表示
				DailyBonusDialogManager.ShowDialog(true, () => {
					var gameData = GameDataManager.GameData;
					// デイリーボーナス用データ取得
					var dailyBonusDataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<DailyBonusData>(Const.DailyBonusDataSheet);
					// The bonus table is walked in a cycle; for example, with 7 entries and a
					// count of 9, entry 9 % 7 = 2 is used.
					var dailyBonusData = dailyBonusDataList[gameData.dailyBonusCount % dailyBonusDataList.Count];
					// ボーナスデータ取得
					var bonusData = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<BonusData>(Const.BonusDataSheet).Find(data => data.id == dailyBonusData.bonusDataId);
					// ボーナス付与
					SingletonMonoBehaviour<BonusPresentManager>.Instance.BonusPresent(bonusData);
					// デイリーボーナスのカウント増加
					gameData.dailyBonusCount += 1;
					// デイリーボーナス取得日を更新
					gameData.lastDailyBonusTime = DateTime.UtcNow.ToBinary();
					// 分析データ送信
					AnalyticsManager.DailyBonus(gameData, gameData.dailyBonusCount);
					isShowingDailyBonus = false;
				});
			} else {
				isShowingDailyBonus = false;
			}
			callback(result == TimeValidationResult.Success);
			// 分析データ送信
			if (result != TimeValidationResult.TimeOut) {
				AnalyticsManager.TimeValidate(GameDataManager.GameData, result);
			}
		});
	}
	
	/// <summary>
	/// Play time keeps counting even in the states below; only saving, unloading and the bonus tap
	/// poll are paused.
	/// </summary>
	void Update () {
		// プレイ時間の検知
		playTimer += Time.deltaTime;
		
		// 周回中 or ゲームオーバー or チュートリアル中は無効
		if (isReincarnationing || SingletonMonoBehaviour<Player>.Instance.IsDead || isTutorial) {
			return;
		}
		
		// セーブタイミング
		periodicSaveTimer += Time.deltaTime;
		if (periodicSaveTimer >= Const.PeriodicSaveTime) {
			// SaveData resets periodicSaveTimer, but when it returns early during tutorial or
			// no-save mode the timer is not reset.
			SaveData(true);
		}
		
		// アセットアンロードタイミング
		periodicUnloadAssetsTimer += Time.deltaTime;
		if (periodicUnloadAssetsTimer >= Const.PeriodicUnloadAssetsTime) {
			periodicUnloadAssetsTimer = 0f;
            Resources.UnloadUnusedAssets();
		}
		
		updateAction();
	}
	
	public void OnOpenAchievement () {
		UpdatePlayTimer();
		AchievementDialogManager.ShowDialog();
	}
	
	public void ResetAchievementNotification () {
		hasAchievementNotification = false;
		UpdateAchievementNotification();
	}
	
	public void SetAchievementNotification () {
		hasAchievementNotification = true;
		UpdateAchievementNotification();
	}
	
	/// <summary>
	/// Only animators in active objects are updated; inactive buttons pick up the flag the next
	/// time Set or Reset is called while they are active.
	/// </summary>
	void UpdateAchievementNotification () {
		foreach (var animator in achievementButtonAnimatorArray) {
			if (animator.gameObject.activeInHierarchy) {
				animator.SetBool("HasNotification", hasAchievementNotification);
			}
		}
	}
	
	public void OnOpenMission () {
		UpdatePlayTimer();
        MissionDialogManager.ShowDialog();
	}
	
	public void ResetMissionNotification () {
		hasMissionNotification = false;
		UpdateMissionNotification();
	}
	
	public void SetMissionNotification () {
		hasMissionNotification = true;
		UpdateMissionNotification();
	}
	
	void UpdateMissionNotification () {
		foreach (var animator in missionButtonAnimatorArray) {
			if (animator != null && animator.gameObject.activeInHierarchy) {
				animator.SetBool("HasNotification", hasMissionNotification);
			}
		}
	}

	public void OnOpenPlayerDetails () {
		PlayerDetailsDialogManager.ShowDialog();
	}
	
	public void OnOpenVip () {
        var gameData = GameDataManager.GameData;
        var statistcsCount = 0;
        // When no ad statistic has been recorded yet, the VIP level is computed from a count of 0.
        if (gameData.statisticsDictionary.ContainsKey((int)StatisticsCategory.Ad)) {
            statistcsCount = SingletonMonoBehaviour<StatisticsManager>.Instance.GetStatisticsInt(StatisticsCategory.Ad);
        }
        var viplevel = GameLogic.VipLevel(statistcsCount);
        VipDialogManager.ShowDialog(() => {
            foreach (var node in vipNodeArray) {
                node.gameObject.SetActive(false);
            }
			// The VIP timestamp is updated before the video result arrives, so the interval
			// restarts whether or not the ad finishes. The reward is charged, rounded to a whole
			// number, only when the ad is watched.
			gameData.lastShowedVipReward = DateTime.UtcNow.ToBinary();
            SingletonMonoBehaviour<AdManager>.Instance.ShowRewardVideo(result => {
                if (result) {
                    SingletonMonoBehaviour<GameMoneyManager>.Instance.Charge(Mathf.RoundToInt(GameLogic.VipReward(viplevel.Item1)));
                    statisticsManager.AddStatistics(StatisticsCategory.Ad);
                }
            });
		});
    }
	
	public void OnOpenShop () {
		ShopManager.ShowDialog();
	}
	
	public void OnOpenCostumeGacha () {
		CostumeGachaDialogManager.ShowDialog();
	}
	
	public void OnOpenSettings () {
		SettingsManager.ShowDialog();
	}

	public void OnOpenReincarnationAccessoryDescription () {
		ReincarnationAccessoryDescriptionDialogManager.ShowDialog();
	}
	
	public void OnShare () {
		SingletonMonoBehaviour<ScreenShotManager>.Instance.CaptureScreenShot(ActionExtensions.EmptyAction, ActionExtensions.EmptyAction, ShareDialogManager.ShowDialog);
	}

	public void OnReincarnation () {
		if (isReincarnationing) {
			return;
		}
		// The two callbacks do different work: the first clears the dialogs and reincarnates the
		// enemy; the second sets the reincarnation flag, disables the EventSystem so UI input
		// stops, closes the menu and starts the player's reincarnation.
		ReincarnationConfirmDialogManager.ShowDialog(() => { 
			DialogManager.ResetAll();
			if (SingletonMonoBehaviour<EnemyManager>.Instance.Enemy != null) {
				SingletonMonoBehaviour<EnemyManager>.Instance.Enemy.Reincarnation();
			}
			SingletonMonoBehaviour<EnemyManager>.Instance.Reincarnation();
		}, () => {
			isReincarnationing = true;
			eventSystem.enabled = false;
			SingletonMonoBehaviour<MenuManager>.Instance.CloseMenu();
			SingletonMonoBehaviour<Player>.Instance.Reincarnation();
		});
	}

	public void OnEndReincarnationHarvest () {
		reincarnationAnimator.gameObject.SetActive(true);
	}

	/// <summary>
	/// After the fade the tag is cached so the next Start shows the end animation, and both upgrade
	/// step counts are reset to One. Loading Main destroys this object, and OnDestroy then saves
	/// the reincarnation reset.
	/// </summary>
	public void OnEndReincarnation () {
		SingletonMonoBehaviour<FadeManager>.Instance.FadeOut(0.5f, () => {
			statisticsManager.AddStatistics(StatisticsCategory.Reincarnation);
            SingletonMonoBehaviour<MissionManager>.Instance.AddMissionCount(MissionCategory.Reincarnation);
			LocalCacheManager.Save(Const.ReincarnationTag, true);
			DataManager.Save(Const.PlayerUpCountTag, UpCountType.One);
			DataManager.Save(Const.CompanionUpCountTag, UpCountType.One);
			SceneManager.LoadScene("Main");
		});
	}
	
	/// <summary>
	/// The wait is the remaining interval with a floor of MinBonusIntervalTime; for example, with a
	/// 300-second interval and 100 seconds elapsed it waits 200 seconds, and with 400 seconds
	/// elapsed it waits the minimum.
	/// </summary>
	void BeginRegularlyBonusTimer () {
		var gameData = GameDataManager.GameData;
		var timeSpan = DateTime.UtcNow - DateTime.FromBinary(gameData.lastkBonusReceivedTime);
		var waitTime = Mathf.Max(Const.BonusIntervalTime - (float)timeSpan.TotalSeconds, Const.MinBonusIntervalTime);
		this.CallWaitForSeconds(waitTime, () => {
			bonusCharacterAnimator.gameObject.SetActive(true);
			updateAction = () => {
				if (CheckTapRegularlyBonusCharacter()) {
					SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceListRegularlyBonus.RandomChoose());
					statisticsManager.AddStatistics(StatisticsCategory.Bonus);
					var adResult = SingletonMonoBehaviour<AdManager>.Instance.IsLoadedRewardVideo();
					// Candidates are entries unlocked by the current stage count, and ad-only
					// entries are included only when a reward video is loaded. One is then picked
					// by weighted ratio.
					var regularlyBonusData = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<RegularlyBonusData>(Const.RegularlyBonusDataSheet).FindAll(data => data.stageCount <= gameData.stageCount && (adResult ? true : !data.isAdOnly)).RandomChooseRatio();
					var bonusData = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<BonusData>(Const.BonusDataSheet).Find(data => data.id == regularlyBonusData.bonusDataId);
					// Ad-only bonuses need a confirmation and a finished video before they are
					// granted; the others are granted at once.
					if (regularlyBonusData.isAdOnly) {
						RegularlyBonusConfirmDialogManager.ShowDialog(regularlyBonusData, bonusData, () => {
							SingletonMonoBehaviour<AdManager>.Instance.ShowRewardVideo(result => {
								if (result) {
									SingletonMonoBehaviour<BonusPresentManager>.Instance.BonusPresent(bonusData);
									telopManager.ShowRegularlyBonusInfo(regularlyBonusData, bonusData);
									statisticsManager.AddStatistics(StatisticsCategory.Ad);
								}
							});
						}, ActionExtensions.EmptyAction);
					} else {
						SingletonMonoBehaviour<BonusPresentManager>.Instance.BonusPresent(bonusData);
						telopManager.ShowRegularlyBonusInfo(regularlyBonusData, bonusData);
					}
					// The timestamp is updated, the character hidden and a new timer started even
					// if the ad bonus is declined. Clearing updateAction means each appearance of
					// the character grants at most one tap.
					gameData.lastkBonusReceivedTime = DateTime.UtcNow.ToBinary();
					bonusCharacterAnimator.SetTrigger("Hide");
					BeginRegularlyBonusTimer();
					updateAction = ActionExtensions.EmptyAction;
				}
			};
		});
	}

	bool isPause = false;

	void OnApplicationPause (bool pauseStatus) {
		// Pausing writes a full save, so statistics are updated. It also stores the remote-config
		// version, which CheckNetwork compares against on resume.
		if (pauseStatus && !isOpening) { // isOpeningでStart前にセーブしないように
			isPause = true;
			SaveData(false);
            DataManager.Save(Const.ReleasedVersionTag, SingletonMonoBehaviour<FirebaseManager>.Instance.getRemoteConfigValue(FirebaseManager.CONFIG_KEY_APP_VERSION_CODE).StringValue);
		} else if (isPause) {
			isPause = false;
			if (isTutorial) { // チュートリアル中はReturnしてコンバックボーナスを防ぐ
				return;
			}
			Comeback();
			CheckNetwork();
		}
	}
	
	public override void OnDestroy () {
		SaveData(false);
		// 次の Main の始まりにセーブから掛け直すので, 強化はここで消す
		GameLogic.AllReset();
		base.OnDestroy();
	}
	
	void Comeback () {
		GameData gameData = GameDataManager.GameData;
		// Without any companion power there is no comeback bonus, and the buttons stay hidden.
		var power = companionManager.GetCompanionsPowerExcludingActiveSkill();
		if (power <= 0f) {
			return;
		}
		var diffTime = (float)(DateTime.UtcNow - DateTime.FromBinary(gameData.comebackBonusTime)).TotalSeconds;
		// The check is skipped only when both the carried-over time and the time since the last
		// save are under the minimum. Otherwise the elapsed time is added and capped; for example,
		// 0 stored plus 500 seconds away under a 3600-second cap gives 500.
		if (gameData.comebackBonusTimeDiff < Const.MinComebackBonusTime && diffTime < Const.MinComebackBonusTime) {
			return;
		}
		gameData.comebackBonusTimeDiff = Mathf.Min(gameData.comebackBonusTimeDiff + diffTime, GameLogic.MaxComebackBonusTime());
		var comebackBonus = GameLogic.ComebackBonus(power, gameData.stageCount, gameData.comebackBonusTimeDiff);
		if (comebackBonus <= 0f) {
			return;
		}
		foreach (var item in comebackBonusButtonArray) {
			// Each listener keeps its own button transform so the point effect starts at the
			// button that was pressed.
			var t = item.transform;
			item.transform.parent.gameObject.SetActive(true);
			// Old listeners are removed first so repeated Comeback calls, such as on every resume,
			// do not stack several grants on one button.
			item.onClick.RemoveAllListeners();
			item.onClick.AddListener(() => {
				// The button's position is taken to the screen through the canvas camera, then
				// back into main-camera world space with z set to 0 for the point effect.
				var position = SingletonMonoBehaviour<CanvasManager>.Instance.ActiveCanvas.worldCamera.WorldToScreenPoint(t.position);
				position = Camera.main.ScreenToWorldPoint(position).SetZ(0f);
				if (SingletonMonoBehaviour<AdManager>.Instance.IsLoadedRewardVideo()) {
					ComebackBonusConfirmDialogManager.ShowDialog(() => {
						SingletonMonoBehaviour<AdManager>.Instance.ShowRewardVideo(result => {
							if (result) {
								ComebackBonus(position, true);
								statisticsManager.AddStatistics(StatisticsCategory.Ad);
                            } else {
                                ComebackBonus(position);
                            }
                        });
					}, () => {
						ComebackBonus(position);
					});
				} else {
					ComebackBonus(position);
				}
			});
		}
	}

	/// <summary>
	/// The bonus is computed again from the current companion power and stored time, so it can
	/// differ from the value checked when the buttons were shown. Watching the ad doubles it, and
	/// afterwards the stored time is cleared and the buttons are hidden.
	/// </summary>
	void ComebackBonus (Vector3 position, bool adResult = false) {
		var gameData = GameDataManager.GameData;
		var power = companionManager.GetCompanionsPowerExcludingActiveSkill();
		var comebackBonus = GameLogic.ComebackBonus(power, gameData.stageCount, gameData.comebackBonusTimeDiff);
		if (adResult) {
			pointEffectManager.AddPoint(position, comebackBonus * 2f, false);
		} else {
			pointEffectManager.AddPoint(position, comebackBonus, false);
		}
		gameData.comebackBonusTimeDiff = 0f;
		HideComebackButton();
	}
	
	void HideComebackButton () {
		foreach (var item in comebackBonusButtonArray) {
			item.transform.parent.gameObject.SetActive(false);
			item.onClick.RemoveAllListeners();
		}
	}
	
	/// <summary>
	/// Returns true only on the frame the primary button is pressed and the 2D raycast from the
	/// camera hits a collider whose object is named "aldafenBou".
	/// </summary>
	bool CheckTapRegularlyBonusCharacter () {
		if (Input.GetMouseButtonDown(0)) {
			// カメラからRayを飛ばす
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			//2D - Raycastには、2D関数を使います
			RaycastHit2D hit2D = Physics2D.Raycast(ray.origin, ray.direction);
			
			return hit2D.collider != null && hit2D.transform.name == "aldafenBou";
		}
		return false;
	}
	
	/// <summary>
	/// Periodic saves skip the statistics update; tutorial and no-save modes never write. The first
	/// save while resetting applies the reset and wipes state instead of storing current levels;
	/// later ones do neither.
	/// </summary>
	public void SaveData (bool isPeriodicSave = false) {
		if (isTutorial || isNoSave) {
			return; // チュートリアル中はセーブしない
		}
		// セーブタイミングリセット
		periodicSaveTimer = 0f;
		// リソースのアンロードタイミングをセーブのタイミングに持ってきて、遅延が発生するのを防ぐ
		periodicUnloadAssetsTimer -= 1f;
		UpdatePlayTimer();
		specialItemManager.Interruption();
		GameData gameData = GameDataManager.GameData;
		// isReincarnationSaved makes this branch run only once per reincarnation; the points for
		// the reset are computed from the live stage count and the daily bonus count.
		if (isReincarnationing && !isReincarnationSaved) {
			isReincarnationSaved = true;
			gameData.Reincarnation(GameLogic.ReincarnationPoint(stageManager.StageCount, gameData.dailyBonusCount));
			AnalyticsManager.Reincarnation(GameDataManager.GameData);
			GameLogic.AllReset();
		} else if (!isReincarnationing) {
			gameData.lastPlayTime = DateTime.UtcNow.ToBinary();
			gameData.comebackBonusTime = DateTime.UtcNow.ToBinary();
			gameData.aldafenLevel = upgradeAldafen.Level;
			gameData.buffSkillPowerUpLevel = upgradePowerUp.Level;
			gameData.buffSkillPointUpLevel = upgradePointUp.Level;
			gameData.skillMachineGunLevel = upgradeMachineGun.Level;
			gameData.skillLaserLevel = upgradeLaser.Level;
			gameData.skillCutterLevel = upgradeCutter.Level;
			gameData.buffSkillCriticalLevel = upgradeCritical.Level;
			gameData.point = pointManager.OwnPoint;
			gameData.reincarnationPoint = reincarnationPointManager.OwnPoint;
			gameData.costumeTicketCount = costumeTicketManager.OwnCount;
			gameData.stageCount = stageManager.StageCount;
			gameData.phaseCount = stageManager.PhaseCount;
			foreach (var upgrade in companionManager.UpgradeList) {
				gameData.companionLevelDictionary[upgrade.ID] = upgrade.Level;
			}
			foreach (var upgrade in reincarnationAccessoryManager.UpgradeList) {
				gameData.reincarnationAccessoryLevelDictionary[upgrade.ID] = upgrade.Level;
			}
		}
		// Skill play data is written on every save, including during reincarnation.
		foreach (var skill in skillArray) {
			if (!gameData.skillPlayDataDictionary.ContainsKey(skill.ID)) {
				gameData.skillPlayDataDictionary.Add(skill.ID, new SkillPlayData());
			}
			gameData.skillPlayDataDictionary[skill.ID] = skill.SkillPlayData;
		}
		if (!isPeriodicSave) {
			SingletonMonoBehaviour<StatisticsManager>.Instance.UpdateStatistics();
		}
		GameDataManager.SaveGameData();
	}
	
	/// <summary>
	/// The timer is reset after it is reported, so the same seconds are never counted twice when
	/// several dialogs are opened or saves run.
	/// </summary>
	void UpdatePlayTimer () {
		statisticsManager.AddStatistics(StatisticsCategory.ActivePlayTime, InfiniteFloat.CreateInstance(playTimer));
		SingletonMonoBehaviour<MissionManager>.Instance.AddPlayTime(playTimer);
		playTimer = 0f;
	}
}
