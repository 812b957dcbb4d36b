/*
 * Asks whether to take the comeback bonus, showing the amount and the time away in two identical
 * text copies. ShowDialog stores the yes and no callbacks in LocalCacheManager before loading the
 * scene, and the dialog reads them back. OnYes runs the yes callback and closes at once, while the
 * no callback runs from OnClosed. The text is rebuilt when the app resumes after a pause.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ComebackBonusConfirmDialogManager : DialogManagerParent {

    /// <summary>
    /// Cache keys shared by ShowDialog, which saves the callbacks, and the loaded dialog, which
    /// reads them.
    /// </summary>
    private readonly static string YesCallbackTag = "YesCallback";

    private readonly static string NoCallbackTag = "NoCallback";

    [SerializeField]
    private Text[] bonusTextArray;

    [SerializeField]
    private Text[] timeDiffTextArray;

    private readonly static int BonusTextFormatId = 2001;

    private readonly static int TimeDiffTextFormatId = 2002;

    private bool isPause = false;

    private void Awake()
    {
        UpdateBonus();
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    private void UpdateBonus()
    {
        var gameData = GameDataManager.GameData;
        var power = SingletonMonoBehaviour<CompanionManager>.Instance.GetCompanionsPowerExcludingActiveSkill();
        var timeDiff = gameData.comebackBonusTimeDiff;
        // The bonus depends on companion power without active skills, the current stage count and
        // the stored time difference.
        var bonus = GameLogic.ComebackBonus(power, gameData.stageCount, timeDiff);
        var bonusText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(BonusTextFormatId), SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(bonus));
        var timeDiffString = SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizedTimeString(timeDiff, false, true, true, true, true);
        var timeDiffText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(TimeDiffTextFormatId), timeDiffString);

        for(int i = 0; i < 2; ++i)
        {
            bonusTextArray[i].text = bonusText;
            timeDiffTextArray[i].text = timeDiffText;
        }
    }

    public void OnYes()
    {
        // isClosing comes from the parent class. Once closing has started, further taps are
        // ignored.
        if(isClosing)
        {
            return;
        }

        // The back-button action is discarded without being run. Then the yes callback runs and
        // the dialog is hidden and unloaded right away, with no one-frame wait.
        SingletonMonoBehaviour<BackButtonManager>.Instance.DestroyOneAction();
        LocalCacheManager.Load<Action>(YesCallbackTag)();
        DialogManager.HideDialog();
        SceneManager.UnloadSceneAsync("ComebackBonusConfirmDialog");
    }

    public void OnNo()
    {
        if(isClosing)
        {
            return;
        }

        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed()
    {
        this.CallWaitForOneFrame(() =>
        {
            // The no callback runs only after closing has finished and one frame has passed.
            LocalCacheManager.Load<Action>(NoCallbackTag)();
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("ComebackBonusConfirmDialog");
        });
    }

    public static void ShowDialog(Action yesCallback, Action noCallback)
    {
        DialogManager.ShowDialog(() =>
        {
            LocalCacheManager.Save(YesCallbackTag, yesCallback);
            LocalCacheManager.Save(NoCallbackTag, noCallback);
            // 連続しての表示はないだろうが有り得る。その場合、現状は多重ロードして片方dontDestroyとなる。
            SceneManager.LoadSceneAsync("ComebackBonusConfirmDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }

    /// <summary>
    /// Pausing only sets a flag. On the resume that follows a pause, the texts are rebuilt one
    /// frame later from the game data as it stands then.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if(pauseStatus)
        {
            // UIは普通窓に行くので更新しとく必要がない。
            isPause = true;
        }else if(isPause)
        {
            isPause = false;
            this.CallWaitForOneFrame(() => UpdateBonus());
        }
    }
}
