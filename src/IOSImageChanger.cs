/*
 * Pairs one sprite with a set of Images chosen in the Inspector. Change assigns that sprite to
 * every Image in the array.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class IOSImageChangeData
{
	[SerializeField]
	private Sprite sprite = null;
	[SerializeField]
	private Image[] imageArray = null;

	public void Change()
	{
		foreach (var image in this.imageArray)
		{
			image.sprite = this.sprite;
		}
	}
}

public class IOSImageChanger : MonoBehaviour
{
	[SerializeField]
	private IOSImageChangeData[] dataArray = null;
}
