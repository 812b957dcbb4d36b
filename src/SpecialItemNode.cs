/*
 * Holds the inspector-assigned texts, icon and button of one special item row and exposes them
 * read-only, so other code fills and wires the row while the references stay fixed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 特別アイテムの表示ノード
/// </summary>
public class SpecialItemNode : MonoBehaviour
{
	[SerializeField] private Text nameText;          // 名前
	[SerializeField] private Text explanationText;   // 詳細
	[SerializeField] private Text costText;          // 価格
	[SerializeField] private Image icon;             // アイコン
	[SerializeField] private Button button;          // 購入ボタン

	public Text NameText { get { return nameText; } }
	public Text ExplanationText { get { return explanationText; } }
	public Text CostText { get { return costText; } }
	public Image Icon { get { return icon; } }
	public Button Button { get { return button; } }
}
