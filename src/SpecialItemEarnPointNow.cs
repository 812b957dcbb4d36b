/// <summary>
/// 特別アイテム（ポイントを今すぐ獲得）。獲得量はステージで変わるので説明文を更新する
/// </summary>
public class SpecialItemEarnPointNow : SpecialItemParent<SpecialItemNode>
{
	/// <summary>
	/// 説明文に獲得ポイントを入れて表示する
	/// </summary>
	public void UpdateExplanation(string point)
	{
		// The localized text is a format string whose {0} receives point; every node in nodeList
		// gets the same result.
		string explanationText = string.Format(SingletonMonoBehaviour<LanguageManager>.Instance.GetWordUI(explanationTextId), point);
		foreach (SpecialItemNode node in nodeList)
		{
			node.ExplanationText.text = explanationText;
		}
	}
}
