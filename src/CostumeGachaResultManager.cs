/*
 * Shows the result of one costume draw in its own additive scene. ShowDialog saves the costume and
 * a level-up flag to LocalCacheManager before the scene loads, and Awake and OnShow read them
 * back. Awake fills both copies with icon, name and rarity, and adds level-up text and triggers
 * when the draw raised a level. OnShow plays a voice chosen by rarity, and OnClosed unloads the
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CostumeGachaResultManager : MonoBehaviour
{
	private static readonly string CostumeDataTag = "CostumeData";
	private static readonly string IsLevelUpTag = "IsLevelUp";
	private static readonly int ResultTextFormatId = 5001;
	private static readonly int LevelUpTextFormatId = 5002;

	[SerializeField] private string[]
		voiceListRare = default;
	[SerializeField] private string[]
		voiceList = default;

	[SerializeField] private Animator[]
		animatorArray = default;
	[SerializeField] private Animator[]
		boxAnimatorArray = default;
	[SerializeField] private Transform[]
		iconPivotArray = default;
	[SerializeField] private Transform[]
		levelUpIconPivotArray = default;
	[SerializeField] private Text[]
		resultTextArray = default;
	[SerializeField] private Text[]
		levelUpTextArray = default;
	[SerializeField] private GameObject[]
		rarityArray = default;

	private void Awake()
	{
		// These values come from ShowDialog, which saves them before loading this scene.
		bool isLevelUp = LocalCacheManager.Load<bool>(IsLevelUpTag);

		var costumeData = LocalCacheManager.Load<CostumeData>(CostumeDataTag);
		RectTransform iconPrefab = costumeData.LoadImagePrefab();
		string costumeName = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(costumeData.nameId);
		string resultText =
			string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(ResultTextFormatId),
				costumeName);
		for (int i = 0; i < 2; ++i)
		{
			Instantiate(iconPrefab, iconPivotArray[i]);
			if (isLevelUp)
			{
				// The level-up pivot gets a second icon only for duplicates.
				Instantiate(iconPrefab, levelUpIconPivotArray[i]);
			}

			resultTextArray[i].text = resultText;

			for (int j = 0; j < 3; ++j)
			{
				// Same layout as the gacha dialog: entry i*3+j is on only for rarity j+1.
				rarityArray[i * 3 + j].SetActive(costumeData.rarity == (j + 1));
			}
		}

		if (isLevelUp)
		{
			string text =
				string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(LevelUpTextFormatId),
					costumeName, GameDataManager.GameData.costumeLevelDictionary[costumeData.id]);
			foreach (Text textObject in levelUpTextArray)
			{
				textObject.text = text;
			}

			// The triggers are set one frame after Awake, and only on active animators.
			this.CallWaitForOneFrame(() =>
			{
				for (int i = 0; i < 2; ++i)
				{
					if (animatorArray[i].gameObject.activeInHierarchy)
					{
						animatorArray[i].SetTrigger("IsLevelUp");
					}

					if (boxAnimatorArray[i].gameObject.activeInHierarchy)
					{
						boxAnimatorArray[i].SetTrigger("IsLevelUp");
					}
				}
			});
		}
	}

	public void OnShow()
	{
		var costumeData = LocalCacheManager.Load<CostumeData>(CostumeDataTag);
		// Rarity 3 or higher picks from the rare voice list.
		if (costumeData.rarity >= 3)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceListRare.RandomChoose(), 0, 1f, 1f);
		}
		else
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceList.RandomChoose(), 0, 1f, 1f);
		}
	}

	public void OnClosed()
	{
		this.CallWaitForOneFrame(() =>
		{
			DialogManager.HideDialog();

			SceneManager.UnloadSceneAsync("CostumeGachaResult");
		});
	}

	public static void ShowDialog(CostumeData costumeData, bool isLevelUp)
	{
		DialogManager.ShowDialog(() =>
		{
			LocalCacheManager.Save(CostumeDataTag, costumeData);
			LocalCacheManager.Save(IsLevelUpTag, isLevelUp);
			SceneManager.LoadSceneAsync("CostumeGachaResult", LoadSceneMode.Additive);
		}, DialogCategory.Other);
	}
}
