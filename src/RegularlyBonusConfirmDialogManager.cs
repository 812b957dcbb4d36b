/*
 * Confirms a periodic bonus. ShowDialog stores the bonus data and both callbacks in
 * LocalCacheManager under fixed tags and loads the dialog scene additively. Awake reads them back
 * to build the explanation text and choose an icon, so the tags used in ShowDialog and Awake must
 * match. Yes destroys the back-button action, runs the yes callback, then hides and unloads at
 * once. OnClosed instead runs the no callback, one deferred step later, before hiding and
 * unloading.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RegularlyBonusConfirmDialogManager : DialogManagerParent {
    private static readonly int ExplanationTextFormatId = 25001;
    private static readonly string RegularlyBonusDataTag = "RegularlyBonusData";
    private static readonly string BonusDataTag = "BonusData";
    private static readonly string YesCallbackTag = "YesCallback";
    private static readonly string NoCallbackTag = "NoCallback";

    [SerializeField]
    private Image[] iconArrayLandscape;

    [SerializeField]
    private Image[] iconArrayPortrait;

    [SerializeField]
    private Text[] explanationTextArray;

    private void Awake() {
        var regularlyBonusData = LocalCacheManager.Load<RegularlyBonusData>(RegularlyBonusDataTag);
        var bonusData = LocalCacheManager.Load<BonusData>(BonusDataTag);
        string explanationText;
        // For immediate points that ignore the multiplier, the bonus's own text is first formatted
        // with the point amount for the current stage and bonus value, then wrapped in the shared
        // explanation format. Every other category wraps the bonus text directly.
        if(bonusData.BonusPresentCategory == BonusPresentCategory.ImmediatelyEarnPointsExcludingMagnification) {
            string immediatelyBonusText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.getWord(regularlyBonusData.explanationId), SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(GameLogic.BonusImmediatelyEarnPoints(SingletonMonoBehaviour<StageManager>.Instance.StageCount, bonusData.value)));
            explanationText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(ExplanationTextFormatId), immediatelyBonusText);
        } else {
            explanationText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(ExplanationTextFormatId), SingletonMonoBehaviour<LanguageManager>.Instance.getWord(regularlyBonusData.explanationId));
        }
        foreach (var text in explanationTextArray) {
            text.text = explanationText;
        }

        // GameMoney shows icon 1 and Bomb shows icon 2. ImmediatelyEarnPoints and every other
        // category show icon 0, so ImmediatelyEarnPointsExcludingMagnification also gets icon 0.
        int iconIndex = 0;
        switch (bonusData.BonusPresentCategory) {
            case BonusPresentCategory.GameMoney:
                iconIndex = 1;
                break;
            case BonusPresentCategory.Bomb:
                iconIndex = 2;
                break;
            case BonusPresentCategory.ImmediatelyEarnPoints:
            default:
                iconIndex = 0;
                break;
        }
        // Only the icon at iconIndex stays active in each layout; iconArrayPortrait must be at
        // least as long as iconArrayLandscape, since both are indexed up to the landscape length.
        for(int i = 0; i < iconArrayLandscape.Length; i++) {
            iconArrayLandscape[i].gameObject.SetActive(i == iconIndex);
            iconArrayPortrait[i].gameObject.SetActive(i == iconIndex);
        }

        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    public void OnYes() {
        if(isClosing) {
            return;
        }
        // Yes finishes the dialog itself, hiding and unloading here right after the yes callback
        // instead of going through OnClosed.
        SingletonMonoBehaviour<BackButtonManager>.Instance.DestroyOneAction();
        LocalCacheManager.Load<System.Action>(YesCallbackTag).Invoke();
        DialogManager.HideDialog();
        SceneManager.UnloadSceneAsync(Const.RegularlyBonusConfirmDialog);
    }

    public void OnNo() {
        if(isClosing) {
            return;
        }
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed() {
        this.CallWaitForOneFrame(() => {
            LocalCacheManager.Load<System.Action>(NoCallbackTag).Invoke();
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync(Const.RegularlyBonusConfirmDialog);
        });
    }

    public static void ShowDialog(RegularlyBonusData regularlyBonusData, BonusData bonusData, System.Action yesCallback, System.Action noCallback) {
        DialogManager.ShowDialog(() => {
            LocalCacheManager.Save(RegularlyBonusDataTag, regularlyBonusData);
            LocalCacheManager.Save(BonusDataTag, bonusData);
            LocalCacheManager.Save(YesCallbackTag, yesCallback);
            LocalCacheManager.Save(NoCallbackTag, noCallback);
            SceneManager.LoadSceneAsync(Const.RegularlyBonusConfirmDialog, LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
