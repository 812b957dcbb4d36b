/*
 * Wraps a list in a serializable object with a single field, so JsonUtility can read and write it
 * as target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// JsonUtility はリストを直接扱えないので包む
/// </summary>
[Serializable]
public class Serialization<T>
{
	[SerializeField]
	List<T> target;

	public Serialization(List<T> target)
	{
		this.target = target;
	}

	public List<T> ToList()
	{
		return target;
	}
}
