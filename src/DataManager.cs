/*
 * Stores values in PlayerPrefs as JSON text, under either a plain key or a tag and key joined by a
 * slash. For example, tag Game and key Data become Game/Data. SaveAndBackup writes the same value
 * under both the key and the key plus _Backup, which ExistsBackup and LoadBackup read.
 */
using System.Text.Json;
using UnityEngine;

/// <summary>
/// 端末に残るデータ (PlayerPrefs). 値は JSON 文字列で保存する
/// </summary>
public static class DataManager
{
	// バックアップの保存先キーの接尾辞
	const string BackupSuffix = "_Backup";

	static string ToKey(string tag, string key)
	{
		return tag + "/" + key;
	}

	public static void Save<T>(string key, T value)
	{
		PlayerPrefs.SetString(key, JsonSerializer.Serialize(value));
	}

	public static void Save<T>(string tag, string key, T value)
	{
		Save(ToKey(tag, key), value);
	}

	public static T Load<T>(string key)
	{
		return JsonSerializer.Deserialize<T>(PlayerPrefs.GetString(key));
	}

	public static T Load<T>(string tag, string key)
	{
		return Load<T>(ToKey(tag, key));
	}

	public static T LoadOrDefault<T>(string key, T defaultValue = default(T))
	{
		// Exists is checked first, so a missing key returns defaultValue without deserializing.
		return Exists(key) ? Load<T>(key) : defaultValue;
	}

	public static bool Exists(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static bool Exists(string tag, string key)
	{
		return Exists(ToKey(tag, key));
	}

	/// <summary>
	/// 本体が壊れたときのためにバックアップにも保存する
	/// </summary>
	public static void SaveAndBackup(string key, string value)
	{
		Save(key, value);
		// The string is serialized again, so it is stored as a JSON string literal and read back
		// by Load<string>.
		Save(key + BackupSuffix, value);
	}

	public static bool ExistsBackup(string key)
	{
		return Exists(key + BackupSuffix);
	}

	public static string LoadBackup(string key)
	{
		return Load<string>(key + BackupSuffix);
	}
}
