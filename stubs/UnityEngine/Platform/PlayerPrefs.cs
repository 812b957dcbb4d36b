// Unity の PlayerPrefs の代役. 値は環境変数 UNITY_PLAYERPREFS_PATH の JSON ファイル (既定はローカルアプリデータ) に書き込んで残す.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Float { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
		}

		static readonly object sync = new object();
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
		static string loadedPath;
		static Store store;

		// Host.DataPath はこのファイルのフォルダ
		internal static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH") is string p && p != ""
			? Path.GetFullPath(p)
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn", "PlayerPrefs.json");

		// 環境変数が別のファイルを指したら読み直す
		static Store Data
		{
			get
			{
				var path = FilePath;
				if (path != loadedPath)
				{
					store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) : new Store();
					loadedPath = path;
				}
				return store;
			}
		}

		static T Get<T>(Func<Store, Dictionary<string, T>> table, string key, T defaultValue)
		{
			lock (sync) return table(Data).TryGetValue(key, out var v) ? v : defaultValue;
		}

		static void Set<T>(Func<Store, Dictionary<string, T>> table, string key, T value)
		{
			lock (sync)
			{
				Remove(key);
				table(Data)[key] = value;
				Save();
			}
		}

		static bool Remove(string key) => Data.Int.Remove(key) | Data.Float.Remove(key) | Data.String.Remove(key);

		public static int GetInt(string key, int defaultValue = 0) => Get(s => s.Int, key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(s => s.Float, key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(s => s.String, key, defaultValue);
		public static void SetInt(string key, int value) => Set(s => s.Int, key, value);
		public static void SetFloat(string key, float value) => Set(s => s.Float, key, value);
		public static void SetString(string key, string value) => Set(s => s.String, key, value);

		public static bool HasKey(string key)
		{
			lock (sync) return Data.Int.ContainsKey(key) || Data.Float.ContainsKey(key) || Data.String.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (sync)
			{
				if (Remove(key)) Save();
			}
		}

		public static void DeleteAll()
		{
			lock (sync)
			{
				store = new Store();
				loadedPath = FilePath;
				Save();
			}
		}

		// 変更のたびに呼ばれて書き出す
		public static void Save()
		{
			lock (sync)
			{
				var data = Data;
				Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
				File.WriteAllText(loadedPath, JsonSerializer.Serialize(data, options));
			}
		}
	}
}
