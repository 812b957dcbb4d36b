/*
 * Runs the costume gacha dialog. Awake filters the costume sheet down to drawable entries, fills
 * both copies of the UI with balances, costs and odds, and builds a list of headgear pairs that
 * the recommendation panel cycles through. A purchase button calls Gacha, which draws a costume,
 * raises its level or adds it, and stores the result dialog in closedAction. Gacha then spends the
 * money or tickets and starts OnClose. OnClosed, which runs after OnClose, shows the stored result
 * dialog and unloads this additive scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class CostumeGachaDialogManager : DialogManagerParent
{
	/// <summary>
	/// UI text ids passed to LanguageManager.GetWordUI; 37003 is a format string that takes a name,
	/// a status name and a status value.
	/// </summary>
	private static readonly int DetailsTextFormatId = 37001;
	private static readonly int PercentTextFormatId = 37002;
	private static readonly int RecomendTextFormatId = 37003;

	/// <summary>
	/// Indexes 0 and 1 of every paired array get the same content, so each array needs at least two
	/// entries; the two rarity arrays are read as three entries per index and need six.
	/// </summary>
	[SerializeField] private Text[]
		gameMoneyTextArray = default;
	[SerializeField] private Text[]
		gameMoneyCostTextArray = default;
	[SerializeField] private Button[]
		gachaButtonWithGameMoneyArray = default;

	[SerializeField] private Text[]
		costumeTicketTextArray = default;
	[SerializeField] private Text[]
		costumeTicketCostTextArray = default;
	[SerializeField] private Button[]
		gachaButtonWithCostumeTicketArray = default;
	[SerializeField] private Animator[]
		recomendHeadgearIconAnimatorArray = default;
	[SerializeField] private Animator[]
		recomendIconAnimatorArray = default;
	[SerializeField] private Transform[]
		recomendHeadgearIconPivotArray = default;
	[SerializeField] private Transform[]
		recomendIconPivotArray = default;
	[SerializeField] private Text[]
		recomendHeadgearTextArray = default;
	[SerializeField] private Text[]
		recomendTextArray = default;
	[SerializeField] private GameObject[]
		recomendHeadgearRarityArray = default;
	[SerializeField] private GameObject[]
		recomendRarityArray = default;

	[SerializeField] private Button[]
		detailsButtonArray = default;
	[SerializeField] private Text[]
		detailsButtonTextArray = default;
	[SerializeField] private Image[]
		detailsWindowArray = default;
	[SerializeField] private ScrollRect[]
		scrollRectArray = default;
	[SerializeField] private Text[]
		nameTextArray = default;
	[SerializeField] private Text[]
		percentTextArray = default;

	/// <summary>
	/// Two targets handed to the tutorial guide for the gacha button step.
	/// </summary>
	[SerializeField] private RectTransform[]
		gachaGuidArray = default;

	/// <summary>
	/// Pairs of headgear and partner costume for the recommendation panel; built once in Awake and
	/// walked in a cycle by OnUpdateRecomend.
	/// </summary>
	private List<Tuple<CostumeData, CostumeData>> recomendTupleList = new List<Tuple<CostumeData, CostumeData>>();
	/// <summary>
	/// Seconds since the last "Change" trigger; reset when it reaches 10.
	/// </summary>
	private float updateRecomendTimer = 0f;
	/// <summary>
	/// Index of the pair that the next OnUpdateRecomend call shows; wraps to 0.
	/// </summary>
	private int recomendIndex = 0;
	/// <summary>
	/// Shared by both details buttons: false shows the details window, true shows the scrollable
	/// name and percent list.
	/// </summary>
	private bool isShowPercent = false;

	/// <summary>
	/// Set by Gacha to open the result dialog, and run by OnClosed after this dialog closes; it
	/// stays empty when the dialog closes without a draw.
	/// </summary>
	private Action closedAction = ActionExtensions.EmptyAction;

	private void Awake()
	{
		if (SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.CostumeGachaDialogButton)
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.SetGuid(TutorialType.CostumeGachaGachaButton,
				gachaGuidArray[0],
				gachaGuidArray[1]);
			SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaGachaButton, false);
		}

		{
			GameData gameData = GameDataManager.GameData;
			// Button states and odds are computed only here, so they do not refresh while the
			// dialog stays open.
			var choosableData = GetChoosableData(gameData);
			float ratioSum = choosableData.Sum(data => data.ratio);

			int ownGameMoney = GameMoneyWalletManager.OwnGameMoney;
			// A button works only if the player has enough currency and at least one costume can
			// still be drawn.
			bool isGachaByGameMoneyEnabled = ownGameMoney >= Const.CostumeGachaCost && choosableData.Count > 0;
			int ownCostumeTicket = SingletonMonoBehaviour<CostumeTicketManager>.Instance.OwnCount;
			bool isGachaByCostumeTicketEnabled =
				ownCostumeTicket >= Const.CostumeGachaTicketCost && choosableData.Count > 0;

			string nameList = string.Empty;
			string percentList = string.Empty;
			foreach (var costumeData in choosableData)
			{
				// Each entry is put in front of the text so far, so both lists show choosableData
				// in reverse order and line n of the names matches line n of the percents.
				nameList = string.Format("{0}\n{1}",
					SingletonMonoBehaviour<LanguageManager>.Instance.getWord(costumeData.nameId), nameList);
				// Example: ratios 1 and 3 give a sum of 4 and show as 25.00% and 75.00%; the P2
				// format follows the current culture.
				percentList = string.Format("{0:P2}\n{1}", costumeData.ratio / ratioSum, percentList);
			}

			for (int i = 0; i < 2; ++i)
			{
				gameMoneyTextArray[i].text = ownGameMoney.ToString();
				gameMoneyCostTextArray[i].text = Const.CostumeGachaCost.ToString();
				gachaButtonWithGameMoneyArray[i].interactable = isGachaByGameMoneyEnabled;
				gachaButtonWithGameMoneyArray[i].onClick.AddListener(() => { GachaGameMoney(); });

				costumeTicketTextArray[i].text = ownCostumeTicket.ToString();
				costumeTicketCostTextArray[i].text = Const.CostumeGachaTicketCost.ToString();
				gachaButtonWithCostumeTicketArray[i].interactable = isGachaByCostumeTicketEnabled;
				gachaButtonWithCostumeTicketArray[i].onClick.AddListener(() => { GachaCostumeTicket(); });

				nameTextArray[i].text = nameList;
				percentTextArray[i].text = percentList;

				// Either button flips the one shared flag and then updates both copies, so the two
				// copies never disagree.
				detailsButtonArray[i].onClick.AddListener(() =>
				{
					isShowPercent = !isShowPercent;

					for (int j = 0; j < 2; ++j)
					{
						detailsButtonTextArray[j].text =
							SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(isShowPercent
								? PercentTextFormatId
								: DetailsTextFormatId);
						detailsWindowArray[j].gameObject.SetActive(!isShowPercent);
						scrollRectArray[j].gameObject.SetActive(isShowPercent);
					}
				});
			}
		}

		// Each pass takes the first non-default headgear that is in no pair yet, so the loop ends
		// once every such headgear is in some pair, either as the first item or as a headgear
		// partner.
		while (true)
		{
			var headgear = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance
				.GetBaseDataList<CostumeData>(Const.CostumeDataSheet)
				.Find(data => data.isHeadgear &&
				              data.id != Const.DefaultCostumeHeadgearId &&
				              !recomendTupleList.Exists(d => d.Item1.id == data.id || d.Item2.id == data.id));
			if (headgear == null)
			{
				break;
			}

			// Prefers the non-headgear costume that shares the headgear's folderName.
			var @base = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance
				.GetBaseDataList<CostumeData>(Const.CostumeDataSheet)
				.Find(data => !data.isHeadgear && data.folderName == headgear.folderName);
			if (@base == null)
			{
				// Fallback: an unused headgear of the same rarity. It is then counted as used, so
				// it never becomes the first item of a later pair.
				@base = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance
					.GetBaseDataList<CostumeData>(Const.CostumeDataSheet)
					.Find(data => data.isHeadgear &&
					              data.id != Const.DefaultCostumeHeadgearId &&
					              data.id != headgear.id &&
					              data.rarity == headgear.rarity &&
					              !recomendTupleList.Exists(d => d.Item1.id == data.id || d.Item2.id == data.id));

				if (@base == null)
				{
					// Last fallback: a random same-rarity headgear, which may already appear in
					// another pair.
					@base = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance
						.GetBaseDataList<CostumeData>(Const.CostumeDataSheet)
						.FindAll(data => data.isHeadgear &&
						                 data.id != Const.DefaultCostumeHeadgearId &&
						                 data.id != headgear.id &&
						                 data.rarity == headgear.rarity)
						.RandomChoose();
				}
			}
			else if (@base.id == Const.DefaultCostumeId)
			{
				// When the matching body is the default costume, a random same-rarity headgear
				// takes its place.
				@base = SingletonMonoBehaviour<SpreadsheetDataManager>.Instance
					.GetBaseDataList<CostumeData>(Const.CostumeDataSheet)
					.FindAll(data => data.isHeadgear &&
					                 data.id != Const.DefaultCostumeHeadgearId &&
					                 data.id != headgear.id &&
					                 data.rarity == headgear.rarity)
					.RandomChoose();
			}

			recomendTupleList.Add(Tuple.Create(headgear, @base));
		}
		// The search order is reversed, then a random start is picked; the int Random.Range
		// excludes its maximum, so the index lies in 0 to Count-1.
		recomendTupleList.Reverse();
		recomendIndex = UnityEngine.Random.Range(0, recomendTupleList.Count());
		// Shows the first pair at once and advances recomendIndex.
		OnUpdateRecomend();

		// The back button runs Hide; OnClose pops this action.
		SingletonMonoBehaviour<BackButtonManager>.Instance.SetAction(Hide);
	}

	private void Update()
	{
		updateRecomendTimer += Time.deltaTime;
		// Every 10 seconds both animators of each visible copy get "Change"; copies that are not
		// active are skipped.
		if (updateRecomendTimer >= 10f)
		{
			updateRecomendTimer = 0f;

			for (int i = 0; i < 2; ++i)
			{
				if (recomendHeadgearIconAnimatorArray[i].gameObject.activeInHierarchy)
				{
					recomendHeadgearIconAnimatorArray[i].SetTrigger("Change");
					recomendIconAnimatorArray[i].SetTrigger("Change");
				}
			}
		}
	}

	/// <summary>
	/// Fills both copies with the pair at recomendIndex: icons, texts at max costume level, and
	/// rarity marks. Then it moves the index on.
	/// </summary>
	public void OnUpdateRecomend()
	{
		string wordUI =
			SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(CostumeGachaDialogManager.RecomendTextFormatId);

		CostumeData headgearData = recomendTupleList[recomendIndex].Item1;
		string recomendHeadgearName =
			SingletonMonoBehaviour<LanguageManager>.Instance.getWord(headgearData.nameId);
		RectTransform recomendHeadgearIconPrefab = headgearData.LoadImagePrefab();
		// The same format is filled with name, status category name and the status at
		// Const.MaxCostumeLevel.
		string recomendHeadgearText =
			string.Format(wordUI, recomendHeadgearName,
				headgearData.powerUpCategory.ToStatusName(),
				GameLogic.Costume(headgearData, Const.MaxCostumeLevel)
					.ToStatusString(headgearData.powerUpCategory, true));

		CostumeData costumeData = recomendTupleList[recomendIndex].Item2;
		string recomendName =
			SingletonMonoBehaviour<LanguageManager>.Instance.getWord(costumeData.nameId);
		RectTransform recomendIconPrefab = costumeData.LoadImagePrefab();
		string recomendText =
			string.Format(wordUI, recomendName, costumeData.powerUpCategory.ToStatusName(),
				GameLogic.Costume(costumeData, Const.MaxCostumeLevel)
					.ToStatusString(costumeData.powerUpCategory, true));

		for (int i = 0; i < 2; ++i)
		{
			// Removes the previous icon so each pivot keeps one; Destroy removes it at the end of
			// the frame.
			if (recomendHeadgearIconPivotArray[i].childCount > 0)
			{
				Destroy(recomendHeadgearIconPivotArray[i].GetChild(0).gameObject);
			}

			if (recomendIconPivotArray[i].childCount > 0)
			{
				Destroy(recomendIconPivotArray[i].GetChild(0).gameObject);
			}

			Instantiate(recomendHeadgearIconPrefab, recomendHeadgearIconPivotArray[i]);
			recomendHeadgearTextArray[i].text = recomendHeadgearText;

			Instantiate(recomendIconPrefab, recomendIconPivotArray[i]);
			recomendTextArray[i].text = recomendText;

			for (int j = 0; j < 3; ++j)
			{
				// Three rarity objects per copy: for copy 1 with rarity 2, index 4 is on and
				// indexes 3 and 5 are off.
				recomendRarityArray[i * 3 + j].SetActive(costumeData.rarity == (j + 1));
			}

			for (int j = 0; j < 3; ++j)
			{
				recomendHeadgearRarityArray[i * 3 + j].SetActive(headgearData.rarity == (j + 1));
			}
		}

		// Example: with 3 pairs, index 2 shows and then wraps to 0.
		++recomendIndex;
		if (recomendIndex >= recomendTupleList.Count())
		{
			recomendIndex = 0;
		}
	}

	private void GachaGameMoney()
	{
		// isClosing stops a second click during the close animation from drawing again.
		if (isClosing)
		{
			return;
		}

		// Gacha draws first and runs this action last, so analytics reads the balance after the
		// cost is taken.
		Gacha(() =>
		{
			SingletonMonoBehaviour<GameMoneyManager>.Instance.SubCount(Const.CostumeGachaCost,
				ConsumeType.CostumeGacha);
			AnalyticsManager.CostumeGacha(GameDataManager.GameData, GameMoneyWalletManager.OwnGameMoney,
				GameDataManager.GameData.CostumeGachaTotalCount, false);
		});
		OnClose();
	}

	private void GachaCostumeTicket()
	{
		if (isClosing)
		{
			return;
		}

		// During the gacha-button tutorial step, the guide moves to its end step.
		if (SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.CostumeGachaGachaButton)
		{
			SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.EndCostumeGacha, false);
		}

		Gacha(() =>
		{
			SingletonMonoBehaviour<CostumeTicketManager>.Instance.SubCount(Const.CostumeGachaTicketCost);
			AnalyticsManager.CostumeGacha(GameDataManager.GameData, GameMoneyWalletManager.OwnGameMoney,
				GameDataManager.GameData.CostumeGachaTotalCount, true);
		});
		OnClose();
	}

	/// <summary>
	/// Keeps entries with a positive ratio, leaves out the default headgear, and leaves out
	/// costumes already owned at max level.
	/// </summary>
	private List<CostumeData> GetChoosableData(GameData gameData)
	{
		// 入手可能なコスチュームの絞り込み
		var own = gameData.costumeLevelDictionary;
		return SingletonMonoBehaviour<SpreadsheetDataManager>.Instance
			.GetBaseDataList<CostumeData>(Const.CostumeDataSheet)
			.FindAll(data =>
			{
				if (data.id == Const.DefaultCostumeHeadgearId)
					return false;
				if (data.ratio <= 0f)
					return false;

				// Unowned costumes and owned ones below max level stay drawable.
				if (own.ContainsKey(data.id) &&
				    own[data.id] >= Const.MaxCostumeLevel)
					return false;

				return true;
			});
	}

	/// <summary>
	/// Draws one costume from the current drawable list, updates the save data and managers, closes
	/// the game menu, and runs consumeAction last.
	/// </summary>
	private void Gacha(Action consumeAction)
	{
		GameData gameData = GameDataManager.GameData;

		var choosableList = GetChoosableData(gameData);

		// 抽選
		var resultData = choosableList.RandomChooseRatio();
		// A duplicate raises the level by one and tells CostumeManager the new level.
		if (gameData.costumeLevelDictionary.ContainsKey(resultData.id))
		{
			gameData.costumeLevelDictionary[resultData.id] += 1;
			SingletonMonoBehaviour<CostumeManager>.Instance.Upgrade(resultData,
				gameData.costumeLevelDictionary[resultData.id]);

			int level = GameDataManager.GameData.costumeLevelDictionary[resultData.id];
			float value = GameLogic.Costume(resultData, level).ToFloat();
			// If the costume is the equipped headgear or costume, its power-up is overwritten with
			// the value at the new level.
			if (gameData.costumeHeadgearId == resultData.id)
			{
				GameLogic.PowerUp(PowerUpExecutor.Headgear, resultData.id,
					PowerUpState.Overwrite, resultData.powerUpCategory, value);
			}
			else if (gameData.costumeId == resultData.id)
			{
				GameLogic.PowerUp(PowerUpExecutor.Costume, resultData.id,
					PowerUpState.Overwrite, resultData.powerUpCategory, value);
			}

			closedAction = () => { CostumeGachaResultManager.ShowDialog(resultData, true); };
		}
		else
		{
			// A new costume starts at level 1.
			gameData.costumeLevelDictionary.Add(resultData.id, 1);
			SingletonMonoBehaviour<CostumeManager>.Instance.NewCostume(resultData);
			closedAction = () => { CostumeGachaResultManager.ShowDialog(resultData, false); };
		}

		SingletonMonoBehaviour<StatisticsManager>.Instance.AddStatistics(StatisticsCategory.CostumeGacha);
		// ガチャ結果とダイアログを被せる方法がないので、先にゲームメニューを閉じる
		SingletonMonoBehaviour<MenuManager>.Instance.CloseMenu();

		consumeAction();
	}

	/// <summary>
	/// Plays "Hide" on visible copies and removes the back-button action that Awake set.
	/// </summary>
	public void OnClose()
	{
		for (int i = 0; i < 2; ++i)
		{
			if (recomendHeadgearIconAnimatorArray[i].gameObject.activeInHierarchy)
			{
				recomendHeadgearIconAnimatorArray[i].SetTrigger("Hide");
				recomendIconAnimatorArray[i].SetTrigger("Hide");
			}
		}

		SingletonMonoBehaviour<BackButtonManager>.Instance.PopAction();
	}

	/// <summary>
	/// Waits one frame, runs closedAction, which queues the result dialog when a draw happened,
	/// then hides this dialog, resets the tutorial guide and unloads the scene.
	/// </summary>
	public void OnClosed()
	{
		this.CallWaitForOneFrame(() =>
		{
			closedAction();
			DialogManager.HideDialog();

			if (SingletonMonoBehaviour<TutorialManager>.Instance.Type == TutorialType.CostumeGachaGachaButton)
			{
				SingletonMonoBehaviour<TutorialManager>.Instance.ShowGuid(TutorialType.CostumeGachaDialogButton, true);
			}

			SceneManager.UnloadSceneAsync("CostumeGachaDialog");
		});
	}

	/// <summary>
	/// Asks DialogManager to show the dialog; the given action loads the scene additively.
	/// </summary>
	public static void ShowDialog()
	{
		DialogManager.ShowDialog(() => { SceneManager.LoadSceneAsync("CostumeGachaDialog", LoadSceneMode.Additive); }, DialogCategory.Other);
	}
}
