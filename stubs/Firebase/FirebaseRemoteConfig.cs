// Stand-in for Firebase Remote Config: there is no remote server, so it answers the defaults the code set.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
	public struct ConfigValue
	{
		private readonly object value;

		public ConfigValue(object value)
		{
			this.value = value;
		}

		public string StringValue
		{
			get { return value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); }
		}
	}

	public static class FirebaseRemoteConfig
	{
		private static Dictionary<string, object> defaults = new Dictionary<string, object>();

		public static void SetDefaults(IDictionary<string, object> values)
		{
			defaults = new Dictionary<string, object>(values);
		}

		// 取得するリモートの値は無いので, すぐに完了する
		public static Task FetchAsync()
		{
			return Task.CompletedTask;
		}

		public static bool ActivateFetched()
		{
			return false;
		}

		public static ConfigValue GetValue(string key)
		{
			object value;
			return new ConfigValue(defaults.TryGetValue(key, out value) ? value : null);
		}
	}
}
