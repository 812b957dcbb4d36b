// Unity の Resources と TextAsset の代役. テキストは Host.ResourcesPath のファイルを読み, 他のアセットは空の代わり, プレハブはパスに一つの参照を埋めた代わりの物.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		public static T Load<T>(string path) where T : Object
		{
			if (cache.TryGetValue((path, typeof(T)), out var o) && o != null) return (T)o;
			var name = path.Substring(path.LastIndexOf('/') + 1);
			// Only a missing text file gives null; prefabs and other assets are made up for any
			// path, whereas Unity returns null.
			if (typeof(T) == typeof(TextAsset))
			{
				var dir = Path.Combine(Host.ResourcesPath, Path.GetDirectoryName(path) ?? "");
				var file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
				if (file == null) return null;
				o = new TextAsset(File.ReadAllBytes(file));
			}
			else if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T)))
			{
				// シーンに入らないプレハブ: メッセージを受けず, Instantiate の元になる. Unity と同じくパスに一つで, どの型で読んでもそのプレハブのもの
				var go = cache.TryGetValue((path, typeof(GameObject)), out var p) && p != null ? (GameObject)p : null;
				Host.building++;
				try
				{
					if (go == null)
					{
						go = new GameObject(name);
						go.transform.Detach();
						go.scene = null;
						if (Host.prefabs.TryGetValue(path, out var build)) build(go);
						cache[(path, typeof(GameObject))] = go;
					}
					o = typeof(T) == typeof(GameObject) ? go : go.GetComponent(typeof(T)) ?? go.Add(typeof(T), new List<object>());
				}
				finally { Host.building--; }
			}
			else o = (Object)SerializedFill.New(typeof(T));
			o.name = name;
			cache[(path, typeof(T))] = o;
			return (T)o;
		}

		/// <summary>
		/// Finishes at once and unloads nothing.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; }
		internal TextAsset(byte[] bytes) { this.bytes = bytes; }
		public string text => new StreamReader(new MemoryStream(bytes)).ReadToEnd();
	}
}
