/*
 * Runs an action on components of type T found on a transform, its direct children or all
 * descendants, and sets single position axes or a uniform scale. FindComponent is the building
 * block: it reports whether T was present, and the child searches either stop at the first true or
 * visit everything.
 */
using System;
using UnityEngine;

/// <summary>
/// 子のコンポーネント探索と座標の一部変更
/// </summary>
public static class TransformExtensions
{
	/// <summary>
	/// 自身に T があれば action を呼ぶ。
	/// </summary>
	public static bool FindComponent<T>(this Transform self, Action<T> action)
	{
		var component = self.GetComponent<T>();
		if (component == null)
		{
			return false;
		}
		action(component);
		return true;
	}

	/// <summary>
	/// T を持つ最初の直下の子で action を呼ぶ。
	/// </summary>
	public static bool FindChildComponent<T>(this Transform self, Action<T> action)
	{
		for (int i = 0; i < self.childCount; i++)
		{
			if (self.GetChild(i).FindComponent(action))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// T を持つ直下の子すべてで action を呼ぶ。
	/// </summary>
	public static void FindAllChildComponent<T>(this Transform self, Action<T> action)
	{
		for (int i = 0; i < self.childCount; i++)
		{
			self.GetChild(i).FindComponent(action);
		}
	}

	/// <summary>
	/// T を持つ最初の子孫で action を呼ぶ。
	/// </summary>
	public static void FindChildrensComponent<T>(this Transform self, Action<T> action)
	{
		FindChildrens(self, action);
	}

	static bool FindChildrens<T>(Transform self, Action<T> action)
	{
		for (int i = 0; i < self.childCount; i++)
		{
			var child = self.GetChild(i);
			// Depth-first: a child and its whole subtree are searched before the next sibling, and
			// the first hit stops every level of the recursion.
			if (child.FindComponent(action) || FindChildrens(child, action))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// T を持つ子孫すべてで action を呼ぶ。
	/// </summary>
	public static void FindAllChildrensComponent<T>(this Transform self, Action<T> action)
	{
		// Unlike FindChildrensComponent this never stops early.
		self.AllChildrens(child => child.FindComponent(action));
	}

	/// <summary>
	/// 子孫すべてで action を呼ぶ。
	/// </summary>
	public static void AllChildrens(this Transform self, Action<Transform> action)
	{
		for (int i = 0; i < self.childCount; i++)
		{
			var child = self.GetChild(i);
			action(child);
			// Pre-order recursion: each child is visited before its own children, so the action
			// sees parents first.
			child.AllChildrens(action);
		}
	}

	public static void SetPositionX(this Transform self, float x)
	{
		// position is a struct copy, so it must be written back to take effect.
		var position = self.position;
		position.x = x;
		self.position = position;
	}

	public static void SetLocalPositionX(this Transform self, float x)
	{
		var position = self.localPosition;
		position.x = x;
		self.localPosition = position;
	}

	public static void SetLocalPositionY(this Transform self, float y)
	{
		var position = self.localPosition;
		position.y = y;
		self.localPosition = position;
	}

	public static void SetLocalScale(this Transform self, float scale)
	{
		self.localScale = new Vector3(scale, scale, scale);
	}
}
