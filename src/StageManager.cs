/*
 * Drives the stage loop as a scene singleton. It restores stage and phase progress from saved game
 * data, then spawns regular enemies through EnemyManager until the phase counter reaches
 * Const.PhaseCount. At that point it switches to a boss, whose destruction or companion capture
 * calls ClearStage. ClearStage advances the stage and either fires onClearStage (first clear of a
 * new boss, resumed by OnEndStageClear) or goes straight to NextStage, which plays optional
 * cut-ins and area dialogs before BeginNextStage spawns again. Defeat, retreat, rematch and
 * restart all share the isDefeated flag, which gates IsBoss and decides whether the rematch
 * buttons or the enemy-count texts are visible.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StageManager : SingletonMonoBehaviour<StageManager> {

	#region Inspector
	[SerializeField]
	private string[] voiceListRevenge = null;

	[SerializeField]
	private Player player = null;

	[SerializeField]
	private BackgroundManager backgroundManager = null;

	[SerializeField]
	private EnemyManager enemyManager = null;

	[SerializeField]
	private PointEffectManager pointEffectManager = null;

	[SerializeField]
	private TelopManager telopManager = null;


	[SerializeField]
	private Button[] revengeButtonArray = null;

	[SerializeField]
	private Button[] reincarnationButtonArray = null;

	[SerializeField]
	private GameObject[] reincarnationEffectArray = null;

	[SerializeField]
	private Text[] stageTextArray = null;

	[SerializeField]
	private TextWithCountUpFloat[] enemyCountTextArray = null;

	[SerializeField]
	private GameObject retreatEffect = null;


	[SerializeField]
	private RectTransform[] enemyInfoObjectArray = null;


	[SerializeField]
	private AreaProgress areaProgress = null;


	[SerializeField]
	private NewStageEvent onBeginNewStage = null;

	[SerializeField]
	private NewStageEvent onUpdateStage = null;

	[SerializeField]
	private NewStageEvent onBeginBoss = null;

	[SerializeField]
	private NewStageEvent onBeginNewBoss = null;

	[SerializeField]
	private UnityEvent onAppearBoss = null;

	[SerializeField]
	private UnityEvent onEndAppearBoss = null;

	[SerializeField]
	private UnityEvent onBeginBossAttack = null;

	[SerializeField]
	private UnityEvent onDeadBoss = null;

	[SerializeField]
	private UnityEvent onDestroyBoss = null;

	[SerializeField]
	private UnityEvent onClearStage = null;
	#endregion


	/// <summary>
	/// Ids passed to LanguageManager.GetWordUI in Awake; the returned strings are used as
	/// string.Format patterns and as the count-text format.
	/// </summary>
	private static readonly int GetCompanionTextFormatId = 15001;

	private static readonly int StageTextFormatId = 15002;

	private static readonly int EnemyCountTextFormatId = 15003;


	/// <summary>
	/// Current stage, starting at 1; ClearStage only increments it while it is at or below
	/// Const.StageLimit, so it tops out at StageLimit + 1.
	/// </summary>
	private int stageCounter = 1;

	/// <summary>
	/// Enemy progress within the stage: regular kills add Const.PhasePointEnemy, sub-enemy kills
	/// add Const.PhasePointSubEnemy, both clamped to Const.PhaseCount, and reaching that value is
	/// what makes IsBoss true.
	/// </summary>
	private int phaseCounter = 0;

	/// <summary>
	/// Set by Defeat and by loaded data; while true, IsBoss is false, so regular enemies run and
	/// the rematch buttons are shown instead of the enemy count.
	/// </summary>
	private bool isDefeated = false;

	public NewStageEvent OnUpdateStage {
		get { return this.onUpdateStage; }
	}

	public int StageCount {
		get { return this.stageCounter; }
	}
		
	public int PhaseCount {
		// Outside a boss, negative counter values read as 0; during a boss the raw counter is
		// returned, which is at least Const.PhaseCount.
		get { return this.IsBoss ? this.phaseCounter : Mathf.Max(this.phaseCounter, 0); }
	}

	public bool IsDefeated {
		get { return this.isDefeated; }
	}

	public bool IsBoss {
		// A boss is due when the phase is full, the player is not defeated and the stage is within
		// Const.StageLimit; with stageCounter at StageLimit + 1 no boss starts.
		get { return (this.phaseCounter >= Const.PhaseCount) && !this.IsDefeated && this.stageCounter <= Const.StageLimit; }
	}

	public bool IsNewBoss {
		// A boss is new when its stage is not yet cleared, e.g. stageCounter 5 with
		// clearedStageCount 4; new bosses skip the speed-up in NextEnemy and take the onClearStage
		// path in ClearStage.
		get { return this.IsBoss && (GameDataManager.GameData.clearedStageCount < this.stageCounter); }
	}

	private bool isRetreating = false;

	public bool IsRetreating {
		get { return this.isRetreating; }
	}

	/// <summary>
	/// Timer that turns the bomb off at the end of its usable window; it is stopped early when the
	/// boss dies or the player is defeated.
	/// </summary>
	private Coroutine usableBombCoroutine = null;


	/// <summary>
	/// True when the previous enemy spawned on an already-cleared stage; the next spawn then dashes
	/// the background and speeds up the player. OnOverFastClear resets it.
	/// </summary>
	private bool isFastEnemyDestroyed = false;

	/// <summary>
	/// Pending SpeedDown after a dash. Each dash restarts it, and onBeginBoss stops it so the boss
	/// speed-up is not undone by a late SpeedDown.
	/// </summary>
	private Coroutine fastDestroyedCoroutine = null;


	private StageData cacheStageData = null;


	/// <summary>
	/// Set by BeginBossAttack; cleared when the boss dies or the player is defeated.
	/// </summary>
	private bool isBossAttacking = false;

	public bool IsBossAttacking {
		get { return this.isBossAttacking; }
	}


	private string getCompanionTextFormat = null;

	private string stageTextFormat = null;

	private string enemyCountTextFormat = null;
		

	private void Awake() {
		if (this.CheckInstance()) {
			return;
		}

		// Localized formats are read once here and reused by UpdateStageUI, UpdatePhaseText and
		// EndGetCompanion.
		this.getCompanionTextFormat = LanguageManager.Instance.GetWordUI(GetCompanionTextFormatId);
		this.stageTextFormat = LanguageManager.Instance.GetWordUI(StageTextFormatId);
		this.enemyCountTextFormat = LanguageManager.Instance.GetWordUI(EnemyCountTextFormatId);

		var gameData = GameDataManager.GameData;
		this.isDefeated = gameData.isDefeated;
		this.stageCounter = gameData.stageCount;
		// A saved defeat forces the phase to full, so the stage is at its boss point while IsBoss
		// stays false; Revenge clears the flag and the boss becomes due again.
		if (this.isDefeated) {
			this.phaseCounter = Const.PhaseCount;
		}
		else {
			this.phaseCounter = gameData.phaseCount;
		}
		foreach (var enemyCountText in this.enemyCountTextArray) {
			// The bar starts at the phase fraction, e.g. phase 3 with a PhaseCount of 10 shows
			// 0.3; negative saved phases show 0.
			enemyCountText.ChangeValue(this.enemyCountTextFormat, (float)Mathf.Max(this.phaseCounter, 0) / Const.PhaseCount);
		}

		foreach (var reincarnationButton in this.reincarnationButtonArray) {
			reincarnationButton.transform.parent.gameObject.SetActive(this.stageCounter >= Const.ReincarnableStageCount);
		}

		// Enemy info, count text and rematch buttons stay hidden until BeginStage shows them.
		foreach (var infoObj in this.enemyInfoObjectArray) {
			infoObj.gameObject.SetActive(false);
		}
		foreach (var enemyCountTextObj in this.enemyCountTextArray) {
			enemyCountTextObj.transform.parent.gameObject.SetActive(false);
		}
		foreach (var revengeButton in this.revengeButtonArray) {
			revengeButton.gameObject.SetActive(false);
		}

		// onBeginBoss also writes isDefeated into the save, so a boss left unfinished reloads in
		// the defeated state; ClearStage writes it back to false.
		this.onBeginNewStage.AddListener((int stage) => this.UpdateStageUI());
		this.onBeginBoss.AddListener((int stage) => {
			this.SafeStopCoroutine(this.fastDestroyedCoroutine);

			this.player.SpeedUp();

			this.backgroundManager.SpeedUp();
			GameDataManager.GameData.isDefeated = true;
		});
		// Starts the costume tutorial on load for players at stage 11 or later who have not yet
		// reached the Costume tutorial.
		if (gameData.lastTutorialType < TutorialType.Costume && (this.stageCounter >= 11)) {
			TutorialManager.Instance.BeginCostumeGacha();
		}
	}

	private void Start() {
		this.areaProgress.Initialize(this.stageCounter);


		// 再戦時にコンパニオン解放

		var conpanionReleaseList = SpreadsheetDataManager.Instance.GetBaseDataList<StageEnemyData>(Const.StageEnemyDataSheet).FindAll(data => {
			return (data.stage < this.stageCounter) && (data.releaseCompanionId > 0);
		}).ConvertAll(data => data.releaseCompanionId);
		CompanionManager.Instance.ReleaseCompanions(conpanionReleaseList);


		// During a boss the stage event and stage UI update are skipped; nothing sends them until
		// the boss fight ends.
		if (this.IsBoss) {
			return;
		}
		this.onUpdateStage.Invoke(GameDataManager.GameData.stageCount);
		this.UpdateStageUI();
	}

	/// <summary>
	/// Seconds since the last regular spawn; GameLogic.EnemyInterval turns it into the delay before
	/// the next spawn, and each spawn resets it.
	/// </summary>
	private float enemyTimer = 0f;

	private void Update() {
		this.enemyTimer += Time.deltaTime;
	}

	public StageData GetStageData() {
		return this.GetStageData(this.stageCounter);
	}

	/// <summary>
	/// Key of the single cached lookup in GetStageData; only the most recent stage is kept.
	/// </summary>
	private int cacheStage = -1;

	/// <summary>
	/// Stages past the last table row wrap back into the table by repeatedly subtracting that row's
	/// stageCount; e.g. with a last row at 50, stage 120 becomes 20. The result is the first row
	/// whose stageCount is at or above that number.
	/// </summary>
	private StageData GetStageData(int stage) {
		if (this.cacheStage == stage) {
			return this.cacheStageData;
		}

		var stageDataArray = SpreadsheetDataManager.Instance.GetBaseDataList<StageData>(Const.StageDataSheet);
		var stageCount = stage;
		while (stageCount > stageDataArray[stageDataArray.Count - 1].stageCount) {
			stageCount -= stageDataArray[stageDataArray.Count - 1].stageCount;
		}
		var res = stageDataArray.Find(data => data.stageCount >= stageCount);

		this.cacheStage = stage;
		this.cacheStageData = res;

		return res;
	}	

	public StageEnemyData GetStageEnemyData() {
		return this.GetStageEnemyData(this.stageCounter);
	}

	/// <summary>
	/// Ensures only the first kill that fills the phase calls NextEnemy for the boss; reset
	/// whenever a regular wave starts with isFirst.
	/// </summary>
	private bool isBossMode = false;

	/// <summary>
	/// Matches the stage number exactly, with no wrap-around as in GetStageData.
	/// </summary>
	public StageEnemyData GetStageEnemyData(int stage) {
		var stageEnemyDataArray = SpreadsheetDataManager.Instance.GetBaseDataList<StageEnemyData>(Const.StageEnemyDataSheet);
		return stageEnemyDataArray.Find(data => data.stage == stage);
	}




	private void ClearStage() {
		var gameData = GameDataManager.GameData;
		// Clears the defeated flag that onBeginBoss wrote when the boss started.
		gameData.isDefeated = false;

		// Read before the counter changes, because afterwards phaseCounter is 0 and IsBoss, and
		// therefore IsNewBoss, would be false.
		var isNewBoss = this.IsNewBoss;

		if (this.stageCounter <= Const.StageLimit) {
			this.stageCounter++;
		}

		this.phaseCounter = 0;


		// いい女レベル１解放
		if (this.stageCounter == 11 && gameData.reincarnationCount == 0) {
			CostumeTicketManager.Instance.AddCount(1);
		}


		// A first-time boss clear hands control to onClearStage listeners and continues through
		// OnEndStageClear; repeat clears go straight on.
		if (isNewBoss) {
			this.onClearStage.Invoke();
		}
		else {
			this.NextStage();
		}
	}

	public void OnEndStageClear() {
		this.NextStage();
	}

	/// <summary>
	/// Compares the area of the stage just left (stageCounter - 1) with the new one. On first entry
	/// into a new area it shows the area dialog, preceded by a one-second pause and cut-in when
	/// CutInManager has one. BeginNextStage runs only from the last callback in the chain.
	/// </summary>
	private void NextStage() {
		var currentStageData = this.GetStageData(this.stageCounter - 1);
		var newStageData = this.GetStageData();
		this.areaProgress.ChangeStage(this.stageCounter);

		this.onUpdateStage.Invoke(this.stageCounter);
		var gameData = GameDataManager.GameData;
		if ((currentStageData.areaId != newStageData.areaId) && (gameData.clearedStageCount < this.stageCounter)) {
			var areaData = SpreadsheetDataManager.Instance.GetBaseDataList<AreaData>(Const.AreaDataSheet).Find(data => data.id == newStageData.areaId);

			if (CutInManager.CheckCutIn(CutInCategory.BeginStage, this.stageCounter, gameData.reincarnationCount)) {
				this.CallWaitForSeconds(1f, () => {
					CutInManager.ShowScene(CutInCategory.BeginStage, this.stageCounter, gameData.reincarnationCount, () => {
						NewAreaManager.ShowDialog(areaData, newStageData, () => {
							this.BeginNextStage();
						});
					});
				});
			}
			else {
				NewAreaManager.ShowDialog(areaData, newStageData, () => {
					this.BeginNextStage();
				});
			}

		}
		else {
			if (CutInManager.CheckCutIn(CutInCategory.BeginStage, this.stageCounter, gameData.reincarnationCount)) {
				this.CallWaitForSeconds(1f, () => {
					CutInManager.ShowScene(CutInCategory.BeginStage, this.stageCounter, gameData.reincarnationCount, () => {
						this.BeginNextStage();
					});
				});
			}
			else {
				this.BeginNextStage();
			}
		}

		// Runs after the area check above, which needs the old clearedStageCount. Moving to stage
		// 8 stores 7, and this happens as soon as the dialogs start, not when they close.
		if (gameData.clearedStageCount < this.stageCounter) {
			gameData.clearedStageCount = this.stageCounter - 1;
			StatisticsManager.Instance.ReplaceMaxStatistics(StatisticsCategory.ClearedStage, this.stageCounter);

			AnalyticsManager.NewStage(gameData, gameData.clearedStageCount);
		}
	}

	private void BeginNextStage() {
		this.onBeginNewStage.Invoke(this.stageCounter);
		this.UpdateStage();

		// These one-time dialogs only appear before the first reincarnation.
		if (GameDataManager.GameData.reincarnationCount == 0) {
			// いい女レベル１解放演出
			if (this.stageCounter == 11) {
				PresentDialogManager.ShowDialog();
				TutorialManager.Instance.BeginCostumeGacha();
			}
			// レビューダイアログ呼び出し
			else if (this.stageCounter == 16) {
				ReviewRequestDialogManager.ShowDialog();
			}
		}

		// Reached when clearing stage StageLimit moves the counter to StageLimit + 1, its ceiling.
		if (this.stageCounter == Const.StageLimit + 1) {
			StageLimitDialogManager.ShowDialog();
		}

		this.NextEnemy(true);
	}

	/// <summary>
	/// Shows the stage HUD and starts the first wave; rematch buttons appear only when defeated,
	/// and the enemy count only when not.
	/// </summary>
	public void BeginStage() {
		foreach (var revengeButton in this.revengeButtonArray) {
			revengeButton.gameObject.SetActive(this.isDefeated);
			revengeButton.onClick.AddListener(this.Revenge);
		}

		foreach (var infoObj in this.enemyInfoObjectArray) {
			infoObj.gameObject.SetActive(true);
		}
		foreach (var enemyCountTextObj in this.enemyCountTextArray) {
			enemyCountTextObj.transform.parent.gameObject.SetActive(!this.isDefeated);
		}

		this.NextEnemy(true);
	}
		
	/// <summary>
	/// On a repeat boss, speeds up the player and background. Boss spawns wait one second, except
	/// on a rematch, which spawns at once.
	/// </summary>
	private void NextEnemy(bool isFirst, bool isRevenge = false) {
		if (this.IsBoss && (GameDataManager.GameData.clearedStageCount >= this.stageCounter)) {
			this.player.SpeedUp();
			this.backgroundManager.SpeedUp();
		}

		if (this.IsBoss && !isRevenge) {
			this.CallWaitForSeconds(1f, () => {
				this._NextEnemy(isFirst);
			});
		}
		else {
			this._NextEnemy(isFirst);
		}
	}
		
	/// <summary>
	/// For a new boss nothing is spawned here; that is left to OnEndBossAppear. Otherwise the fast
	/// flag from the previous spawn chooses between a dash with a 1.75-second speed-up and a normal
	/// background advance, and is then recomputed for this spawn.
	/// </summary>
	private void _NextEnemy(bool isFirst) {
		if (!this.IsNewBoss) {
			if (this.isFastEnemyDestroyed) {
				this.backgroundManager.Dash();
				this.player.SpeedUp(this.isFastEnemyDestroyed);

				this.SafeStopCoroutine(this.fastDestroyedCoroutine);
				this.fastDestroyedCoroutine = this.CallWaitForSeconds(1.75f, () => {
					this.player.SpeedDown();
				});
			}
			else {
				this.backgroundManager.NextEnemy();
			}

			this.isFastEnemyDestroyed = GameDataManager.GameData.clearedStageCount >= this.stageCounter;

			this.InstantiateEnemy(isFirst);
		}
		this.UpdateStage();
	}

	// ボス表示演出終了イベント
	public void OnEndBossAppear() {
		this.InstantiateEnemy(false);
	}

	private Coroutine enemyCoroutine = null;

	/// <summary>
	/// Regular branch: waits EnemyInterval (zero on the first spawn) and spawns one enemy, whose
	/// death adds phase points and triggers the next spawn or the boss. Boss branch: clears the
	/// field and spawns a boss, or a companion when the stage releases one.
	/// </summary>
	private void InstantiateEnemy(bool isFirst) {
		var isBoss = this.IsBoss;
		var gameData = GameDataManager.GameData;
		// Passed to the spawners so enemies on already-cleared stages can behave as repeats.
		var isCleared = this.stageCounter <= gameData.clearedStageCount;

		var stageEnemyData = this.GetStageEnemyData();

		if (!isBoss) {
			if (isFirst) {
				this.isBossMode = false;
			}

			this.enemyCoroutine = this.CallWaitForSeconds(isFirst ? 0f : GameLogic.EnemyInterval(this.enemyTimer), () => {
				this.enemyTimer = 0f;
				this.enemyManager.InstantiateEnemy(this.stageCounter, gameData.reincarnationCount, stageEnemyData, isCleared, (Enemy enemy) => {
					this.pointEffectManager.AddPoint(enemy.transform.position, GameLogic.EnemyPoint(this.stageCounter), true);
					StatisticsManager.Instance.AddStatistics(StatisticsCategory.DestroyEnemy);

					MissionManager.Instance.AddMissionCount(MissionCategory.DestroyEnemy);

					// Phase gain is clamped; e.g. phase 9 plus 2 points with a PhaseCount of 10
					// gives 10, and if that makes IsBoss true the field is cleared and the pending
					// spawn stopped before the boss starts.
					if (this.phaseCounter < Const.PhaseCount) {
						this.phaseCounter = Mathf.Min(this.phaseCounter + Const.PhasePointEnemy, Const.PhaseCount);
						this.UpdatePhaseText(this.phaseCounter);
						if (this.IsBoss) {
							EnemyManager.Instance.AllDestroy();
							this.SafeStopCoroutine(this.enemyCoroutine);

							if (!this.isBossMode) {
								this.isBossMode = true;
								this.NextEnemy(false);
							}
						}
						else if (!this.isBossMode) {
							this.NextEnemy(false);
						}
					}
					else if (!this.isBossMode) {
						this.NextEnemy(false);
					}
				});

				// Sub-enemies are started only with the first wave; their kills add phase points
				// but call NextEnemy only to start the boss.
				if (isFirst) {
					EnemyManager.Instance.InstantiateSubEnemy(this.stageCounter, (SubEnemy enemy) => {
						if (enemy.EnemyType == EnemyType.Bonus) {
							this.pointEffectManager.AddPoint(enemy.transform.position, GameLogic.SubBonusEnemyPoint(this.stageCounter), false);
							StatisticsManager.Instance.AddStatistics(StatisticsCategory.DestroyPointEnemy);
						}
						else {
							this.pointEffectManager.AddPoint(enemy.transform.position, GameLogic.SubEnemyPoint(this.stageCounter), true);
							StatisticsManager.Instance.AddStatistics(StatisticsCategory.DestroyEnemy);
						}

						if (this.phaseCounter < Const.PhaseCount) {
							this.phaseCounter = Mathf.Min(this.phaseCounter + Const.PhasePointSubEnemy, Const.PhaseCount);
							this.UpdatePhaseText(this.phaseCounter);
							if (this.IsBoss) {
								EnemyManager.Instance.AllDestroy();
								this.SafeStopCoroutine(this.enemyCoroutine);
							
								if (!this.isBossMode) {
									this.isBossMode = true;
									this.NextEnemy(false);
								}
							}
						}
					});
				}
			});
		}
		else {
			this.SafeStopCoroutine(this.enemyCoroutine);
			EnemyManager.Instance.AllDestroy();
			this.SafeStopCoroutine(this.enemyCoroutine);

			var enemyType = (stageEnemyData.releaseCompanionId > 0) ? EnemyType.Companion : EnemyType.Boss;

			// The first callback runs when the boss dies: it closes the bomb window, plays a
			// three-second hit stop, slows the player and background and flags companion capture.
			// The second runs on destruction, and only a Boss clears the stage there; a Companion
			// clears it through EndGetCompanion.
			this.enemyManager.InstantiateBoss(this.stageCounter, gameData.reincarnationCount, stageEnemyData, enemyType, isCleared, () => {
				this.isBossAttacking = false;

				this.SafeStopCoroutine(this.usableBombCoroutine);
				BombManager.Instance.SetUsable(false);
				this.DeadHitStop();

				if (enemyType == EnemyType.Companion) {
					this.player.IsGettingCompanion = true;
				}
				this.player.SpeedDown();
				this.player.ResetBeforeDead();
				this.player.DeadBoss();
				this.backgroundManager.SpeedDown();
				this.onDeadBoss.Invoke();
			}, (Enemy enemy) => {
				if (enemyType == EnemyType.Boss) {
					this.onDestroyBoss.Invoke();
					this.pointEffectManager.AddPoint(enemy.transform.position, GameLogic.BossPoint(this.stageCounter), false);
					this.ClearStage();
					StatisticsManager.Instance.AddStatistics(StatisticsCategory.DestroyBoss);

					MissionManager.Instance.AddMissionCount(MissionCategory.DestroyBoss);
				}
			});
		}
	}

	// 敵出現イベント
	public void EndAppear(Enemy enemy) {
		// Ignored for regular enemies and during reincarnation; a boss first gets the BeginBoss
		// cut-in when CutInManager has one.
		if (!enemy.IsBoss || GameManager.Instance.IsReincarnationing) {
			return;
		}

		var gameData = GameDataManager.GameData;
		if (CutInManager.CheckCutIn(CutInCategory.BeginBoss, this.stageCounter, gameData.reincarnationCount)) {
			CutInManager.ShowScene(CutInCategory.BeginBoss, this.stageCounter, gameData.reincarnationCount, () => {
				this.BeginBoss(enemy as Boss);
			});
		}
		else {
			this.BeginBoss(enemy as Boss);
		}
	}

	private void BeginBoss(Boss boss) {
		this.onAppearBoss.Invoke();
		boss.BeginTimer();

		BombManager.Instance.SetUsable(true);
		// The bomb stays usable for the battle time minus Const.UnUsableBombTime, e.g. 30 - 5 = 25
		// seconds, then is turned off.
		var totalUsableTime = GameLogic.BossBattleTime() - Const.UnUsableBombTime;
		this.usableBombCoroutine = this.CallWaitForSeconds(totalUsableTime, () => {
			BombManager.Instance.SetUsable(false);
		});
		this.onEndAppearBoss.Invoke();
	}

	public void OnOverFastClear() {
		this.isFastEnemyDestroyed = false;
	}

	/// <summary>
	/// Retreats from a boss: marks the player defeated and shows the retreat effect; two seconds
	/// later EndRetreat removes the boss and resumes regular enemies.
	/// </summary>
	public void OnBeginRetreat() {
		this.isRetreating = true;

		var boss = this.enemyManager.Enemy as Boss;
		boss.Retreat();

		this.backgroundManager.Retreat();
		this.Defeat();
		Player.Instance.BeginRetreat();
		this.CallWaitForSeconds(2f, this.EndRetreat);
		this.retreatEffect.SetActive(this.isRetreating);
		// The order matters: Defeat sets isDefeated before EndRetreat uses it to show the rematch
		// buttons.
		this.onUpdateStage.Invoke(this.stageCounter);

		AnalyticsManager.Retreat(GameDataManager.GameData, this.stageCounter);
	}

	private void EndRetreat() {
		this.isRetreating = false;

		Player.Instance.EndRetreat();
		this.retreatEffect.SetActive(this.isRetreating);

		if (EnemyManager.Instance.Enemy != null) {
			Destroy(EnemyManager.Instance.Enemy.gameObject);
		}

		foreach (var revengeButton in this.revengeButtonArray) {
			revengeButton.gameObject.SetActive(this.isDefeated);
			revengeButton.onClick.AddListener(this.Revenge);
		}
		foreach (var enemyCountTextObj in this.enemyCountTextArray) {
			enemyCountTextObj.transform.parent.gameObject.SetActive(!this.isDefeated);
		}

		// Regular waves resume here because isDefeated now keeps IsBoss false.
		this.InstantiateEnemy(true);
	}

	// ボス敵出現演出終了イベント
	public void BeginBossAttack() {
		this.isBossAttacking = true;
		this.onBeginBossAttack.Invoke();
	}

	/// <summary>
	/// With isDefeated set, UpdateStage takes its non-boss branch, which hides the enemy count and
	/// refreshes the phase text.
	/// </summary>
	public void Defeat() {
		this.isBossAttacking = false;

		this.isDefeated = true;
		this.SafeStopCoroutine(this.usableBombCoroutine);
		BombManager.Instance.SetUsable(false);

		this.player.SpeedDown();
		this.backgroundManager.SpeedDown();
		this.UpdateStage();

		AnalyticsManager.Defeat(GameDataManager.GameData, this.stageCounter);
	}

	/// <summary>
	/// After the failed dialog closes, announces the stage again and removes the enemy through
	/// Restart; spawning resumes separately in BeginRestart.
	/// </summary>
	public void EndDefeat() {
		FailedDialogManager.ShowDialog(() => {
			this.onUpdateStage.Invoke(this.stageCounter);
			this.Restart();
		});
	}

	/// <summary>
	/// Listeners are removed here and added again by BeginStage, EndRetreat and BeginRestart.
	/// Clearing the defeated flag makes IsBoss true again with a full phase, and the boss is
	/// spawned without the one-second delay.
	/// </summary>
	private void Revenge() {
		if (!this.IsDefeated) {
			return;
		}

		SoundManager.Instance.PlayVoice(this.voiceListRevenge.RandomChoose(), 0, 1.0f, 1.0f);

		foreach (var revengeButton in this.revengeButtonArray) {
			revengeButton.onClick.RemoveAllListeners();
		}
			
		this.ResetDefeat();

		this.SafeStopCoroutine(this.enemyCoroutine);
		EnemyManager.Instance.AllDestroy();
		this.NextEnemy(true, true);
	}

	private void ResetDefeat() {
		this.isDefeated = false;

		foreach (var revengeButton in this.revengeButtonArray) {
			revengeButton.gameObject.SetActive(this.isDefeated);
		}
		foreach (var enemyCountTextObj in this.enemyCountTextArray) {
			enemyCountTextObj.transform.parent.gameObject.SetActive(!this.isDefeated);
		}
	}
		

	/// <summary>
	/// Lerps Time.timeScale over three real-time seconds and scales fixedDeltaTime with it, so
	/// physics steps follow the changed clock; a real-time lerp is not itself slowed by the
	/// timeScale it changes.
	/// </summary>
	private void DeadHitStop() {
		this.CallLerpRealtime(3f, (float t) => {
			Time.timeScale = t;
			Time.fixedDeltaTime = t * 0.01666667f;
		});
	}

	/// <summary>
	/// Scores a companion like a boss but does not clear the stage; clearing follows from
	/// EndGetCompanion.
	/// </summary>
	public void DestroyCompanion(EnemyCompanion enemyCompanion) {
		this.onDestroyBoss.Invoke();
		this.pointEffectManager.AddPoint(enemyCompanion.transform.position, GameLogic.BossPoint(this.stageCounter), false);

		StatisticsManager.Instance.AddStatistics(StatisticsCategory.DestroyBoss);
		MissionManager.Instance.AddMissionCount(MissionCategory.DestroyBoss);
	}

	/// <summary>
	/// On an already-cleared stage the quick animation plays and the player's capture animation is
	/// skipped.
	/// </summary>
	public void BeginGetCompanion(EnemyCompanion enemyCompanion) {
		var isFast = this.stageCounter <= GameDataManager.GameData.clearedStageCount;
		if (isFast) {
			enemyCompanion.GetComponent<Animator>().SetTrigger("FastGetCompanion");
		}
		else {
			enemyCompanion.GetComponent<Animator>().SetTrigger("GetCompanion");
			this.player.GetCompanion();
		}
	}

	/// <summary>
	/// Waits one frame, then releases the stage's companion. When ReleaseCompanion returns data,
	/// the stage clears only after the telop closes; otherwise it clears at once.
	/// </summary>
	public void EndGetCompanion() {
		this.CallWaitForOneFrame(() => {
			// コンパニオン解放
			var stageEnemyData = this.GetStageEnemyData();
			var companionData = CompanionManager.Instance.ReleaseCompanion(stageEnemyData.releaseCompanionId);

			if (companionData != null) {
				var evolutionData = CompanionManager.Instance.GetEvolutionData(companionData.id, 1);
				var telopContent = string.Format(this.getCompanionTextFormat, LanguageManager.Instance.getWord(evolutionData.nameId));
				this.telopManager.ShowTelop(telopContent, () => {
					this.player.IsGettingCompanion = false;
					this.ClearStage();
				});
			}
			else {
				this.player.IsGettingCompanion = false;
				this.ClearStage();
			}
		});
	}

	/// <summary>
	/// During a boss, fires onBeginBoss (and onBeginNewBoss for uncleared stages) and hides the
	/// enemy count; outside a boss, shows the count unless defeated and refreshes it.
	/// </summary>
	private void UpdateStage() {
		if (this.IsBoss) {
			this.onBeginBoss.Invoke(this.stageCounter);
			if (this.IsNewBoss) {
				this.onBeginNewBoss.Invoke(this.stageCounter);
			}
			foreach (var enemyCountTextObj in this.enemyCountTextArray) {
				enemyCountTextObj.transform.parent.gameObject.SetActive(false);
			}
		}
		else {
			foreach (var enemyCountTextObj in this.enemyCountTextArray) {
				enemyCountTextObj.transform.parent.gameObject.SetActive(!this.isDefeated);
			}
			this.UpdatePhaseText(Mathf.Min(this.phaseCounter, Const.PhaseCount));
		}
	}

	/// <summary>
	/// Zero or negative phases are set directly; positive ones animate over 0.3 seconds to the
	/// fraction of PhaseCount.
	/// </summary>
	private void UpdatePhaseText(int phase) {
		if (phase <= 0) {
			foreach (var enemyCountText in this.enemyCountTextArray) {
				enemyCountText.ChangeValue(this.enemyCountTextFormat, (float)phase / Const.PhaseCount);
			}
		}
		else {
			foreach (var enemyCountText in this.enemyCountTextArray) {
				enemyCountText.CountUpAnimation(this.enemyCountTextFormat, (float)phase / Const.PhaseCount, 0.3f);
			}
		}
	}

	/// <summary>
	/// Reincarnation buttons and effects appear from Const.ReincarnableStageCount onward.
	/// </summary>
	private void UpdateStageUI() {
		foreach (var stageText in this.stageTextArray) {
			stageText.text = string.Format(this.stageTextFormat, this.stageCounter);
		}
		foreach (var reincarnationButton in this.reincarnationButtonArray) {
			reincarnationButton.transform.parent.gameObject.SetActive(this.stageCounter >= Const.ReincarnableStageCount);
		}
		foreach (var reincarnableEffect in this.reincarnationEffectArray) {
			reincarnableEffect.SetActive(this.stageCounter >= Const.ReincarnableStageCount);
		}
	}

	/// <summary>
	/// Acts only while defeated: destroys the current enemy and resets the player.
	/// </summary>
	private void Restart() {
		if (!this.IsDefeated) {
			return;
		}

		Destroy(EnemyManager.Instance.Enemy.gameObject);
		Player.Instance.Restart();

	}

	/// <summary>
	/// Starts regular enemies again, since IsBoss is false while defeated, and shows the rematch
	/// buttons.
	/// </summary>
	public void BeginRestart() {
		this.NextEnemy(true);

		foreach (var revengeButton in this.revengeButtonArray) {
			revengeButton.gameObject.SetActive(this.isDefeated);
			revengeButton.onClick.AddListener(this.Revenge);
		}
	}
}
