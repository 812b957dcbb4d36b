/*
 * Gives each subclass one shared instance: Instance finds one in the scene or creates a persistent
 * object for it, subclasses call CheckInstance from Awake, as SoundManager does, to keep the first
 * and drop later copies, and OnDestroy clears the slot.
 */
using UnityEngine;

/// <summary>
/// シングルトンの MonoBehaviour。インスタンスが無ければシーンをまたいで残るオブジェクトに作る。
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					// 保持していたシーンが無いので、新しいオブジェクトに作る
					var gameObject = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(gameObject);
					instance = gameObject.AddComponent<T>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// 作らずに、生きているインスタンスがあるか (破棄済みなら false) を返す。
	/// </summary>
	public static bool ExistsInstance
	{
		get { return instance != null; }
	}

	/// <summary>
	/// 重複したインスタンスなら破棄して true を返す。
	/// </summary>
	protected bool CheckInstance()
	{
		if (instance == null)
		{
			instance = this as T;
		}
		if (instance == this)
		{
			return false;
		}
		// Only this component is destroyed; its GameObject stays.
		Destroy(this);
		return true;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
