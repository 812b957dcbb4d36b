/*
 * Reuses component instances cloned from one prefab: Rent pops a stored instance or instantiates a
 * new one, and Return deactivates an instance and stacks it, so the last returned is the first
 * reused.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレハブを複製して使い回すプール. 貸すときに有効化し, 返すときに無効化する.
/// </summary>
public class SimpleObjectPool<T> where T : Component
{
	private readonly T prefab;
	private readonly Transform parent;
	private readonly Stack<T> stack = new Stack<T>();

	public SimpleObjectPool(T prefab) : this(prefab, null)
	{
	}

	public SimpleObjectPool(T prefab, Transform parent)
	{
		this.prefab = prefab;
		this.parent = parent;
	}

	public T Rent()
	{
		// 破棄済みのものは捨てる
		while (stack.Count > 0) {
			var instance = stack.Pop();
			// Unity objects destroyed while pooled compare equal to null and are dropped here.
			if (instance != null) {
				instance.gameObject.SetActive(true);
				return instance;
			}
		}
		var created = parent != null ? Object.Instantiate(prefab, parent) : Object.Instantiate(prefab);
		created.gameObject.SetActive(true);
		return created;
	}

	public void Return(T instance)
	{
		instance.gameObject.SetActive(false);
		stack.Push(instance);
	}
}
