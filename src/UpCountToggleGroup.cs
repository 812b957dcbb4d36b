/*
 * Keeps one toggle of the group on: Initialize turns on the toggle whose index matches the type,
 * and choosing another turns the rest off and reports the new type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アップカウント (x1, x10, x100) の切り替え. トグルの並びは UpCountType の値の順.
/// </summary>
public class UpCountToggleGroup : MonoBehaviour
{
	[SerializeField] private Toggle[] toggleArray;

	private UpCountType upCountType = UpCountType.One;
	public UpCountType UpCountType => upCountType;

	public void Initialize(UpCountType upCountType, Action<UpCountType> onChange)
	{
		this.upCountType = upCountType;
		for (int i = 0; i < toggleArray.Length; i++)
		{
			toggleArray[i].isOn = i == (int)upCountType;
			var type = (UpCountType)i;
			toggleArray[i].onValueChanged.AddListener(isOn =>
			{
				// Off events, including those caused by the loop below, and re-selecting the
				// current type return early.
				if (!isOn || this.upCountType == type)
				{
					return;
				}
				this.upCountType = type;
				// 他のトグルを外す
				for (int j = 0; j < toggleArray.Length; j++)
				{
					if (j != (int)type)
					{
						toggleArray[j].isOn = false;
					}
				}
				onChange(type);
			});
		}
	}
}
