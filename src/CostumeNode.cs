/*
 * One row in the owned-costume list. Initialize stores the costume data, shows its localized name,
 * places a copy of the given image under imagePivot and fills the level and effect text through
 * Upgrade. The owner then calls either Use, which hides the change button and shows the in-use
 * mark, or SetChangeCostume, which wires the button to pass this node's data to a callback.
 * CostumeID reads the stored data, so it needs Initialize first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 所持しているコスチューム（頭飾り）の表示ノード。着ているものは使用中、他は着替えボタンを出す
/// </summary>
public class CostumeNode : MonoBehaviour
{
	[SerializeField] private Text nameText;             // 名前
	[SerializeField] private Text levelText;            // レベル
	[SerializeField] private Text effectText;           // 効果
	[SerializeField] private RectTransform imagePivot;  // 画像を置く場所
	[SerializeField] private Button changeButton;       // 着替えボタン
	[SerializeField] private GameObject usingObject;    // 使用中の表示

	private CostumeData data;

	public int CostumeID { get { return data.id; } }

	public void Initialize(CostumeData data, int level, RectTransform image)
	{
		this.data = data;
		nameText.text = SingletonMonoBehaviour<LanguageManager>.Instance.getWord(data.nameId);
		Instantiate(image, imagePivot);
		Upgrade(level);
	}

	/// <summary>
	/// レベルと効果の表示を更新する
	/// </summary>
	public void Upgrade(int level)
	{
		levelText.text = string.Format("Lv.{0}", level);
		// The effect value comes from GameLogic.Costume for this level and is formatted for the
		// costume's category.
		effectText.text = string.Format("{0} {1}", data.powerUpCategory.ToStatusName(), GameLogic.Costume(data, level).ToStatusString(data.powerUpCategory));
	}

	/// <summary>
	/// 使用中にする
	/// </summary>
	public void Use()
	{
		// Clearing the listeners first keeps a hidden button from holding an earlier change
		// callback.
		changeButton.onClick.RemoveAllListeners();
		changeButton.gameObject.SetActive(false);
		usingObject.SetActive(true);
	}

	/// <summary>
	/// 着替えボタンを出し、押されたらこのコスチュームを渡す
	/// </summary>
	public void SetChangeCostume(Action<CostumeData> changeAction)
	{
		// Repeated calls replace the callback rather than adding another one.
		changeButton.onClick.RemoveAllListeners();
		changeButton.onClick.AddListener(() => changeAction(data));
		changeButton.gameObject.SetActive(true);
		usingObject.SetActive(false);
	}
}
