// Stand-in for the NIFCLOUD mobile backend (NCMB) data store: objects of each class are kept in a
// local file (NCMB/<class>.json beside the PlayerPrefs file), files under NCMB/files/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace NCMB
{
	public delegate void NCMBCallback(NCMBException error);

	public delegate void NCMBQueryCallback<T>(List<T> objList, NCMBException error);

	public delegate void NCMBGetFileCallback(byte[] data, NCMBException error);

	public class NCMBException : Exception
	{
		public NCMBException(string message) : base(message) { }
	}

	internal static class NCMBStore
	{
		private static string Folder
		{
			get { return Path.Combine(Host.DataPath, "NCMB"); }
		}

		internal static Dictionary<string, Dictionary<string, object>> Load(string className)
		{
			string path = Path.Combine(Folder, className + ".json");
			var records = new Dictionary<string, Dictionary<string, object>>();
			if (!File.Exists(path))
			{
				return records;
			}
			using (var document = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (var record in document.RootElement.EnumerateObject())
				{
					records[record.Name] = record.Value.EnumerateObject().ToDictionary(p => p.Name, p => ToValue(p.Value));
				}
			}
			return records;
		}

		internal static void Save(string className, Dictionary<string, Dictionary<string, object>> records)
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllText(Path.Combine(Folder, className + ".json"), JsonSerializer.Serialize(records));
		}

		internal static string FilePath(string fileName)
		{
			return Path.Combine(Folder, "files", fileName);
		}

		private static object ToValue(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Number: return element.TryGetInt64(out long l) ? (object)l : element.GetDouble();
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		internal static bool ValueEquals(object a, object b)
		{
			if (a is IConvertible && b is IConvertible && !(a is string) && !(b is string))
			{
				return Convert.ToDouble(a) == Convert.ToDouble(b);
			}
			return Equals(a, b);
		}
	}

	public class NCMBObject
	{
		private const string UpdateDateKey = "updateDate";
		private readonly string className;
		private readonly Dictionary<string, object> fields = new Dictionary<string, object>();
		private readonly Dictionary<string, long> increments = new Dictionary<string, long>();

		public string ObjectId { get; set; }

		public DateTime? UpdateDate { get; private set; }

		public NCMBObject(string className)
		{
			this.className = className;
		}

		internal NCMBObject(string className, string objectId, Dictionary<string, object> record) : this(className)
		{
			ObjectId = objectId;
			foreach (var pair in record)
			{
				if (pair.Key == UpdateDateKey)
				{
					UpdateDate = DateTime.Parse((string)pair.Value, null, System.Globalization.DateTimeStyles.RoundtripKind);
				}
				else
				{
					fields[pair.Key] = pair.Value;
				}
			}
		}

		public object this[string key]
		{
			get { return fields[key]; }
			set { fields[key] = value; }
		}

		public void Add(string key, object value)
		{
			fields[key] = value;
		}

		public void Increment(string key)
		{
			increments[key] = increments.TryGetValue(key, out long count) ? count + 1 : 1;
		}

		/// <summary>
		/// The save runs against the local file and calls callback before SaveAsync returns,
		/// whereas the NCMB SDK sends it to the server and calls back later.
		/// </summary>
		public void SaveAsync(NCMBCallback callback)
		{
			var records = NCMBStore.Load(className);
			Dictionary<string, object> record;
			if (ObjectId == null)
			{
				ObjectId = Guid.NewGuid().ToString("N").Substring(0, 16);
				record = new Dictionary<string, object>();
			}
			else if (!records.TryGetValue(ObjectId, out record))
			{
				callback(new NCMBException("object not found: " + ObjectId));
				return;
			}
			foreach (var pair in fields)
			{
				record[pair.Key] = pair.Value;
			}
			foreach (var pair in increments)
			{
				object current;
				record[pair.Key] = (record.TryGetValue(pair.Key, out current) && current != null ? Convert.ToInt64(current) : 0L) + pair.Value;
				fields[pair.Key] = record[pair.Key];
			}
			increments.Clear();
			UpdateDate = DateTime.UtcNow;
			record[UpdateDateKey] = UpdateDate.Value.ToString("o");
			records[ObjectId] = record;
			NCMBStore.Save(className, records);
			callback(null);
		}
	}

	public class NCMBQuery<T> where T : NCMBObject
	{
		private readonly string className;
		private readonly Dictionary<string, object> conditions = new Dictionary<string, object>();

		public NCMBQuery(string className)
		{
			this.className = className;
		}

		public NCMBQuery<T> WhereEqualTo(string key, object value)
		{
			conditions[key] = value;
			return this;
		}

		/// <summary>
		/// The query reads the local file and calls callback before FindAsync returns, rather than
		/// after a server round trip as in the NCMB SDK.
		/// </summary>
		public void FindAsync(NCMBQueryCallback<T> callback)
		{
			var found = NCMBStore.Load(className)
				.Where(r => conditions.All(c => r.Value.TryGetValue(c.Key, out object v) && NCMBStore.ValueEquals(v, c.Value)))
				.Select(r => (T)new NCMBObject(className, r.Key, r.Value))
				.ToList();
			callback(found, null);
		}
	}

	public class NCMBFile
	{
		private readonly string fileName;

		public NCMBFile(string fileName)
		{
			this.fileName = fileName;
		}

		/// <summary>
		/// The file is read from local disk and callback runs before FetchAsync returns, not after
		/// a download as in the NCMB SDK.
		/// </summary>
		public void FetchAsync(NCMBGetFileCallback callback)
		{
			string path = NCMBStore.FilePath(fileName);
			if (!File.Exists(path))
			{
				callback(null, new NCMBException("file not found: " + fileName));
				return;
			}
			callback(File.ReadAllBytes(path), null);
		}
	}
}
