using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// In-game skills.
/// ゲーム中のスキル
/// </summary>
public class Skill : MonoBehaviour
{
	// ID
	[SerializeField] private int id;

	// Icon
	[SerializeField] private Image [] iconArray;

	[SerializeField] private Image[] cooldownGaugeArray;   // Cooldown
	[SerializeField] private Image[] buffGaugeArray;       // Buff

	[SerializeField] private Button[] buttonArray;
	[SerializeField] private GameObject [] effectArray;    // Circle that receives light. 
														   // 光が当たる円

	// 使用時・クールダウン終了時のイベント
	[SerializeField] private UnityEvent onUseOrRecovery;

	// 他のスキル使用時のクールタイム
	[SerializeField] private float fastCooldownTime = 0.5f;

	// クールタイム
	private float cooldownTime;

	// 持続時間
	private float effectiveTime;

	// 終了時のコールバック
	private System.Action onEnd;

	// クールダウンの再生時間（ゲーム中にスキルのクールダウンが変化したとき用）
	private Coroutine cooldownCoroutine;
	private Coroutine buffCoroutine;

	// 効果終了時のコールバック
	private System.Action buffCallback = ActionExtensions.EmptyAction;

	// リアルタイムでのスキルの再生状況
	private SkillPlayData skillPlayData;

	// 使用可能かどうか
	private bool isInteractable = false;

	// バフ効果中は他のスキル予発動によるreductionをしない
	private bool isUsingBuff = false;

	// アプリの一時停止中かどうか
    private bool isPause = false;

	public int ID { get { return id; } }
	public float EffectiveTime { get { return effectiveTime; } }
	public SkillPlayData SkillPlayData { get { return skillPlayData; } }
	public bool IsUsingBuff { get { return isUsingBuff; } }
	/// <summary>
	/// Cooldown is measured from the time recorded in skillPlayData rather than from the gauge, so
	/// the remainder can be recomputed at any moment.
	/// </summary>
	public bool IsCooldowning { get { return cooldownTime - skillPlayData.GetElapsedTime() > 0; } }
	public float CooldowningTime { get { return cooldownTime - skillPlayData.GetElapsedTime(); } }

	void Awake()
	{
		// I hide it first.
        //初期状態では隠しておく
        foreach (Image icon in iconArray)
        {
        	icon.gameObject.SetActive(false);
        }
	}

	public void Initialize(SkillPlayData skillPlayData, UnityAction onClick)
	{
		// An effective time of -1 means there is no buff, so using the skill goes straight to
		// cooldown.
		Initialize(skillPlayData, -1, onClick, () => { });
	}

	public void Initialize(SkillPlayData skillPlayData, float effectiveTime, UnityAction onClick, System.Action onEnd)
	{
		// Register
		//登録
		_UpdateCooldownTime();

		// Changes to cooldown length made elsewhere reach this skill through this event.
		GameLogic.OnUpdateSkillCooldownTime += UpdateCooldownTime;

		this.effectiveTime = effectiveTime;
		this.onEnd = onEnd;
		// Register event of button.
		// ボタンのイベント登録
		foreach (Button button in buttonArray)
		{
			button.onClick.AddListener(onClick);
		}

		this.skillPlayData = skillPlayData;
	}

	/// <summary>
	/// Update the cooldown time.
	/// クールタイムを更新する
	/// </summary>
	private void UpdateCooldownTime()
	{
		_UpdateCooldownTime();

		// Before the skill is usable, or while a buff runs, only the new length is stored.
		// Otherwise the running gauge restarts against the new length.
		if (!isInteractable || isUsingBuff)
		{
			return;
		}

		// If the skill is used. (Possible to use.)
		// スキルを使用していたら（使用可能状態だったら）
		ReturnCooldown();
		return;
	}

	private void _UpdateCooldownTime()
	{
		cooldownTime = GameLogic.SkillCooldownTime(id);
	}

	public void UpdateEffectiveTime(float effectiveTime)
	{
		this.effectiveTime = effectiveTime;
	}

	/// <summary>
	/// Is interactable.
	/// 使用可能状態か
	/// </summary>
	/// <param name="interactable">IsEnable.</param>
	public void SetInteractable(bool interactable, bool isInitialize = false)
	{
		// Even when the skill is allowed, the button stays off while a cooldown remains.
		bool isEnable = interactable && !IsCooldowning;
		// Interaction setting.
		// インタラクション設定
		foreach (Button button in buttonArray)
		{
			button.interactable = isEnable;
		}

		// Light setting.
		// 光設定
		foreach (GameObject effect in effectArray)
		{
			effect.SetActive(isEnable);
		}

		// Enabling resets the gauges and then resumes any remaining cooldown, which switches the
		// button off again.
		if (interactable)
		{
			// Initialization of available state.
			//使用可能状態の初期化
			isInteractable = true;
			// Gauge of cooldown initialize.
			// クールダウンや効果を持続させるためのゲージの初期化
			foreach (Image gauge in cooldownGaugeArray)
			{
				gauge.fillAmount = 0;
			}
			foreach (Image gauge in buffGaugeArray)
			{
				gauge.fillAmount = 0;
			}
			foreach (Image icon in iconArray)
			{
				icon.gameObject.SetActive(true);
			}

			// If the skill is used. (Possible to use.）

			ReturnCooldown();
		}
		else
		{
			// If you do not use it, close the cooldown.
			// 使用できなかったらクールダウンを閉じます
			foreach (Image gauge in cooldownGaugeArray)
			{
				gauge.fillAmount = 1;
			}
			foreach (Image gauge in buffGaugeArray)
			{
				gauge.fillAmount = 0;
			}
		}
	}

	/// <summary>
	/// Use Skill.
	/// スキルが使われました
	/// </summary>
	public void OnUseSkill()
	{
		// While the player cannot act, using the skill has no effect at all.
		if (!Player.Instance.IsActionable)
		{
			return;
		}

		// Now I record it on the skill timer.

		//現在をスキルのタイマーに記録する
		skillPlayData.SetNow(Mathf.Max(effectiveTime, 0));
		onUseOrRecovery.Invoke();

		// Hide the light.
		//光を隠す
		foreach (GameObject effect in effectArray)
		{
			effect.SetActive(false);
		}

		// With a buff, cooldown resumes only after the buff ends. Time is counted from use, so
		// part of it may already have passed.
		if (effectiveTime > 0) {
			// If there is duration.
			//持続時間があったら

			BeginBuff(effectiveTime, () => 
			{
				// End the buff action when the duration is over.
				//効果が終わったとき
				onEnd();
				bool isInCooldown = ReturnCooldown();
				// The cooldown already ran out during the buff, so the skill is enabled directly.
				if (!isInCooldown)
				{
					SetInteractable(true);
				}
			});
		}
		else
		{
			// Begin cooldown
			//クールダウン開始
			BeginCooldown(cooldownTime);
		}
	}

	/// <summary>
	/// 他のスキルが使用されました
	/// </summary>
	public void OnUsedOtherSkill()
	{
		// Button 0 stands for all buttons. Only a usable skill gets the short lockout.
		if (!buttonArray[0].interactable)
		{
			return;
		}

		foreach (Button button in buttonArray)
		{
			button.interactable = false;
		}
		foreach (Image gauge in cooldownGaugeArray)
		{
			gauge.fillAmount = 1;
		}
		// This is stored as cooldownCoroutine, so a real cooldown starting later cancels the
		// lockout.
		cooldownCoroutine = this.CallWaitForSeconds(fastCooldownTime, () => 
		{
			// ゲージの初期化
			foreach (Image gauge in cooldownGaugeArray)
			{
				gauge.fillAmount = 0;
			}
			// 使用可能
			SetInteractable(true);

			// ゲージ一定になったら使えるようにしたエフェクト発動
			onUseOrRecovery.Invoke();
		});
	}

	public void Restart(bool interactable)
	{
		SetInteractable(interactable);
		if (!interactable)
		{
			return;
		}

		ReturnCooldown();
	}

	private bool ReturnCooldown()
	{
		// For example, with a 10 s cooldown and 4 s elapsed, t is 6 and the gauge starts at 0.6
		// fill, then drains to 0.
		float t = cooldownTime - skillPlayData.GetElapsedTime();
		if (t > 0)
		{
			 BeginCooldown(t, (cooldownTime - t) / cooldownTime);
			return true;
		}
		return false;
	}

	private void BeginCooldown(float cooldown, float percentage = 0)
	{
		// Disable the button.
		//ボタンを利用不可状態にする
		foreach (Button button in buttonArray)
		{
			button.interactable = false;
		}

		// If it is already playing, stop.
		// 既に再生中だったら、止める
		this.SafeStopCoroutine(cooldownCoroutine);
		cooldownCoroutine = this.CallLerpSmooth(cooldown, (float t) => 
		{
			foreach (Image gauge in cooldownGaugeArray)
			{
				gauge.fillAmount = 1.0f - Mathf.Lerp(percentage, 1.0f, t);
			}

		}, () => 
		{
		   	SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_17_skill_recover", 0, 1.0f, 1.0f);
			// 使用可能状態に戻す
			SetInteractable(true);
			// When the cooldown ends, the effect is performed.
			//クールダウンが終了したら、エフェクト実施
			onUseOrRecovery.Invoke();
		});
	}

	/// <summary>
	/// Activate the effect.
	/// スキルの効果発動
	/// </summary>
	private void BeginBuff(float effectiveTime, System.Action callback)
	{
		isUsingBuff = true;

		// コールバック
		buffCallback = () =>
		{
			isUsingBuff = false;
			callback();
			buffCallback = ActionExtensions.EmptyAction;

			// ゲージの初期化
			foreach (Image gauge in buffGaugeArray)
			{
				gauge.fillAmount = 0;
			}
		};

		// Disable the button.
		//ボタンを利用不可状態にする
		foreach (Button button in buttonArray)
		{
			button.interactable = false;
		}

		// If it is already playing, stop.
		// 既に再生中だったら、止める
		this.SafeStopCoroutine(buffCoroutine);
		buffCoroutine = this.CallLerpSmooth(effectiveTime, (float t) =>
		{
			foreach (Image gauge in buffGaugeArray)
			{
				gauge.fillAmount = 1.0f - t;
			}
		}, buffCallback);
	}

	/// <summary>
	/// Return the cooldown.
	/// クールダウンを戻します
	/// </summary>
	public void Recovery()
	{
		if (!IsCooldowning)
		{
			return;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Sounds/SE/se_17_skill_recover", 0, 1.0f, 1.0f);
		skillPlayData.Reset();
		this.SafeStopCoroutine(cooldownCoroutine);
		// During a buff the button stays off, and the end of the buff enables it.
		if (isUsingBuff)
		{
			return;
		}
		SetInteractable(true);
	}

	/// <summary>
	/// Immidiates the end.
	/// 即終わらせる
	/// </summary>
	public void ImmidiateEnd()
	{
		this.SafeStopCoroutine(buffCoroutine);
		this.SafeStopCoroutine(cooldownCoroutine);
		// The end-of-buff work runs now, even though its coroutine was stopped.
		buffCallback();
	}

	/// <summary>
	/// After a pause, the remaining cooldown is recomputed from the recorded time.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (!isInteractable)
		{
			return;
		}

		if (pauseStatus)
		{
			isPause = true;
		}
		else
		{
			if (isPause)
			{
				isPause = false;

				if (!isUsingBuff)
				{
					bool isInCooldown = ReturnCooldown();
					if (!isInCooldown)
					{
						// If the cooldown ran out during the pause, the stale gauge is stopped and
						// the skill is enabled on the next frame.
						this.SafeStopCoroutine(cooldownCoroutine);
						this.CallWaitForOneFrame(() => 
						{
							SetInteractable(true);
						});
					}
				}
			}
		}
	}
}
