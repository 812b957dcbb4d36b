// Unity の PlayerPrefs の代役. 値は環境変数 UNITY_PLAYERPREFS_PATH の JSON ファイル (既定はローカルアプリデータ) に書き込んで残す.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object sync = new object();
		static string loadedPath;
		static Dictionary<string, string> store;

		// Host.DataPath はこのファイルのフォルダ
		internal static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_PATH") is string p && p != ""
			? Path.GetFullPath(p)
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn", "PlayerPrefs.json");

		// 環境変数が別のファイルを指したら読み直す
		static Dictionary<string, string> Data
		{
			get
			{
				var path = FilePath;
				if (path != loadedPath)
				{
					store = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
					loadedPath = path;
				}
				return store;
			}
		}

		public static string GetString(string key, string defaultValue = "")
		{
			lock (sync) return Data.TryGetValue(key, out var v) ? v : defaultValue;
		}

		public static bool HasKey(string key)
		{
			lock (sync) return Data.ContainsKey(key);
		}

		// 変更のたびにファイルへ書き出す
		public static void SetString(string key, string value)
		{
			// Unity instead holds changes in memory until PlayerPrefs.Save or the app quits.
			lock (sync)
			{
				Data[key] = value;
				Directory.CreateDirectory(Path.GetDirectoryName(loadedPath));
				File.WriteAllText(loadedPath, JsonSerializer.Serialize(store));
			}
		}
	}
}
