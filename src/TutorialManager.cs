/*
 * Moves the tutorial guide forward one step at a time. It shows the guide pair for the new step
 * and hides the pair for the previous step. Each Begin method picks its step from whether the menu
 * is open and which tab is open. ShowGuid ignores steps at or before the last one unless immediate
 * is set, and records the step it reaches in GameData.
 */
using UnityEngine;

/// <summary>
/// チュートリアルのガイド表示を管理するマネージャー
/// </summary>
public class TutorialManager : SingletonMonoBehaviour<TutorialManager> {
	[SerializeField] private RectTransform[] guidLandscapeArray;     // ガイド
	[SerializeField] private RectTransform[] guidPortraitArray;      // ガイド

	private TutorialType prevType = TutorialType.None;
	public TutorialType Type { get { return prevType; } }

	// ガイドを登録する
	public void SetGuid(TutorialType type, RectTransform guidLandscape, RectTransform guidPortrait) {
		// The arrays are indexed by the step's numeric value, so they must be long enough for
		// every step that is registered.
		guidLandscapeArray[(int)type] = guidLandscape;
		guidPortraitArray[(int)type] = guidPortrait;
	}

	// Start Tutorial
	public void BeginUpgradeAldafen() {
		// If the menu is open on tab index 0, the guide points at the upgrade button; on any other
		// tab it points at the tab button; if the menu is closed it points at the menu button.
		if (SingletonMonoBehaviour<MenuManager>.Instance.IsOpen) {
			if (SingletonMonoBehaviour<MenuManager>.Instance.OpenIndex == 0) {
				SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenUpgradeButton);
			} else {
				SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenTabButton);
			}
		} else {
			SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.UpgradeAldafenMenuButton);
		}
	}

	public void BeginCostumeGacha() {
		if (SingletonMonoBehaviour<MenuManager>.Instance.IsOpen) {
			if (SingletonMonoBehaviour<MenuManager>.Instance.OpenIndex == 4) {
				SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaDialogButton);
			} else {
				SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaTabButton);
			}
		} else {
			SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaMenuButton);
		}
	}

	public void BeginReincarnationAccessoryGacha() {
		if (SingletonMonoBehaviour<MenuManager>.Instance.IsOpen) {
			if (SingletonMonoBehaviour<MenuManager>.Instance.OpenIndex == 2) {
				SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.ReincarnationAccessoryGachaGachaButton);
			} else {
				SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.ReincarnationAccessoryGachaTabButton);
			}
		} else {
			SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.ReincarnationAccessoryGachaMenuButton);
		}
	}

	// チュートリアル中の表示するガイドを設定する
	public void ShowGuid(TutorialType type, bool immediate = false) {
		// Steps are compared by enum order, so a call with an earlier or equal step does nothing.
		// Setting immediate allows going back or showing the same step again.
		if (prevType >= type && !immediate) {
			// 同じか後のステップに一度進んでいたらスキップ（飛ばしはありえるため）
			return;
		}

		// 以前のガイドを非表示にする
		if (prevType != TutorialType.None && 
		    prevType != TutorialType.EndUpgradeAldafen &&		prevType != TutorialType.EndCostumeGacha &&		prevType != TutorialType.EndReincarnationAccessoryGacha) {
			// None and the three End steps are never looked up in the guide arrays.
			guidLandscapeArray[(int)prevType].gameObject.SetActive(false);
			guidPortraitArray[(int)prevType].gameObject.SetActive(false);
		}

		// ガイドを表示する
		if (type != TutorialType.None && 
		    type != TutorialType.EndUpgradeAldafen &&			type != TutorialType.EndCostumeGacha &&			type != TutorialType.EndReincarnationAccessoryGacha) {
      		guidLandscapeArray[(int)type].gameObject.SetActive(true);
			guidPortraitArray[(int)type].gameObject.SetActive(true);
		}
		 
		prevType = type;
		// Keeps GameData's lastTutorialType equal to the current step.
		GameDataManager.GameData.lastTutorialType = prevType;
	}
}
