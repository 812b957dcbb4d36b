/*
 * Renders one day's slot of a daily login bonus. Initialize picks the single icon to show and the
 * reward text from the bonus category, and formats the day label through LanguageManager. It also
 * shows the received stamp when the day is already claimed. The received flag is kept so UpdateUI
 * can reapply the stamp later. Receive marks the slot claimed and reveals the stamp without
 * sending the ImmediateShow trigger.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ログインボーナスのノードスクリプト
/// </summary>
public class DailyBonusNode : MonoBehaviour {

    /// <summary>
    /// アイコンの画像のリスト
    /// </summary>
    [SerializeField]
    private Image[] iconArray;

    /// <summary>
    /// 日付を表示するテキスト
    /// </summary>
    [SerializeField]
    private Text dayText;

    /// <summary>
    /// 報酬を表示するテキスト
    /// </summary>
    [SerializeField]
    private Text bonusText;

    /// <summary>
    /// 報酬を受け取った
    /// </summary>
    [SerializeField]
    private Animator receivedAnimator;

    /// <summary>
    /// 受け取った
    /// </summary>
    private bool isReceived;


    /// <summary>
    /// Key passed to GetWordUI for the day label; the returned format string receives the day as
    /// {0}, either as Chinese numerals or as a plain integer.
    /// </summary>
    private static readonly int DayTextFormatId = 7001;
    /// <summary>
    /// 初期化する
    /// </summary>
    /// <param name="data">報酬のデータ</param>
    /// <param name="day">日付</param>
    /// <param name="isReceived">報酬を受け取ったか</param>
    public void Initialize(BonusData data, int day, bool isReceived) {

        this.isReceived = isReceived;

        // index picks the one entry of iconArray to activate; if it is not below iconArray.Length,
        // the loop below leaves every icon hidden.
        int index = 0;
        switch (data.BonusPresentCategory) {
            case BonusPresentCategory.GameMoney:
                index = 1;
                // Counted rewards show their value rounded by Mathf.RoundToInt, so 2.6 is
                // displayed as 3.
                bonusText.text = Mathf.RoundToInt(data.value).ToString();
                break;
            case BonusPresentCategory.Bomb:
                index = 2;
                bonusText.text = Mathf.RoundToInt(data.value).ToString();
                break;
            case BonusPresentCategory.CostumeTicket:
                index = 3;
                bonusText.text = Mathf.RoundToInt(data.value).ToString();
                break;

            // Points rewards and any category not listed above share icon 0. Their value is first
            // converted through GameLogic using StageManager's current StageCount, so the text
            // depends on the stage at the moment Initialize runs.
            case BonusPresentCategory.ImmediatelyEarnPoints:
            default:
                index = 0;
                bonusText.text = SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(
                    GameLogic.BonusImmediatelyEarnPointsExcludingMagnification(SingletonMonoBehaviour<StageManager>.Instance.StageCount, data.value));
                break;
        }


        // Afterwards exactly one icon is active, the one whose position equals index, as long as
        // index is within range.
        for (int i = 0; i < iconArray.Length; i++) {
            iconArray[i].gameObject.SetActive(i == index);
        }

        // Languages flagged IsChineseCharacters get the day through ToChineseNumerals; all others
        // get the integer itself in the same format string.
        if( SingletonMonoBehaviour<LanguageManager>.Instance.IsChineseCharacters ){
            dayText.text = string.Format(
                SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(DayTextFormatId),
                day.ToChineseNumerals());

        }else{
            dayText.text = string.Format(
                SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(DayTextFormatId),
                day);
        }

        receivedAnimator.gameObject.SetActive(isReceived);
        // The trigger is sent only when the stamp is really active in the hierarchy, which also
        // requires its parents to be active; with isReceived false the stamp is simply hidden.
        if (receivedAnimator.gameObject.activeInHierarchy) {
            receivedAnimator.SetTrigger("ImmediateShow");
        }
    }

    

    /// <summary>
    /// 受け取り状態に合わせて表示を更新する
    /// </summary>
    public void UpdateUI() {
        receivedAnimator.gameObject.SetActive(isReceived);
        // Reapplies the stored isReceived flag in the same way as the end of Initialize, so it is
        // only meaningful after Initialize has run.
        if (isReceived && receivedAnimator.gameObject.activeInHierarchy) {
            receivedAnimator.SetTrigger("ImmediateShow");
        }
    }

    /// <summary>
    /// 報酬を受け取った
    /// </summary>
    public void Receive() {
        // Only activates the stamp object; no ImmediateShow trigger is sent here, so its animator
        // starts from its default state.
        isReceived = true;
        receivedAnimator.gameObject.SetActive(true);
    }
}
