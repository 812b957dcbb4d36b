/*
 * Shows one companion at a given level: name, description, level, a status value and its skills,
 * each written into two identical UI copies, plus a display model under every pivot. ShowDialog
 * saves the companion data, evolution data and level in LocalCacheManager before loading the scene
 * additively. Awake reads those values back, so the saves must come first. Closing pops the
 * back-button action, and OnClosed unloads the scene a frame later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CompanionDetailsDialogManager : DialogManagerParent {
    /// <summary>
    /// Cache keys that carry ShowDialog's arguments over to Awake in the newly loaded scene.
    /// </summary>
    private readonly static string CompanionDataTag = "CompanionID";

    private readonly static string CompanionEvolutionDataTag = "CompanionEvolutionID";

    private readonly static string LevelTag = "CompanionLevel";

    private readonly static int LevelTextFormatId = 3001;

    private readonly static int StatusTextFormatId = 3002;

    [SerializeField]
    private CompanionSkillNode skillNodePrefab;

    [SerializeField]
    private RectTransform[] contentArray;

    [SerializeField]
    private Text[] nameTextArray;

    [SerializeField]
    private Text[] explanationTextArray;

    [SerializeField]
    private Text[] levelTextArray;

    [SerializeField]
    private Text[] statusTextArray;

    [SerializeField]
    private RectTransform[] companionPivotArray;

    private void Awake()
    {
        // スキルデータをまとめる
        var companionData = LocalCacheManager.Load<CompanionData>(CompanionDataTag);
        var companionEvolutionData = LocalCacheManager.Load<CompanionEvolutionData>(CompanionEvolutionDataTag);
        // Only skill and evolution rows belonging to this companion are kept, in sheet order.
        var skillDataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CompanionSkillData>(Const.CompanionSkillDataSheet)
                            .FindAll((data) => data.companionId == companionData.id);
        var evolutionDataList = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CompanionEvolutionData>(Const.CompanionEvolutionDataSheet)
                           .FindAll((data) => data.companionId == companionData.id);
        int level = LocalCacheManager.Load<int>(LevelTag);

        var levelText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(LevelTextFormatId), level);
        // The status value is the supporter attack at this level multiplied by the companion's
        // shot interval.
        var statusText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(StatusTextFormatId)
                                       , GameLogic.SupporterAttack(companionData.id, level, evolutionDataList) * companionData.shotInterval);
        for(int i = 0; i < 2; ++i) {
            // The name comes from the evolution data and the explanation from the base companion
            // data.
            nameTextArray[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(companionEvolutionData.nameId);
            explanationTextArray[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(companionData.explanationId);
            levelTextArray[i].text = levelText;
            statusTextArray[i].text = statusText;

            foreach(var skillData in skillDataList)
            {
                // A skill counts as learned when its level is at or below the companion's. At
                // level 5, a level 3 skill is unlocked and a level 10 skill shows its lock.
                Instantiate(skillNodePrefab, contentArray[i]).Initialize(skillData, skillData.level <= level);
            }
        }
        InstantiateCompanion(companionEvolutionData);
        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    private void InstantiateCompanion(CompanionEvolutionData data)
    {
        // The prefab is loaded from Resources by the evolution's prefab name.
        var prefab = Resources.Load<Companion>(string.Format("Companions/{0}", data.prefabName));
        foreach(var pivot in companionPivotArray)
        {
            var companionObject = Instantiate(prefab, pivot);
            TransformExtensions.AllChildrens(companionObject.transform, (t) =>
            {
                // Every transform reached by AllChildrens is put on the Dialog layer.
                t.gameObject.layer = LayerMask.NameToLayer("Dialog");
            });
            // companionObject is the Companion component, so Destroy removes only that component.
            // The instantiated objects stay under the pivot as a model.
            Destroy(companionObject);
        }
    }

    public void OnClose()
    {
        SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
    }

    public void OnClosed()
    {
        this.CallWaitForOneFrame(() =>
        {
            DialogManager.HideDialog();
            SceneManager.UnloadSceneAsync("CompanionDetailsDialog");
        });
    }

    public static void ShowDialog(CompanionData companionData, CompanionEvolutionData companionEvolutionData, int level)
    {
        DialogManager.ShowDialog(() =>
        {
            LocalCacheManager.Save(CompanionDataTag, companionData);
            LocalCacheManager.Save(CompanionEvolutionDataTag, companionEvolutionData);
            LocalCacheManager.Save(LevelTag, level);
            // 連続しての表示はないだろうが有り得る。その場合、現状は多重ロードして片方dontDestroyとなる。
            SceneManager.LoadSceneAsync("CompanionDetailsDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
