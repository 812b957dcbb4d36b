using UnityEngine;

/// <summary>
/// クリティカル
/// </summary>
[System.Serializable]
public class CriticalData : ChooseData
{
	//| データ

	public int id;

	public string spriteName;

	//| プロパティ

	//| パブリック関数
	public Sprite LoadSprite()
	{
		// Loads CriticalBullets/<spriteName>; Resources.Load returns null when nothing is at that
		// path.
		return Resources.Load<Sprite>(string.Format("CriticalBullets/{0}", spriteName));
	}
}
