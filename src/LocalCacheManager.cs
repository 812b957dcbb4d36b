/*
 * Keeps a process-lifetime key/value store in a static dictionary, where saving an existing key
 * replaces its value.
 */
using System.Collections.Generic;

/// <summary>
/// シーン間の受け渡し用. メモリ上だけに持ち, 保存しない
/// </summary>
public static class LocalCacheManager
{
	static readonly Dictionary<string, object> cache = new Dictionary<string, object>();

	public static void Save<T>(string key, T value)
	{
		cache[key] = value;
	}

	public static T Load<T>(string key)
	{
		// Throws for a missing key or for a value of another type; the overload below checks
		// first.
		return (T)cache[key];
	}

	public static T Load<T>(string key, T defaultValue)
	{
		return Exists(key) ? Load<T>(key) : defaultValue;
	}

	public static bool Exists(string key)
	{
		return cache.ContainsKey(key);
	}

	public static void Remove(string key)
	{
		cache.Remove(key);
	}
}
