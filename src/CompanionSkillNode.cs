/*
 * Fills one skill row in the companion details list. It shows the skill's name, a description
 * built from its status category and magnification, the level that grants it, and a lock overlay
 * while the skill is not yet learned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompanionSkillNode : MonoBehaviour
{

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text explanationText;

    [SerializeField]
    private Text levelText;

    [SerializeField]
    private RectTransform lockObject;

    private readonly static int ExplanationTextFormatId = 4001;

    private readonly static int LevelTextFormatId = 4002;

    public void Initialize(CompanionSkillData skillData, bool hasSkill)
    {
        // The magnification is formatted according to the skill's power-up category, and that text
        // fills the explanation format together with the category's status name.
        var magnificationText = GameLogic.ToStatusString(skillData.magnification, skillData.powerUpCategory);
        nameText.text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(skillData.nameId);
        explanationText.text = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(ExplanationTextFormatId)
                                            , skillData.powerUpCategory.ToStatusName()
                                            , magnificationText
                                            );
        levelText.text = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(LevelTextFormatId), skillData.level);
        // hasSkill is worked out by the caller from the companion's level, and the lock shows only
        // when it is false.
        lockObject.gameObject.SetActive(!hasSkill);
    }
}
