// Stand-in for Unity Analytics (UnityEngine.Analytics): each event and its parameters go to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			var parameters = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
			Debug.Log("[Analytics] " + customEventName + " {" + parameters + "}");
			return AnalyticsResult.Ok;
		}
	}
}
