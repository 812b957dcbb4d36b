/*
 * Holds references to the Unity UI input fields and buttons of a debug options screen, one field
 * per control. Each reference is a private field marked SerializeField, so Unity serializes it
 * with the component and it is assigned in the Inspector rather than in code.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugOptionManager : MonoBehaviour
{
    /// <summary>
    /// These are text inputs. An Inspector slot left unassigned stays null, so any code that reads
    /// one of these needs it wired up first.
    /// </summary>
    [SerializeField] private InputField stageCountInputField;
    [SerializeField] private InputField phaseInputField;
    [SerializeField] private InputField pointInputField;
    [SerializeField] private InputField pointIndexInputField;
    [SerializeField] private InputField reincarnationPointInputField;
    [SerializeField] private InputField reincarnationPointIndexInputField;
    [SerializeField] private InputField clearedStageCountInputField;
    [SerializeField] private InputField costumeTicketInputField;
    [SerializeField] private InputField bombItemCountInputField;
    [SerializeField] private InputField gameMoneyInputField;
    [SerializeField] private InputField reincarnationCountInputField;

    /// <summary>
    /// Button references are set the same way as the input fields above, and passInputField is
    /// declared among them as an InputField.
    /// </summary>
    [SerializeField] private Button resetCompanionButton;
    [SerializeField] private Button resetReincarnationAccessoryButton;
    [SerializeField] private Button resetSkillLastPlayTimeButton;
    [SerializeField] private Button resetSkillButton;
    [SerializeField] private Button resetStatisticsButton;
    [SerializeField] private Button resetAchievementButton;
    [SerializeField] private Button resetMissionButton;
    [SerializeField] private Button rechooseMissionButton;
    [SerializeField] private Button resetCostumeButton;
    [SerializeField] private Button getCostumeButton;
    [SerializeField] private Button resetCutInButton;
    [SerializeField] private Button dataUploadButton;
    [SerializeField] private Button dataDownloadButton;
    [SerializeField] private InputField passInputField;
    [SerializeField] private Button backButton;
    [SerializeField] private Button resetButton;
}
