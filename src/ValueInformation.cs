/*
 * Keeps the last value and, when a new one arrives, writes the signed change to every text and
 * plays the Show animation.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 所持数の増減 (+3, -1 など) を知らせる表示
/// </summary>
public class ValueInformation : MonoBehaviour
{
	[SerializeField] private Text[] textArray;   // 増減の表示（横・縦）
	[SerializeField] private Animator animator;

	private int value;

	public void Initialize(int value)
	{
		this.value = value;
	}

	/// <summary>
	/// 前の値との差を表示する。差がなければ何もしない
	/// </summary>
	public void ChangeValue(int value)
	{
		int difference = value - this.value;
		this.value = value;
		if (difference == 0)
		{
			return;
		}

		// e.g. 5 to 8 shows +3; 8 to 7 shows -1, the minus coming from ToString.
		string text = difference > 0 ? "+" + difference : difference.ToString();
		foreach (Text item in textArray)
		{
			item.text = text;
		}
		animator.SetTrigger("Show");
	}
}
