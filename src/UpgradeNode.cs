/*
 * Holds the inspector references of one upgrade row and exposes them read-only for callers to
 * fill; the class itself handles only the maximum-level state and the unlock animation.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アップグレード1行ぶんの表示 (横画面と縦画面で1つずつ)
/// </summary>
public class UpgradeNode : MonoBehaviour
{
	[SerializeField] private Animator animator;
	[SerializeField] private Button button;
	[SerializeField] private Button upgradeButton;
	[SerializeField] private Image icon;
	[SerializeField] private Image infoIconImage;
	[SerializeField] private Text nameText;
	[SerializeField] private Text levelText;
	[SerializeField] private Text evolutionLevelText;
	[SerializeField] private Text explanationText;
	[SerializeField] private Text upgradeText;
	[SerializeField] private Text lockText;
	[SerializeField] private GameObject lockObject;
	[SerializeField] private GameObject levelMaxObject;

	public Animator Animator => animator;
	public Button Button => button;
	public Button UpgradeButton => upgradeButton;
	public Image Icon => icon;
	public Image InfoIconImage => infoIconImage;
	public Text NameText => nameText;
	public Text LevelText => levelText;
	public Text EvolutionLevelText => evolutionLevelText;
	public Text ExplanationText => explanationText;
	public Text UpgradeText => upgradeText;
	public Text LockText => lockText;
	public GameObject LockObject => lockObject;

	/// <summary>
	/// レベル上限: ボタンを隠して MAX 表示
	/// </summary>
	public void LevelMax()
	{
		// Hiding the button object, not just disabling it, leaves only the MAX marker in its
		// place.
		upgradeButton.gameObject.SetActive(false);
		levelMaxObject.SetActive(true);
	}

	/// <summary>
	/// 解放演出
	/// </summary>
	public void UnLock()
	{
		// The trigger fires only when an animator is assigned and the row is active in the
		// hierarchy; otherwise the call does nothing.
		if (animator != null && gameObject.activeInHierarchy)
		{
			animator.SetTrigger("UnLock");
		}
	}
}
