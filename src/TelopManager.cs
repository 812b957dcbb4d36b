/*
 * Shows scrolling info banners on two animator and text pairs, for both regular bonus notices and
 * one-off telop messages. Two flags track what is on screen: a bonus keeps isEnableBonus set until
 * its gauge or its three-second wait ends, and a telop keeps isEnableTelop set for three seconds.
 * The banners are hidden only when neither flag is set. A telop shown during a bonus saves the
 * bonus text and puts it back when the telop ends. On an orientation change, visible banners snap
 * into place, or all banners are turned off when nothing is showing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

/// <summary>
/// 横に流れてくる情報表示するマネージャー
/// </summary>
public class TelopManager : MonoBehaviour
{
	private static readonly int InfoTextFormatId = 17001;

	/// <summary>
	/// 横に流れてくる情報
	/// </summary>
	[SerializeField] [FormerlySerializedAs("regularlyBonusInfoAnimatorArray")] private Animator[] telopAnimatorArray;
	[SerializeField] private Text[] infoTextArray;
	// ゲージ
	[SerializeField] private RectTransform[] gaugeObjectArray;
	[SerializeField] private Image[] gaugeArray;

	private bool isEnableBonus;
	private bool isEnableTelop;

	private string infoTextFormat;

	void Awake()
	{
		infoTextFormat = SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(InfoTextFormatId);
	}

	public void OnChangeDeviceOrientation(DeviceOrientation deviceOrientation)
	{
		if (isEnableBonus || isEnableTelop)
		{
			// ボーナス中なら
			foreach (Animator telopAnimator in telopAnimatorArray)
			{
				// Only animators that are visible get ImmediateShow; inactive ones are left as
				// they are.
				if (telopAnimator.gameObject.activeInHierarchy)
				{
					// インジケーター表示中に端末を回転させるとズレるので、一時的にAnimationの補間を無効にして回転
					telopAnimator.SetTrigger("ImmediateShow");
				}
			}
		}
		else
		{
			// ボーナス中でないなら非表示にしておく
			foreach (Animator telopAnimator in telopAnimatorArray)
			{
				telopAnimator.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 定期ボーナスの情報を表示する
	/// </summary>
	public void ShowRegularlyBonusInfo(RegularlyBonusData regularlyBonusData, BonusData bonusData)
	{
		isEnableBonus = true;

		string str = "";
		// Only for points earned at once is the explanation itself a format string. It is filled
		// with the points worked out from the current stage count and the bonus value.
		if (bonusData.BonusPresentCategory == BonusPresentCategory.ImmediatelyEarnPointsExcludingMagnification)
		{
			// 即時獲得ポイントの場合加算されたポイントを表示する
			str = string.Format(infoTextFormat, SingletonMonoBehaviour<LanguageManager>.Instance.getWord(regularlyBonusData.nameId), 
							string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.getWord(regularlyBonusData.explanationId), 
										  SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(GameLogic.BonusImmediatelyEarnPoints(SingletonMonoBehaviour<StageManager>.Instance.StageCount, bonusData.value))));
		}
		else
		{
			str = string.Format(infoTextFormat, SingletonMonoBehaviour<LanguageManager>.Instance.getWord(regularlyBonusData.nameId), SingletonMonoBehaviour<LanguageManager>.Instance.getWord(regularlyBonusData.explanationId));
		}
		// Only the first two entries are written, so both arrays need at least two elements.
		for (int i = 0; i < 2; ++i)
		{
			telopAnimatorArray[i].gameObject.SetActive(true);
			infoTextArray[i].text = str;
		}

		// 時間制限有りかどうか
		bool isShowGauge = (bonusData.BonusPresentCategory == BonusPresentCategory.PointUp    || bonusData.BonusPresentCategory == BonusPresentCategory.PlayerPower || 
			                bonusData.BonusPresentCategory == BonusPresentCategory.Critical    || bonusData.BonusPresentCategory == BonusPresentCategory.CompanionAttackSpeed);
		// コールバック
		System.Action callback = () => 
		{
			isEnableBonus = false;

			// If a telop is still running, hiding the banner is left to that telop's own timer.
			if (!isEnableTelop)
			{
				HideInfo();
			}
		};

		// Only the four time-limited categories show a gauge, which drains over
		// GameLogic.BonusEffectiveTime of the bonus value. All other bonuses end after a fixed
		// three seconds.
		if (isShowGauge)
		{
			// このボーナスが影響する時間制限が有った場合
			// ゲージ表示
			foreach (RectTransform gaugeObject in gaugeObjectArray)
			{
				gaugeObject.gameObject.SetActive(true);
			}
			this.CallLerpSmooth(GameLogic.BonusEffectiveTime(bonusData.value), (float t) => 
			{
				foreach (Image gauge in gaugeArray)
				{
					// t runs from 0 to 1, so the fill falls from full to empty; at t = 0.5 it is
					// 0.5.
					gauge.fillAmount = 1.0f - t;
				}
			}, () => 
			{
				// ゲージ非表示
				foreach (RectTransform gaugeObject in gaugeObjectArray)
				{
					gaugeObject.gameObject.SetActive(false);
				}
				callback();
			});
		}
		else
		{
			// このボーナスが影響する時間制限が無い場合
			// ゲージ非表示
			foreach (RectTransform gaugeObject in gaugeObjectArray)
			{
				gaugeObject.gameObject.SetActive(false);
			}
			// 三秒で消す(Animationの関係で)
			this.CallWaitForSeconds(3.0f, () => 
			{
				callback();
			});
		}
	}

	/// <summary>
	/// ボーナスの情報を非表示にする
	/// </summary>
	private void HideInfo()
	{
		foreach (Animator telopAnimator in telopAnimatorArray)
		{
			// 今アクティブにしているシーンのアニメーションだけ動かす
			// 非アクティブなシーンのアニメーションを動かしても動かず、非アクティブのままシーン切り替え時にアクティブになって表示される現象に対応
			if (telopAnimator.gameObject.activeInHierarchy)
			{
				telopAnimator.SetTrigger("Hide");
			}
		}
	}

	/// <summary>
	/// テロップ情報を表示する
	/// </summary>
	/// <param name="str">表示する文字列</param>
	/// <param name="callback">終了時のコールバック</param>
	public void ShowTelop(string str, System.Action callback)
	{
		isEnableTelop = true;

		// Saves whatever text is on screen, so it can be put back if a bonus is still active when
		// this telop ends.
		string tempStr = infoTextArray[0].text;

		for (int i = 0; i < 2; ++i)
		{
			telopAnimatorArray[i].gameObject.SetActive(true);
			infoTextArray[i].text = str;
		}

		// While a bonus is running, its gauge stays visible under the telop text.
		if (!isEnableBonus)
		{
			// ボーナスを表示していなかったら、ゲージを非表示にする
			foreach (RectTransform gaugeObject in gaugeObjectArray)
			{
				gaugeObject.gameObject.SetActive(false);
			}
		}

		// 三秒で消す(Animationの関係で)
		this.CallWaitForSeconds(3.0f, () => 
		{
			isEnableTelop = false;
			callback();

			if (isEnableBonus)
			{
				// 表示時間切れてボーナスを表示していたら、ボーナスの表示を表示する
				foreach (Text text in infoTextArray)
				{
					text.text = tempStr;
				}
			}
			else
			{
				HideInfo();
			}
		});
	}
}
