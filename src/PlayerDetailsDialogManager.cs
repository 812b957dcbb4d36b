/*
 * Fills the player details dialog, which holds two copies of each view, one per entry of the
 * paired arrays. Awake writes the level, power, next evolution level, currency counts and both
 * characters' texts into the two copies. It adds one icon pair per reincarnation accessory, marked
 * by ownership. It then instantiates the current Aldafen prefab and, when a later state exists, a
 * black silhouette of the next one. The back button is hooked to Hide, ShowDialog loads the scene
 * additively, and OnClosed unloads it one frame after closing.
 */
using UnityEngine;
using UnityEngine.UI;
using Anima2D;
using UnityEngine.SceneManagement;

public class PlayerDetailsDialogManager : DialogManagerParent
{
    [SerializeField]
    private ReincarnationAccessoryIconNode nodePrefab;
    [SerializeField]
    private Text[] levelTextArray;
    [SerializeField]
    private Text[] statusTextArray;
    [SerializeField]
    private Text[] nextEvolutionTextArray;
    [SerializeField]
    private Text[] jkNameText;
    [SerializeField]
    private Text[] jkExpText;
    [SerializeField]
    private Text[] aldafenNameText;
    [SerializeField]
    private Text[] aldafenExpText;
    [SerializeField]
    private Text[] ownReincarnationPointTextArray;
    [SerializeField]
    private Text[] ownGameMoneyTextArray;
    [SerializeField]
    private Text[] ownTagCountTextArray;
    [SerializeField]
    private Text[] ownCostumeTicketCountTextArray;
    [SerializeField]
    private RectTransform[] contentArray;
    [SerializeField]
    private RectTransform[] aldafenPivotArray;
    [SerializeField]
    private RectTransform[] aldafenObjectArray;
    [SerializeField]
    private RectTransform[] nextAldafenPivotArray;
    [SerializeField]
    private RectTransform[] nextAldafenObjectArray;

    private static readonly int LevelTextFormatId = 24001;
    private static readonly int StatusTextFormatId = 24002;
    private static readonly int NextEvolutionTextFormatId = 24003;

    private void Awake()
    {
        var gameData = GameDataManager.GameData;
        var characterDataArray = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<CharacterData>(Const.CharacterDataSheet);
        // Each format is filled once outside the loop and reused for both copies.
        var levelText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(LevelTextFormatId), SingletonMonoBehaviour<Player>.Instance.GetAldafenLevel());
        var statusText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(StatusTextFormatId), SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(SingletonMonoBehaviour<Player>.Instance.GetAldafenPower()));
        var nextEvolutionText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(NextEvolutionTextFormatId), SingletonMonoBehaviour<Aldafen>.Instance.GetNextEvoluctionLevel());
        for (int i = 0; i < 2; i++)
        {
            levelTextArray[i].text = levelText;
            statusTextArray[i].text = statusText;
            ownReincarnationPointTextArray[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.ToLocalizeInt(SingletonMonoBehaviour<ReincarnationPointManager>.Instance.OwnPoint);
            ownGameMoneyTextArray[i].text = GameMoneyWalletManager.OwnGameMoney.ToString();
            ownTagCountTextArray[i].text = gameData.bombItemCount.ToString();
            ownCostumeTicketCountTextArray[i].text = SingletonMonoBehaviour<CostumeTicketManager>.Instance.OwnCount.ToString();
            // Character sheet row 0 supplies the JK texts and row 1 the Aldafen texts, so the
            // sheet needs at least two rows in that order.
            jkNameText[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(characterDataArray[0].nameId);
            aldafenNameText[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(characterDataArray[1].nameId);
            jkExpText[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(characterDataArray[0].explanationId);
            aldafenExpText[i].text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(characterDataArray[1].explanationId);
            nextEvolutionTextArray[i].text = nextEvolutionText;
        }

        var reincarnationAccessoryDataArray = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance.GetBaseDataList<ReincarnationAccessoryData>(Const.ReincarnationAccessoryDataSheet);
        foreach (var data in reincarnationAccessoryDataArray)
        {
            // A node shows as owned when the accessory id has any entry in the level dictionary,
            // whatever its level.
            InstantiateNode(data, gameData.reincarnationAccessoryLevelDictionary.ContainsKey(data.id));
        }

        var aldafenState = SingletonMonoBehaviour<Aldafen>.Instance.State;
        var prefabTransform = Resources.Load<Transform>(SingletonMonoBehaviour<Aldafen>.Instance.GetPrefabName(aldafenState));

        // States before Cutter in enum order have a next state, reached by adding one to the enum
        // value; the state just before Cutter previews Cutter.
        if (aldafenState < AldafenState.Cutter)
        {
            var nextPrefabTransform = Resources.Load<Transform>(SingletonMonoBehaviour<Aldafen>.Instance.GetPrefabName(aldafenState + 1));

            for (int i = 0; i < 2; i++)
            {
                InstantiateAldafen(aldafenPivotArray[i].transform, prefabTransform);
                var nextInstance = InstantiateAldafen(nextAldafenPivotArray[i].transform, nextPrefabTransform);
                // Both sprite types are painted black, so the next form shows only as a silhouette
                // whichever renderer its parts use.
                nextInstance.FindAllChildrensComponent<SpriteMeshInstance>(t => t.color = Color.black);
                nextInstance.FindAllChildrensComponent<SpriteRenderer>(t => t.color = Color.black);
            }
        }
        else
        {
            for (int i = 0; i < 2; i++)
            {
                InstantiateAldafen(aldafenPivotArray[i].transform, prefabTransform);
            }
            // With no next form, the current one moves to local x 0 and the next-form objects are
            // hidden.
            foreach (var rect in aldafenObjectArray)
            {
                rect.SetLocalPositionX(0);
            }
            foreach (var rect in nextAldafenObjectArray)
            {
                rect.gameObject.SetActive(false);
            }
        }

        SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
    }

    private Transform InstantiateAldafen(Transform parent, Transform prefab)
    {
        // Clones the prefab under the given pivot and moves each visited child to the Dialog
        // layer, so cameras that cull by layer treat it like the rest of the dialog.
        Transform instance = Instantiate(prefab, parent);
		instance.AllChildrens(t =>
		{
			t.gameObject.layer = LayerMask.NameToLayer("Dialog");
		});
		return instance;
	}

    private void InstantiateNode(ReincarnationAccessoryData data, bool hasItem)
    {
        // The icon is loaded once and shared by both copies.
        var sprite = data.LoadIcon();
        for (int i = 0; i < 2; i++)
        {
            Instantiate(nodePrefab, contentArray[i]).Initialize(sprite, hasItem);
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
            SceneManager.UnloadSceneAsync("PlayerDetailsDialog");
        });
    }

    public static void ShowDialog()
    {
        DialogManager.ShowDialog(() =>
        {
            SceneManager.LoadSceneAsync("PlayerDetailsDialog", LoadSceneMode.Additive);
        }, DialogCategory.Other);
    }
}
