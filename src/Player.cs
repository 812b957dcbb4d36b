/*
 * Runs the player's tapping and shooting, and owns the Aldafen level upgrade plus six skill
 * upgrades. Start wires each upgrade to the point manager, the GameLogic events and the skill
 * buttons. It then applies the saved up-count and level, so that skills already reached become
 * usable. power caches the Aldafen status and is the base of every tap, auto tap and skill shot.
 * The death, retreat, reincarnation and companion flags combine into IsActionable, which gates
 * input, auto tap, machine-gun shots and skill use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤー. タップで弾を撃ち, アルダフェンのレベルとスキルのアップグレードを持つ.
/// </summary>
public class Player : SingletonMonoBehaviour<Player>
{
	[SerializeField] private Animator spriteAnimator;
	[SerializeField] private Transform aldafenTransform;
	[SerializeField] private Transform costumeParent;
	[SerializeField] private Transform shotTransform;
	[SerializeField] private PointManager pointManager;

	// 弾
	[SerializeField] private Bullet bulletPrefab;
	[SerializeField] private Bullet criticalBulletPrefab;
	[SerializeField] private Bullet laserBulletPrefab;
	[SerializeField] private Bullet machineGunBulletPrefab;
	[SerializeField] private Bullet cutterBulletPrefab;
	[SerializeField] private BulletInitializeInfo bulletInitializeInfo;
	[SerializeField] private BulletInitializeInfo laserInitializeInfo;
	[SerializeField] private BulletInitializeInfo machineGunInitializeInfo;
	[SerializeField] private BulletInitializeInfo cutterInitializeInfo;
	/// <summary>
	/// Seconds between auto taps; several taps can fire in one long frame.
	/// </summary>
	[SerializeField] private float autoTapInterval = 0.1f;
	/// <summary>
	/// Seconds between machine-gun shots, in scaled time.
	/// </summary>
	[SerializeField] private float machineGunInterval = 0.05f;
	[SerializeField] private float restartDelay = 1f;
	[SerializeField] private float reincarnationDelay = 2f;

	// アップグレード (GameManager と同じもの)
	[SerializeField] private Upgrade upgradeAldafen;
	[SerializeField] private UpgradeSkill upgradeLaser;
	[SerializeField] private UpgradeSkill upgradeMachineGun;
	[SerializeField] private UpgradeSkill upgradePowerUp;
	[SerializeField] private UpgradeSkill upgradeCritical;
	[SerializeField] private UpgradeSkill upgradePointUp;
	[SerializeField] private UpgradeSkill upgradeCutter;
	// 横画面, 縦画面のノード
	[SerializeField] private UpgradeNode[] aldafenNodeArray;
	[SerializeField] private UpgradeNode[] laserNodeArray;
	[SerializeField] private UpgradeNode[] machineGunNodeArray;
	[SerializeField] private UpgradeNode[] powerUpNodeArray;
	[SerializeField] private UpgradeNode[] criticalNodeArray;
	[SerializeField] private UpgradeNode[] pointUpNodeArray;
	[SerializeField] private UpgradeNode[] cutterNodeArray;
	[SerializeField] private UpCountToggleGroup upCountToggleGroup;
	// スキルボタン (id 1:レーザー 2:マシンガン 3:パワーアップ 4:クリティカル 5:ポイントアップ 6:カッター)
	[SerializeField] private Skill[] skillArray;

	private static readonly int AldafenExplanationTextFormatId = 10001;
	private static readonly int AldafenUpgradeTextFormatId = 10002;

	/// <summary>
	/// The current Aldafen attack status, refreshed by the upgrade callback and by
	/// GameLogic.OnUpdatePlayerAttack.
	/// </summary>
	private InfiniteFloat power = InfiniteFloat.Zero;
	private bool isDead;
	private bool isRetreating;
	private bool isReincarnation;
	private bool isAutoTap;
	private float autoTapTimer;
	private bool isUsingSkillPointUp;
	private CostumeData costumeData;
	private CostumeData headgearData;
	private Costume costume;
	/// <summary>
	/// Maps a skill id to its upgrade; the Aldafen upgrade is not in here.
	/// </summary>
	private readonly Dictionary<int, UpgradeSkill> skillUpgradeDictionary = new Dictionary<int, UpgradeSkill>();

	public Animator SpriteAnimator => spriteAnimator;
	public Transform AldafenTransform => aldafenTransform;
	public bool IsDead => isDead;
	public bool IsUsingSkillPointUp => isUsingSkillPointUp;
	public bool IsGettingCompanion { get; set; }
	/// <summary>
	/// Any of these flags blocks taps, auto tap, skill use and machine-gun shots.
	/// </summary>
	public bool IsActionable => !isDead && !isRetreating && !isReincarnation && !IsGettingCompanion;
	public bool IsChangableCostume => IsActionable;

	private void Awake()
	{
		CheckInstance();
	}

	private void Start()
	{
		var gameData = GameDataManager.GameData;
		// Whether each id dresses the costume or the headgear is decided by its data row;
		// isInitialize skips removing an earlier effect.
		ChangeCostume(gameData.costumeId, true);
		ChangeCostume(gameData.costumeHeadgearId, true);

		// アルダフェンのレベル
		upgradeAldafen.StatusType = StatusType.Int;
		upgradeAldafen.HidePlus();
		upgradeAldafen.SetUpgradeNode(aldafenNodeArray);
		// コンパニオンと同じ書式
		upgradeAldafen.InitializeText(string.Empty, SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(AldafenExplanationTextFormatId), SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(AldafenUpgradeTextFormatId));
		// An isInitialize of false means a real level-up, so the evolution effect is shown.
		upgradeAldafen.Initialize(0, gameData.aldafenLevel, GameLogic.PlayerAttack, GameLogic.PlayerAttackCost, (isInitialize, fromLevel, level, status) =>
		{
			power = status;
			UpdateAldafenLevel(level, !isInitialize);
			// 案内どおり強化したら, 次はメニューを閉じる案内
			if (!isInitialize && SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.UpgradeAldafenUpgradeButton)
			{
				SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenMenuCloseButton);
			}
		});
		// When GameLogic reports an attack change, power and the upgrade UI are re-read.
		GameLogic.OnUpdatePlayerAttack += () =>
		{
			power = upgradeAldafen.GetStatus();
			upgradeAldafen.UpdateUI();
		};
		AddUpgrade(upgradeAldafen);
		// 案内を終えるまでは, 強化できるポイントが貯まったらアルダフェン強化の案内を始める
		pointManager.OnUpdatePoint.AddListener(point =>
		{
			// Begins the guide only before the Aldafen tutorial is finished, only while no other
			// guide is running, and only once points cover one level of the next upgrade.
			if (GameDataManager.GameData.lastTutorialType < TutorialType.EndUpgradeAldafen && SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.None && point >= GameLogic.PlayerAttackCost(upgradeAldafen.Level, 1))
			{
				SingletonMonoBehaviour<TutorialManager>.Instance.BeginUpgradeAldafen();
			}
		});

		// スキル
		InitializeSkill(1, upgradeLaser, laserNodeArray, gameData.skillLaserLevel, GameLogic.PlayerSkillLaser, GameLogic.PlayerSkillLaserCost, Const.SkillLockLevelLaser, -1, skill =>
		{
			SingletonMonoBehaviour<Aldafen>.Instance.SkillLaser();
			// Laser damage is power times the laser multiplier for the current skill level; the
			// effect time of -1 makes it instant.
			Shot(laserBulletPrefab, power * GameLogic.PlayerSkillLaser(upgradeLaser.Level), laserInitializeInfo, false);
		}, ActionExtensions.EmptyAction);
		// Shared by the use callback and the end callback, so the end stops the coroutine that the
		// last use started.
		Coroutine machineGunCoroutine = null;
		InitializeSkill(2, upgradeMachineGun, machineGunNodeArray, gameData.skillMachineGunLevel, GameLogic.PlayerSkillMachineGun, GameLogic.PlayerSkillMachineGunCost, Const.SkillLockLevelMachineGun, Const.SkillMachineGunEffectiveTime, skill =>
		{
			SingletonMonoBehaviour<Aldafen>.Instance.SkillMachineGun();
			machineGunCoroutine = StartCoroutine(MachineGun());
		}, () => this.SafeStopCoroutine(machineGunCoroutine));
		InitializeSkill(3, upgradePowerUp, powerUpNodeArray, gameData.buffSkillPowerUpLevel, GameLogic.PlayerBuffSkillPowerUp, GameLogic.PlayerBuffSkillPowerUpCost, Const.SkillLockLevelPowerUp, GameLogic.SkillPowerUpEffectiveTime(), skill =>
		{
			// Buff values are passed as float, and the end callback removes the same executor, id
			// and category.
			GameLogic.PowerUp(PowerUpExecutor.PlayerSkill, 3, PowerUpState.Overwrite, PowerUpCategory.PlayerPower, GameLogic.PlayerBuffSkillPowerUp(upgradePowerUp.Level).ToFloat());
		}, () => GameLogic.PowerDown(PowerUpExecutor.PlayerSkill, 3, PowerUpCategory.PlayerPower));
		InitializeSkill(4, upgradeCritical, criticalNodeArray, gameData.buffSkillCriticalLevel, GameLogic.PlayerBuffSkillCritical, GameLogic.PlayerBuffSkillCriticalCost, Const.SkillLockLevelCritical, GameLogic.SkillCriticalUpEffectiveTime(), skill =>
		{
			GameLogic.PowerUp(PowerUpExecutor.PlayerSkill, 4, PowerUpState.Overwrite, PowerUpCategory.Critical, GameLogic.PlayerBuffSkillCritical(upgradeCritical.Level).ToFloat());
		}, () => GameLogic.PowerDown(PowerUpExecutor.PlayerSkill, 4, PowerUpCategory.Critical));
		// Critical is the only upgrade given an extra level cap.
		upgradeCritical.SetLevelLimit(Const.UpgradeCriticalLevelLimit);
		InitializeSkill(5, upgradePointUp, pointUpNodeArray, gameData.buffSkillPointUpLevel, GameLogic.PlayerBuffSkillPointUp, GameLogic.PlayerBuffSkillPointUpCost, Const.SkillLockLevelPointUp, Const.SkillPointUpEffectiveTime, skill =>
		{
			// Raised for the duration of the point-up buff and read through IsUsingSkillPointUp.
			isUsingSkillPointUp = true;
			GameLogic.PowerUp(PowerUpExecutor.PlayerSkill, 5, PowerUpState.Overwrite, PowerUpCategory.AllPoint, GameLogic.PlayerBuffSkillPointUp(upgradePointUp.Level).ToFloat());
		}, () =>
		{
			isUsingSkillPointUp = false;
			GameLogic.PowerDown(PowerUpExecutor.PlayerSkill, 5, PowerUpCategory.AllPoint);
		});
		InitializeSkill(6, upgradeCutter, cutterNodeArray, gameData.skillCutterLevel, GameLogic.PlayerSkillCutter, GameLogic.PlayerSkillCutterCost, Const.SkillLockLevelCutter, Const.SkillCutterEffectiveTime, skill =>
		{
			Shot(cutterBulletPrefab, power * GameLogic.PlayerSkillCutter(upgradeCutter.Level), cutterInitializeInfo, false);
		}, ActionExtensions.EmptyAction);
		// The effect times of skills 3 and 4 can change later, so their buttons are updated from
		// GameLogic events.
		GameLogic.OnUpdateSkillPowerUpEffectiveTime += () => GetSkill(3).UpdateEffectiveTime(GameLogic.SkillPowerUpEffectiveTime());
		GameLogic.OnUpdateSkillCriticalUpEffectiveTime += () => GetSkill(4).UpdateEffectiveTime(GameLogic.SkillCriticalUpEffectiveTime());

		// アップカウント (転生でリセットされる)
		upCountToggleGroup.Initialize(DataManager.LoadOrDefault(Const.PlayerUpCountTag, UpCountType.One), ChangeUpgradeUpCount);
		// Runs after all skills are registered, so the loaded count reaches every upgrade and is
		// saved back.
		ChangeUpgradeUpCount(upCountToggleGroup.UpCountType);
		// Unlocks the skills that the saved level already reaches, without showing the evolution
		// effect.
		UpdateAldafenLevel(upgradeAldafen.Level, false);
	}

	private void Update()
	{
		// The auto-tap timer also stops accumulating while the player is not actionable.
		if (!IsActionable)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			Tap();
		}
		if (isAutoTap)
		{
			autoTapTimer += Time.deltaTime;
			// Example: a 0.25 s frame with a 0.1 s interval fires two taps and carries 0.05 s
			// over.
			while (autoTapTimer >= autoTapInterval)
			{
				autoTapTimer -= autoTapInterval;
				Tap();
			}
		}
	}

	/// <summary>
	/// タップ: 通常弾かクリティカル弾を撃つ. 2倍アルダフェンの強化中は2発.
	/// </summary>
	private void Tap()
	{
		// The DoubleAldafen enhancement doubles the bullets per tap, while the statistics and the
		// animation still count one tap.
		var count = SingletonMonoBehaviour<EnhancementManager>.Instance.CheckEnhancement(EnhancementCategory.DoubleAldafen) ? 2 : 1;
		for (int i = 0; i < count; i++)
		{
			// Each bullet rolls its own critical chance and random power; Random.value is compared
			// directly with CriticalPercentage.
			var isCritical = UnityEngine.Random.value < GameLogic.CriticalPercentage();
			var bulletPower = GameLogic.RandomShotPower(power);
			if (isCritical)
			{
				// The critical boost applies to the already randomized power.
				bulletPower = GameLogic.CriticalMagnification(bulletPower);
				SingletonMonoBehaviour<StatisticsManager>.Instance.AddStatistics(StatisticsCategory.Critical);
			}
			var bullet = Shot(isCritical ? criticalBulletPrefab : bulletPrefab, bulletPower, bulletInitializeInfo, isCritical);
			if (isCritical)
			{
				// クリティカル弾の見た目はシートから比率で選ぶ
				var sprite = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CriticalData>(Const.CriticalDataSheet).RandomChooseRatio().LoadSprite();
				bullet.transform.FindComponent<SpriteRenderer>(spriteRenderer => spriteRenderer.sprite = sprite);
			}
		}
		SingletonMonoBehaviour<StatisticsManager>.Instance.AddStatistics(StatisticsCategory.TapAttack);
		ShotAnimation();
	}

	private Bullet Shot(Bullet prefab, InfiniteFloat bulletPower, BulletInitializeInfo info, bool isCritical)
	{
		// Bullets are created by BulletManager at the position of shotTransform.
		var bullet = SingletonMonoBehaviour<BulletManager>.Instance.CreateBullet(prefab, shotTransform.position);
		bullet.Initialize(bulletPower, info, isCritical);
		return bullet;
	}

	private System.Collections.IEnumerator MachineGun()
	{
		// Loops until onEnd stops it; while the player is not actionable it keeps waiting but
		// fires nothing.
		while (true)
		{
			if (IsActionable)
			{
				Shot(machineGunBulletPrefab, power * GameLogic.PlayerSkillMachineGun(upgradeMachineGun.Level), machineGunInitializeInfo, false);
			}
			yield return new WaitForSeconds(machineGunInterval);
		}
	}

	private void InitializeSkill(int id, UpgradeSkill upgrade, UpgradeNode[] nodeArray, int level, Func<int, InfiniteFloat> statusFunc, Func<int, int, InfiniteFloat> costFunc, int lockLevel, float effectiveTime, Action<Skill> onUse, Action onEnd)
	{
		// Array.Find gives null when no button has this id.
		var skill = GetSkill(id);
		skillUpgradeDictionary[id] = upgrade;
		upgrade.SetUpgradeNode(nodeArray);
		// Level changes need no action here, because the skill reads its status from the upgrade
		// level when it is used.
		upgrade.Initialize(id, level, statusFunc, costFunc, (isInitialize, fromLevel, toLevel, status) => { });
		// The skill starts locked, and UpdateAldafenLevel unlocks it once the Aldafen level
		// reaches lockLevel.
		upgrade.SetLevelLock(lockLevel);
		AddUpgrade(upgrade);

		var gameData = GameDataManager.GameData;
		// Creates the saved play data the first time a skill id is seen, so the button always gets
		// an entry.
		if (!gameData.skillPlayDataDictionary.ContainsKey(id))
		{
			gameData.skillPlayDataDictionary.Add(id, new SkillPlayData());
		}
		UnityEngine.Events.UnityAction onClick = () =>
		{
			// Clicks are ignored while the player is not actionable or while the skill is still
			// locked.
			if (!IsActionable || !upgrade.IsUnlocked)
			{
				return;
			}
			skill.OnUseSkill();
			// Every other skill button is told that a skill was used.
			foreach (var other in skillArray)
			{
				if (other != skill)
				{
					other.OnUsedOtherSkill();
				}
			}
			SingletonMonoBehaviour<StatisticsManager>.Instance.AddStatistics(StatisticsCategory.Skill);
			onUse(skill);
		};
		// Only a positive effect time registers onEnd; the laser's -1 makes it an instant skill.
		if (effectiveTime > 0)
		{
			skill.Initialize(gameData.skillPlayDataDictionary[id], effectiveTime, onClick, onEnd);
		}
		else
		{
			skill.Initialize(gameData.skillPlayDataDictionary[id], onClick);
		}
		// 解放されるまでは使えない
		skill.SetInteractable(false, true);
	}

	private Skill GetSkill(int id)
	{
		return Array.Find(skillArray, skill => skill.ID == id);
	}

	private void AddUpgrade(UpgradeParent upgrade)
	{
		// Point changes recheck whether the upgrade is affordable, cost changes also refresh its
		// UI, and the current points are checked at once.
		pointManager.OnUpdatePoint.AddListener(upgrade.CheckUpgrade);
		GameLogic.OnUpdatePlayerUpgradeCost += () => UpdateUpgrade(upgrade);
		upgrade.CheckUpgrade(pointManager.OwnPoint);
	}

	private void UpdateUpgrade(UpgradeParent upgrade)
	{
		// Refreshes the UI, then rechecks affordability with the current points.
		upgrade.UpdateUI();
		upgrade.CheckUpgrade(pointManager.OwnPoint);
	}

	/// <summary>
	/// 保存して全アップグレードに適用する
	/// </summary>
	private void ChangeUpgradeUpCount(UpCountType upCountType)
	{
		// Saved on every change, including the initial call from Start.
		DataManager.Save(Const.PlayerUpCountTag, upCountType);
		var upCount = upCountType.ToUpCount();
		upgradeAldafen.SetUpCount(upCount);
		UpdateUpgrade(upgradeAldafen);
		foreach (var upgrade in skillUpgradeDictionary.Values)
		{
			upgrade.SetUpCount(upCount);
			UpdateUpgrade(upgrade);
		}
	}

	/// <summary>
	/// レベルに応じてアルダフェンを進化させ, スキルを解放する
	/// </summary>
	private void UpdateAldafenLevel(int level, bool isShowEvolution)
	{
		var state = AldafenState.Default;
		var lockLevels = new[] { Const.SkillLockLevelLaser, Const.SkillLockLevelMachineGun, Const.SkillLockLevelPowerUp, Const.SkillLockLevelCritical, Const.SkillLockLevelPointUp, Const.SkillLockLevelCutter };
		// Lock levels are read in skill id order, and the loop stops at the first one not met, so
		// the levels must ascend; state becomes the index of the last one met plus one.
		for (int i = 0; i < lockLevels.Length; i++)
		{
			if (level < lockLevels[i])
			{
				break;
			}
			// スキルの id は段階の値と同じ
			state = (AldafenState)(i + 1);
			// 解放したら使えるようにする
			if (skillUpgradeDictionary.ContainsKey(i + 1) && !skillUpgradeDictionary[i + 1].IsUnlocked)
			{
				// Unlock runs once per skill, and skills that are already unlocked are left alone.
				skillUpgradeDictionary[i + 1].Unlock();
				GetSkill(i + 1).SetInteractable(true);
			}
		}
		SingletonMonoBehaviour<Aldafen>.Instance.Upgrade(state, isShowEvolution);
		// Records the highest level reached.
		SingletonMonoBehaviour<StatisticsManager>.Instance.ReplaceMaxStatistics(StatisticsCategory.MaxAldafenLevel, level);
	}

	public int GetAldafenLevel()
	{
		return upgradeAldafen.Level;
	}

	public InfiniteFloat GetAldafenPower()
	{
		return power;
	}

	public void Begin()
	{
		spriteAnimator.SetTrigger("Begin");
	}

	public void SpeedUp()
	{
		SpeedUp(false);
	}

	/// <summary>
	/// Fast is set alongside SpeedUp, and SpeedDown clears both.
	/// </summary>
	public void SpeedUp(bool isFast)
	{
		spriteAnimator.SetBool("SpeedUp", true);
		spriteAnimator.SetBool("Fast", isFast);
		SingletonMonoBehaviour<Aldafen>.Instance.AnimationSpeedUp(true);
	}

	public void SpeedDown()
	{
		spriteAnimator.SetBool("SpeedUp", false);
		spriteAnimator.SetBool("Fast", false);
		SingletonMonoBehaviour<Aldafen>.Instance.AnimationSpeedUp(false);
	}

	public void ShotAnimation()
	{
		spriteAnimator.SetTrigger("Shot");
	}

	public void AnimationGlad()
	{
		spriteAnimator.SetTrigger("Glad");
	}

	public void GetCompanion()
	{
		spriteAnimator.SetTrigger("GetCompanion");
	}

	/// <summary>
	/// ボスの攻撃を受ける直前 (ボム確認中). ボスを倒せば ResetBeforeDead で戻る.
	/// </summary>
	public void DeadPrev()
	{
		// isDead blocks input until ResetBeforeDead, Restart or EndRetreat clears it.
		isDead = true;
		spriteAnimator.SetTrigger("DeadPrev");
	}

	/// <summary>
	/// ボスの攻撃が当たった: 倒れて敗北. 倒れる演出の終わりで StageManager.EndDefeat
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collider)
	{
		// Only hits during a boss attack, from an object whose root carries a Boss, are counted.
		if (!SingletonMonoBehaviour<StageManager>.Instance.IsBossAttacking || collider.transform.root.GetComponent<Boss>() == null)
		{
			return;
		}
		isDead = true;
		spriteAnimator.SetTrigger("Dead");
		SingletonMonoBehaviour<StageManager>.Instance.Defeat();
	}

	public void ResetBeforeDead()
	{
		isDead = false;
		spriteAnimator.SetTrigger("ResetBeforeDead");
	}

	public void DeadBoss()
	{
		spriteAnimator.SetTrigger("DeadBoss");
	}

	public void BeginRetreat()
	{
		isRetreating = true;
		spriteAnimator.SetTrigger("Retreat");
	}

	public void EndRetreat()
	{
		isRetreating = false;
		// Ending a retreat also clears isDead.
		isDead = false;
		spriteAnimator.SetTrigger("EndRetreat");
	}

	/// <summary>
	/// 敗北後の再開. 演出の後でステージを再開する.
	/// </summary>
	public void Restart()
	{
		isDead = false;
		spriteAnimator.SetTrigger("Restart");
		// Restart waits restartDelay seconds of scaled time before the stage resumes.
		this.CallWaitForSeconds(restartDelay, () => SingletonMonoBehaviour<StageManager>.Instance.BeginRestart());
	}

	/// <summary>
	/// 転生: 操作を止めて演出の後で収穫の演出に渡す
	/// </summary>
	public void Reincarnation()
	{
		isReincarnation = true;
		// Auto tap is switched off and has to be started again with BeginAutoTap.
		EndAutoTap();
		spriteAnimator.SetTrigger("Reincarnation");
		this.CallWaitForSeconds(reincarnationDelay, () => SingletonMonoBehaviour<GameManager>.Instance.OnEndReincarnationHarvest());
	}

	public void BeginAutoTap()
	{
		isAutoTap = true;
		// The timer is reset so the first auto tap fires one interval later.
		autoTapTimer = 0f;
	}

	public void EndAutoTap()
	{
		isAutoTap = false;
	}

	/// <summary>
	/// コスチューム (頭飾り) を着替えて, その効果をかけ直す
	/// </summary>
	public void ChangeCostume(int id, bool isInitialize)
	{
		var data = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CostumeData>(Const.CostumeDataSheet).Find(d => d.id == id);
		// Unknown ids are ignored and leave the current costume untouched.
		if (data == null)
		{
			return;
		}
		var executor = data.isHeadgear ? PowerUpExecutor.Headgear : PowerUpExecutor.Costume;
		var oldData = data.isHeadgear ? headgearData : costumeData;
		// The previous item of the same kind loses its effect first, except during Start, when
		// nothing has been applied yet.
		if (oldData != null && !isInitialize)
		{
			GameLogic.PowerDown(executor, oldData.id, oldData.powerUpCategory);
		}
		int level;
		// Costumes without a saved level count as level 1.
		if (!GameDataManager.GameData.costumeLevelDictionary.TryGetValue(id, out level))
		{
			level = 1;
		}
		GameLogic.PowerUp(executor, data.id, PowerUpState.Overwrite, data.powerUpCategory, GameLogic.Costume(data, level).ToFloat());

		if (data.isHeadgear)
		{
			headgearData = data;
		}
		else
		{
			costumeData = data;
			if (costume != null)
			{
				// The old costume object is destroyed before its replacement is created under
				// costumeParent.
				Destroy(costume.gameObject);
			}
			costume = Instantiate(Resources.Load<Costume>(string.Format("Costumes/{0}", data.folderName)), costumeParent);
		}
		// 頭飾りは今のコスチュームの位置に付け直す
		if (headgearData != null && costume != null)
		{
			var pivot = costume.HeadgearPivot;
			// Clears the pivot from back to front before attaching the headgear, so a costume
			// change re-attaches the current headgear to the new costume.
			for (int i = pivot.childCount - 1; i >= 0; i--)
			{
				Destroy(pivot.GetChild(i).gameObject);
			}
			Instantiate(Resources.Load<Transform>(string.Format("Costumes/{0}", headgearData.folderName)), pivot);
		}
	}
}
